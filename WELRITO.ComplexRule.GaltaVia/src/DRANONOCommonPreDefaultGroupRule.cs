/*
 * Defines two rules for the DRANONO product that rebuild a dependent (passive) parameter's choices
 * from a driving (initiative) parameter's block data. The first, link type 4004, collects the
 * distinct display values of the driving parameter across table rows into an index-to-value map.
 * It then points each passive parameter at a valid index and limits its range to that map. Its
 * RulePattern, set by the row-item or table hook before the rule is applied, decides whether the
 * stored index is checked or derived again from the display value. The second, link type 4003,
 * uses the driving value as an index into a 2D table, resets the passive parameter to -1 and
 * copies its range from that entry's attached parameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Config;
using CommonBase.BaseDefine;
namespace WELRITO.ComplexRule
{
    public class DRANONOCommonPreDefaultGroupRule : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }
        public override int GetLinkType()
        {
            return 4004;
        }
        public override void CalculateRowItemRulePattern(ComplexLink relation, RowValueChangedArgs e)
        {
            this.RulePattern = 0;
        }

        /// <summary>
        /// A non-null source event selects pattern 1, which matches by display value; a null one
        /// selects pattern 0, which checks the stored index.
        /// </summary>
        public override void CalculateTableRulePattern(ComplexLink relation, BaseSourceArgs e)
        {
            if (e != null)
                this.RulePattern = 1;
            else
                this.RulePattern = 0;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Null or empty inputs return null rather than the unchanged collection.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
                || !initiativeParamBases.Any() || !passivityParamBases.Any()) return null;

            #region 数据初始化
            ParamBase initiativeParamBase = initiativeParamBases.FirstOrDefault();
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (var initParam in relation.InitiativeParamCollection) {
                BlockData blockData = BlockDataFactory.Instance.FindBlockData(initParam.BlockId, template, false);
                if (blockData == null || blockData.Table == null || blockData.Table.RowParams == null) continue;

                // When the first driving parameter shows no display text, its Value is normalized:
                // a single-row table forces index 0, otherwise a non-numeric Value becomes "0" and
                // a numeric one is rewritten in plain integer form.
                if (string.IsNullOrEmpty(initiativeParamBase.UiValue)) {
                    if (blockData.Table.RowParams.Count == 1)
                        initiativeParamBase.Value = "0";
                    else { 
                        int index = 0;
                        int.TryParse(initiativeParamBase.Value, out index);
                        initiativeParamBase.Value = index.ToString();
                    }
                }
                // Keys are row indexes as strings. A row index already mapped by an earlier
                // driving parameter is skipped, and a repeated display value keeps only its first
                // row. Example: rows A, B, A, C give {0:A, 1:B, 3:C}.
                for (int i = 0; i < blockData.Table.RowParams.Count; i++)
                {
                    if (dic.ContainsKey(i.ToString())) continue;
                    var item = blockData.Table.RowParams[i].GetParamByParamId(initParam.ParamId);
                    if (item == null) continue;
                    if (dic.ContainsValue(item.UiValue)) continue;
                    dic.Add(i.ToString(), item.UiValue);
                }
            #endregion
                // This update sits inside the loop over driving parameters, so it runs once for
                // each one whose table was found, using the map built so far; if none is found the
                // passive parameters are returned unchanged.
                passivityParamBases.ToList().ForEach(pb =>
                {
                    if (pb != null)
                    {
                        if (this.RulePattern == 0) {
                            // Value must be an integer string, or int.Parse throws; if it is not a
                            // key of the map it reverts to the default.
                            if (!dic.ContainsKey(int.Parse(pb.Value).ToString()))
                                pb.Value = pb.DefaultValue;
                        }
                        else
                        {
                            // Maps the display value back to its row index, e.g. C gives "3" with
                            // the map above; an unknown value falls back to "0", and the next
                            // check forces "0" if the stored Value is still not a key.
                            var value = dic.ContainsValue(pb.UiValue) ? dic.FirstOrDefault(x => x.Value == pb.UiValue).Key.ToString() : "0";
                            pb.SetRamValue(value, false);
                            if (!dic.ContainsKey(pb.Value))
                                pb.SetRamValue("0", false);
                        }
                        pb.SetRange(dic, true);
                    }
                });
            }

            return passivityParamBases;
        }

    }


    public class DRANONODefaultGroupIndexRule : ComlpexRuleBase
    {
        /// <summary>
        /// Written to the passive parameter each time the rule runs, before its range is reloaded.
        /// </summary>
        private const int NoneValue = -1;
        private ValueChangedArgs args;
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DRANONO;
        }

        public override int GetLinkType()
        {
            return 4003;
        }
        public override void CalculateRulePattern(ComplexLink relation, ValueChangedArgs e)
        {
            this.args = e;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases, ComplexLink relation, BaseSourceArgs args, WELRITO.Data.BusinessData.TemplateBase template = null)
        {
            if (initiativeParamBases == null || passivityParamBases == null || relation == null
               || !initiativeParamBases.Any() || !passivityParamBases.Any() || args == null) return null;
            #region 数据初始化
            // Relation entries with Index 0 must exist and the matching initiative parameter must
            // be present, otherwise the ParamId or Value access throws.
            ParamBase initiativeParamBase = initiativeParamBases.FirstOrDefault(x => x.Id == relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            ParamBase passivityParamBase = passivityParamBases.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y => y.Index == 0).ParamId);
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(y => y.Index == 0).BlockId, template, true);
            if (blockData == null || blockData.Table2D == null || blockData.Table2D.TableParams == null) return null;
            // The driving Value is a zero-based entry index, e.g. "2" picks the third entry; a
            // non-integer or out-of-range value throws here.
            TableParam tableParam = blockData.Table2D.TableParams[int.Parse(initiativeParamBase.Value)];
            if (tableParam == null || tableParam.AttachedData == null) return null;
            // The relation's passive entry with Index 1 names the attached parameter that supplies
            // the range.
            ParamBase attachedParamBase = tableParam.AttachedData.FirstOrDefault(x => x.Id == relation.PassivityParamCollection.FirstOrDefault(y=>y.Index ==1).ParamId);
            if (attachedParamBase == null) return null;
            #endregion

            passivityParamBase.Value = NoneValue.ToString();
            // Without a collection range the passive parameter keeps only the -1 reset; only the
            // passive parameter for Index 0 is returned.
            if (attachedParamBase.CollectionRange != null)
                passivityParamBase.SetRange(attachedParamBase.CollectionRange.Values, true);
            return new List<ParamBase>() { passivityParamBase };
        }
    }
}
