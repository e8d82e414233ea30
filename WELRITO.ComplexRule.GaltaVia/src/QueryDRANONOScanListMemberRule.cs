/*
 * Narrows the selectable scan list member items offered for a cell so that values already used in
 * linked tables are not offered again. FilterSource first returns an empty list unless the
 * relation's link type, calling block and source block all match. It then removes items whose
 * Index equals a value stored in another passivity block's table, and finally does the same for
 * the current table. FilterRows removes items from the list in place, so the returned list is the
 * input instance.
 */
using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using System.Linq;
using CommonBase.BaseDefine;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.DataManager;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 电话信息-群组成员列表-扫描
    /// </summary>
    public class QueryDRANONOScanListMemberRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)ComplexLinkType.ScanListMember;
        }

        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.TrunkingMultiWatch;
        }

        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            // A null source is treated as empty and an empty one is returned as is, so callers
            // always get a non-null list.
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
            // Only the first item's block is checked, so the whole list is judged by that one
            // block.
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
            this.FilterRows(source, args.CurrentTable, template, relation.InitiativeParamCollection.FirstOrDefault().BlockId, relation.InitiativeParamCollection.FirstOrDefault().ParamId, args.CurrentRow);
            return source;
        }

        /// <summary>
        /// 移除已设置过的数据
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="table"></param>
        /// <param name="template"></param>
        /// <param name="filterBockId"></param>
        /// <param name="filterParamId"></param>
        /// <param name="currentRowItem">指定某行</param>
        private void FilterRows(List<CanUseItem> rows, TableParam table, TemplateBase template, int filterBockId,int filterParamId, RowItemParam currentRowItem = null)
        {
            // Only the first row's parameter list is checked for filterParamId. Each other row
            // then strikes out items matching its value; for example, rows holding 2 and 5 remove
            // the items with Index 2 and 5.
            if (table == null || table.RowParams == null || !table.RowParams.Any())
            {
                return;
            }

            var paramList = table.RowParams[0].GetParamList();
            if (!paramList.Any() || !paramList.Exists(p => p.Id == filterParamId))
            {
                return;
            }
            foreach (var row in table.RowParams)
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
    }
}
