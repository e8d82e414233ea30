/*
 * Restricts a scan-list parameter in every row of one table block to a "None" entry keyed "0" plus
 * those rows of a second, two-dimensional table block that pass two attribute checks.
 * AppliedPassivityBlockRule reads the RulePattern field that CalculateTableRulePattern or
 * CalculateRulePattern sets, so a pattern call must come before it. In pattern 1, or after a user
 * edit of either tested initiative parameter, each row's stored value is re-derived from its
 * display text before the range is replaced.
 */
namespace WELRITO.ComplexRule
{
    using System.Collections.Generic;
    using System.Linq;
    using Config;
    using CommonBase.BaseDefine;
    using Data;
    using Data.BusinessData;
    using DotNet.Language;

    public class AnalogChannelRule : ComlpexRuleBase
    {
        private const int DefaultValue = 0;

        public override int GetLinkType()
        {
            return 2012;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.G2Common;
        }

        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            this.RulePattern = 0;
            if (relation != null || e != null)
            {
                this.RulePattern = 1;
            }
        }

        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            this.RulePattern = 0;
        }

        protected override ICollection<BlockData> AppliedPassivityBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityBlockDatas == null || relation == null || !initiativeParamBases.Any() || !passivityBlockDatas.Any())
            {
                return null;
            }

            // Maps keys to display texts; keys are 1-based positions in the 2D table, so an entry
            // keeps its key even when earlier rows are skipped.
            var range = new Dictionary<string, string>();
            range.Add(DefaultValue.ToString(), LanguagePackage.FindKey("None"));
            // The passivity block with Index 1 supplies the candidate entries, and the one with
            // Index 0, looked up below, holds the rows being constrained.
            var blockData = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 1).BlockId);
            if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null)
            {
                return null;
            }

            int scanTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1).ParamId;
            int designatedCHChTypeId = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 2).ParamId;
            for (var i = 0; i < blockData.Table2D.TableParams.Count; i++)
            {
                var tableParam = blockData.Table2D.TableParams[i];
                if (tableParam == null)
                {
                    continue;
                }

                // Candidates whose attached value for the Index 1 initiative parameter is "2", or
                // for the Index 2 one is "0", are left out of the range.
                if (tableParam.AttachedData.FirstOrDefault(x => x.Id == scanTypeId).Value.Equals("2"))
                {
                    continue;
                }

                if (tableParam.AttachedData.FirstOrDefault(x => x.Id == designatedCHChTypeId).Value.Equals("0"))
                {
                    continue;
                }

                // Example: if only the third table param (i = 2) passes, the range becomes {"0":
                // None, "3": that param's name}.
                if (!range.ContainsKey((i + 1).ToString()))
                {
                    range.Add((i + 1).ToString(), blockData.Table2D.TableParams[i].Name);
                }
            }

            var tableData = passivityBlockDatas.FirstOrDefault(x => x.ID == relation.PassivityBlockCollection.FirstOrDefault(y => y.Index == 0).BlockId);
            // The data template goes first, so it gets the same remapping and range as every real
            // row.
            var rowParams = new List<RowItemParam>() { tableData.Table.DataTemplate };
            rowParams.AddRange(tableData.Table.RowParams);
            foreach (var rowItem in rowParams)
            {
                var scanlistPb = rowItem.GetParamByParamId(relation.PassivityBlockCollection[0].ParamId);
                if (scanlistPb == null)
                {
                    continue;
                }

                if (this.RulePattern == 1)
                {
                    // Finds the key whose text matches the current display text, so a selection
                    // follows its entry to its new key; a text no longer offered falls back to
                    // "0".
                    var scanlistValue = !range.ContainsValue(scanlistPb.UiValue) ? "0" : range.FirstOrDefault(x => x.Value == scanlistPb.UiValue).Key.ToString();
                    scanlistPb.SetRamValue(scanlistValue, false);
                }

                // A user change to either tested initiative parameter can add or drop candidates,
                // so the same remapping is repeated.
                if (args != null && args.Source == UpdateSource.User)
                {
                    var vcArgs = args as ValueChangedArgs;
                    if (vcArgs.CurrentParamBase.Id == scanTypeId || vcArgs.CurrentParamBase.Id == designatedCHChTypeId)
                    {
                        string scanlistValue = !range.ContainsValue(scanlistPb.UiValue) ? "0" : range.FirstOrDefault(x => x.Value == scanlistPb.UiValue).Key.ToString();
                        scanlistPb.SetRamValue(scanlistValue, false);
                    }
                }

                scanlistPb.SetRange(range, true);
                scanlistPb.HadDefaultValue = false;
                // With no entry selected, the parameter at position 2 of PassivityBlockCollection
                // is forced to "0" and disabled.
                if (scanlistPb.Value == "0")
                {
                    var value = rowItem.GetParamByParamId(relation.PassivityBlockCollection[2].ParamId);
                    value.Value = "0";
                    value.Enable = false;
                }
            }

            return passivityBlockDatas;
        }
    }
}
