/*
 * Fills the options of a selector parameter in the rows of a passive table from the entries of a
 * home table, keyed by 1-based home row position. The two Calculate methods set RulePattern to 1
 * when both the relation and the arguments are present, and to 0 otherwise.
 * AppliedPassivityBlockRule reads RulePattern to decide whether each selection follows its shown
 * text or keeps its stored position. The parameter-level rule does nothing and returns null.
 */
using CommonBase.BaseDefine;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.ComplexRule.LinkRule.IXSANIX
{
    public class SourceRule_XPTHomeChannel : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.XPT_CPS;
        }

        public override int GetLinkType()
        {
            return 2056;
        }

        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            if (relation != null && e != null)
            {
                RulePattern = 1;
            }
            else
            {
                RulePattern = 0;
            }
        }

        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            if (relation != null && e != null)
            {
                RulePattern = 1;
            }
            else
            {
                RulePattern = 0;
            }
        }

        protected override System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> AppliedPassivityParamRule(System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> initiativeParamBases, System.Collections.Generic.ICollection<WELRITO.Data.BusinessData.ParamBase> passivityParamBases, WELRITO.Config.ComplexLink relation, CommonBase.BaseDefine.BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {


            return null;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null ||
                passivityBlockDatas == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityBlockDatas.Any())
            {
                // Missing or empty input returns null before any block is read.
                return null;
            }
            Dictionary<string, string> dicXPTName = new Dictionary<string, string>();

            BlockData passiveBlockData = passivityBlockDatas.FirstOrDefault();
            // The home table is the block of the first initiative entry, and that entry's param
            // gives the shown text of each option.
            var home_BlockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template);
            if (home_BlockData == null || home_BlockData.Table == null || home_BlockData.Table.RowParams == null)
            {
                return null;
            }
            for (int rowItemIdx = 0; rowItemIdx < home_BlockData.Table.RowParams.Count; rowItemIdx++)
            {
                var rowItem = home_BlockData.Table.RowParams[rowItemIdx];
                if (rowItem != null)
                {
                    var home_Pb = rowItem.GetParamByParamId(relation.InitiativeParamCollection[0].ParamId);
                    if (home_Pb == null)
                    {
                        // Scanning stops at the first row without the home param, so later rows
                        // add no options. Null rows are skipped but still take up a position
                        // number.
                        break;
                    }

                    if (!dicXPTName.ContainsKey((rowItemIdx + 1).ToString()))
                    {
                        dicXPTName.Add((rowItemIdx + 1).ToString(), home_Pb.UiValue);
                    }
                }

            }
            // Only the first passive block is updated, its DataTemplate included.
            List<RowItemParam> Table_HomeChannel = new List<RowItemParam>() { passiveBlockData.Table.DataTemplate };
            Table_HomeChannel.AddRange(passiveBlockData.Table.RowParams);

            foreach (var row in Table_HomeChannel)
            {
                var XPTPb = row.GetParamByParamId(relation.PassivityBlockCollection[0].ParamId);
                if (XPTPb == null)
                {
                    // A row without the selector ends the loop, so that row and every later one
                    // stay unchanged.
                    break;
                }
                string index = null;
                // Pattern 1 maps by shown text. If the rebuilt options are {1:H2, 2:H1}, a row
                // that showed H2 at value 2 becomes 1. Text that is not found falls back to the
                // default.
                if (RulePattern == 1)
                {
                    index = dicXPTName.ContainsValue(XPTPb.UiValue) ? dicXPTName.FirstOrDefault(x => x.Value == XPTPb.UiValue).Key.ToString() : XPTPb.DefaultValue;
                }
                else
                {
                    // Pattern 0 keeps the stored value while it is still a valid position, and
                    // otherwise uses the default.
                    index = dicXPTName.ContainsKey(XPTPb.Value) ? dicXPTName.FirstOrDefault(x => x.Key == XPTPb.Value).Key.ToString() : XPTPb.DefaultValue;
                }

                // UiValue has already been read above, before SetRange replaces the options.
                XPTPb.SetRamValue(index, false);
                XPTPb.SetRange(dicXPTName);
            }

            // The block collection is returned as it came in, and the changes were written into
            // its first block's parameters.
            return passivityBlockDatas;
        }
    }
}
