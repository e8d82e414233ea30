/*
 * Narrows the candidate items offered for a linked member cell to values no other row already
 * uses. FilterSource first checks that the relation has this link type, names the queried block as
 * initiative and contains the candidates' block, then calls FilterRows once per other passive
 * block and once for the current table. FilterRows removes items from the shared list in place, so
 * each call narrows what the earlier ones left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data.BusinessData;
using WELRITO.Data;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 大行通播扫描列表见分区的成员列表规则
    /// </summary>
    public class QueryDRANONOScanListMemberRule : VirtualComlpexRuleBase
    {
        public override int GetLinkType()
        {
            return (int)LinkType.QueryDRANONOScanListMember;
        }


        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.MleCdma;
        }

        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {

            // A null source is treated as empty and returned unchanged.
            if (source == null)
            {
                source = new List<CanUseItem>();
            }
            if (!source.Any())
            {
                return source;
            }
            // A relation of another link type, or one whose initiative parameters don't include
            // the queried block, yields no candidates.
            if (relation.LinkType != this.GetLinkType())
            {
                return new List<CanUseItem>();
            }
            if (!relation.InitiativeParamCollection.Exists(p => p.BlockId == args.GetBlockId()))
            {
                return new List<CanUseItem>();
            }
            // The first candidate's block stands for the block of the whole list.
            int sourcrBockId = source[0].SourceItem.BlockID;

            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId == sourcrBockId))
            {
                return new List<CanUseItem>();
            }

            // If the candidates' block is the only passive block, there is nothing to exclude
            // against.
            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId != sourcrBockId))
            {
                return source;
            }

            var blockIdRalations = relation.PassivityBlockCollection.Where(p => p.BlockId != sourcrBockId).Select(p => p.BlockId);

            foreach (int blockId in blockIdRalations)
            {

                // The first passive entry for each other block gives the parameter whose values
                // are excluded.
                int paramId = relation.PassivityBlockCollection.FirstOrDefault(p => p.BlockId == blockId).ParamId;
                TableParam filterTable = TemplateHelper.Instance.GetTable(template, blockId);

                FilterRows(source, filterTable, template, blockId, paramId);
            }

            // The last pass checks the current table against the first initiative parameter,
            // passing the current row so that row is skipped.
            FilterRows(source, args.CurrentTable, template, relation.InitiativeParamCollection.FirstOrDefault().BlockId, relation.InitiativeParamCollection.FirstOrDefault().ParamId, args.CurrentRow);

            return source;
        }



        /// <summary>
        /// 按当前表的过滤条件 过滤
        /// </summary>
        private void FilterRows(List<CanUseItem> rows, TableParam table, TemplateBase template, int filterBockId, int filterParamId, RowItemParam currentRowItem = null)
        {
            // The first row's parameter list is taken as the layout of every row; with no rows, or
            // no matching parameter there, the list is left as it is.
            if (table == null || table.RowParams == null || !table.RowParams.Any())
            {
                return;
            }

            List<ParamBase> paramList = table.RowParams[0].GetParamList();
            if (!paramList.Any())
            {
                return;
            }
            if (!paramList.Exists(p => p.Id == filterParamId))
            {
                return;
            }

            foreach (var row in table.RowParams)
            {
                // Skipping the edited row keeps its own value selectable: if other rows hold 3 and
                // the edited row holds 5, Index 3 is removed but 5 stays.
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
    }
}
