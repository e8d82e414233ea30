/*
 * Adds a read-only zone-name column to result rows and narrows the candidate list for a DmrDmo
 * zone-member link (link type 7005). FilterSource works through its guards in order: a null source
 * becomes an empty list. A wrong link type, a current block that is not an initiative block, or a
 * source block that is not a passivity block each yield an empty list. If no passivity block
 * differs from the source block, the source is returned unfiltered. Otherwise two FilterRows
 * passes remove candidates in place. ChangeRowData copies each source item's zone-name param onto
 * the row the base class built at the same position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CommonBase.BaseDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Find ZoneMember list used in DRANONO Zone.
    /// </summary>
    public class QueryDRANONOFolderMemberRule : VirtualComlpexRuleBase
    {
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override int GetLinkType()
        {
            return 7005;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.DmrDmo;
        }

        #region
        /// <summary>
        /// 背景颜色块
        /// </summary>
        private readonly int BgGroupBlockId = 36;            // BackgroundGroup： 36
        
        /// <summary>
        /// 
        /// </summary>
        /// <param name="args"></param>
        /// <param name="sourceRows"></param>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        protected override List<RowItemParam> ChangeRowData(
            QueryTableDataArgs args, List<CanUseItem> sourceRows,
            TemplateBase template, ComplexLink relation)
        {
            List<RowItemParam> rows = base.ChangeRowData(args, sourceRows, template, relation);
            // Index 3 of the passivity blocks supplies the zone-name param id, so at least four
            // are needed. Rows are paired with source items by position, so any difference in
            // counts returns the base rows untouched.
            if (relation.PassivityBlockCollection.Count < 4
                || rows.Count != sourceRows.Count)
            {
                return rows;
            }

            int zoneNameParamId = relation.PassivityBlockCollection[3].ParamId; // ZoneName Id
            for (int i = 0; i < rows.Count; ++i)
            {
                CanUseItem sourceItem = sourceRows[i];
                RowItemParam targetRow = rows[i];
                // If an item lacks the zone-name param the loop stops there: earlier rows keep
                // their extra column, and this row and all later ones get none.
                ParamBase currentRow = sourceItem.SourceItem.GetParamByParamId(zoneNameParamId);
                
                if(currentRow == null)
                {
                    break;
                }

                VirtualParam vp = new VirtualParam();
                // Fixed negative id for this virtual column, separate from the -65534 the DMO rule
                // uses for its channel-number column.
                vp.Id = -65535;
                vp.Visiable = true;
                vp.UiType = ParamUiType.ReadText;
                vp.AliasCn = currentRow.AliasCn;
                vp.AliasEn = currentRow.AliasEn;
                vp.UiValue = currentRow.UiValue;

                targetRow.VirtualParams.Add(vp);
            }
            return rows;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="template"></param>
        /// <param name="relation"></param>
        /// <param name="args"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        protected override List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation,
            QueryTableDataArgs args, List<CanUseItem> source)
        {
            if (source == null)
            {
                // A null source is replaced by an empty list, so the caller never gets null back.
                source = new List<CanUseItem>();
            }

            if (!source.Any())
            {
                return source;
            }
            //异常情况，如扣登录联动的表格也配置Id,target中返回的ParamBase IntanceId错误
            if (relation.LinkType != GetLinkType())
            {
                // A new empty list is returned, so no candidate is offered for a link configured
                // with another type.
                return new List<CanUseItem>();
            }

            if (!relation.InitiativeParamCollection.Exists(p => p.BlockId == args.GetBlockId()))
            {
                // The block of the table being edited must be one of the link's initiative blocks,
                // or nothing is offered.
                return new List<CanUseItem>();
            }

            // The first item's block stands for the whole list; the following checks never look at
            // the other items.
            int sourcrBockId = source[0].SourceItem.BlockID;

            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId == sourcrBockId))
            {
                return new List<CanUseItem>();
            }

            if (!relation.PassivityBlockCollection.Exists(p => p.BlockId != sourcrBockId))
            {
                // When every passivity block is the source block there is no other block to filter
                // against, so all candidates stay.
                return source;
            }

            // 如果当前整行背景色被分配，则过滤下拉框项
            int filterParamId = relation.PassivityBlockCollection
                .FirstOrDefault(p => p.BlockId == BgGroupBlockId).ParamId;

            // The first pass removes candidates already assigned in the background-group table
            // (block 36). The second pass removes those used by other rows of the current table,
            // keyed by the first initiative param and skipping the row being edited, so that row's
            // own choice stays selectable.
            TableParam bgTable = TemplateHelper.Instance.GetTable(template, BgGroupBlockId);
            this.FilterRows(source, bgTable, template, BgGroupBlockId, filterParamId);

            this.FilterRows(source, args.CurrentTable, template,
                relation.InitiativeParamCollection.FirstOrDefault().BlockId,
                relation.InitiativeParamCollection.FirstOrDefault().ParamId,
                args.CurrentRow);

            return source;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="rows"></param>
        /// <param name="table"></param>
        /// <param name="template"></param>
        /// <param name="filterBockId"></param>
        /// <param name="filterParamId"></param>
        private void FilterRows(List<CanUseItem> rows, TableParam table,
            TemplateBase template, int filterBockId, int filterParamId, RowItemParam currentRowItem = null)
        {
            if (table == null || table.RowParams == null || !table.RowParams.Any())
            {
                // A missing or empty table excludes nothing.
                return;
            }

            // Only the first row is checked for the filter param id, so every row is expected to
            // share that row's param layout.
            List<ParamBase> currentRow = table.RowParams[0].GetParamList();
            if (currentRow.Any() == false || 
                !currentRow.Exists(p => p.Id == filterParamId))
            {
                return;
            }

            foreach (RowItemParam row in table.RowParams)
            {
                if(currentRowItem != null && row.Equals(currentRowItem))
                {
                    // The row being edited is skipped, so its own value is not removed from its
                    // choices.
                    continue;
                }

                List<ParamBase> paramList = row.GetParamList();

                ParamBase filterParam = paramList.FirstOrDefault(p => p.Id == filterParamId);
                // This compares each candidate's Index string with the row's stored value. For
                // example, rows holding "2" and "5" remove the candidates with Index "2" and "5".
                rows.RemoveAll(r => r.Index.Equals(filterParam.Value));
            }
        }
        #endregion
    }
}
