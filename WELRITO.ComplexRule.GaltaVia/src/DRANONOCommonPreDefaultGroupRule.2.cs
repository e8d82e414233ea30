/*
 * A link rule that turns the values found in the source block's rows into a list of distinct
 * choices, keyed by row index, and gives that list to each passive parameter as its range. The
 * Calculate methods set RulePattern, and that field picks the branch AppliedPassivityParamRule
 * takes. In cascade mode a passive value is kept unless its stored index is no longer a key. In
 * the other mode the value is matched by its displayed text and mapped back to that row's index.
 */
namespace WELRITO.ComplexRule
{
    #region Usings

    using WELRITO.Config;
    using CommonBase.BaseDefine;
    using WELRITO.Data.BlockData;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataManager;
    using SharpExtension;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion

    public class DRANONOCommonPreDefaultGroupRule : ComlpexRuleBase
    {
        #region Methods
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.GO;
        }
        public override int GetLinkType()
        {
            return 4004;
        }

        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            // Row edits always cascade, so an existing passive choice survives while its index is
            // still in the list.
            RulePattern = (int)RulePatternType.CascadeCalculate;
        }

        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            // With source arguments the whole row is recomputed and passive values are matched
            // again by text; without them the rule cascades.
            if (e != null)
            {
                RulePattern = (int)RulePatternType.AffectEntireRow;
            }
            else
            {
                RulePattern = (int)RulePatternType.CascadeCalculate;
            }
        }

        #endregion

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases,
            ICollection<ParamBase> passivityParamBases, ComplexLink relation,
           BaseSourceArgs args, TemplateBase template = null)
        {
            // Returns null rather than the passive collection when either collection or the
            // relation is missing or empty.
            if ((initiativeParamBases == null || passivityParamBases == null) || (relation == null) ||
                initiativeParamBases.Any() == false || passivityParamBases.Any() == false)
            {
                return null;
            }
            // Only the first initiative parameter has its value normalised.
            var initiativeParamBase = initiativeParamBases.FirstOrDefault();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (var init in relation.InitiativeParamCollection)
            {
                BlockData primityblock = BlockDataFactory.Instance.FindBlockData(init.BlockId, template, false);
                if (primityblock != null && primityblock.Table != null && primityblock.Table.RowParams != null)
                {
                    // An empty UI value means no choice is shown: with a single source row the
                    // value becomes "0", otherwise any non-integer Value such as "" or "abc" also
                    // becomes "0".
                    if (string.IsNullOrEmpty(initiativeParamBase.UiValue))
                    {
                        if (primityblock.Table.RowParams.Count == 1)
                        {
                            initiativeParamBase.Value = "0";
                        }
                        else
                        {
                            int in1 = 0;
                            int.TryParse(initiativeParamBase.Value, out in1);
                            initiativeParamBase.Value = in1.ToString();
                        }
                    }

                    // Keys are row indexes, and a row repeating an earlier row's text is skipped,
                    // so rows "A","B","A","C" give 0→A, 1→B, 3→C. The map is shared across
                    // initiative parameters, so a later block adds only new indexes and texts.
                    for (int i = 0; i < primityblock.Table.RowParams.Count; i++)
                    {
                        if (!dic.ContainsKey(i.ToString()))
                        {
                            ParamBase tpar = primityblock.Table.RowParams[i].GetParamByParamId(init.ParamId);
                            if (tpar != null && (!dic.ContainsValue(tpar.UiValue)))
                            {
                                dic.Add(i.ToString(), tpar.UiValue);
                            }
                        }
                    }
                    var pasvParamBases = passivityParamBases.ToList();
                    pasvParamBases.ForEach(pb =>
                   {
                       if (pb != null)
                       {
                           if (RulePattern == (int)RulePatternType.CascadeCalculate)
                           {
                               // Resets the stored index when it is not a key in the list,
                               // since keys can have gaps. A Value that is not an integer
                               // makes int.Parse throw.
                               if (!dic.ContainsKey(int.Parse(pb.Value).ToString()))
                               {
                                   pb.Value = pb.DefaultValue;
                               }
                           }
                           else
                           {
                               // With the map above, text "C" gives "3" and unknown text gives
                               // "0".
                               var value = dic.ContainsValue(pb.UiValue) ? dic.FirstOrDefault(x => x.Value == pb.UiValue).Key.ToString() : "0";
                               pb.SetRamValue(value, false);
                               // A value that is still not a key falls back to "0".
                               if (!dic.ContainsKey(pb.Value))
                               {
                                   pb.SetRamValue("0", false);
                               }
                           }
                           // Every non-null passive parameter gets the index-to-text map as its
                           // range in both modes.
                           pb.SetRange(dic, true);
                       }
                   });
                }
            }
            return passivityParamBases;
        }
    }
}
