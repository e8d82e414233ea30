/*
 * Filters the selectable satellite group list member items so that a value already used in a
 * linked table is not offered again. FilterSource gates the request the same way as the scan list
 * rule: a mismatched link type, calling block or source block yields an empty list. Values found
 * in other passivity blocks' tables are then removed through the first FilterRows overload. The
 * current block is handled by the second overload, which walks a two-dimensional block in which
 * each sub-table contributes its attached value and its row values. Both overloads remove items in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using WELRITO.Config;
using WELRITO.DataManager;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 电话信息-群组成员别名列表-卫通
    /// </summary>
    public class QueryTMOSATGListMemberRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)ComplexLinkType.SATGListMember;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkingMultiWatch;
        }

        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            // A null source becomes an empty list and an empty one is returned unchanged, so the
            // result is never null.
            if (source == null) source = new List<CanUseItem>();
            if (!source.Any())
            {
                return source;
            }
            //不属于当前关联关系的
            if (relation.LinkType != this.GetLinkType())
            {
                return new List<CanUseItem>();
            }
            //被调用块不符合
            if (!relation.InitiativeParamCollection.Exists(p => p.BlockId == args.GetBlockId()))
            {
                return new List<CanUseItem>();
            }
            // Only the first item's block is checked, so it stands for the whole list.
            var sourceBockId = source[0].SourceItem.BlockID;
            //跟码表块不符合
            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId == sourceBockId))
            {
                return new List<CanUseItem>();
            }

            //跟码表关联一个或以上块
            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId != sourceBockId))
            {
                return source;
            }

            //过滤掉已设置过的数据
            foreach (var blockId in relation.PassivityBlockCollection.Where(p => p.BlockId != sourceBockId).Select(p => p.BlockId))
            {
                var filterParamId = relation.PassivityBlockCollection.FirstOrDefault(p => p.BlockId == blockId).ParamId;
                var filterTable = TemplateHelper.Instance.GetTable(template, blockId);
                this.FilterRows(source, filterTable, template, blockId, filterParamId);
            }

            //如果是普通表的话,过滤当前表
            this.FilterRows(source, template, relation, args.CurrentRow);
            return source;
        }

        /// <summary>
        /// 移除已设置过的数据
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="filterTable"></param>
        /// <param name="template"></param>
        /// <param name="filterBockId"></param>
        /// <param name="filterParamId"></param>
        /// <param name="currentRowItem">指定某行</param>
        private void FilterRows(List<CanUseItem> rows, TableParam filterTable, TemplateBase template, int filterBockId,int filterParamId, RowItemParam currentRowItem = null)
        {
            // Only the first row is checked for filterParamId. Every row except currentRowItem
            // then removes items whose Index equals its value; for example, a row holding 4
            // removes the item with Index 4.
            if (filterTable == null || filterTable.RowParams == null || !filterTable.RowParams.Any())
            {
                return;
            }

            var paramList = filterTable.RowParams[0].GetParamList();
            if (!paramList.Any() || !paramList.Exists(p => p.Id == filterParamId))
            {
                return;
            }
            foreach (var row in filterTable.RowParams)
            {
                if (currentRowItem != null && row.Equals(currentRowItem))
                {
                    continue;
                }
                else
                {
                    var filterParam = row.GetParamList().FirstOrDefault(p => p.Id == filterParamId);
                    rows.RemoveAll(r => r.Index.Equals(filterParam.Value));
                }
            }
        }

        /// <summary>
        /// 移除已设置过的数据
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="currentRowItem">指定某行</param>
        private void FilterRows(List<CanUseItem> rows, TemplateBase template, ComplexLink relation, RowItemParam currentRowItem = null)
        {
            // The initiative entry with Index 0 names the two-dimensional block and the row param
            // id, and the entry with Index 1 names the param id held in each sub-table's attached
            // data.
            var block = BlockDataFactory.Instance.FindBlockData(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).BlockId, template, false);
            if (block.Table2D == null)
            {
                return;
            }
            var filterTable2D = block.Table2D;

            if (filterTable2D.TableParams == null || !filterTable2D.TableParams.Any())
            {
                return;
            }

            // Stops unless an attached data template exists, the first sub-table carries the Index
            // 1 param, and the data template defines the Index 0 param.
            if (!filterTable2D.AttachDataTemplate.Any() || !filterTable2D.TableParams[0].AttachedData.Exists(p => p.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).ParamId)) || filterTable2D.DataTemplate.GetParamByParamId(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId) == null)
            {
                return;
            }

            foreach (var filterTable in filterTable2D.TableParams)
            {
                // A sub-table's attached value is removed even when currentRowItem lies in that
                // sub-table; for example, an attached value of 7 removes the item with Index 7.
                var filterParam = filterTable.AttachedData.FirstOrDefault(p => p.Id.Equals(relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 1).ParamId));
                if (filterParam != null)
                {
                    rows.RemoveAll(r => r.Index.Equals(filterParam.Value));
                }

                foreach (var row in filterTable.RowParams)
                {
                    if (currentRowItem != null && row.Equals(currentRowItem))
                    {
                        continue;
                    }
                    else
                    {
                        // Rows without the Index 0 param are skipped by the null check below.
                        filterParam = row.GetParamList().FirstOrDefault(p => p.Id == relation.InitiativeParamCollection.FirstOrDefault(e => e.Index == 0).ParamId);
                        if (filterParam != null)
                        {
                            rows.RemoveAll(r => r.Index.Equals(filterParam.Value));
                        }
                    }
                }
            }
        }
    }
}
