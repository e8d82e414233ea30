/*
 * Removes rows from linked blocks when rows of a source block are deleted, following complex link
 * rules. DeleteRelateTableRow collects the deleted rows from the delete arguments. It then walks
 * each rule's related blocks for every passive block that has rules. One-dimensional targets have
 * matching rows removed directly; two-dimensional targets repeat this on each inner table.
 * Matching builds CanUseItem records (type, index, alias value, source row) from the deleted rows
 * and compares them with each row's virtual params, by stored value or, when the index param
 * carries UI attachment data, by UI value. In positional mode (ParamIsID 0), the remaining virtual
 * indexes are shifted down before rows are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.DataManager;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace WELRITO.ComplexRule
{
    public class LinkRuleDeleteRelateHelper
    {
        /// <summary>
        /// Created on first read of Instance and reused afterwards; being public, it can also be
        /// set directly by callers.
        /// </summary>
        public static LinkRuleDeleteRelateHelper _instance;
        public static LinkRuleDeleteRelateHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LinkRuleDeleteRelateHelper();
                }
                return _instance;
            }
        }
        /// <summary>
        /// 根据关联关系，删除关联块
        /// </summary>
        public void DeleteRelateTableRow(TemplateBase template, BaseSourceArgs args, ComplexLink relation)
        {
            // Distinct makes a passive block listed more than once get processed only once; the
            // deleted rows are rebuilt for each id below.
            IEnumerable<int> subBlockIds = relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct();
            foreach (int id in subBlockIds)
            {
                IEnumerable<WELRITO.Config.ComplexRule> complexRules = ComplexRelateAdapter.Instance.GetComplexRules(id);
                // Blocks with no rules are skipped before any rows are collected.
                if (!complexRules.Any()) continue;

                List<RowItemParam> selectRows = new List<RowItemParam>();
                // Only single and batch delete arguments yield rows; any other args type leaves
                // selectRows empty, and DeleteRowsByComplexRule then returns at once.
                if (args is DeleteRowArgs)
                {
                    selectRows = new List<RowItemParam>() { (args as DeleteRowArgs).DeletedRow };
                }
                else if (args is BatchDeleteRowArgs)
                {
                    BatchDeleteRowArgs deleteArgs = args as BatchDeleteRowArgs;
                    TableParam table = deleteArgs.CurrentTable;
                    // continue skips only this passive block when the batch carries no current
                    // table.
                    if (table == null) continue;
                    foreach (int index in deleteArgs.DeletedIndexs)
                    {
                        // DeletedIndexs are positions in the current table's rows; ElementAt
                        // throws if an index lies outside the table.
                        selectRows.Add(table.RowParams.ElementAt(index));
                    }
                }
                DeleteRowsByComplexRules(template, complexRules, selectRows, id);
            }
        }

        /// <summary>
        /// Applies each rule of the block in collection order, all against the same deleted rows.
        /// </summary>
        private void DeleteRowsByComplexRules(TemplateBase template, IEnumerable<WELRITO.Config.ComplexRule> complexRules, List<RowItemParam> selectRows, int blockid)
        {
            // 删除所有和相关块  
            List<CanUseItem> relateDeleteIndexs = new List<CanUseItem>();
            foreach (WELRITO.Config.ComplexRule complexRule in complexRules)
            {
                DeleteRowsByComplexRule(template, complexRule, selectRows);
            }
        }

        private void DeleteRowsByComplexRule(TemplateBase template, WELRITO.Config.ComplexRule complexRule, List<RowItemParam> selectRows)
        {
            List<CanUseItem> relateDeleteIndexs = new List<CanUseItem>();
            // The first deleted row decides which related-block entries apply, so all rows in
            // selectRows are treated as coming from one block.
            RowItemParam selectItemTemplate = selectRows.FirstOrDefault();
            if (selectItemTemplate == null) return;
            List<RelatedBlock> relatedBlocks = complexRule.RelatedBlockCollection.FindAll(x => x.BlockID == selectItemTemplate.BlockID);
            if (relatedBlocks == null || !relatedBlocks.Any()) return;
            // The rows holding the virtual params belong to the rule's own block, found in the
            // template; the related-block entries only describe the source side.
            BlockData relatedBlockTemplate = BlockDataFactory.Instance.FindBlockData(complexRule.BlockID, template, false);
            foreach (RelatedBlock relatedBlock in relatedBlocks)
            {
                // One-dimensional target: the index minimum comes from the index param's Min and
                // stays 0 when the param is absent or Min does not parse, e.g. Min "1" makes
                // positional indexes start at 1.
                if (BlockTypeBase.IsBlockOneDimen((int)relatedBlockTemplate.BlockType))
                {
                    int minIndex = 0;
                    ParamBase paramPb = relatedBlockTemplate.Table.DataTemplate.GetParamByParamId(complexRule.IndexParamId);
                    if (paramPb != null)
                    {
                        int.TryParse(paramPb.Min.ToString(), out minIndex);
                    }
                    List<CanUseItem> dic = GetVirtualInfoByRows(template, relatedBlockTemplate.BlockId, relatedBlock, complexRule.ParamIsID, minIndex, selectRows, complexRule.VirtualParamId);
                    RemoveItemsInTable(template, relatedBlock, relatedBlockTemplate.Table, complexRule.IndexParamId, complexRule.ParamIsID, selectRows, dic, minIndex);
                }
                else if (relatedBlockTemplate.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
                {
                    // For a two-dimensional target, a missing table or index param ends processing
                    // of the whole rule, not just this related block.
                    if (relatedBlockTemplate.Table2D == null) return;
                    Table2dParam table2d = relatedBlockTemplate.Table2D;
                    ParamBase paramPb = table2d.DataTemplate.GetParamByParamId(complexRule.IndexParamId);
                    if (paramPb == null) return;
                    int minIndex = 0;
                    int.TryParse(paramPb.Min.ToString(), out minIndex);
                    RemoveItemsInTable2d(template, relatedBlock, table2d, complexRule.ParamIsID, selectRows, minIndex, complexRule.VirtualParamId, complexRule.IndexParamId);
                }
            }
        }

        /// <summary>
        /// True when at least one virtual param matches a removed item: untyped params match on
        /// index value alone, while typed ones need type and index to match the same item. Null or
        /// empty lists give false.
        /// </summary>
        private bool IsSameTypeAndIndex(List<VirtualParam> virtualParams, List<CanUseItem> removeItems)
        {
            if (virtualParams == null || !virtualParams.Any() || removeItems == null || !removeItems.Any()) return false;
            IEnumerable<string> indexs = removeItems.Select(x => x.Index);
            IEnumerable<VirtualParam> matchVirtuals = virtualParams.Where(x => (x.TypePb == null && indexs.Contains(x.IndexPb.Value)) || (x.TypePb != null && removeItems.Any(removeItem => IsSameTypeAndIndex(x, removeItem))));
            return matchVirtuals.Any();
        }

        private bool IsSameTypeAndIndex(VirtualParam virtualParam, CanUseItem removeItem)
        {
            return virtualParam.TypePb.Value == removeItem.Type && virtualParam.IndexPb.Value == removeItem.Index;
        }

        private void RemoveItemsInTable2d(TemplateBase template, RelatedBlock relatedBlock, Table2dParam table2d, int ParamIsID, List<RowItemParam> selectRows, int minIndex, int virtualParamId, int IndexParamId)
        {
            // The items are built once from the related block and reused for every inner table of
            // the 2D block; with no items there is nothing to remove.
            List<CanUseItem> dic = GetVirtualInfoByRows(template, table2d.BlockID, relatedBlock, ParamIsID, minIndex, selectRows, virtualParamId);
            if (!dic.Any()) return;
            foreach (TableParam table in table2d.TableParams)
            {
                RemoveItemsInTable(template, relatedBlock, table, IndexParamId, ParamIsID, selectRows, dic, minIndex);
            }
        }

        /// <summary>
        /// Selects the rows to remove, renumbers positional indexes if needed, then deletes rows
        /// while holding the table at its minimum row count.
        /// </summary>
        private void RemoveItemsInTable(TemplateBase template, RelatedBlock relatedBlock, TableParam table, int IndexParamId, int ParamIsID, List<RowItemParam> selectRows, List<CanUseItem> dic, int minIndex)
        {
            CanUseItem selectItemTemplate = dic.FirstOrDefault();
            IEnumerable<string> existIdAccordingTable = dic.Select(x => x.Index);
            List<RowItemParam> removeRows = null;
            // If any row's index param has UI attachment data, matching for the whole table
            // switches to UI values.
            if (table.RowParams.Any(x => x.GetParamByParamId(IndexParamId).UiAttachInformation != null))
            {
                removeRows = FindDeleteRowsAccordingUi(table.RowParams, dic, IndexParamId, relatedBlock);
            }
            else
            {
                removeRows = table.RowParams.Where(x => x.VirtualParams.Any() && IsSameTypeAndIndex(x.VirtualParams, dic)).ToList();
            }

            int removeCount = removeRows.Count;
            // hasMin is true when removing every matched row would take the table below its
            // minimum row count, e.g. 3 rows, all 3 matched, minimum 2 gives 0 < 2.
            bool hasMin = table.Count - removeCount < table.GetMinRowCount();
            int minCount = table.GetMinRowCount();
            // Renumbering runs before removal and touches all rows, including those about to go;
            // indexes equal to a removed index are left unchanged.
            if (ParamIsID == 0)
            {
                SetIndexDown(table, dic);
            }
            for (int i = 0; i < removeCount; i++)
            {
                RowItemParam row = removeRows.ElementAt(i);
                // When hasMin, the row at position removeCount - minCount is kept and gets a new
                // index instead of being removed. With 3 matched and minimum 2, the row at i = 1
                // stays while rows 0 and 2 are removed.
                if (hasMin && i == removeCount - minCount)
                {
                    List<VirtualParam> virtuals = row.VirtualParams;
                    // dic is non-empty whenever a row matched, so selectItemTemplate is set here;
                    // only the virtual param whose Id is the rule's virtual param id is rewritten,
                    // and a kept row without one is left unchanged.
                    VirtualParam currentVirtualPb = virtuals.FirstOrDefault(x => x.Id == selectItemTemplate.Id);
                    if (currentVirtualPb != null)
                    {
                        string indexValue = GetRowIndexValue(template, relatedBlock, ParamIsID, minIndex, i, selectRows, table);
                        currentVirtualPb.IndexPb.Value = indexValue;
                    }
                }
                else
                {
                    // The loop runs over the removeRows list rather than RowParams, so removing
                    // here does not disturb the iteration.
                    table.RowParams.Remove(row);
                }
            }
        }

        private List<RowItemParam> FindDeleteRowsAccordingUi(System.Collections.ObjectModel.ObservableCollection<RowItemParam> AllRows, List<CanUseItem> removedItems, int IndexParamId, RelatedBlock relatedBlock)
        {
            IEnumerable<RowItemParam> removeRows = AllRows.Where(x =>
                x.VirtualParams.Any() && IsSameTypeAndUiIndex(x.VirtualParams, removedItems, relatedBlock)
            );
            return removeRows.ToList();
        }

        /// <summary>
        /// UI variant of the index match: each removed item is compared by the UI value of its
        /// source row's param named by the related block's IndexParamId, against the virtual
        /// index's UiValue.
        /// </summary>
        private bool IsSameTypeAndUiIndex(List<VirtualParam> virtualParams, List<CanUseItem> removeItems, RelatedBlock relatedBlock)
        {
            if (virtualParams == null || !virtualParams.Any() || removeItems == null || !removeItems.Any()) return false;
            int sourceId = relatedBlock.IndexParamId;
            IEnumerable<string> UiValues = removeItems.Select(x => x.SourceItem.GetParamByParamId(sourceId).UiValue);
            IEnumerable<VirtualParam> matchVirtuals = virtualParams.Where(x => (x.TypePb == null && UiValues.Contains(x.IndexPb.UiValue)) || (x.TypePb != null && removeItems.Any(removeItem => IsSameTypeAndUiIndex(x, removeItem, sourceId))));
            return matchVirtuals.Any();
        }

        private bool IsSameTypeAndUiIndex(VirtualParam virtualParam, CanUseItem removeItem, int sourceId)
        {
            return virtualParam.TypePb.Value == removeItem.Type && virtualParam.IndexPb.UiValue == removeItem.SourceItem.GetParamByParamId(sourceId).UiValue;
        }

        /// <summary>
        /// Computes the new index for a kept row, starting from minIndex. Positional mode adds an
        /// offset, while ID mode copies the index value of a related-block row that survives the
        /// deletion.
        /// </summary>
        private string GetRowIndexValue(TemplateBase template, RelatedBlock relatedBlock, int ParamIsID, int minIndex, int rowIndex, List<RowItemParam> selectRows, TableParam table)
        {
            string result = minIndex.ToString();
            if (ParamIsID == 0)
            {
                // For related block 1 with target table block 7, the offset is the position of the
                // first surviving row whose param 4019 has value "0". If no row matches, IndexOf
                // gives -1 and the result is minIndex - 1.
                if (relatedBlock.BlockID == 1 && table.BlockID == 7)
                {
                    BlockData relatedBlockTemplate = BlockDataFactory.Instance.FindBlockData(relatedBlock.BlockID, template, false);
                    List<RowItemParam> canUseRowParams = relatedBlockTemplate.Table.RowParams.ToList();
                    foreach (RowItemParam selectedRow in selectRows)
                    {
                        canUseRowParams.Remove(selectedRow);
                    }
                    RowItemParam row = canUseRowParams.FirstOrDefault(x => x.GetParamByParamId(4019).Value == "0");
                    int realRowindex = canUseRowParams.IndexOf(row);
                    result = (minIndex + realRowindex).ToString();
                    return result;
                }
                // Otherwise the offset is the kept row's loop position, e.g. minIndex 1 and
                // rowIndex 2 give "3".
                result = (minIndex + rowIndex).ToString();
            }
            else if (ParamIsID == 1)
            {
                BlockData relatedBlockTemplate = BlockDataFactory.Instance.FindBlockData(relatedBlock.BlockID, template, false);
                if (BlockTypeBase.IsBlockOneDimen((int)relatedBlockTemplate.BlockType))
                {
                    // ID mode takes the row at position rowIndex among the related block's rows
                    // left after the deleted ones are excluded; an out-of-range position or a
                    // missing param falls back to minIndex.
                    List<RowItemParam> canUseRowParams = relatedBlockTemplate.Table.RowParams.ToList().Except(selectRows).ToList();
                    if (canUseRowParams.Count < rowIndex + 1)
                    {
                        return result;
                    }
                    RowItemParam row = canUseRowParams[rowIndex];
                    if (row == null) return result;
                    ParamBase indexParam = row.GetParamByParamId(relatedBlock.IndexParamId);
                    if (indexParam == null) return result;
                    result = indexParam.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Shifts each virtual index down by the number of removed items with a smaller index,
        /// counting only same-type items when the virtual is typed. Example: with removed indexes 2
        /// and 4, index 5 becomes 3 and index 3 becomes 2. Values 65535 and 65534 are skipped, as
        /// are virtuals whose type is not among the removed types and those equal to a removed
        /// index.
        /// </summary>
        private void SetIndexDown(TableParam table, List<CanUseItem> dic)
        {
            IEnumerable<VirtualParam> virtuals = table.RowParams.SelectMany(x => x.VirtualParams);
            IEnumerable<string> types = dic.Select(x => x.Type);
            // virtuals is a lazy query that Count and ElementAt re-run on every pass; its contents
            // stay stable because only IndexPb values change. int.Parse throws if an index value
            // is not an integer.
            for (int i = 0; i < virtuals.Count(); i++)
            {
                VirtualParam currentVirtual = virtuals.ElementAt(i);
                if (currentVirtual == null || currentVirtual.IndexPb.Value == "65535" || currentVirtual.IndexPb.Value == "65534") continue;
                if (currentVirtual.TypePb != null && !types.Contains(currentVirtual.TypePb.Value)) continue;
                if (dic.Any(x => currentVirtual.IndexPb.Value == x.Index)) continue;
                int count = dic.Count(x => int.Parse(currentVirtual.IndexPb.Value) > int.Parse(x.Index) && (currentVirtual.TypePb == null || currentVirtual.TypePb.Value == x.Type));
                int index = int.Parse(currentVirtual.IndexPb.Value);
                index -= count;
                currentVirtual.IndexPb.Value = index.ToString();
            }
        }

        /// <summary>
        /// Builds one CanUseItem per deleted row, in the order the rows appear in the related
        /// block's table. In ID mode Index is the row's index param value (minIndex if the param is
        /// missing); otherwise it is minIndex plus the row position, e.g. minIndex 1 at position 2
        /// gives "3".
        /// </summary>
        private List<CanUseItem> GetVirtualInfoByRows(TemplateBase template, int virtualBlockId, RelatedBlock relatedBlock, int paramIsID, int minIndex, List<RowItemParam> selectRows, int virtualParamId)
        {
            List<CanUseItem> temp = new List<CanUseItem>();
            TableParam relatedBlockTable = TemplateHelper.Instance.GetTable(template, relatedBlock.BlockID);
            if (relatedBlockTable == null || relatedBlockTable.RowParams == null || !relatedBlockTable.RowParams.Any()) return temp;
            for (int index = 0; index < relatedBlockTable.RowParams.Count; index++)
            {
                RowItemParam row = relatedBlockTable.RowParams[index];
                // Rows are matched by reference against selectRows, so only deleted rows still
                // present in this table produce items.
                if (selectRows.Contains(row))
                {
                    ParamBase type = row.GetParamByParamId(relatedBlock.TypeParamId);
                    ParamBase value = row.GetParamByParamId(relatedBlock.AliasParamId);
                    ParamBase indexParam = row.GetParamByParamId(relatedBlock.IndexParamId);
                    int tempMinIndex = minIndex;
                    string indexString = tempMinIndex.ToString();
                    if (paramIsID == 1)
                    {
                        if (indexParam != null)
                        {
                            indexString = indexParam.Value;
                        }
                    }
                    else
                    {
                        tempMinIndex += index;
                        indexString = tempMinIndex.ToString();
                    }
                    CanUseItem item = new CanUseItem();
                    item.Index = indexString;
                    // Type falls back from the row's type param to the related block's TypeValue,
                    // then to "0".
                    if (type != null)
                        item.Type = type.Value;
                    else if (relatedBlock.TypeValue != null)
                    {
                        item.Type = relatedBlock.TypeValue;
                    }
                    else
                    {
                        item.Type = "0";
                    }
                    item.SourceItem = row;
                    if (value != null)
                        item.Value = value.UiValue;
                    // Each item carries the rule's virtual param id, which later picks the virtual
                    // param to rewrite on a kept row.
                    item.Id = virtualParamId;
                    temp.Add(item);
                }
            }
            return temp;
        }
    }
}
