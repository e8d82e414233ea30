/*
 * Builds two choice lists from the rows of a table block and applies them as the range of each
 * passive parameter, so a passive selection points at a table row by key. Each list maps "0" to
 * None, "1" to Default and key i + 2 to row i's value. The full list holds every row that has the
 * Index 0 param; the filtered list skips rows whose Index 1 param shows "0". The rule pattern
 * chosen by CalculateTableRulePattern or CalculateRowItemRulePattern decides how an existing
 * selection is carried into the new range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class AlertToneRule : ComlpexRuleBase
    {        

        private static object _lock = new object();
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Common;
        }

        public override int GetLinkType()
        {
            return 2;
        }

        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            // Normalize is chosen only when relation and e are both null; any other call,
            // including one with only one of them null, selects Assign.
            if (relation == null && e == null)
            {
                this.RulePattern = (int)AssignRulePattern.Normalize;
                return;
            }

            this.RulePattern = (int)AssignRulePattern.Assign;
        }

        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            // Row-item changes always use Normalize, so a passive value keeps its key while that
            // key stays in range, instead of being matched again by display text.
            this.RulePattern = (int)AssignRulePattern.Normalize;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(
            ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {

            // Any null or empty input ends the rule with null and leaves the passive parameters as
            // they are.
            if (initiativeParamBases == null ||
                passivityParamBases == null ||
                relation == null ||
                !initiativeParamBases.Any() ||
                !passivityParamBases.Any())
            {
                return null;
            }

            // Keys "0" and "1" are reserved for None and Default; row keys start at "2", so they
            // never collide with these.
            var currentDic = new Dictionary<string, string>();
            currentDic.Add("0", LanguagePackage.FindKey("None"));
            currentDic.Add("1", LanguagePackage.FindKey("Default"));
            var currentDic_all = new Dictionary<string, string>();
            currentDic_all.Add("0", LanguagePackage.FindKey("None"));
            currentDic_all.Add("1", LanguagePackage.FindKey("Default"));

            // The Index 0 param supplies the text of each row entry and the Index 1 param decides
            // whether the row enters the filtered list; the block is located through the Index 0
            // param's BlockId.
            var ramp_value = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 0);
            var preset_value = relation.InitiativeParamCollection.FirstOrDefault(x => x.Index == 1);
            var block = BlockDataFactory.Instance.FindBlockData(ramp_value.BlockId, template);

            if (block == null || block.Table == null || block.Table.RowParams == null)
            {
                return null;
            }

            for (int i = 0; i < block.Table.RowParams.Count; i++)
            {
                var item1 = block.Table.RowParams[i].GetParamByParamId(ramp_value.ParamId);
                var item2 = block.Table.RowParams[i].GetParamByParamId(preset_value.ParamId);

                if (item1 != null)
                {
                    // Example: with three rows where only row 1 has a UiValue of "0" on its Index
                    // 1 param, the filtered list has keys 0, 1, 2 and 4, while the full list has
                    // keys 0 to 4.
                    var index = i + 2;
                    if (!currentDic.ContainsKey(index.ToString()) && item2.UiValue != "0")
                    {
                        currentDic.Add(index.ToString(), item1.Value);
                    }
                    if (!currentDic_all.ContainsKey(index.ToString()))
                    {
                        currentDic_all.Add(index.ToString(), item1.Value);
                    }
                }
            }

            // Unknown patterns fall back to the Normalize handling.
            switch (this.RulePattern)
            {
                case (int)AssignRulePattern.Normalize:
                    AppliedPassivityParamRulePattern0(currentDic, passivityParamBases, relation, currentDic_all);
                    break;
                case (int)AssignRulePattern.Assign:
                    AppliedPassivityParamRulePattern1(currentDic, passivityParamBases, relation, currentDic_all);
                    break;
                default:
                    AppliedPassivityParamRulePattern0(currentDic, passivityParamBases, relation, currentDic_all);
                    break;
            }
            return passivityParamBases;
        }

        /// <summary>
        /// Assign handling: maps each passive param to the key whose text matches its current
        /// UiValue, so the selection follows the row's text even if the row has moved to another
        /// key.
        /// </summary>
        private void AppliedPassivityParamRulePattern1(Dictionary<string, string> dic, ICollection<ParamBase> passivityParamBases, ComplexLink relation, Dictionary<string, string> dic_all)
        {
            // Only the passive param at Index 2 gets the filtered list; every other passive param
            // gets the full list.
            var list = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            foreach (var param in passivityParamBases)
            {
                if (param != null)
                {
                    var currentRange = new Dictionary<string, string>();
                    if (param.Id == list.ParamId)
                    {
                        currentRange = dic;
                    }
                    else
                    {
                        currentRange = dic_all;
                    }
                    // If several entries share the same text, the first match wins; text that
                    // matches no entry selects "1", Default.
                    var value = currentRange.ContainsValue(param.UiValue) ? currentRange.FirstOrDefault(x => x.Value == param.UiValue).Key.ToString() : "1";
                    param.SetRamValue(value);
                    //value not in current range
                    if (!currentRange.ContainsKey(param.Value))
                    {
                        param.SetRamValue("1");
                    }                   
                    param.SetRange(currentRange);
                }
            }
        }

        /// <summary>
        /// Normalize handling: keeps the current key when it is still in the new range, otherwise
        /// falls back to "1", Default.
        /// </summary>
        private void AppliedPassivityParamRulePattern0(Dictionary<string, string> dic, ICollection<ParamBase> passivityParamBases, ComplexLink relation, Dictionary<string, string> dic_all)
        {
            var list = relation.PassivityParamCollection.FirstOrDefault(x => x.Index == 2);
            foreach (var param in passivityParamBases)
            {
                if (param != null)
                {
                    var currentRange = new Dictionary<string, string>();
                    if (param.Id == list.ParamId)
                    {
                        currentRange = dic;
                    }
                    else 
                    {
                        currentRange = dic_all;
                    }

                    // Keys may have gaps, so a value that is not a key of the range is
                    // outside it and resets to "1".
                    if (!currentRange.ContainsKey(param.Value))
                    {
                        param.SetRange(currentRange);
                        param.SetRamValue("1");
                    }
                    else
                    {
                        // The key is read before SetRange and written back afterwards, so the
                        // selection is restored on the new range.
                        var oldValue = param.Value;
                        param.SetRange(currentRange);
                        param.SetRamValue(oldValue);
                    }
                }
            }
        }
    }
}
