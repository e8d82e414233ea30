/*
 * Base rule for virtual parameters that builds the candidate rows offered when a table is queried.
 * For a query about an existing row, filtering is handed to
 * LinkRuleService.SetRelateRowsWithFilter, with FilterSource as the filter. Otherwise, candidates
 * related to the block's template row are fetched from LinkRuleService and passed through
 * FilterSource. ChangeRowData then turns each remaining candidate into a new row. A new row gets
 * the candidate's type, index, virtual value and paired parameters. SetSameType copies dial
 * settings, range and UI type from a source parameter so that copied values fit the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Config;
using CommonBase.BaseDefine;
using DBService.Common;
using WELRITO.ComplexRule;
namespace WELRITO.ComplexRule
{
    /// <summary>
    /// 虚拟参数的关联基础类
    /// </summary>
    public class VirtualComlpexRuleBase : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return LinkProductType.Code;
        }

        public override int GetLinkType()
        {
            return 7000;
        }

        /// <summary>
        /// Returns null when the query names a current row, because that case is completed inside
        /// the service call, and the built rows otherwise.
        /// </summary>
        protected override ICollection<RowItemParam> AppliedPassivityQueryBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation, QueryTableDataArgs args, TemplateBase template = null)
        {
            List<RowItemParam> result = null;
            if (args.CurrentRow != null)
            {
                LinkRuleService.Instance.SetRelateRowsWithFilter(template, relation, args, FilterSource);
            }
            else
            {
                RowItemParam tempRow = GetTemplateRow(args.GetBlockId(), template);
                List<CanUseItem> valueList = LinkRuleService.Instance.QueryRelatedRows(template, args.CurrentTable, tempRow);
                List<CanUseItem> filterSourceValue = FilterSource(template, relation, args, valueList);
                result = ChangeRowData(args, filterSourceValue, template, relation);
            }
            return result;
        }

        /// <summary>
        /// Picks the row template from Table for both one-dimensional block kinds and from Table2D
        /// for two-dimensional blocks; any other block type gives null.
        /// </summary>
        protected RowItemParam GetTemplateRow(int blockId, TemplateBase template)
        {
            RowItemParam result = null;
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            switch (blockData.BlockType)
            {
                case EnumsDefine.BlockType.OneDimen:
                case EnumsDefine.BlockType.FixedOneDimen:
                    result = blockData.Table.DataTemplate; break;
                case EnumsDefine.BlockType.TwoDimen:
                    result = blockData.Table2D.DataTemplate; break;
                default: break;
            }
            return result;
        }


        /// <summary>
        /// Removes candidates that other rows of the current table already use; the current row is
        /// left out of that set so its own choice stays selectable.
        /// </summary>
        protected virtual List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            TableParam currentTableParam = args.CurrentTable;
            RowItemParam currentRow = args.CurrentRow;

            List<RowItemParam> currenRows = currentTableParam.RowParams.ToList();
            if (currentRow != null)
            {
                currenRows = currentTableParam.RowParams.Except(new List<RowItemParam>() { currentRow }).ToList();
            }
            // Each row is represented by its first virtual parameter, and the query is evaluated
            // again for every candidate tested.
            IEnumerable<VirtualParam> usedRelatedRows = currenRows.Select(x => x.GetVirtualParamList().FirstOrDefault());
            if (source != null && source.Any())
            {
                source = source.Where(x =>
                    {
                        // A candidate is dropped when some row's index matches it and that row
                        // either has no type parameter or has the same type: a row with type A and
                        // index 2 excludes candidate (A, 2) but not (B, 2), while a row without a
                        // type excludes every candidate with index 2.
                        return !usedRelatedRows.Any(p => ((p.TypePb == null) || (p.TypePb != null && p.TypePb.Value == x.Type)) && (p.IndexPb != null && p.IndexPb.Value == x.Index));
                    }).ToList();
                return source;
            }
            // A null or empty source is returned as it came.
            return source;
        }

        /// <summary>
        /// Returns an empty list when the block has no ComplexRule configuration or no template
        /// row, and otherwise one new row per candidate, in source order.
        /// </summary>
        protected virtual List<RowItemParam> ChangeRowData(QueryTableDataArgs args, List<CanUseItem> sourceRows, TemplateBase template, ComplexLink relation)
        {
            List<RowItemParam> result = new List<RowItemParam>();
            // The configuration supplies the ids of the index and type parameters and the pair
            // links used for the extra parameters.
            WELRITO.Config.ComplexRule complexRule = ComplexRelateAdapter.Instance.GetComplexRule(args.GetBlockId());
            if (complexRule == null)
            {
                return result;
            }
            RowItemParam templateRow = GetTemplateRow(args.GetBlockId(), template);
            if (templateRow == null)
            {
                return result;
            }
            foreach (CanUseItem canUseItem in sourceRows)
            {
                // Each candidate gets its own row built from the block's template row.
                RowItemParam targetRow = new RowItemParam(args.GetBlockId(), templateRow);
                ParamBase indexPb = targetRow.GetParamByParamId(complexRule.IndexParamId);
                ParamBase typePb = targetRow.GetParamByParamId(complexRule.TypeParamId);
                if (typePb != null)
                {
                    typePb.SetRamValue(canUseItem.Type, false);
                }
                // The candidate's related-row index parameter lends its range and UI settings to
                // the new index parameter before the value is written.
                ParamBase indexValue = LinkRuleHelper.Instance.GetIndexPbOfRelateRow(args.GetBlockId(), canUseItem);
                if(indexValue != null){
                    SetSameType(indexValue, indexPb, template);
                }
                indexPb.SetRamValue(canUseItem.Index, false);
                List<VirtualParam> tempVirtualParams = targetRow.VirtualParams;
                if (tempVirtualParams != null)
                {
                    // Only the first virtual parameter receives the candidate's value.
                    VirtualParam virtualParam = tempVirtualParams.FirstOrDefault();
                    if (virtualParam != null)
                    {
                        virtualParam.Value = canUseItem.Value;
                    }

                }
                // Extra parameters are copied from the candidate's source row, if it has one.
                SetAppendParamsData(complexRule, canUseItem.SourceItem, targetRow);
                result.Add(targetRow);
            }
            return result;
        }

        //设置额外参数的数据
        private void SetAppendParamsData(WELRITO.Config.ComplexRule complexRule, RowItemParam sourceRow, RowItemParam targetRow)
        {
            if (sourceRow == null || targetRow == null)
            {
                return;
            }
            // For every pair link whose two parameters both exist, the attributes are always
            // copied, but the value only when IsSynchronize is set.
            foreach (var pb in complexRule.PairParamLinkCollection)
            {
                if (pb != null)
                {
                    ParamBase sourcePb = sourceRow.GetParamByParamId(pb.SourceParamId);
                    ParamBase targetPb = targetRow.GetParamByParamId(pb.TargeParamId);
                    if (sourcePb != null && targetPb != null)
                    {
                        SetSameType(sourcePb, targetPb);
                        if (pb.IsSynchronize)
                        {
                            targetPb.Value = sourcePb.Value;
                        }

                    }
                }
            }
        }

        //设置相同的属性
        private void SetSameType(ParamBase sourcePb, ParamBase targetPb, TemplateBase template = null)
        {
            // Any other target copies the dial rule and dial id types unconditionally. It copies
            // the range only when the source has one. It always takes the source's UI type, and
            // takes the attach information only when the source's is non-null.
            if (sourcePb == null || targetPb == null)
            {
                return;
            }
            // Target parameter 3295 gets a fixed setup: no dial rule or dial id type, a string list
            // and the source's range. The source's other attributes are not copied.
            if(targetPb.Id == 3295){
                targetPb.DialRuleType = WELRITO.Data.DialService.DialRuleType.None;
                if(sourcePb.CollectionRange != null){
                    targetPb.SetRange(sourcePb.CollectionRange.Values, true);
                }

                targetPb.SetUiType(ParamUiType.UiStringRangesType);
                targetPb.DialIdType = WELRITO.Data.DialService.DialIdType.None;
                return; 
            }
            // Outside the special id, the target takes the source's dial settings even when they
            // are None.
            targetPb.DialRuleType = sourcePb.DialRuleType;
            targetPb.DialIdType = sourcePb.DialIdType;
           
            if (sourcePb.CollectionRange != null)
            {
                targetPb.SetRange(sourcePb.CollectionRange.Values, true);
            }
            targetPb.SetUiType(sourcePb.UiType);
            if (sourcePb.UiAttachInformation != null)
            {
                // A null source attach value leaves the target's existing one in place.
                targetPb.UiAttachInformation = sourcePb.UiAttachInformation;
            }

        }




    }
}
