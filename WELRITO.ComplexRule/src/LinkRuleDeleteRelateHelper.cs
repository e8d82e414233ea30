/*
 * Removes rows from linked (passive) tables when rows are deleted from a table they are linked to,
 * and renumbers the linked rows that remain. DeleteRelateTableRow collects the deleted rows from
 * the delete arguments and looks up the link rules for each passive block. For each rule it turns
 * the deleted rows into CanUseItem records (type, index, source row) with GetVirtualInfoByRows. It
 * then deletes the linked rows whose virtual parameters point at those records, in a
 * one-dimensional table or in each sub-table of a two-dimensional one. When the index is
 * positional, SetIndexDown shifts the remaining indexes down before the rows are removed.
 */
using CommonBase.BaseDefine;
using static DBService.Common.EnumsDefine;
using WELRITO.Config;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class LinkRuleDeleteRelateHelper
    {
        /// <summary>
        /// Shared instance, created by the Instance getter on first access.
        /// </summary>
        public static LinkRuleDeleteRelateHelper _instance = null;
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
        /// Entry point after a row delete: for each distinct passive block of the link, the
        /// affected rows are gathered once per block and handed to every link rule of that block.
        /// </summary>
        public void DeleteRelateTableRow(TemplateBase template, BaseSourceArgs args, ComplexLink relation)
        {
            List<int> blockIds = relation.PassivityBlockCollection.Select(x => x.BlockId).Distinct().ToList();
            foreach (int blockid in blockIds)
            {
                // Blocks without link rules are skipped, so no rows are gathered for them.
                IEnumerable<Config.ComplexRule> complexRules = ComplexRelateAdapter.Instance.GetComplexRules(blockid);
                if (complexRules.Any())
                {
                    List<RowItemParam> selectRows = new List<RowItemParam>();
                    // Argument types other than these two leave selectRows empty, and
                    // DeleteRowsByComplexRule then returns without changing anything.
                    if (args is DeleteRowArgs)
                    {
                        selectRows = new List<RowItemParam>() { (args as DeleteRowArgs).DeletedRow };
                    }
                    else if (args is BatchDeleteRowArgs)
                    {
                        BatchDeleteRowArgs batchDeleteRowArgs = args as BatchDeleteRowArgs;
                        TableParam table = batchDeleteRowArgs.CurrentTable;
                        if (table == null)
                        {
                            // Without a current table the batch indexes cannot be resolved, so
                            // this passive block is skipped and the loop moves on to the next one.
                            continue;
                        }
                        foreach (int index in batchDeleteRowArgs.DeletedIndexs)
                        {
                            // DeletedIndexs are positions in the current table's RowParams, read
                            // before the rows themselves are removed.
                            selectRows.Add(table.RowParams.ElementAt(index));
                        }
                    }

                    DeleteRowsByComplexRules(template, complexRules, selectRows, blockid);
                }
            }
        }

        /// <summary>
        /// 根据联动规则删除对应的被联动表格中的内容
        /// </summary>
        /// <param name="template"></param>
        /// <param name="complexRules"></param>
        /// <param name="selectRows"></param>
        /// <param name="blockid"></param>
        private void DeleteRowsByComplexRules(TemplateBase template, IEnumerable<Config.ComplexRule> complexRules, List<RowItemParam> selectRows, int blockid)
        {
            // Each rule is applied on its own against the same selected rows.
            List<CanUseItem> templateInfo = new List<CanUseItem>();
            foreach (Config.ComplexRule cr in complexRules)
            {
                DeleteRowsByComplexRule(template, cr, selectRows);
            }
        }

        /// <summary>
        /// 根据联动规则删除被联动表格内容
        /// </summary>
        /// <param name="template"></param>
        /// <param name="complexRule"></param>
        /// <param name="selectRows">选中的行</param>
        private void DeleteRowsByComplexRule(TemplateBase template, Config.ComplexRule complexRule, List<RowItemParam> selectRows)
        {
            List<CanUseItem> canUseItems = new List<CanUseItem>();
            // The first selected row's BlockID decides which related-block entries of the rule
            // apply, so all selected rows are taken to come from one block.
            RowItemParam selectItemTemplate = selectRows.FirstOrDefault();
            if (selectItemTemplate == null)
            {
                return;
            }
            List<RelatedBlock> relateBlocks = complexRule.RelatedBlockCollection.FindAll(x => x.BlockID == selectItemTemplate.BlockID);
            if (relateBlocks == null || !relateBlocks.Any())
            {
                return;
            }

            //查找指定编号的被关联块
            BlockData bd = BlockDataFactory.Instance.FindBlockData(complexRule.BlockID, template, false);

            foreach (RelatedBlock rBlock in relateBlocks)
            {
                // One-dimensional blocks use their single Table; a two-dimensional block is
                // handled across every sub-table of Table2D.
                if (BlockTypeBase.IsBlockOneDimen((int)bd.BlockType))
                {
                    int minIndex = 0;
                    ParamBase min = bd.Table.DataTemplate.GetParamByParamId(complexRule.IndexParamId);
                    if (min != null)
                    {
                        // minIndex stays 0 when the index parameter is missing or its Min does not
                        // parse as an int.
                        int.TryParse(min.Min.ToString(), out minIndex);
                    }
                    // The removed indexes are built from the index parameter's min value, as the
                    // two-dimensional case and the renumbering of a kept row do.
                    List<CanUseItem> virtualInfo = GetVirtualInfoByRows(template, bd.BlockId, rBlock, complexRule.ParamIsID, minIndex, selectRows, complexRule.VirtualParamId);
                    RemoveItemsInTable(template, rBlock, bd.Table, complexRule.IndexParamId, complexRule.ParamIsID, selectRows, virtualInfo, minIndex);
                }
                else if (bd.BlockType == DBService.Common.EnumsDefine.BlockType.TwoDimen)
                {
                    if (bd.Table2D == null)
                    {
                        // Unlike the one-dimensional branch, a missing Table2D or index parameter
                        // returns from the whole method, so any remaining related-block entries
                        // are not processed.
                        return;
                    }
                    Table2dParam table2d = bd.Table2D;
                    ParamBase min = table2d.DataTemplate.GetParamByParamId(complexRule.IndexParamId);
                    if (min == null)
                    {
                        return;
                    }
                    int minIndex;
                    // A Min that does not parse leaves minIndex at 0.
                    int.TryParse(min.Min.ToString(), out minIndex);
                    RemoveItemsInTable2d(template, rBlock, table2d, complexRule.ParamIsID, selectRows, minIndex, complexRule.VirtualParamId, complexRule.IndexParamId);
                }
            }
        }

        /// <summary>
        /// True when at least one virtual parameter of a row points at a removed item. An untyped
        /// parameter matches on index alone; a typed one needs the same type and index in one
        /// removed item. Example: removed {Type "2", Index "3"} matches a parameter with no type
        /// and index "3", but not one with type "1" and index "3". Empty or null input gives false.
        /// </summary>
        private bool IsSameTypeAndIndex(List<VirtualParam> virtualParams, List<CanUseItem> removeItems)
        {
            if (virtualParams == null || !virtualParams.Any() || removeItems == null || !removeItems.Any())
            {
                return false;
            }
            IEnumerable<string> indexs = removeItems.Select(x => x.Index);
            return virtualParams.Where(x => (x.TypePb == null && indexs.Contains(x.IndexPb.Value))
                || (x.TypePb != null && removeItems.Any(removeItem => IsSameTypeAndIndex(x, removeItem)))).Any();
        }

        private bool IsSameTypeAndIndex(VirtualParam virtualParam, CanUseItem removeItem)
        {
            return (virtualParam.TypePb.Value) == removeItem.Type && (virtualParam.IndexPb.Value) == removeItem.Index;
        }

        /// <summary>
        /// The removed items are built once from the related table, and then the same deletion is
        /// run in each sub-table of the two-dimensional table.
        /// </summary>
        private void RemoveItemsInTable2d(TemplateBase template, RelatedBlock relatedBlock, Table2dParam table2d, int ParamIsID, List<RowItemParam> selectRows, int minIndex, int virtualParamId, int IndexParamId)
        {
            List<CanUseItem> virtualInfo = GetVirtualInfoByRows(template, table2d.BlockID, relatedBlock, ParamIsID, minIndex, selectRows, virtualParamId);
            // Nothing selected in the related table matched, so no sub-table is touched.
            if (!virtualInfo.Any())
            {
                return;
            }
            foreach (TableParam table in table2d.TableParams)
            {
                RemoveItemsInTable(template, relatedBlock, table, IndexParamId, ParamIsID, selectRows, virtualInfo, minIndex);
            }
        }
        /// <summary>
        /// 删除选择的行，并且调整其他行的关联参数
        /// </summary>
        /// <param name="relatedBlock">关联块关系</param>
        /// <param name="ParamIsID">序号是参数的编号还是参数的位置信息</param>
        /// <param name="selectRows">单击选择行的数据</param>
        /// <param name="dic">所有满足条件的关联参数值</param>
        private void RemoveItemsInTable(TemplateBase template, RelatedBlock relatedBlock, TableParam table, int IndexParamId, int ParamIsID, List<RowItemParam> selectRows, List<CanUseItem> dic, int minIndex)
        {
            // Only the Id of the first item is used later, to find the virtual parameter that gets
            // renumbered on a kept row.
            CanUseItem selectItemTemplate = dic.FirstOrDefault();
            List<string> removeIndexs = dic.Select(x => x.Index).ToList();
            List<RowItemParam> allRowsToDelete = null;
            // If any row's index parameter carries UI attach information, rows are matched by the
            // displayed UiValue instead of the stored Value.
            if (table.RowParams.Any(x => x.GetParamByParamId(IndexParamId).UiAttachInformation != null))
            {
                allRowsToDelete = FindDeleteRowsAccordingUi(table.RowParams, dic, IndexParamId, relatedBlock);
            }
            else
            {
                allRowsToDelete = table.RowParams.Where(x => x.VirtualParams.Any() && IsSameTypeAndIndex(x.VirtualParams, dic)).ToList();
            }
            int deleteRowCount = allRowsToDelete.Count();
            // When the deletion would leave fewer rows than the table minimum, at most one of the
            // matched rows is kept and renumbered instead of removed.
            bool isBelowMinCount = (table.Count - deleteRowCount) < table.GetMinRowCount();
            int minCount = table.GetMinRowCount();

            // With positional indexes, the indexes of surviving rows are shifted down first, while
            // the removed items still describe the old numbering.
            if (ParamIsID == 0)
            {
                SetIndexDown(table, dic);
            }
            // allRowsToDelete is a separate list, so removing rows from table.RowParams inside the
            // loop does not shift the positions walked here.
            for (int i = 0; i < deleteRowCount; i++)
            {
                RowItemParam dRow = allRowsToDelete.ElementAt(i);
                // Only the row at position deleteRowCount - minCount is kept. Example: 3 matched
                // rows, a 3-row table and minimum 1 gives 0 < 1, so rows 0 and 1 are removed and
                // row 2 is kept. If the minimum exceeds the matched count, the position is
                // negative and every matched row is removed.
                if (isBelowMinCount && i == deleteRowCount - minCount)
                {
                    //修改序号值
                    VirtualParam indexValue = dRow.VirtualParams.FirstOrDefault(x => x.Id == selectItemTemplate.Id);
                    if (indexValue != null)
                    {
                        string indexText = "1";
                        // For S35 models, a kept row in block 7 that is linked from block 1 or 4
                        // gets its index from the S35-specific lookup.
                        if(ModelNumberHelper.IsS35(template.ModelNumber) && (relatedBlock.BlockID == 1 || relatedBlock.BlockID == 4) 
                            && table.BlockID == 7)
                        {
                            indexText = GetS35RowIndexValue(template, selectRows, relatedBlock.BlockID);
                        }
                        else
                        {
                            indexText = GetRowIndexValue(template, relatedBlock, ParamIsID, minIndex, i, selectRows, table);
                        }
                        // Only the index of the kept row's virtual parameter changes; the row
                        // stays in the table.
                        indexValue.IndexPb.Value = indexText;
                    }
                }
                else
                {
                    //所有选中行都会被删除（dic是选中单击选中行的关联参数）
                    table.RowParams.Remove(dRow);
                }
            }
        }

        /// <summary>
        /// Collects the rows that have at least one virtual parameter pointing at a removed item,
        /// compared by UiValue.
        /// </summary>
        private List<RowItemParam> FindDeleteRowsAccordingUi(ObservableCollection<RowItemParam> AllRows, List<CanUseItem> removedItems, int IndexParamId, RelatedBlock relatedBlock)
        {
            List<RowItemParam> res = AllRows.Where(x => 
                x.VirtualParams.Any()
                && IsSameTypeAndUiIndex(x.VirtualParams, removedItems, relatedBlock)
            ).ToList();
            return res;
        }

        /// <summary>
        /// UiValue version of IsSameTypeAndIndex: the removed item's UiValue is read from its
        /// source row's parameter with the related block's IndexParamId. An untyped virtual
        /// parameter matches on that value alone; a typed one must also match the item's Type.
        /// Empty or null input gives false.
        /// </summary>
        private bool IsSameTypeAndUiIndex(List<VirtualParam> virtualParams, List<CanUseItem> removeItems, RelatedBlock relatedBlock)
        {
            if (virtualParams == null || !virtualParams.Any() || removeItems == null || !removeItems.Any())
            {
                return false;
            }
            int sourceId = relatedBlock.IndexParamId;
            IEnumerable<string> UiValues = removeItems.Select(x =>
            {
                return x.SourceItem.GetParamByParamId(sourceId).UiValue;
            });
            return virtualParams.Where(x =>
            {
                string UiValueVitual = x.IndexPb.UiValue;
                return (x.TypePb == null && UiValues.Contains(UiValueVitual))
                || (x.TypePb != null && removeItems.Any(removeItem => IsSameTypeAndUiIndex(x, removeItem, sourceId)));
            }).Any();
        }

        private bool IsSameTypeAndUiIndex(VirtualParam virtualParam, CanUseItem removeItem, int sourceId)
        {
            // Compares the type and the displayed index against a single removed item.
            return (virtualParam.TypePb.Value) == removeItem.Type && (virtualParam.IndexPb.UiValue) == removeItem.SourceItem.GetParamByParamId(sourceId).UiValue;
        }

        /// <summary>
        /// 获取行的序号的值
        /// </summary>
        /// <param name="relatedBlock"></param>
        /// <param name="ParamIsID"></param>
        /// <param name="minIndex"></param>
        /// <param name="rowIndex"></param>
        /// <param name="selectRows"></param>
        /// <returns></returns>
        private string GetRowIndexValue(TemplateBase template, RelatedBlock relatedBlock, int ParamIsID, int minIndex, int rowIndex, List<RowItemParam> selectRows, TableParam table)
        {
            // minIndex is the fallback result for every path that does not find a better value.
            string indexValue = minIndex.ToString();
            // Positional indexes always give minIndex, whether or not the related block is 1 or 4.
            if (ParamIsID == 0)
            {
                if (relatedBlock.BlockID == 1 || relatedBlock.BlockID == 4)
                {
                    int blockID = table.BlockID;
                    return indexValue;
                }
            }
            else if (ParamIsID == 1)
            {
                BlockData relatedBlockData = BlockDataFactory.Instance.FindBlockData(relatedBlock.BlockID, template, false);
                if (BlockTypeBase.IsBlockOneDimen((int)relatedBlockData.BlockType))
                {
                    // The replacement index is taken from the rowIndex-th row left in the related
                    // table after the selection is removed. Example: related rows A, B, C with B
                    // selected and rowIndex 1 give the index value of C.
                    List<RowItemParam> remainRows = relatedBlockData.Table.RowParams.Except(selectRows).ToList();
                    // Too few remaining rows, a null row or a missing index parameter all fall
                    // back to minIndex.
                    if (remainRows.Count < rowIndex + 1)
                    {
                        return indexValue;
                    }
                    RowItemParam remainRow = remainRows[rowIndex];
                    if (remainRow == null)
                    {
                        return indexValue;
                    }
                    ParamBase pb = remainRow.GetParamByParamId(relatedBlock.IndexParamId);
                    if (pb == null)
                    {
                        return indexValue;
                    }
                    indexValue = pb.Value;
                }
            }
            return indexValue;
        }

        /// <summary>
        /// Index for a kept row in block 7 of an S35 model, as a 1-based position among the related
        /// block's rows that survive the deletion. It gives "1" for other models or when any step
        /// throws.
        /// </summary>
        private string GetS35RowIndexValue(TemplateBase template, List<RowItemParam> selectRows, int blockID)
        {
            string res = "1";
            try
            {
                BlockData relatedBlockData = BlockDataFactory.Instance.FindBlockData(blockID, template, false);
                TableParam table = relatedBlockData.Table;
                // Block 1 uses offset 80 and zone type "0"; any other block uses 40 and "1".
                int fitRowIndex = blockID == 1 ? 80 : 40;
                List<RowItemParam> remainRows = table.RowParams.Except(selectRows).ToList();
                string zoneType = blockID == 1 ? "0" : "1";
                if(ModelNumberHelper.IsS35B3(template.ModelNumber))
                {
                    // Position of the remaining row at offset fitRowIndex. If there are no more
                    // remaining rows than the offset, FirstOrDefault yields null, IndexOf gives
                    // -1, and the result is "0".
                    res = (remainRows.IndexOf(remainRows.Skip(fitRowIndex).FirstOrDefault()) + 1).ToString();
                }
                else if(ModelNumberHelper.IsS35CustomMN(template.ModelNumber))//七国定制机型
                {
                    List<string> deleteIndexs = new List<string>();
                    // Visible sub-tables of block 7 whose attached parameter 6908 equals the zone
                    // type supply the indexes already in use.
                    List<TableParam> sameZoneTypeTables = (BlockDataFactory.Instance.FindBlockData(7, template, false).Table2D.TableParams.Where(x => x.AttachedData.First(m => m.Id == 6908).Value == zoneType && x.Visiable)).ToList();
                    // Selected rows contribute their 1-based positions in the related table, so
                    // they count as used too.
                    selectRows.ForEach(x => deleteIndexs.Add((table.RowParams.IndexOf(x) + 1).ToString()));
                    IEnumerable<string> usedIndexs = sameZoneTypeTables.SelectMany(x => x.RowParams).Select(x => x.GetParamByParamId(135).Value).Union(deleteIndexs);
                    IEnumerable<string> unUsedIndexs = table.RowParams.Select(x => (table.RowParams.IndexOf(x) + 1).ToString()).Where(x => !usedIndexs.Contains(x));
                    // The first position not yet used is mapped back to its row, and that row's
                    // 1-based position among the remaining rows is returned. If no position is
                    // free, First throws and the catch returns "1".
                    res = (remainRows.IndexOf(table.RowParams[Convert.ToInt32(unUsedIndexs.First()) - 1]) + 1).ToString();
                }
            }
            catch (Exception exception)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("GetS35RowIndexValue: " + exception.Message);
                return res;
            }
            return res;
        }
        /// <summary>
        /// 选中的行删除后，未删除的行的序号值同步变化
        /// </summary>
        /// <param name="table"></param>
        /// <param name="dic"></param>
        private void SetIndexDown(TableParam table, List<CanUseItem> dic)
        {
            // Renumbers the virtual indexes of surviving rows by subtracting the number of removed
            // items with a lower index. Example: with removed indexes 2 and 4, a parameter at 5
            // becomes 3 and one at 3 becomes 2.
            IEnumerable<VirtualParam> allVirtual = table.RowParams.SelectMany(x => x.VirtualParams);
            IEnumerable<string> removedTypes = dic.Select(x => x.Type);
            for (int i = 0; i < allVirtual.Count(); i++)
            {
                VirtualParam currentVirtual = allVirtual.ElementAt(i);
                // Parameters with index "65535" or "65534" are never shifted.
                if (currentVirtual == null || currentVirtual.IndexPb.Value == "65535" || currentVirtual.IndexPb.Value == "65534")
                {
                    continue;
                }
                // A typed parameter is shifted only when its type is among the removed types; an
                // untyped one is always considered.
                if (currentVirtual.TypePb != null && !removedTypes.Contains(currentVirtual.TypePb.Value))
                {
                    continue;
                }
                // Parameters that point at a removed index are left as they are; their rows are
                // the ones being deleted.
                if(dic.Any(x => currentVirtual.IndexPb.Value == x.Index))
                {
                    continue;
                }
                // Both sides are parsed with int.Parse, so a non-numeric index throws here.
                int needSubNumber = dic.Count(x => int.Parse(currentVirtual.IndexPb.Value) > int.Parse(x.Index)
                && (currentVirtual.TypePb == null || currentVirtual.TypePb.Value == x.Type));
                int currentValue = int.Parse(currentVirtual.IndexPb.Value);
                currentValue -= needSubNumber;
                currentVirtual.IndexPb.Value = currentValue.ToString();
            }
        }

        /// <summary>
        /// Builds one CanUseItem per selected row, in the related table's row order rather than
        /// selection order, with the row as SourceItem and the rule's virtual parameter id as Id.
        /// </summary>
        private List<CanUseItem> GetVirtualInfoByRows(TemplateBase template, int virtualBlockId, RelatedBlock relatedBlock, int paramIsID, int minIndex, List<RowItemParam> selectRows, int virtualParamId)
        {
            List<CanUseItem> virtualInfo = new List<CanUseItem>();
            // An empty result follows when the related table is missing or has no rows, or when no
            // selected row belongs to it.
            TableParam relatedTable = TemplateHelper.Instance.GetTable(template, relatedBlock.BlockID);
            if (relatedTable != null && relatedTable.RowParams != null && relatedTable.RowParams.Any())
            {
                for (int i = 0; i < relatedTable.RowParams.Count; i++)
                {
                    RowItemParam relatedRow = relatedTable.RowParams[i];
                    if (selectRows.Contains(relatedRow))
                    {
                        ParamBase typePB = relatedRow.GetParamByParamId(relatedBlock.TypeParamId);
                        ParamBase aliasPB = relatedRow.GetParamByParamId(relatedBlock.AliasParamId);
                        ParamBase indexPB = relatedRow.GetParamByParamId(relatedBlock.IndexParamId);
                        int indexInt = minIndex;
                        string indexString = indexInt.ToString();
                        // ParamIsID 1 takes the row's own index value, or minIndex if the row has
                        // no index parameter. Any other value takes minIndex plus the row's
                        // position, so with minIndex 1 the row at position 2 gets "3".
                        if (paramIsID == 1)
                        {
                            if (indexPB != null)
                            {
                                indexString = indexPB.Value;
                            }
                        }
                        else
                        {
                            indexInt += i;
                            indexString = indexInt.ToString();
                        }
                        CanUseItem cui = new CanUseItem() { Index = indexString };
                        // Type comes from the row's type parameter, else from the related block's
                        // fixed TypeValue, else "0".
                        if (typePB != null)
                        {
                            cui.Type = typePB.Value;
                        }
                        else if (relatedBlock.TypeValue != null)
                        {
                            cui.Type = relatedBlock.TypeValue;
                        }
                        else
                        {
                            cui.Type = "0";
                        }
                        cui.SourceItem = relatedRow;
                        // A row without the alias parameter gets no value.
                        if (aliasPB != null)
                        {
                            cui.Value = aliasPB.UiValue;
                        }
                        cui.Id = virtualParamId;
                        virtualInfo.Add(cui);
                    }
                }
            }
            return virtualInfo;
        }
    }
}
