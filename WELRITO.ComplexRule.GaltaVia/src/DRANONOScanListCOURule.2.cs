/*
 * Copies values from the single row table of the first initiative block into every row of each
 * sub-table of the first passive block's two-dimensional table. Each passive row's first parameter
 * is read as a row index into the initiative table, and when that index is valid its second
 * parameter receives that row's initiative parameter value. The rule identifies itself by product
 * type Lorbeno and link type 4006 and returns false from IsNeedAppliedRule.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// TMO扫描列表COU规则
    /// </summary>
    public class DRANONOScanListCOURule : ComlpexRuleBase
    {
        #region override members

        public override bool IsNeedAppliedRule()
        {
            return false;
        }
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Lorbeno;
        }

        public override int GetLinkType()
        {
            return 4006;
        }

        protected override ICollection<ParamBase> AppliedPassivityParamRule(ICollection<ParamBase> initiativeParamBases, ICollection<ParamBase> passivityParamBases,
            ComplexLink relation, BaseSourceArgs args, TemplateBase template = null)
        {
            // Any null or empty input returns null instead of an empty collection, and no block
            // data is touched.
            if (initiativeParamBases == null || passivityParamBases == null || relation == null ||
                !initiativeParamBases.Any() || !passivityParamBases.Any())
            {
                return null;
            }

            // Only the first initiative entry and the first passive entry of the relation are
            // used. The initiative block must hold a row table and the passive block a
            // two-dimensional table, or the rule returns null.
            var actdata = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection[0].BlockId, template, false);
            if (actdata == null || actdata.Table == null || actdata.Table.RowParams == null)
            {
                return null;
            }
            var passdata = BlockDataFactory.Instance.FindBlockData(relation.PassivityParamCollection[0].BlockId, template, false);
            if (passdata == null || passdata.Table2D == null || passdata.Table2D.TableParams == null)
            {
                return null;
            }
            var activeScanListIndexID = relation.PassivityParamCollection[0].ParamId;
            // Every sub-table and then every row is visited, and null sub-tables and null rows are
            // skipped.
            for (int index = 0; index < passdata.Table2D.TableParams.Count; ++index)
            {
                var passiTable = passdata.Table2D.TableParams[index];
                if (passiTable != null)
                {
                    for (int rowIndex = 0; rowIndex < passiTable.RowParams.Count; ++rowIndex)
                    {
                        var row = passiTable.RowParams[rowIndex];
                        if (row != null)
                        {
                            int activeDomainIndex = 0;
                            // Column 0 holds the index as text, so a non-numeric value leaves the
                            // row untouched. Example: with 3 initiative rows, "2" copies from row
                            // 2, while "3" or "-1" fails the range check and is skipped.
                            if (int.TryParse(row.GetParam(0).Value, out activeDomainIndex))
                            {
                                if (activeDomainIndex >= 0 && actdata.Table.RowParams.Count > activeDomainIndex)
                                {
                                    // Rows are changed in place in the block data, not through
                                    // passivityParamBases.
                                    row.GetParam(1).Value =
                                        actdata.Table.RowParams[activeDomainIndex].GetParamByParamId(
                                            relation.InitiativeParamCollection[0].ParamId).Value;
                                }
                            }
                        }
                    }
                }
            }
            // The passive collection is returned as given, and all effects come from the writes
            // above.
            return passivityParamBases;
        }
               
        #endregion override members
    }
}
