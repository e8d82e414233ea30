/*
 * Produces the rows for a passive table in a complex link. Related items come from
 * LinkRuleService, and FilterSource removes items already used by the table's other rows.
 * ChangeRowData turns each remaining item into a new row built from the block's template row. Each
 * new row gets the complex rule's type and index values, its first virtual param gets the item's
 * value, and params linked by the rule are copied from the item's source row. SetSameType copies
 * range, dial and UI settings from a source param to a target param.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ComplexRule.Helpers;
using WELRITO.Config;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using CommonBase.BaseColony;
using CommonBase.BaseDefine;
using WELRITO.Data.BinaryProtocol;
using WELRITO.DataManager.EditManager;
using WELRITO.Data.DialService;
using WELRITO.Data;

namespace WELRITO.ComplexRule
{
    public class VirtualComlpexRuleBase : ComlpexRuleBase
    {
        public override LinkProductType GetProdcutType()
        {
            return default(LinkProductType);
        }

        public override int GetLinkType()
        {
            return 7000;
        }

        protected override ICollection<RowItemParam> AppliedPassivityQueryBlockRule(ICollection<ParamBase> initiativeParamBases, ICollection<BlockData> passivityBlockDatas, ComplexLink relation,
          QueryTableDataArgs args, TemplateBase template = null)
        {
            // Stays null when a current row is given, so that path returns null; the service sets
            // the related rows itself, using FilterSource as the filter.
            List<RowItemParam> relatedRows = null;
            if (args.CurrentRow != null)
            {
                LinkRuleService.Instance.SetRelateRowsWithFilter(template, relation, args, FilterSource);
            }
            else
            {
                var templateRow = GetTemplateRow(args.GetBlockId(), template);
                var sourceRows = LinkRuleService.Instance.QueryRelatedRows(template, args.CurrentTable, templateRow);
                var fSource = FilterSource(template, relation, args, sourceRows);
                relatedRows = ChangeRowData(args, fSource, template, relation);
            }
            return relatedRows;
        }

        /// <summary>
        /// Basic and Table blocks use Table.DataTemplate and Table2d blocks use
        /// Table2D.DataTemplate; any other block type yields null.
        /// </summary>
        protected RowItemParam GetTemplateRow(int blockId, TemplateBase template)
        {
            RowItemParam templateRow = null;
            var block = BlockDataFactory.Instance.FindBlockData(blockId, template, false);
            switch (block.BlockType)
            {
                case global::DBService.Common.EnumsDefine.BlockType.Basic:
                case global::DBService.Common.EnumsDefine.BlockType.Table:
                    templateRow = block.Table.DataTemplate;
                    break;
                case global::DBService.Common.EnumsDefine.BlockType.Table2d:
                    templateRow = block.Table2D.DataTemplate;
                    break;
            }
            return templateRow;
        }

        protected virtual List<CanUseItem> FilterSource(TemplateBase template, ComplexLink relation, QueryTableDataArgs args, List<CanUseItem> source)
        {
            var currentTable = args.CurrentTable;
            var row = args.CurrentRow;
            // Every row already in the table counts as used, except the row being edited; with no
            // current row, all rows count.
            var relatedRows = currentTable.RowParams.ToList();
            if (row != null)
            {
                relatedRows = currentTable.RowParams.Except(new List<RowItemParam>() { row }).ToList();
            }
            // Takes the first virtual param of each used row, whose TypePb and IndexPb record
            // which item that row already holds.
            var usedRelatedRows = relatedRows.Select(x => x.GetVirtualParamList().FirstOrDefault());
            if (source != null && source.Any())
            {
                // An item is dropped when a used row has the same index and either the same type
                // or no TypePb. For example, a row holding type 1, index 2 removes item (1,2) but
                // keeps (1,3); with TypePb null it removes index 2 of every type. A row without
                // IndexPb removes nothing.
                source = source.Where(x => !usedRelatedRows.Any(p => (p.TypePb == null || (p.TypePb != null && p.TypePb.Value == x.Type)) && (p.IndexPb != null && p.IndexPb.Value == x.Index))).ToList();
                return source;
            }
            return source;
        }

        protected virtual List<RowItemParam> ChangeRowData(QueryTableDataArgs args, List<CanUseItem> sourceRows,
          TemplateBase template, ComplexLink relation)
        {
            var list = new List<RowItemParam>();
            // An empty list is returned when the block has no complex rule or no template row, so
            // no candidate rows appear.
            var complexRule = ComplexRelateAdapter.Instance.GetComplexRule(args.GetBlockId());
            if (complexRule == null)
            {
                return list;
            }
            var templateRow = GetTemplateRow(args.GetBlockId(), template);
            if (templateRow == null)
            {
                return list;
            }
            foreach (var row in sourceRows)
            {
                // Each candidate gets a fresh row built from the template row and owned by the
                // same block.
                var param = new RowItemParam(args.GetBlockId(), templateRow);
                //设置类型和值
                var indexParamBase = param.GetParamByParamId(complexRule.IndexParamId);
                var typeParam = param.GetParamByParamId(complexRule.TypeParamId);
                if (typeParam != null)
                {
                    typeParam.SetRamValue(row.Type, false);
                }
                // When the related row has its own index param, its range, dial and UI settings
                // are copied onto the new index param before the index value is written.
                var pb = LinkRuleHelper.Instance.GetIndexPbOfRelateRow(args.GetBlockId(), row);
                if (pb != null)
                {
                    SetSameType(pb, indexParamBase, template);
                }
                indexParamBase.SetRamValue(row.Index, false);
                //设置虚拟参数
                var virParamList = param.VirtualParams;
                if (virParamList != null)
                {
                    // Only the first virtual param carries the item's value; FilterSource reads
                    // back the same first virtual param.
                    var vr = virParamList.FirstOrDefault();
                    if (vr != null)
                    {
                        vr.Value = row.Value;
                    }
                }
                //设置关系配置的参数
                SetAppendParamsData(complexRule, row.SourceItem, param);
                list.Add(param);
            }
            return list;
        }

        /// <summary>
        /// Does nothing when either row is null, for example when the item has no SourceItem.
        /// </summary>
        private void SetAppendParamsData(WELRITO.Config.ComplexRule complexRule, RowItemParam sourceRow, RowItemParam targetRow)
        {
            if (sourceRow == null || targetRow == null)
            {
                return;
            }
            // Null links, and links whose source or target param is missing on either row, are
            // skipped.
            foreach (var pairParamLink in complexRule.PairParamLinkCollection)
            {
                if (pairParamLink == null)
                {
                    continue;
                }
                var sourceParam = sourceRow.GetParamByParamId(pairParamLink.SourceParamId);
                var targetParam = targetRow.GetParamByParamId(pairParamLink.TargeParamId);
                if (sourceParam != null && targetParam != null)
                {
                    SetSameType(sourceParam, targetParam, null);
                    // Range and display settings are always copied, but the value is copied only
                    // for synchronized links.
                    if (pairParamLink.IsSynchronize)
                    {
                        targetParam.Value = sourceParam.Value;
                    }
                }
            }
        }

        private void SetSameType(ParamBase sourcePb, ParamBase targetPb, TemplateBase template = null)
        {
            if (sourcePb == null || targetPb == null)
            {
                return;
            }
            switch (targetPb.Id)
            {
                // This target id is forced to an enum list with no dial rule and IndexToValue ids,
                // and it takes only the source's range.
                case 3295:
                    targetPb.DialRuleType = DialRuleType.None;
                    if (sourcePb.CollectionRange != null)
                    {
                        targetPb.SetRange(sourcePb.CollectionRange.Values, true);
                    }
                    targetPb.SetUiType(ParamUiType.EnumList);
                    targetPb.DialIdType = DialIdType.IndexToValue;
                    break;
                default:
                    // Other targets copy the source's dial rule, dial id type, range and UI type.
                    targetPb.DialRuleType = sourcePb.DialRuleType;
                    targetPb.DialIdType = sourcePb.DialIdType;
                    if (sourcePb.CollectionRange != null)
                    {
                        targetPb.SetRange(sourcePb.CollectionRange.Values, true);
                    }
                    targetPb.SetUiType(sourcePb.UiType);
                    // A null attach information on the source leaves the target's current value in
                    // place.
                    if (sourcePb.UiAttachInformation != null)
                    {
                        targetPb.UiAttachInformation = sourcePb.UiAttachInformation;
                    }
                    break;
            }
        }
    }
}
