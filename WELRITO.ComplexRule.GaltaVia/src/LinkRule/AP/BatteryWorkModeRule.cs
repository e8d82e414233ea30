/*
 * Keeps a set of passive work-mode parameters in step with active ones. The active work-mode value
 * (Index 0) picks one of three ten-slot source blocks (indexes 1–10, 11–20 or 21–30), and that
 * block's values are copied onto passive indexes 1–13. AppliedPassivityParamRule is the entry
 * point: a call with null args fills the three index-to-ParamId dictionaries, and later
 * value-change calls rely on them. A work-mode change recopies the whole block, and a source edit
 * copies just its slot when it lies in the active block. The per-mode time parameters at indexes
 * 301–303 feed passive index 30 through UpdateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Config;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule.LinkRule.AP
{
    /// <summary>
    /// 工作模式的关联变量：
    /// 【源参数】
    /// freq_cand 变频供电频率显示值和候选值
    /// v_load_mn 额定负载输出电压
    /// oa_voltage 额定输出线电压
    /// oa_pstye 输出线制
    /// A路输出电压等级
    /// B路输出电压等级
    /// B路相线
    /// powercount 电源模块个数
    /// powerparam 电源模块输入过压保护门限
    /// intelswitch 智能馈电使能
    /// intelsave 智能轮训周期
    /// 电源_输出电压等级
    /// v_p_out 运行电网电压额度
    /// f_p_out 工作电网频率
    /// powerout_modetype_sw（电源变频调频模式开关）
    /// powerout_sw 电源变频输出开关
    /// powerout_phy1 市电变频相0
    /// powerout_phy2 市电变频相1
    /// powerout_phy3 市电变频相2
    /// 【目的参数】
    /// 调频前输出电压等级
    /// 调压前输出电压等级
    /// 调频前频率设置
    /// 调频后频率设置
    /// 调压前输出电压
    /// 调压后电压设置
    /// 启动时间
    /// 停止输出延时
    /// 恢复输出延时
    /// 相线调控使能
    /// 相线调控周期
    /// 最小候选值
    /// 最大候选值
    /// powerout_sw
    /// powerout_modetype_sw
    /// powerout_mode_sw
    /// powerout_type1
    /// powerout_type2
    /// powerout_type3
    /// 【无参数设置而已有的值界面的参数】
    /// v_p_out
    /// f_p_out
    /// 【选择了不支持的候选频率参数】
    /// unsupportFreqs
    /// 配置参数界面中：电源输出电压等级。
    /// </summary>
    public class BatteryWorkModeRule : ComlpexRuleBase
    {
        #region const members
        /// <summary>
        /// Maps active-collection Index 1–30 to ParamId. Keys are only added when missing, so the
        /// first relation passed to InitParamDic fixes the mapping for this instance.
        /// </summary>
        Dictionary<int, int> sourceParamsDic = new Dictionary<int, int>();
        /// <summary>
        /// Maps passive-collection Index 1–13 to ParamId. Slots 1–6 each take one source, slots
        /// 7–10 share one source, and slots 11–13 take the last three sources of a block.
        /// </summary>
        Dictionary<int, int> desParamsDic = new Dictionary<int, int>();
        /// <summary>
        /// Keyed 2–5 with the ParamId of active Index 102–105. These act as gates for passive slots
        /// 2–5, and the value "0" blocks the copy.
        /// </summary>
        Dictionary<int, int> relatedParamsDic = new Dictionary<int, int>();

        /// <summary>
        /// A gate parameter with this Id also blocks the copy when its value is "2", not only when
        /// it is "0".
        /// </summary>
        private int gpsControl = 2771;
        #endregion

        #region override
        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 1014;
        }
        /// <summary>
        /// 获取联动的产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Both;
        }
        /// <summary>
        /// 初始化参数对应字典
        /// </summary>
        /// <param name="relation">一条联动规则</param>
        private void InitParamDic(ComplexLink relation)
        {
            // Each ParamId is read from the relation entry with the matching Index, and the
            // ContainsKey checks leave existing entries untouched on repeated calls.
            for (int i = 1; i <= 30; i++)
            {
                if (!sourceParamsDic.ContainsKey(i))
                    sourceParamsDic.Add(i, relation.InitiativeParamCollection.FirstOrDefault(x => i == x.Index).ParamId);
            }
            for (int i = 1; i <= 13; i++)
            {
                if (!desParamsDic.ContainsKey(i))
                    desParamsDic.Add(i, relation.PassivityParamCollection.FirstOrDefault(x => i == x.Index).ParamId);
            }
            // Keys 2–5 line up directly with passive slots, while the active Index used for the
            // lookup is key+100.
            for (int i = 2; i <= 5; i++)
            {
                if (!relatedParamsDic.ContainsKey(i))
                    //102,103,104,105
                    relatedParamsDic.Add(i, relation.InitiativeParamCollection.FirstOrDefault(x => i + 100 == x.Index).ParamId);
            }
        }

        /// <summary>
        /// 改变旁路模式下的联动值
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="value">模式值</param>
        /// <returns>更改后的被动参数集合</returns>
        private ICollection<ParamBase> ChangeValueOfWorkMode(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, string value)
        {
            //变频，旁路，逆变
            int step = 0;
            // Modes "0", "1" and "2" select source offsets 0, 10 and 20. Any other value keeps
            // offset 0, which is the first block.
            if (value == "0")
            {
                step += 0;
            }
            else if (value == "1")
            {
                step += 10;
            }
            else if (value == "2")
            {
                step += 20;
            }

            // Walks all 13 passive slots and skips any slot whose parameter is not in the passive
            // collection.
            for (int i = 1; i <= 13; i++)
            {
                var iib = passivityParamBases.FirstOrDefault(u => u.Id == desParamsDic[i]);
                if (iib != null)
                {
                    if (i < 7)
                    {
                        // Only slots 2–5 have a gate, so slots 1 and 6 are copied whenever
                        // present.
                        if (relatedParamsDic.ContainsKey(i))
                        {
                            //检测旁路开关开启状态
                            var ays = initiativeParamBases.FirstOrDefault(x => x.Id == relatedParamsDic[i]);
                           
                            // A gated-off slot keeps its current passive value instead of taking
                            // the block's value.
                            if (ays.Value == "0" || (ays.Id == gpsControl && ays.Value == "2"))
                            {
                                continue;
                            }

                        }
                        // Example: mode "2" with i=4 copies source index 24 into passive slot 4.
                        var iis = initiativeParamBases.FirstOrDefault(u => u.Id == sourceParamsDic[i + step]);
                        iib.UiValue = iis.UiValue;
                        iib.Value = iis.Value;
                    }
                    else if (i == 7 || i == 8 || i == 9 || i == 10)
                    {
                        //电源切换时间  电源切换频率  电源切换相线调控  电源切换各相独立设置
                        var iis = initiativeParamBases.FirstOrDefault(u => u.Id == sourceParamsDic[7 + step]);
                        // Slots 7–10 all receive the same source, the seventh entry of the block
                        // (7, 17 or 27).
                        iib.UiValue = iis.UiValue;
                        iib.Value = iis.Value;
                    }
                    else if (i > 10)
                    {
                        //电源输出开关  市电1投入旁路采用  市电2投入旁路采用  市电3投入旁路采用
                        var iis = initiativeParamBases.FirstOrDefault(u => u.Id == sourceParamsDic[i + step - 3]);
                        // Example: mode "1" with i=12 reads source index 12+10-3=19, so slots
                        // 11–13 take the block's eighth to tenth entries.
                        iib.UiValue = iis.UiValue;
                        iib.Value = iis.Value;
                    }
                }
            }
            // The passive collection is modified in place and returned as the same object.
            return passivityParamBases;
        }

        /// <summary>
        /// 改变其他值联动值并判断模式值
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="changeId">被改变参数的Id</param>
        /// <param name="value">被改变参数的值</param>
        /// <returns>更改后的被动参数集合</returns>
        private ICollection<ParamBase> ChangeValueOfOthers(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, int changeId, string value)
        {
            //检测变频输出开启时会更改变频频率的候选值        
            int index = sourceParamsDic.FirstOrDefault(p => p.Value == changeId).Key;
            // index above is the first source Index whose ParamId equals changeId. The caller only
            // arrives here when such an entry exists.
            var changeparam = initiativeParamBases.FirstOrDefault(u => u.Id == changeId);

            //选项中有0项，当是变频输出开启时，将候选频率安排到被动参数集合相应位置
            if (value == "0" && index < 11)
            {
                // An edit outside the current mode's block is ignored. In mode "0" only indexes
                // 1–10 propagate, and 7 is that block's shared slot.
                SetDesParamsValue(initiativeParamBases, passivityParamBases, index, changeparam, 7);
            }
            //选项中有1项
            else if (value == "1" && index >= 11 && index < 21)
            {
                SetDesParamsValue(initiativeParamBases, passivityParamBases, index, changeparam, 17);
            }
            //选项中有2项
            else if (value == "2" && index >= 21 && index < 31)
            {
                // Mode "2" handles indexes 21–30 with 27 as the shared slot. Any other mode value
                // changes nothing.
                SetDesParamsValue(initiativeParamBases, passivityParamBases, index, changeparam, 27);
            }
            return passivityParamBases;
        }

        /// <summary>
        /// 设置被动参数集合 值
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="passivityParamBases">被动参数集合</param>
        /// <param name="index">被改变参数的索引</param>
        /// <param name="sourceParam">被改变参数</param>
        /// <param name="indexOfDyFreq">动态频率换算的索引</param>
        private void SetDesParamsValue(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, int index, ParamBase sourceParam, int indexOfDyFreq)
        {
            // Gives the block offset: 7→0, 17→10 and 27→20, so index minus step is the position
            // within the block (1–10).
            int step = (indexOfDyFreq / 10) * 10;
            // The block's seventh source fans out to passive slots 7–10, just as in
            // ChangeValueOfWorkMode.
            if (index == indexOfDyFreq)
            {
                for (int i = 7; i < 11; i++)
                {
                    var irPb = passivityParamBases.FirstOrDefault(u => u.Id == desParamsDic[i]);
                    irPb.UiValue = sourceParam.UiValue;
                    irPb.Value = sourceParam.Value;
                }
            }
            else if (index < indexOfDyFreq)
            {
                //数据调控的使能 是 的时置数据
                if (relatedParamsDic.ContainsKey(index - step))
                {
                    var iis = initiativeParamBases.FirstOrDefault(x => x.Id == relatedParamsDic[index - step]);
                    // This is the same gate as in ChangeValueOfWorkMode: a value of "0", or "2" on
                    // the gpsControl parameter, leaves the passive slot unchanged.
                    if (iis.Value == "0" || (iis.Id == gpsControl && iis.Value == "2"))
                    {
                        return;
                    }
                }

                // Example: index 14 with indexOfDyFreq 17 gives step 10 and writes passive slot 4.
                var irPb = passivityParamBases.FirstOrDefault(u => u.Id == desParamsDic[index - step]);
                irPb.UiValue = sourceParam.UiValue;
                irPb.Value = sourceParam.Value;
            }
            else if (index > indexOfDyFreq)
            {
                // Example: index 29 with indexOfDyFreq 27 gives 29-20+3=12, the same mapping
                // ChangeValueOfWorkMode uses for slots 11–13.
                var irPb = passivityParamBases.FirstOrDefault(u => u.Id == desParamsDic[index - step + 3]);
                irPb.UiValue = sourceParam.UiValue;
                irPb.Value = sourceParam.Value;
            }
        }
        #endregion

        #region override base
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Missing or empty collections, or a missing relation, produce null and change
            // nothing.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }
            //如果模板为null 说明是第一次产品类型的改变
            if (template == null)
                return null;
            // A call with null args only fills the lookup dictionaries. The work-mode path indexes
            // desParamsDic directly, so this call must have run first or those lookups throw
            // KeyNotFoundException.
            if (args == null)
            {
                InitParamDic(relation);
                return null;
            }
            if (args is ValueChangedArgs)
            {
                var vArgs = args as ValueChangedArgs;
                int changeId = vArgs.CurrentParamBase.Id;

                // The work mode is the active parameter at relation Index 0. Its Value ("0", "1"
                // or "2") selects the source block for every path below.
                var workModePB = initiativeParamBases.FirstOrDefault(u => u.Id == relation.InitiativeParamCollection.FirstOrDefault(x => 0 == x.Index).ParamId);
                if (changeId == workModePB.Id)
                {
                    //改变旁路模式的参数值
                    var pBases = ChangeValueOfWorkMode(initiativeParamBases, passivityParamBases, workModePB.Value);
                    //判断是时间模式还有数据模式
                    var tpBases = UpdateTime(workModePB, initiativeParamBases, passivityParamBases, relation);
                    // UpdateTime returns null when the time parameter for this mode or passive
                    // Index 30 is absent. In either case the caller receives the same passive
                    // collection, because both helpers modify it in place.
                    if (tpBases != null)
                    {
                        return tpBases;
                    }
                    return pBases;
                }
                // Any source-parameter edit goes through ChangeValueOfOthers, which ignores it
                // unless it belongs to the active mode's block.
                if (sourceParamsDic.ContainsValue(changeId))
                {
                    var pBases = ChangeValueOfOthers(initiativeParamBases, passivityParamBases, changeId, workModePB.Value);
                    return pBases;
                }
                // Indexes 301–303 are per-mode time parameters. UpdateTime returns null when the
                // edited one does not belong to the current mode.
                if (changeId == relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 301).ParamId ||
                    changeId == relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 302).ParamId ||
                    changeId == relation.InitiativeParamCollection.FirstOrDefault(q => q.Index == 303).ParamId)
                {

                    var tpBases = UpdateTime(workModePB, initiativeParamBases, passivityParamBases, relation, vArgs.CurrentParamBase);

                    return tpBases;
                }
            }
            // Other argument types and unrelated parameters leave the passive collection as it is.
            return passivityParamBases;
        }

        /// <summary>
        /// 切换旁路模式 更改时间或者数据值
        /// </summary>
        /// <param name="initiativeParamBases">主动参数集合</param>
        /// <param name="relation">一条关联关系</param>
        private ICollection<ParamBase> UpdateTime(ParamBase workModePB, ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, ParamBase changedPB = null)
        {
            // The Value must parse as an integer, otherwise Int32.Parse throws FormatException.
            // Example: mode 1 selects active Index 302.
            var modelvalue = Int32.Parse(workModePB.Value);

            var timeip = relation.InitiativeParamCollection.Where(x => x.Index == 301 + modelvalue).FirstOrDefault();
            if (timeip == null)
            {
                return null;
            }
            var iis = initiativeParamBases.Where(x => x.Id == timeip.ParamId).FirstOrDefault();
            if (iis == null)
            {
                return null;
            }
            // When called for an edited time parameter, only the one belonging to the current mode
            // is copied.
            if (changedPB != null && changedPB.Id != iis.Id)
            {
                return null;
            }
            // Passive Index 30 is the single destination for the time value of whichever mode is
            // active.
            var timedesip = relation.PassivityParamCollection.Where(x => x.Index == 30).FirstOrDefault();
            if (timedesip == null)
            {
                return null;
            }
            var timedespb = passivityParamBases.Where(x => x.Id == timedesip.ParamId).FirstOrDefault();
            if (timedespb == null)
            {
                return null;
            }
            timedespb.UiValue = iis.UiValue;
            timedespb.Value = iis.Value;
            return passivityParamBases;
        }
        #endregion
    }
}
