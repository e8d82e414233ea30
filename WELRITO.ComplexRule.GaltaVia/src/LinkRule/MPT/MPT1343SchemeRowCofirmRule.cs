/*
 * Reacts to a confirmed row in the MPT 1343 scheme table, but only when the event comes from the
 * caller scheme block. It reloads the scheme plan table, rebuilds the fleet-number choices from
 * the group-call scheme rows, and reshapes the call templates for the selected dial method. Only
 * the direct-number method with a gateway value other than "1" goes on to refresh contacts,
 * subgroup members, radio ID, emergency call ID and group ID through MPTRuleHelper.
 * LoadSchemePlanTable is called before SetGroupFleetNum, which reads scheme rows from the same
 * QueryMPT1343Scheme instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using WELRITO.Special;
using WELRITO.ComplexRule.Helpers;

namespace WELRITO.ComplexRule.LinkRule.MPT
{
    /// <summary>
    /// 当选择行数据后,映射对应的单呼、组呼、紧急、呼叫限制数据到模块上
    /// 同时更新模块中的单呼和组呼的群成员
    /// </summary>
    public class MPT1343SchemeRowCofirmRule:ComlpexRuleBase
    {
        /// <summary>
        /// 表示紧急呼叫编号
        /// </summary>
        private const int _MPTEmergencyId = 3848;

        private string _defaultCpsxRaidoId = "20020200";

        private const int _MPTGatewayId = 3597;
        private string _defaultCpsxPrivateContactId = "20020201";

        private string _defaultNpUiValue = "200";
        private string _defaultCpsxGroupContactId = "20020901";

        /// <summary>
        /// MPT 方案表MODEL 的 ID 模块
        /// </summary>
        private const int _MPT1343SchemeBlockId = 732;

        /// <summary>
        /// 群编号
        /// </summary>
        private const int _MPT1343Scheme_FleetNumber = 3033;

        /// <summary>
        /// 基站编号
        /// </summary>
        private const int _MPT1343Scheme_BaseID = 3034;

        /// <summary>
        /// 起始编号
        /// </summary>
        private const int _MPT1343Scheme_StartNumber = 3035;

        /// <summary>
        /// 机群长
        /// </summary>
        private const int _MPT1343Scheme_FleetLength = 3036;

        /// <summary>
        /// 呼叫类型
        /// </summary>
        private const int _MPT1343Scheme_CallType = 3037;

        /// <summary>
        /// 群管理成员
        /// </summary>
        private const int _MPT1343Scheme_FleetSize = 3039;

        /// <summary>
        /// MPT 群呼叫 Model ID
        /// </summary>
        private const int _MptGroupCallBlockId = 724;

        /// <summary>
        /// MPT 群呼叫 ParamId
        /// </summary>
        private const int _MptGroupCallId = 2974;

        /// <summary>
        /// MPT 确认群呼叫 ModelId
        /// </summary>
        private const int _MptAckGroupBlockId = 725;

        /// <summary>
        /// MPT 确认群呼叫 ParamId
        /// </summary>
        private const int _MptAckGroupCallId = 2975;

        /// <summary>
        /// MPT 背景群呼叫 ModelId
        /// </summary>
        private const int _MptBgGroupBlockId = 726;

        /// <summary>
        /// MPT 背景群呼叫 ParamId
        /// </summary>
        private const int _MptBgGroupCallId = 2976;

        /// <summary>
        /// MPT 警戒群呼叫 ModelId
        /// </summary>
        private const int _MptSafeguardBlockId = 727;

        /// <summary>
        /// MPT 警戒群呼叫 ParamId
        /// </summary>
        private const int _MptSafeguardGroupCallId = 2977;


        /// <summary>
        /// 注意事项 :
        /// 1>  规则执行序列 : 序列值在前的规则被处理，后处理的规则肯定在前个规则之后，规则拿到的值是最新值
        /// 2>  这个规则包含设置方案表中群成员数，来源修改后的方案表
        /// </summary>
        /// <param name="initiativeParamBases">调用时产生的事件触发参数（主动方参数）</param>
        /// <param name="passivityParamBases">外链协议参数</param>
        /// <param name="relation">用来关联相关特殊规则</param>
        /// <param name="args"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any missing input, including the optional template, ends the rule with null.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || args == null || template == null)
            {
                return null;
            }

            //  取来电方案表块数据
            BlockData callerSchemeBlockData = GetInitiativeBlockDataByRelationIndex(relation, initiativeParamBases, 0, template);

            if (callerSchemeBlockData == null)
            {
                return null;
            }

            // The rule acts only on events raised by the caller scheme block itself; events from
            // other blocks on this relation return null.
            if (args.GetBlockId() != callerSchemeBlockData.ID)
            {
                return null;
            }

            // Reloaded on every qualifying event, before SetGroupFleetNum reads scheme rows from
            // the same instance.
            QueryMPT1343Scheme.Instance.LoadSchemePlanTable(template);

            // Runs before the dial-method checks, so the fleet-number range in passivityParamBases
            // is rebuilt even when the method later returns null.
            SetGroupFleetNum(passivityParamBases, relation);

            // 来源 PassivityBlock 配置 . 请查找左关联表和关联关系表配置
            PassivityBlock radioIdConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 0);      //  Radio ID
            // Passive indexes 0, 2, 3 and 4 select the radio ID, private contact, group fleet and
            // emergency fleet targets; any of them may be absent, and each later use checks for
            // null.
            PassivityBlock privateContactConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 2);
            PassivityBlock pbGroupFleetConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 3);
            PassivityBlock pbEmergFleetConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 4);

            //  选项方案表的值
            ParamBase pbGatewayParam = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 10);
            // Initiative indexes 10 and 11 give the gateway flag and the dial method; without a
            // dial method nothing further is decided.
            ParamBase pbDialMethod = GetInitiativePbByRelationIndex(relation, initiativeParamBases, 11);                               //  选中拨号方式 

            if (pbDialMethod == null)
            {
                return null;
            }

            // The dial rule type is parsed from the raw selected value and drives both the
            // template changes and the gate below.
            DialRuleType currentDialRuleType = MPTDialExtend.AnalyzingDialRuleType(pbDialMethod.Value);

            //  动态修改Tempalte
            UpdateTempalte(currentDialRuleType, template);

            // 只处理号码定位拨号方式
            if (currentDialRuleType != DialRuleType.DirectNumber)
            {
                // The templates have already been updated by this point, so a non-direct method
                // still reshapes them but leaves contacts and IDs untouched.
                return null;
            }
            //  短号判断
            if (pbGatewayParam == null || pbGatewayParam.Value == "1")
            {
                // A missing gateway parameter or the value "1" stops here; only other gateway
                // values reach the updates below.
                return null;
            }

            if (radioIdConfig != null)
            {
                // The radio ID and private contact targets both go through the same contact
                // helper, each with its own block and parameter ID.
                MPTRuleHelper.Instance.UpdateMPT1343Contact(template, radioIdConfig.BlockId, radioIdConfig.ParamId);
            }

            if (privateContactConfig != null)
            {
                MPTRuleHelper.Instance.UpdateMPT1343Contact(template, privateContactConfig.BlockId, privateContactConfig.ParamId);
            }


            //  这里触发一个动作修改群成员
            if (pbGroupFleetConfig != null && pbEmergFleetConfig != null && privateContactConfig != null)
            {
                // Runs only when the group fleet, emergency fleet and private contact targets are
                // all configured; only the emergency fleet's parameter ID is passed, not its block
                // ID.
                MPTRuleHelper.Instance.UpdateSubGroup(template, pbGroupFleetConfig.BlockId, pbGroupFleetConfig.ParamId, pbEmergFleetConfig.ParamId, DialRuleType.DirectNumber, privateContactConfig.BlockId, privateContactConfig.ParamId);
            }


            // These three ID updates work on passivityParamBases, the collection returned below;
            // the emergency update uses the fixed _MPTEmergencyId.
            MPTRuleHelper.Instance.UpdateRadioId(passivityParamBases, currentDialRuleType);

            MPTRuleHelper.Instance.UpdateEmergencyCallId(passivityParamBases, currentDialRuleType, _MPTEmergencyId);

            //  MPT 组号
            MPTRuleHelper.Instance.UpdateGreateId(passivityParamBases, currentDialRuleType);



            return passivityParamBases;
        }

        #region 修改方案表中的群成员数 SetGroupFleetNum

        /// <summary>
        /// Replaces the fleet-number target's range with the distinct non-blank fleet numbers from
        /// the group-call scheme rows, and carries the current choice over by position. Example: an
        /// old range of 10, 20, 30 with the value 20 gives index 1; new rows 11, blank, 11, 22 give
        /// the range 11, 22, and because 22 is added when the count reaches 2, the value becomes
        /// 22.
        /// </summary>
        private static void SetGroupFleetNum(ICollection<ParamBase> passivityParamBases, ComplexLink relation)
        {
            List<RowItemParam> targetRowParams = new List<RowItemParam>();

            // Fills targetRowParams through the ref argument; if no rows are added, the new range
            // is empty and the old value is kept.
            QueryMPT1343Scheme.Instance.GetFirstValidMpt1343SchemeData(ref targetRowParams, DialIdType.GroupCall);

            // Passive index 100 names the parameter to rewrite, and initiative index 0 names the
            // fleet-number column read from each row; both must be configured or nothing changes.
            PassivityBlock groupFleetConfig = relation.PassivityBlockCollection.FirstOrDefault(x => x.Index == 100);      //  PassivityBlock  ModelID 
            InitiativeParam fleetNumConfig = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);       //  InitiativeParam ParamId

            if (fleetNumConfig != null && groupFleetConfig != null)
            {
                // The target is matched by ParamId alone within passivityParamBases; the config's
                // block ID is not checked.
                ParamBase pdGroupFleetNum = passivityParamBases.FirstOrDefault(x => x.Id == groupFleetConfig.ParamId);   //  拿到目标Param        PassivityBlock  目标 ParamID
                if (pdGroupFleetNum != null)
                {
                    Dictionary<string, string> range = new Dictionary<string, string>();

                    //  这里拿到选中的所有方案表的所有行参数
                    List<ParamBase> pbFleetNums = (targetRowParams.Select(x => x.GetParamByParamId(fleetNumConfig.ParamId))).ToList();


                    // This is -1 when the current value is not in the old range; then no row
                    // matches and the first new entry is used.
                    int sourceRangeIndex = (pdGroupFleetNum.CollectionRange.Values.Select(x => x.Value)).ToList().IndexOf(pdGroupFleetNum.Value);

                    //  存储源值
                    string stringValue = pdGroupFleetNum.Value;


                    // Rows are walked in list order, so the new range keeps the order in which
                    // each fleet number first appears.
                    for (int i = 0; i < pbFleetNums.Count(); i++)
                    {
                        if (pbFleetNums[i] != null && !String.IsNullOrWhiteSpace(pbFleetNums[i].Value))
                        {
                            // Keys equal values, so ContainsValue also keeps Add from hitting a
                            // duplicate key.
                            if (!range.ContainsValue(pbFleetNums[i].Value))
                            {
                                range.Add(pbFleetNums[i].Value, pbFleetNums[i].Value);

                                // The match is on the position in the new range, so blank or
                                // duplicate rows earlier in the list do not shift it.
                                if (sourceRangeIndex == range.Count - 1)
                                {
                                    // 找到源值对应的序列值
                                    stringValue = pbFleetNums[i].Value;
                                }
                            }
                        }
                    }

                    // The old range is replaced entirely, so the kept value has to be one of the
                    // new entries.
                    if (range.Count > 0 && (stringValue == null || !range.ContainsKey(stringValue)))
                        stringValue = range.Keys.First();
                    // The value is written after the new range is set; with an empty range, the
                    // old value is written back unchanged.
                    pdGroupFleetNum.SetRange(range);
                    pdGroupFleetNum.SetRamValue(stringValue); // 设置当前序列值的值
                    // The target becomes an enabled number field, whatever its earlier UI type and
                    // state.
                    pdGroupFleetNum.SetUiType(ParamUiType.Number);
                    pdGroupFleetNum.Enable = true;
                }
            }
        }


        #endregion

        #region 更改呼叫模板中的属性

        /// <summary>
        /// Applies the dial rule, in order, to the private-call template, to the group, ack group,
        /// background group and safeguard group blocks as block and parameter ID pairs, and then to
        /// the subgroup template.
        /// </summary>
        private void UpdateTempalte(DialRuleType currentDialRule, TemplateBase template)
        {
            MPTRuleHelper.Instance.UpdatePrivateCallTemplate(currentDialRule, template);

            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptGroupCallBlockId, _MptGroupCallId);

            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptAckGroupBlockId, _MptAckGroupCallId);

            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptBgGroupBlockId, _MptBgGroupCallId);

            MPTRuleHelper.Instance.UpdateGroupCallTemplate(currentDialRule, template, _MptSafeguardBlockId, _MptSafeguardGroupCallId);

            MPTRuleHelper.Instance.UpdateSubGroupTemplate(currentDialRule, template);
        }
        #endregion


        public MPT1343SchemeRowCofirmRule()
        {

        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MPT;
        }

        /// <summary>
        /// Fixed link type for this rule; MptAliasChangedRule reports 8007.
        /// </summary>
        public override int GetLinkType()
        {
            return 8009;
        }
    }
}
