/*
 * Rebuilds the choice list of a passive parameter when a row of the initiative table is moved up
 * or down, and keeps its selection on the same name. AppliedPassivityParamRule reads the rows of
 * the table named by the Index 0 initiative entry. It builds a map from 1-based row number to each
 * qualifying row's Index 1 value, with "0" holding the localized current-channel label. It then
 * calls the move-up or move-down helper, which installs the map as the parameter's range and
 * re-selects by name. Every path returns null, so the effect is the change made to the parameter
 * in place.
 */
namespace WELRITO.ComplexRule
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WELRITO.Data.BusinessData;
    using WELRITO.Config;
    using WELRITO.DataManager;
    using DotNet.Language;
    using CommonBase.BaseDefine;
    using WELRITO.Data;

    /// <summary>
    /// 嵌入式调度进出台联动 26501
    /// </summary>
    public class RevertChannelMoveUpDown : ComlpexRuleBase
    {
        /// <summary>
        /// 设置产品类型
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.ROSET;
        }

        /// <summary>
        /// 获取联动类型
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 2050;
        }

        /// <summary>
        /// 根据主动参数配置与被作用的参数关系 更新被动作用参数。
        /// </summary>
        /// <param name="initiativeBlockDatas">主动参数配置字</param>
        /// <param name="passivityParamBases">被动作用参数</param>
        /// <param name="relation">联动关系管理</param>
        /// <param name="arg">业务参数</param>
        /// <param name="template">模板</param>
        /// <returns>返回被联动的参数信息</returns>
        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // A template is required because both blocks are looked up in it. args must be
            // non-null, since its Source is read next.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null || template == null)
            {
                return null;
            }

            // Only table row moves trigger this rule; every other update source is ignored.
            if (args.Source != UpdateSource.TableMoveUpValue && args.Source != UpdateSource.TableMoveDownValue)
            {
                return null;
            }

            // The Index 0 initiative entry serves twice: its BlockId locates the table, and its
            // ParamId is also the first flag read from each row.
            InitiativeParam CurrentChanell = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData CurrentChanellBlock = BlockDataFactory.Instance.FindBlockData(CurrentChanell.BlockId, template);
            List<RowItemParam> Rows = CurrentChanellBlock.Table.RowParams.ToList();

            // The parameter to update is the Index 0 passive entry, found by ParamId among its
            // block's Params.
            PassivityParam RevertChannelConfig = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 0);
            BlockData RevertChannelBlock = BlockDataFactory.Instance.FindBlockData(RevertChannelConfig.BlockId, template);
            ParamBase RevertChannelParam = RevertChannelBlock.Params.FirstOrDefault(x => x.Id == RevertChannelConfig.ParamId);

            // A table with no rows gives nothing to offer, so the parameter's range is left
            // unchanged.
            if (Rows == null || Rows.Count == 0)
            {
                return null;
            }

            string current = LanguagePackage.FindKey("CurrentChanel");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("0", current);
            // Keys are 1-based row positions as strings, so key "3" means Rows[2]. Key "0" is
            // reserved for the current-channel label.
            for (int i = 1; i <= Rows.Count; i++)
            {
                var 所在系统 = Rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0).ParamId);
                var 通道名称 = Rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
                var Master = Rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId);
                var Slave = Rows[i - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 3).ParamId);
                // A row qualifies when its Index 0 and Index 2 values are not "1" and its Index 3
                // value is "1". For example, values 0, 0, 1 qualify, but 0, 1, 1 do not.
                if (!所在系统.Value.Equals("1") && !Master.Value.Equals("1") && Slave.Value.Equals("1"))
                {
                    dic.Add(i.ToString(), 通道名称.Value);
                }
            }

            // The dictionary holds Rows.Count + 1 entries only when every row is eligible;
            // otherwise the current-channel entry is dropped unless it is the only entry. In the
            // example of 5 rows with 2 eligible, 3 < 6, so "0" is removed and only "2" and "4" remain.
            if (dic.Count > 1 && dic.Count < Rows.Count + 1)
            {
                dic.Remove("0");
            }
            if (args.Source == UpdateSource.TableMoveUpValue)
            {
                TableMoveUpArgs Arg = args as TableMoveUpArgs;
                // The range is rebuilt only when the moved row belongs to the table this rule
                // reads; a move in any other block leaves the parameter alone.
                if (Arg.GetBlockId() != CurrentChanell.BlockId)
                {
                    return null;
                }
                MoveUpRRSLocationChannel(Arg, dic, Rows, relation, RevertChannelParam);
            }

            if (args.Source == UpdateSource.TableMoveDownValue)
            {
                TableMoveDownArgs Arg = args as TableMoveDownArgs;
                if (Arg.GetBlockId() != CurrentChanell.BlockId)
                {
                    return null;
                }
                MoveDownRRSLocationChannel(Arg, dic, Rows, relation, RevertChannelParam);
            }

            return null;
        }

        /// <summary>
        /// Installs dic as the parameter's range and keeps the selection on the same name, because
        /// moving rows changes which key a given name has. Example: the selection shows "B" under
        /// key "2"; after B's row moves up to position 1, dic maps "1" to "B", so Value becomes
        /// "1". If the name no longer qualifies, the first enumerated entry is chosen. dic is never
        /// empty here, since "0" is only removed when at least one row entry exists.
        /// </summary>
        private void MoveUpRRSLocationChannel(TableMoveUpArgs Arg, Dictionary<string, string> dic, List<RowItemParam> Rows, ComplexLink relation, ParamBase emergencyChannel)
        {
            // The name is read before SetRange, so it is the name shown under the selection as it
            // stood before the new range.
            string name = emergencyChannel.UiValue;
            emergencyChannel.SetRange(dic);
            if (dic.ContainsValue(name))
            {
                // If two rows share the name, the first matching entry found wins.
                emergencyChannel.Value = dic.FirstOrDefault(x => x.Value == name).Key;
            }
            else
            {
                emergencyChannel.Value = dic.FirstOrDefault().Key;
            }
        }

        /// <summary>
        /// Same re-selection as the move-up helper, applied after a row moves down.
        /// </summary>
        private void MoveDownRRSLocationChannel(TableMoveDownArgs Arg, Dictionary<string, string> dic, List<RowItemParam> Rows, ComplexLink relation, ParamBase emergencyChannel)
        {
            string name = emergencyChannel.UiValue;
            emergencyChannel.SetRange(dic);
            if (dic.ContainsValue(name))
            {
                emergencyChannel.Value = dic.FirstOrDefault(x => x.Value == name).Key;
            }
            else
            {
                emergencyChannel.Value = dic.FirstOrDefault().Key;
            }
        }

        /// <summary>
        /// Adjusts the selection by arithmetic rather than by name. The range is set to a
        /// key-sorted copy of dic. If the shown name is the moved row's name, the numeric key drops
        /// by one; if it is the next row's name, the key rises by one (key "3" becomes "2" or "4").
        /// It needs a row after the current one in Rows, and a Value that parses as an integer.
        /// </summary>
        private void MoveUpRRSLocationChannelOld(TableMoveUpArgs Arg, Dictionary<string, string> dic, List<RowItemParam> Rows, ComplexLink relation, ParamBase emergencyChannel)
        {
            int currentIndex = Rows.IndexOf(Arg.CurrentRow);//当前行
            var 当前行名称 = Arg.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            // Indexing one past the current row throws if the current row is the last in Rows.
            var 下一行名称 = Rows[currentIndex + 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            Dictionary<string, string> newDic = new Dictionary<string, string>(dic);
            ParamBase input = emergencyChannel;
            //按key（索引）排序  sort 调度台进出台通道名称
            Dictionary<string, string> sortedDic = (from x in newDic.OrderBy(x => x.Key)
                                                    select new KeyValuePair<string, string>(x.Key, x.Value))
                                                    .ToDictionary(m => m.Key, n => n.Value);
            //填充绑定参数字
            string currentName = input.UiValue;
            input.SetRange(sortedDic);
            // The comparison uses the name captured before SetRange, matched against the display
            // values of the two affected rows.
            if (currentName.Equals(当前行名称.UiValue))
            {
                input.SetRamValue((int.Parse(input.Value) - 1).ToString());
            }
            else if (currentName.Equals(下一行名称.UiValue))
            {
                input.SetRamValue((int.Parse(input.Value) + 1).ToString());
            }
        }

        /// <summary>
        /// Same scheme as the move-up variant, with the previous row taking the place of the next.
        /// The current row must not be the first in Rows, and the same -1 and +1 adjustments apply.
        /// </summary>
        private void MoveDownRRSLocationChannelOld(TableMoveDownArgs Arg, Dictionary<string, string> dic, List<RowItemParam> Rows, ComplexLink relation, ParamBase emergencyChannel)
        {
            int currentIndex = Rows.IndexOf(Arg.CurrentRow);//当前行
            var 当前行名称 = Arg.CurrentRow.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            // Indexing one before the current row throws if the current row is at index 0.
            var 上一行名称 = Rows[currentIndex - 1].GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId);
            ParamBase input = emergencyChannel;
            Dictionary<string, string> newDic = new Dictionary<string, string>(dic);
            //按key（索引）排序  sort 调度台进出台通道名称
            Dictionary<string, string> sortedDic = (from x in newDic.OrderBy(x => x.Key)
                                                    select new KeyValuePair<string, string>(x.Key, x.Value))
                                                    .ToDictionary(m => m.Key, n => n.Value);
            //填充绑定参数字
            string currentName = input.UiValue;
            input.SetRange(sortedDic);
            if (currentName.Equals(当前行名称.UiValue))
            {
                input.SetRamValue((int.Parse(input.Value) - 1).ToString());
            }
            else if (currentName.Equals(上一行名称.UiValue))
            {
                input.SetRamValue((int.Parse(input.Value) + 1).ToString());
            }
        }

    }
}
