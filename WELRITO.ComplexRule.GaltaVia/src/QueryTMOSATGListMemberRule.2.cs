/*
 * Narrows the candidate items for a linked member cell by removing values already used elsewhere.
 * FilterSource runs the same checks and per-block exclusion as the scan-list rule, but its final
 * pass works on a two-dimensional table found through the first initiative parameter. That pass
 * removes each sub-table's attached value and every row value except the current row's. Both
 * FilterRows overloads remove items from the shared source list in place, so they narrow it step
 * by step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.ComplexRule;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 大行通播可通行通道表的成员列表规则
    /// </summary>
    public class QueryTMOSATGListMemberRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)LinkType.QueryTMOSATGListMember;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MleCdma;
        }

        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {

            // A null source becomes an empty list and is returned at once.
            if (source == null)
            {
                source = new List<CanUseItem>();
            }
            if (!source.Any())
            {
                return source;
            }

            // A mismatched link type, or an initiative list lacking the queried block, gives no
            // candidates.
            if (relation.LinkType != this.GetLinkType())
            {
                return new List<CanUseItem>();
            }

            if (!relation.InitiativeParamCollection.Exists(p => p.BlockId == args.GetBlockId()))
            {
                return new List<CanUseItem>();
            }

            // The block of the first candidate is taken as the block of the whole list.
            int sourcrBockId = source[0].SourceItem.BlockID;

            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId == sourcrBockId))
            {
                return new List<CanUseItem>();
            }

            // When no other passive block exists, no exclusion applies and all candidates stay.
            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId != sourcrBockId))
            {
                return source;
            }

            var blockIdRalations = relation.PassivityBlockCollection.Where(p => p.BlockId != sourcrBockId).Select(p => p.BlockId);

            foreach (int blockId in blockIdRalations)
            {

                // Each other passive block contributes the parameter of its first entry as the
                // value to exclude.
                int paramId = relation.PassivityBlockCollection.FirstOrDefault(p => p.BlockId == blockId).ParamId;
                TableParam filterTable = TemplateHelper.Instance.GetTable(template, blockId);

                FilterRows(source, filterTable, template, blockId, paramId);
            }

            // The final pass uses the two-dimensional table rather than args.CurrentTable.
            FilterRows(source, template, relation, args.CurrentRow);

            return source;
        }



        /// <summary>
        /// 按当前表的过滤条件 过滤
        /// </summary>
        private void FilterRows(List<CanUseItem> rows, TableParam filterTable, TemplateBase template, int filterBockId, int filterParamId, RowItemParam currentRowItem = null)
        {
            // Every row is read by the parameter layout of the first row; with no rows, or no
            // matching parameter, nothing is removed.
            if (filterTable == null || filterTable.RowParams == null || !filterTable.RowParams.Any())
            {
                return;
            }

            List<ParamBase> paramList = filterTable.RowParams[0].GetParamList();
            if (!paramList.Any())
            {
                return;
            }
            if (!paramList.Exists(p => p.Id == filterParamId))
            {
                return;
            }

            foreach (var row in filterTable.RowParams)
            {
                // The edited row is skipped so its current value remains a choice.
                if (currentRowItem != null && row.Equals(currentRowItem))
                {
                    continue;
                }
                List<ParamBase> sublist = row.GetParamList();
                ParamBase filterParam = sublist.FirstOrDefault(p => p.Id == filterParamId);

                rows.RemoveAll(delegate(CanUseItem r)
                {
                    return r.Index.Equals(filterParam.Value);
                });

            }

        }


        /// <summary>
        /// 按 小区号列表 过滤
        /// </summary>
        private void FilterRows(List<CanUseItem> rows, TemplateBase template, ComplexLink relation, RowItemParam currentRowItem = null)
        {
            // The initiative parameter with Index 0 names the block and the row-level parameter;
            // the one with Index 1 names the attached parameter of each sub-table.
            var filterData = WELRITO.DataManager.BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId,
                   template, false);
            // Without two-dimensional data there is nothing to exclude.
            if (filterData.Table2D == null)
            {
                return;
            }

            Table2dParam filterTable = filterData.Table2D;

            if (filterTable.TableParams == null || !filterTable.TableParams.Any())
            {
                return;
            }

            // Filtering stops unless an attach template exists, the first sub-table carries the
            // Index 1 attached parameter, and the data template knows the Index 0 parameter.
            if (!filterTable.AttachDataTemplate.Any() || !filterTable.TableParams[0].AttachedData.Exists(p => p.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).ParamId)) || filterTable.DataTemplate.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId) == null)
            {
                return;
            }

            foreach (var table in filterTable.TableParams)
            {
                // The attached value is removed for every sub-table, including the one holding the
                // current row.
                var filterParam = table.AttachedData.FirstOrDefault(p => p.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).ParamId));


                // A sub-table without the attached parameter still has its rows checked.
                if (filterParam != null)
                {
                    rows.RemoveAll(delegate(CanUseItem r)
                    {
                        return r.Index.Equals(filterParam.Value);
                    });


                }

                // For example, with sub-tables attached to 1 and 2 and rows holding 7 and 9,
                // candidates 1, 2, 7 and 9 are removed, except the current row's value.
                foreach (var row in table.RowParams)
                {
                    if (currentRowItem != null && row.Equals(currentRowItem))
                    {
                        continue;
                    }
                    var sublist = row.GetParamList();
                    // Rows lacking the Index 0 parameter remove nothing.
                    filterParam = sublist.FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                    if (filterParam != null)
                    {
                        rows.RemoveAll(delegate(CanUseItem r)
                        {
                            return r.Index.Equals(filterParam.Value);
                        });

                    }
                }
            }
        }

    }
}
