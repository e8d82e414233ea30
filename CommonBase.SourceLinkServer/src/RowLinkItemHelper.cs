/*
 * Works out, for a row-linked source configuration, which source tables and rows feed each row of
 * a target block, and copies their values across. GetOrientateSourcedData collects the candidate
 * source data. GetSourceDataCode identifies the source behind one target row as a numeric code
 * built by SourceDataCodeHelper, and SetSourceDataToTargetRow decodes such a code to fill a target
 * row from the block-orientate, table-orientate, row-orientate and data-map values. Two
 * dictionaries cache, per target block id, the target-row parameter ids touched by orientation and
 * by mapping. RevertDataChanged undoes one recorded table or row edit and returns the inverse
 * arguments, and VerifyRowSourceLink checks a link item's configuration section by section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using DBService.DBData;
using WELRITO.DataBaseService;
using CommonBase.BaseDefine;
using WELRITO.ErrorService;
using CommonBase.LinkBase;
using CommonBase.CommonLib;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 行数据联动项助手类
    /// </summary>
    internal class RowLinkItemHelper : InstanceBase<RowLinkItemHelper>
    {
        /// <summary>
        /// 获取定位数据源的数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceBlockId"></param>
        /// <returns></returns>
        public List<CollectionDataBase> GetOrientateSourcedData(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
        {
            // Both the template and the link item are required. sourceBlockId is a plain int, so
            // it needs no null check here.
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetOrientateSourcedData Argument null!");
            }

            // Only row links are handled here. Any other link type, or one that cannot be
            // resolved, is reported through LinkHelper as a configuration error for this method.
            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
            {
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");
            }
            // The orientate type configured for this particular source block, combined with the
            // block's dimensionality below, selects one of three ways of collecting data.
            SourceOrientateDataType? orientateType = SourceLinkItemHelper.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (orientateType == null)
            {
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");
            }


            // The source block type is looked up by id alone, without the template, and compared
            // against the enum in each branch below.
            BlockType? sourceBlockType = TemplateHelper.Instance.GetBlockType(sourceBlockId);
            List<CollectionDataBase> sourceDataList = new List<CollectionDataBase>();

            // 二维数据 归位方式为一维的归位, 归位 多张表格 或 多行数据
            if (SourceOrientateDataType.Table == orientateType && BlockType.TwoDimen == sourceBlockType)
            {
                // Table orientation on a two-dimensional source: every target row is asked which
                // source table it points to. All hits go into one TableCollection, which is added
                // only when the helper returns a non-null collection.
                TableCollection sourceTables = this.GetOrientateTablesInTwoDimenSource(template, linkItem, sourceBlockId);
                if (sourceTables != null)
                {
                    sourceDataList.Add(sourceTables);
                }
            }
            // 二维数据 归位方式为二维的归位, 归位 多次行数据. 意味着每行与表格配置中的每行对应
            else if (SourceOrientateDataType.Row == orientateType && BlockType.TwoDimen == sourceBlockType)
            {
                //绑定多表格的 映射方式
                List<RowCollection> rowsList = this.GetOrientateRowsInTwoDimenSource(template, linkItem, sourceBlockId);

                // When the helper returns null, the early return yields the same empty list that
                // falling through to the end would give.
                if (rowsList != null)
                {
                    // Each RowCollection groups the rows taken from one source table, so the
                    // result holds one entry per source table that actually matched. Null entries
                    // are skipped.
                    foreach (RowCollection rows in rowsList)
                    {
                        if (rows != null)
                        {
                            sourceDataList.Add(rows);
                        }
                    }
                }
                else
                {
                    return sourceDataList;
                }
            }
            // 一维数据  归位方式为二维的归位, 归位  一行数据. 意味着一行数据在一个表格中.
            else if (SourceOrientateDataType.Row == orientateType && BlockType.OneDimen == sourceBlockType)
            {
                // Row orientation on a one-dimensional source: the single source table yields one
                // RowCollection with every matched row.
                RowCollection sourceRows = this.GetOrientateRowsInOneDimenSource(template, linkItem, sourceBlockId);
                if (sourceRows != null)
                {
                    sourceDataList.Add(sourceRows);
                }
            }

            // Any other pairing, such as Table orientation on a one-dimensional source or a source
            // block that is neither one- nor two-dimensional, adds nothing and returns an empty
            // list.
            return sourceDataList;
        }
        /// <summary>
        /// 获取指定目标行对应的数据标识
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="targetTable"></param>
        /// <param name="targetRow"></param>
        /// <returns></returns>
        public long? GetSourceDataCode(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable, RowItemParam targetRow)
        {
            // All four arguments are required. The target table and row are what the orientate
            // items use to choose a source.
            if (template == null || linkItem == null || targetTable == null || targetRow == null)
            {
                throw new ArgumentNullException("GetSourceDataCode Argument null!");
            }

            // Extend rows are checked first. GetOriginalExtendRows rebuilds and renumbers them on
            // every call. If the target row already carries the code of one of these extend rows,
            // that same code comes back without consulting any source block.
            RowItemParam extendRow = this.GetOriginalExtendRows(template, linkItem).FirstOrDefault(p => (p as SourceRowItemParam).SourceDataCode == (targetRow as SourceRowItemParam).SourceDataCode);
            if (extendRow != null)
            {
                return (extendRow as SourceRowItemParam).SourceDataCode;
            }

            // By default the first configured source block is used. When a block orientate is
            // configured, it picks the source block for this particular target table and row
            // instead, and it may pick none.
            int? sourceBlockId = linkItem.SourceBlocks.FirstOrDefault().BlockId;
            if (linkItem.BlockOrientate != null)
            {
                sourceBlockId = linkItem.BlockOrientate.GetSourceBlockId(template, targetTable, targetRow);
            }

            // A null block id means no source applies to this target row, so no code is produced.
            if (sourceBlockId == null)
            {
                return null;
            }

            long? dataCodeVal = null;
            BlockType? sourceBlockType = TemplateHelper.Instance.GetBlockType(sourceBlockId.Value);
            // One-dimensional source: there is a single table, so the code needs only the block id
            // and the row's index.
            if (BlockType.OneDimen == sourceBlockType.Value)
            {
                // The first row orientate whose block items include the source block decides which
                // source row corresponds to the target row.
                IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
                TableParam table = TemplateHelper.Instance.GetTable(template, sourceBlockId.Value);
                RowItemParam sourceRow = rowOrientate.GetSourceRow(template, table, targetTable, targetRow);
                if (sourceRow == null)
                {
                    return null;
                }
                // The row index is the row's position in the source table's RowParams. For
                // example, the third row gives 2, and the code is built with a null table index
                // and the flag set to true.
                int tableIndex = table.RowParams.IndexOf(sourceRow);
                dataCodeVal = SourceDataCodeHelper.Instance.GetSourceDataCode(sourceBlockId, null, tableIndex, true);
            }
            else 
            {
                // Two-dimensional source: the block's orientate type decides whether the code
                // identifies a whole table or one row inside it.
                SourceOrientateDataType? sourceOrientate = SourceLinkItemHelper.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
                if (sourceOrientate == null)
                {
                    LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetSourceDataCode");
                }
                // A table orientate covering this source block is needed to pick the source table
                // among the block's tables. If none is found, this is reported as a configuration
                // error.
                ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
                if (tableOrientate == null)
                {
                    LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetSourceDataCode");
                }
                TableParam sourceTable = tableOrientate.GetSourceTable(template, sourceBlockId.Value, targetTable, targetRow);
                if (sourceTable == null)
                {
                    return null;
                }
                // tableIndex is the chosen table's position among all tables of the
                // two-dimensional block, looked up again through GetTable2d.
                int tableIndex = TemplateHelper.Instance.GetTable2d(template, sourceBlockId.Value).TableParams.IndexOf(sourceTable);
                // Table orientation yields a code that carries the block and table index with a
                // null row index.
                if (SourceOrientateDataType.Table == sourceOrientate)
                {
                    dataCodeVal = SourceDataCodeHelper.Instance.GetSourceDataCode(sourceBlockId, tableIndex, null, true);
                }
                else
                {
                    // Row orientation then picks a row inside the chosen source table, using the
                    // first row orientate that covers this block.
                    RowItemParam tableRow = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId)).GetSourceRow(template, sourceTable, targetTable, targetRow);
                    if (tableRow == null)
                    {
                        return null;
                    }
                    int rowIndex = sourceTable.RowParams.IndexOf(tableRow);
                    // For example, the second table (index 1) and its fourth row (index 3) give a
                    // code built from the block id, 1 and 3.
                    dataCodeVal = SourceDataCodeHelper.Instance.GetSourceDataCode(sourceBlockId, tableIndex, rowIndex, true);
                }
            }
            return dataCodeVal;
        }


        /// <summary>
        /// Gathers the rows produced by every data-extend item of a row link and numbers them in
        /// order. The same row objects are returned, now stamped with codes built from their
        /// position alone, with no block or table and with the flag false.
        /// </summary>
        public List<RowItemParam> GetOriginalExtendRows(TemplateBase template, SourceLinkItem linkItem)
        {
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("GetOriginalExtendRows Argument null!");
            }

            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
            {
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetOriginalExtendRows");
            }

            List<RowItemParam> extendRows = new List<RowItemParam>();
            // Having no extend items is not an error. The caller simply gets an empty list.
            if (linkItem.DataExtendItems == null)
            {
                return extendRows;
            }
            foreach (IDataExtend item in linkItem.DataExtendItems)
            {
                // Every extend item must produce a Row-typed collection. A null result or any
                // other data type raises GetExtendDataError for the whole call.
                CollectionDataBase extendRowCollection = item.GetExtendDatas(template, false);
                if (extendRowCollection == null || extendRowCollection.DataType != CollectionDataType.Row)
                {
                    throw new ErrorCodeException((int)SourceLinkErrorType.GetExtendDataError, "GetOriginalExtendRows GetExtendDataError!");
                }
                // Rows are concatenated in item order, so the numbering below runs across items
                // rather than restarting for each item.
                extendRows.AddRange((extendRowCollection as RowCollection).Rows);
            }
            // For example, if the first item yields two rows and the second yields one, the rows
            // get position indexes 0, 1 and 2. Their codes carry only that index.
            for (int i = 0; i < extendRows.Count; i++)
            {
                (extendRows[i] as SourceRowItemParam).SourceDataCode = SourceDataCodeHelper.Instance.GetSourceDataCode(null, null, i, false);
            }

            return extendRows;
        }

        /// <summary>
        /// 设置源数据标识对应的数据到目标行数据中
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceDataCode"></param>
        /// <param name="targetRow"></param>
        public void SetSourceDataToTargetRow(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode, RowItemParam targetRow)
        {
            // sourceDataCode is a non-nullable long, so only the reference arguments need
            // checking.
            if (template == null || linkItem == null || targetRow == null)
            {
                throw new ArgumentNullException("SetSourceDataToTargetRow Argument null!");
            }

            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
            {
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "SetSourceDataToTargetRow");
            }

            // The block id decoded from the code must be one of this link's configured source
            // blocks. Otherwise NotFindData is raised with the decoded id in the message.
            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            if (sourceBlockId == null || !linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "SetSourceDataToTargetRow NotFindData ! Source Block ID : " + sourceBlockId);
            }

            // Values are gathered in a fixed priority order: block orientate, table orientate, row
            // orientate, then data map. Each helper decodes the same code on its own.
            List<Dictionary<int, string>> paramIdValues = new List<Dictionary<int, string>>();
            paramIdValues.Add(GetBlockOrientateValue(template, linkItem, sourceDataCode));
            paramIdValues.Add(GetTableOrientateValue(template, linkItem, sourceDataCode));
            paramIdValues.Add(GetRowOrientateValue(template, linkItem, sourceDataCode));
            paramIdValues.Add(GetMapValue(template, linkItem, sourceDataCode));

            // The first source to supply a parameter id wins. For example, if parameter 7 comes
            // from both row orientation and mapping, the row-orientate value is kept and the map
            // value is ignored.
            Dictionary<int, string> dataValues = new Dictionary<int, string>();
            foreach (Dictionary<int, string> valueInfo in paramIdValues)
            {
                foreach (KeyValuePair<int, string> param in valueInfo)
                {
                    if (!dataValues.ContainsKey(param.Key))
                    {
                        dataValues.Add(param.Key, param.Value);
                    }
                }
            }

            // Only parameters that exist in the target row receive values, and others are silently
            // skipped. Afterwards the target row is stamped with the code, so a later
            // GetSourceDataCode on this row can recognise it.
            foreach (KeyValuePair<int, string> param in dataValues)
            {
                ParamBase targetParam = targetRow.GetParamByParamId(param.Key);
                if (targetParam != null)
                {
                    targetParam.SetRamValue(param.Value, false);
                }
            }

            (targetRow as SourceRowItemParam).SourceDataCode = sourceDataCode;
        }

        /// <summary>
        /// Cache keyed only by the target block id and kept for the lifetime of this helper object.
        /// A second call for the same block returns the first list, whatever link item or template
        /// is passed.
        /// </summary>
        private Dictionary<int, List<int>> _rowOrientateParamIds = new Dictionary<int, List<int>>();
        /// <summary>
        /// 获取定位在目标行中的参数ID
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <returns></returns>
        public List<int> GetOrientateParamIdInTargetRow(TemplateBase template, SourceLinkItem linkItem)
        {
            List<int> paramIds = new List<int>();
            // A link item without a target block yields an empty list that is not cached.
            if (linkItem.BlockId == null)
            {
                return paramIds;
            }
            // On a cache hit the stored list object itself is returned, so a caller that modifies
            // it also changes what later callers get.
            if (_rowOrientateParamIds.ContainsKey(linkItem.BlockId.Value))
            {
                return _rowOrientateParamIds[linkItem.BlockId.Value];
            }
            // A non-row link yields an empty list without reporting an error, and this result is
            // not cached either.
            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
            {
                return paramIds;
            }

            // The target block's data template row holds the parameters a target row can contain.
            // It is used as the membership filter below.
            RowItemParam tableParam = TemplateHelper.Instance.GetTableDataTemplate(template, linkItem.BlockId.Value);

            // Orientate items are visited in block, table, row order. This order fixes the order
            // of ids in the result.
            List<IOrientate> orientateItems = new List<IOrientate>();
            if (linkItem.BlockOrientate != null)
            {
                orientateItems.Add(linkItem.BlockOrientate);
            }
            if (linkItem.TableOrientateItems != null)
            {
                orientateItems.AddRange(linkItem.TableOrientateItems);
            }
            if (linkItem.RowOrientateItems != null)
            {
                orientateItems.AddRange(linkItem.RowOrientateItems);
            }
            foreach (IOrientate orientateItem in orientateItems)
            {
                foreach (int paramId in orientateItem.GetOrientateParamIds())
                {
                    int? blockId = ParamHelper.Instance.GetBlockByParamId(paramId);
                    if (blockId == null)
                    {
                        continue;
                    }
                    // An id is kept only if it belongs to the target block and appears in the data
                    // template row. An id already collected is skipped, so each id appears once.
                    if (blockId.Value == linkItem.BlockId.Value && tableParam.GetParamList().Exists(p => p.Id == paramId) && !paramIds.Contains(paramId))
                    {
                        paramIds.Add(paramId);
                    }
                }
            }
            // The filtered list is stored so that later calls for this block skip the lookups.
            _rowOrientateParamIds.Add(linkItem.BlockId.Value, paramIds);
            return paramIds;
        }

        /// <summary>
        /// Cache of mapped target-row parameter ids, keyed by target block id. It has the same
        /// lifetime and sharing as the orientate cache above.
        /// </summary>
        private Dictionary<int, List<int>> _rowMapParamIds = new Dictionary<int, List<int>>();
        /// <summary>
        /// 获取映射在目标行中的参数ID
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <returns></returns>
        public List<int> GetMapParamIdInTargetRow(TemplateBase template, SourceLinkItem linkItem)
        {
            // Unlike the orientate variant, this method checks its arguments up front.
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("ApplyLink Argument null!");
            }

            List<int> paramIds = new List<int>();
            if (linkItem.BlockId == null)
            {
                return paramIds;
            }
            if (_rowMapParamIds.ContainsKey(linkItem.BlockId.Value))
            {
                return _rowMapParamIds[linkItem.BlockId.Value];
            }
            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
            {
                return paramIds;
            }
            RowItemParam tableParam = TemplateHelper.Instance.GetTableDataTemplate(template, linkItem.BlockId.Value);
            // DataMapItems is iterated without a null check, so a row link reaching this point
            // needs a map list. VerifyDataMapItems also requires one.
            foreach (IDataMap dataMapItem in linkItem.DataMapItems)
            {
                foreach (int paramId in dataMapItem.GetMapParamIds())
                {
                    // Negative parameter ids are kept without any block or template check.
                    // VerifyDataMapItems likewise checks only positive ids against the target
                    // block.
                    if (paramId < 0)
                    {
                        paramIds.Add(paramId);
                        continue;
                    }
                    int? blockId = ParamHelper.Instance.GetBlockByParamId(paramId);
                    if (blockId == null)
                    {
                        continue;
                    }
                    // There is no duplicate check here, so an id mapped by two map items appears
                    // twice in the list.
                    if (blockId.Value == linkItem.BlockId.Value && tableParam.GetParamList().Exists(p => p.Id == paramId))
                    {
                        paramIds.Add(paramId);
                    }
                }
            }
            // The list, including any negative ids, is cached for this target block.
            _rowMapParamIds.Add(linkItem.BlockId.Value, paramIds);
            return paramIds;
        }

        /// <summary>
        /// 数据更改撤销
        /// </summary>
        /// <param name="args">需要撤销的操作数据</param>
        /// <returns>返回用于回退操作的参数</returns>
        public BaseSourceArgs RevertDataChanged(BaseSourceArgs args)
        {
            // Each case undoes the recorded edit on the live table objects and builds arguments
            // describing the opposite edit. Feeding those back in redoes the change. An unknown
            // source leaves changedArgs null.
            BaseSourceArgs changedArgs = null;
            switch (args.Source)
            {
                case UpdateSource.AddTable:

                    // Undoing an added table removes it. Its index is captured before removal so
                    // that the returned DeleteTableArgs can put it back in the same place.
                    AddTableArgs addTableArgs = args as AddTableArgs;
                    int deletedIndex = addTableArgs.CurrentTable2dParam.TableParams.IndexOf(addTableArgs.AddTable);
                    addTableArgs.CurrentTable2dParam.TableParams.Remove(addTableArgs.AddTable);
                    changedArgs = new DeleteTableArgs(deletedIndex, addTableArgs.AddTable, addTableArgs.CurrentTable2dParam);
                    break;
                case UpdateSource.AddRow:

                    // Undoing an added row removes it after recording its index, for the same
                    // reason.
                    AddRowArgs addRowArgs = args as AddRowArgs;
                    int deleteRowIndex = addRowArgs.CurrentTable.RowParams.IndexOf(addRowArgs.CurrentRow);
                    addRowArgs.CurrentTable.RowParams.Remove(addRowArgs.CurrentRow);
                    changedArgs = new DeleteRowArgs(deleteRowIndex, addRowArgs.CurrentRow, addRowArgs.CurrentTable);
                    break;
                case UpdateSource.BatchAddRow:

                    BatchAddRowArgs batchAddRowArgs = args as BatchAddRowArgs;
                    List<RowItemParam> deletedRows = new List<RowItemParam>();
                    List<int> deleteRowIndexs = new List<int>();
                    // The batch is taken to be the last AddCount rows. For example, with 5 rows
                    // and AddCount 2, indexes 3 and 4 and their rows are recorded before anything
                    // is removed.
                    for (int rowIndex = batchAddRowArgs.CurrentTable.RowParams.Count - batchAddRowArgs.AddCount; rowIndex < batchAddRowArgs.CurrentTable.RowParams.Count; rowIndex++)
                    {
                        deleteRowIndexs.Add(rowIndex);
                        deletedRows.Add(batchAddRowArgs.CurrentTable.RowParams[rowIndex]);
                    }
                    // The loop has no increment. Each RemoveAt shifts the next added row into the
                    // same index and lowers Count, so with 5 rows and AddCount 2 it removes at 3
                    // twice and stops.
                    for (int rowIndex = batchAddRowArgs.CurrentTable.RowParams.Count - batchAddRowArgs.AddCount; rowIndex < batchAddRowArgs.CurrentTable.RowParams.Count; )
                    {
                        batchAddRowArgs.CurrentTable.RowParams.RemoveAt(rowIndex);
                    }
                    changedArgs = new BatchDeleteRowArgs(deleteRowIndexs, deletedRows, batchAddRowArgs.CurrentTable);
                    break;
                case UpdateSource.DeleteTable:

                    // Undoing a delete inserts the table back at its recorded index. The inverse
                    // is expressed as an insert of that one table.
                    DeleteTableArgs deleteTableArgs = args as DeleteTableArgs;
                    deleteTableArgs.CurrentTable2dParam.TableParams.Insert(deleteTableArgs.DeletedIndex, deleteTableArgs.DeletedTable);
                    List<TableParam> addedTables = new List<TableParam>();
                    addedTables.Add(deleteTableArgs.DeletedTable);
                    changedArgs = new InsertTablesArgs(deleteTableArgs.CurrentTable2dParam, addedTables);
                    break;
                case UpdateSource.BatchDeleteTable:

                    BatchDeleteTableArgs batchDeleteTableArgs = args as BatchDeleteTableArgs;
                    Dictionary<int, TableParam> deleteTables = new Dictionary<int, TableParam>();
                    // Indexes and tables are paired by position. Two entries with the same index
                    // make Dictionary.Add throw.
                    for (int index = 0; index < batchDeleteTableArgs.DeletedIndexs.Count; index++)
                    {
                        deleteTables.Add(batchDeleteTableArgs.DeletedIndexs[index], batchDeleteTableArgs.DeletedTables[index]);
                    }
                    List<KeyValuePair<int, TableParam>> orderDeleteTables = deleteTables.ToList();
                    // Reinsertion must go in ascending index order so that each earlier insert
                    // restores the positions later indexes refer to.
                    orderDeleteTables.Sort((m, n) => m.Key.CompareTo(n.Key));
                    foreach (KeyValuePair<int, TableParam> item in orderDeleteTables)
                    {
                        // An index past the current end is appended instead of inserted, which
                        // keeps List.Insert from throwing when trailing tables were removed.
                        if (item.Key >= batchDeleteTableArgs.CurrentTable2dParam.TableParams.Count)
                        {
                            batchDeleteTableArgs.CurrentTable2dParam.TableParams.Add(item.Value);
                        }
                        else
                        {
                            batchDeleteTableArgs.CurrentTable2dParam.TableParams.Insert(item.Key, item.Value);
                        }
                    }
                    // The inverse insert receives the deleted tables in their recorded order, not
                    // the sorted order used above.
                    changedArgs = new InsertTablesArgs(batchDeleteTableArgs.CurrentTable2dParam, batchDeleteTableArgs.DeletedTables);
                    break;
                case UpdateSource.DeleteRow:

                    // Undoing a single row delete puts the row back at its recorded index and
                    // reports it as a one-row insert.
                    DeleteRowArgs deleteRowArgs = args as DeleteRowArgs;
                    deleteRowArgs.CurrentTable.RowParams.Insert(deleteRowArgs.DeletedIndex, deleteRowArgs.DeletedRow);
                    List<RowItemParam> addedRows = new List<RowItemParam>();
                    addedRows.Add(deleteRowArgs.DeletedRow);
                    changedArgs = new InsertRowsArgs(deleteRowArgs.CurrentTable, addedRows);

                    break;
                case UpdateSource.BatchDeleteRow:

                    BatchDeleteRowArgs batchDeleteRowArgs = args as BatchDeleteRowArgs;
                    Dictionary<int, RowItemParam> deleteRows = new Dictionary<int, RowItemParam>();
                    for (int index = 0; index < batchDeleteRowArgs.DeletedIndexs.Count; index++)
                    {
                        deleteRows.Add(batchDeleteRowArgs.DeletedIndexs[index], batchDeleteRowArgs.DeletedRows[index]);
                    }
                    List<KeyValuePair<int, RowItemParam>> orderDeleteRows = deleteRows.ToList();
                    // For example, if rows b and d were deleted from a,b,c,d,e at indexes 1 and 3,
                    // the remaining a,c,e becomes a,b,c,e and then a,b,c,d,e.
                    orderDeleteRows.Sort((m, n) => m.Key.CompareTo(n.Key));
                    foreach (KeyValuePair<int, RowItemParam> item in orderDeleteRows)
                    {
                        if (item.Key >= batchDeleteRowArgs.CurrentTable.RowParams.Count)
                        {
                            batchDeleteRowArgs.CurrentTable.RowParams.Add(item.Value);
                        }
                        else
                        {
                            batchDeleteRowArgs.CurrentTable.RowParams.Insert(item.Key, item.Value);
                        }
                    }
                    changedArgs = new InsertRowsArgs(batchDeleteRowArgs.CurrentTable, batchDeleteRowArgs.DeletedRows);
                    break;
                case UpdateSource.Table2DMove:

                    Table2DMoveArgs table2DMoveArgs = args as Table2DMoveArgs;
                    // The table's current index is read before it is moved back to PreviousPos.
                    // That index becomes the previous position in the returned args, so reverting
                    // those args moves it forward again.
                    deletedIndex = table2DMoveArgs.CurrentTable2dParam.TableParams.IndexOf(table2DMoveArgs.CurrentTable);
                    table2DMoveArgs.CurrentTable2dParam.TableParams.Remove(table2DMoveArgs.CurrentTable);
                    table2DMoveArgs.CurrentTable2dParam.TableParams.Insert(table2DMoveArgs.PreviousPos, table2DMoveArgs.CurrentTable);
                    changedArgs = new Table2DMoveArgs(table2DMoveArgs.CurrentTable2dParam, table2DMoveArgs.CurrentTable, deletedIndex);

                    break;
                case UpdateSource.TableMoveUp:

                    TableMoveUpArgs tableMoveUpArgs = args as TableMoveUpArgs;
                    // Undoing a move-up shifts the row one place down. For example, a row at index
                    // 2 gets insertIndex 3; after removal the list is one shorter, so inserting at
                    // 3 leaves it exactly one place lower.
                    int insertIndex = tableMoveUpArgs.CurrentTable.RowParams.IndexOf(tableMoveUpArgs.CurrentRow) + 1;
                    tableMoveUpArgs.CurrentTable.RowParams.Remove(tableMoveUpArgs.CurrentRow);
                    tableMoveUpArgs.CurrentTable.RowParams.Insert(insertIndex, tableMoveUpArgs.CurrentRow);
                    changedArgs = new TableMoveDownArgs(tableMoveUpArgs.CurrentTable, tableMoveUpArgs.CurrentRow);

                    break;
                case UpdateSource.TableMoveDown:

                    TableMoveDownArgs tableMoveDownArgs = args as TableMoveDownArgs;
                    // Undoing a move-down shifts the row one place up. For example, a row at index
                    // 3 gets insertIndex 2 and lands just above its old neighbour.
                    insertIndex = tableMoveDownArgs.CurrentTable.RowParams.IndexOf(tableMoveDownArgs.CurrentRow) - 1;
                    tableMoveDownArgs.CurrentTable.RowParams.Remove(tableMoveDownArgs.CurrentRow);
                    tableMoveDownArgs.CurrentTable.RowParams.Insert(insertIndex, tableMoveDownArgs.CurrentRow);
                    changedArgs = new TableMoveUpArgs(tableMoveDownArgs.CurrentTable, tableMoveDownArgs.CurrentRow);

                    break;
                case UpdateSource.ValueChanged:

                    ValueChangedArgs changeargs = args as ValueChangedArgs;
                    // The current value is read before ChangedValue is written back, so the
                    // returned args can restore the value that is being undone.
                    string preValue = changeargs.CurrentParamBase.Value;
                    changeargs.CurrentParamBase.SetRamValue(changeargs.ChangedValue, false);
                    changedArgs = new ValueChangedArgs(changeargs.CurrentParamBase, preValue);

                    break;
                case UpdateSource.RowValueChanged:

                    RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;
                    // Same exchange as ValueChanged, but the inverse is identified by the row and
                    // parameter id rather than the parameter object.
                    preValue = rowValueChangedArgs.CurrentParamBase.Value;
                    rowValueChangedArgs.CurrentParamBase.SetRamValue(rowValueChangedArgs.ChangedValue, false);
                    changedArgs = new RowValueChangedArgs(rowValueChangedArgs.CurrentRow, rowValueChangedArgs.CurrentParamBase.Id, preValue);

                    break;
                case UpdateSource.RowChanged:

                    RowChangedArgs rowChangedArgs = args as RowChangedArgs;
                    // The source row is put back into the slot the current row occupies. The
                    // returned args swap the two rows' roles, so reverting them swaps again.
                    deletedIndex = rowChangedArgs.CurrentTable.RowParams.IndexOf(rowChangedArgs.CurrentRow);
                    rowChangedArgs.CurrentTable.RowParams[deletedIndex] = rowChangedArgs.SourceRow;
                    changedArgs = new RowChangedArgs(rowChangedArgs.CurrentTable, rowChangedArgs.SourceRow, rowChangedArgs.CurrentRow);
               
                    break;
                // Sources with no handling here fall through and the method returns null.
                default:
                    break;
            }
            return changedArgs;
        }

        /// <summary>
        /// 验证指定行联动项对象是否配置正确
        /// </summary>
        /// <param name="linkItem">要验证的行联动项对象</param>
        /// <returns>若配置正确，返回true，否则返回false</returns>
        public bool VerifyRowSourceLink(SourceLinkItem linkItem)
        {
            // The checks run in this order and the first failure returns false. A configuration is
            // accepted only when it is a row link and all four sections pass.
            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
            {
                return false;
            }
            if (!VerifySourceItems(linkItem))
            {
                return false;
            }
            if (!VerifyTableOrientateItems(linkItem))
            {
                return false;
            }
            if (!VerifyRowOrientateItems(linkItem))
            {
                return false;
            }
            if (!VerifyDataMapItems(linkItem))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 在源中获取定位的一维表格中的多行数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceBlockId"></param>
        /// <returns></returns>
        private RowCollection GetOrientateRowsInOneDimenSource(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
        {
            // The source block must resolve to a table in this template. Otherwise NotFindData is
            // raised with the block id.
            TableParam sourceTable = TemplateHelper.Instance.GetTable(template, sourceBlockId);
            if (sourceTable == null)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetOrientateRowsInOneDimenSource NotFindData! Source Block ID : " + sourceBlockId);
            }
            RowCollection rows = new RowCollection(sourceTable);
            // The first row orientate covering this source block pairs target rows with rows of
            // the single source table.
            IRowOrientate rowOrientateItem = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            // The target block type decides which target rows drive the lookup. For any other
            // block type the collection stays empty.
            BlockType? currentBlockType = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);
            if (BlockType.OneDimen == currentBlockType)
            {
                TableParam mapTable = TemplateHelper.Instance.GetTable(template, linkItem.BlockId.Value);
                foreach (RowItemParam row in mapTable.RowParams)
                {
                    // Rows are collected in target-row order and are not checked for repeats, so
                    // two target rows that locate the same source row add it twice.
                    RowItemParam mapRow = rowOrientateItem.GetSourceRow(template, sourceTable, mapTable, row);
                    if (mapRow != null)
                    {
                        rows.Rows.Add(mapRow);
                    }
                }
            }
            else if (BlockType.TwoDimen == currentBlockType)
            {
                // A two-dimensional target block contributes the rows of every one of its tables,
                // table by table.
                foreach (TableParam mapTable in TemplateHelper.Instance.GetTable2d(template, linkItem.BlockId.Value).TableParams)
                {
                    foreach (RowItemParam row in mapTable.RowParams)
                    {
                        RowItemParam mapRow = rowOrientateItem.GetSourceRow(template, sourceTable, mapTable, row);
                        if (mapRow != null)
                        {
                            rows.Rows.Add(mapRow);
                        }
                    }
                }
            }


            return rows;
        }

        /// <summary>
        /// 在源中获取定位的二维表格中的多个表格数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceBlockId"></param>
        /// <returns></returns>
        private TableCollection GetOrientateTablesInTwoDimenSource(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
        {
            // The collection is built around the whole two-dimensional source block and then
            // filled only with the tables that target rows point to.
            TableCollection sourceTables = new TableCollection(TemplateHelper.Instance.GetTable2d(template, sourceBlockId));
            // The first table orientate covering this source block chooses a source table for each
            // target row.
            ITableOrientate tableOrientateItem = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            BlockType? targetBlocktype = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);
            if (BlockType.OneDimen == targetBlocktype)
            {
                TableParam mapTable = TemplateHelper.Instance.GetTable(template, linkItem.BlockId.Value);
                foreach (RowItemParam row in mapTable.RowParams)
                {
                    // One lookup per target row, so a source table chosen by several target rows
                    // is added once for each of them.
                    TableParam sourceTable = tableOrientateItem.GetSourceTable(template, sourceBlockId, mapTable, row);
                    if (sourceTable != null)
                    {
                        sourceTables.Tables.Add(sourceTable);
                    }
                }
            }
            else if (BlockType.TwoDimen == targetBlocktype)
            {
                foreach (TableParam mapTable in TemplateHelper.Instance.GetTable2d(template, linkItem.BlockId.Value).TableParams)
                {
                    foreach (RowItemParam row in mapTable.RowParams)
                    {
                        TableParam sourceTable = tableOrientateItem.GetSourceTable(template, sourceBlockId, mapTable, row);
                        if (sourceTable != null)
                        {
                            sourceTables.Tables.Add(sourceTable);
                        }
                    }
                }
            }

            return sourceTables;
        }

        /// <summary>
        /// 在源中获取定位的二维表格中的多行数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceBlockId"></param>
        /// <returns></returns>
        private List<RowCollection> GetOrientateRowsInTwoDimenSource(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
        {
            // The source block must resolve to a two-dimensional table in this template. Otherwise
            // NotFindData is raised.
            Table2dParam sourceTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId);
            if (sourceTable2d == null)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetOrientateRowsInTwoDimenSource NotFindData! Source Block ID : " + sourceBlockId);
            }
            List<RowCollection> rowsList = new List<RowCollection>();
            // Locating a row here takes two steps: the table orientate picks the source table,
            // then the row orientate picks the row inside that table.
            ITableOrientate tableOrientateItem = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            IRowOrientate rowOrientateItem = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            BlockType? targetBlockType = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);
            if (BlockType.OneDimen == targetBlockType)
            {
                TableParam mapTable = TemplateHelper.Instance.GetTable(template, linkItem.BlockId.Value);
                foreach (RowItemParam row in mapTable.RowParams)
                {
                    // Target rows whose table or row lookup returns null are skipped without
                    // error.
                    TableParam mapSourceTable = tableOrientateItem.GetSourceTable(template, sourceBlockId, mapTable, row);
                    if (mapSourceTable != null)
                    {
                        RowItemParam mapRow = rowOrientateItem.GetSourceRow(template, mapSourceTable, mapTable, row);
                        if (mapRow != null)
                        {
                            // Rows are grouped by source table, with tables matched using ==, and
                            // groups kept in the order first seen. For example, target rows
                            // pointing to (T2, row 0), (T1, row 3) and (T2, row 1) give [T2: row
                            // 0, row 1] and [T1: row 3].
                            RowCollection rows = rowsList.FirstOrDefault(p => p.Table == mapSourceTable);
                            if (rows == null)
                            {
                                rows = new RowCollection(mapSourceTable);
                                rowsList.Add(rows);
                            }
                            rows.Rows.Add(mapRow);
                        }
                    }
                }
            }
            else if (BlockType.TwoDimen == targetBlockType)
            {
                foreach (TableParam mapTable in TemplateHelper.Instance.GetTable2d(template, linkItem.BlockId.Value).TableParams)
                {
                    foreach (RowItemParam row in mapTable.RowParams)
                    {
                        TableParam mapSourceTable = tableOrientateItem.GetSourceTable(template, sourceBlockId, mapTable, row);
                        if (mapSourceTable != null)
                        {
                            RowItemParam mapRow = rowOrientateItem.GetSourceRow(template, mapSourceTable, mapTable, row);
                            if (mapRow != null)
                            {
                                RowCollection rows = rowsList.FirstOrDefault(p => p.Table == mapSourceTable);
                                if (rows == null)
                                {
                                    rows = new RowCollection(mapSourceTable);
                                    rowsList.Add(rows);
                                }
                                rows.Rows.Add(mapRow);
                            }
                        }
                    }
                }
            }
            return rowsList;
        }
        /// <summary>
        /// 获取方位参数 相关ID-值对应关系列表
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceDataCode"></param>
        /// <returns></returns>
        private Dictionary<int, string> GetBlockOrientateValue(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode)
        {
            // Without a block orientate, this source contributes no values.
            Dictionary<int, string> dataValues = new Dictionary<int, string>();
            if (linkItem.BlockOrientate == null)
            {
                return dataValues;
            }

            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            // The block orientate is asked only for the source block decoded from the code, passed
            // as a one-element list.
            Dictionary<int, List<string>> orientateParamValues = linkItem.BlockOrientate.GetAllOrientateParamValues(new List<int>() { sourceBlockId.Value });
            // Only the first entry's value list is tested for emptiness. If it is empty, no values
            // are returned for any parameter.
            if (orientateParamValues == null 
                || !orientateParamValues.Any()
                || !orientateParamValues.FirstOrDefault().Value.Any())
            {
                return dataValues;
            }

            foreach (KeyValuePair<int, List<string>> orientateParamValue in orientateParamValues)
            {
                // Each parameter takes the first value of its list. A parameter whose list is
                // empty gets a null value.
                dataValues.Add(orientateParamValue.Key, orientateParamValue.Value.FirstOrDefault());
            }
            return dataValues;
        }

        /// <summary>
        /// 获取表格方位相关ID-值对应关系列表
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <returns></returns>
        internal Dictionary<int, string> GetTableOrientateValue(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode)
        {
            // With no table orientates configured, this source contributes nothing to the target
            // row.
            Dictionary<int, string> dataValues = new Dictionary<int, string>();
            if (linkItem.TableOrientateItems == null || !linkItem.TableOrientateItems.Any())
            {
                return dataValues;
            }

            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            // Only a table orientate that covers the decoded source block applies. If none does,
            // the result is empty rather than an error.
            ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (tableOrientate == null)
            {
                return dataValues;
            }

            // Table orientation only makes sense for a two-dimensional source, so any other block
            // type is reported as a configuration error.
            BlockType? blockType = TemplateHelper.Instance.GetBlockType(sourceBlockId.Value);
            if (blockType == null || blockType != BlockType.TwoDimen)
            {
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetTableOrientateValue");
            }

            Table2dParam sourceTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId.Value);
            // The decoded table index must fall inside the block's table list. For example, with 3
            // tables only 0 to 2 pass, and anything else raises IndexOutRange.
            int? tableIndex = SourceDataCodeHelper.Instance.GetTableIndex(sourceDataCode);
            if (tableIndex == null || tableIndex < 0 || tableIndex >= sourceTable2d.TableParams.Count)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.IndexOutRange, "GetTableOrientateValue IndexOutRange!");
            }
            // Wrapping just the addressed table limits the orientate's values to that single
            // table.
            TableCollection tablesCollection = new TableCollection(sourceTable2d);
            tablesCollection.Tables.Add(sourceTable2d.TableParams[tableIndex.Value]);

            // As with the block orientate, the first value per parameter is taken, and an empty
            // first list yields no values.
            Dictionary<int, List<string>> orientateParamValues = tableOrientate.GetAllOrientateParamValues(tablesCollection);
            if (orientateParamValues == null 
                || !orientateParamValues.Any()
                || !orientateParamValues.FirstOrDefault().Value.Any())
            {
                return dataValues;
            }

            foreach (KeyValuePair<int, List<string>> orientateParamValue in orientateParamValues)
            {
                dataValues.Add(orientateParamValue.Key, orientateParamValue.Value.FirstOrDefault());
            }

            return dataValues;
        }

        /// <summary>
        /// 获取行方位相关ID-值对应关系列表
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <returns></returns>
        internal Dictionary<int, string> GetRowOrientateValue(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode)
        {
            // With no row orientates configured, this source contributes nothing.
            Dictionary<int, string> dataValues = new Dictionary<int, string>();
            if (linkItem.RowOrientateItems == null || !linkItem.RowOrientateItems.Any())
            {
                return dataValues;
            }

            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            // The first row orientate covering the decoded source block is used. If none covers
            // it, the result is empty.
            IRowOrientate orientateItem = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (orientateItem == null)
            {
                return dataValues;
            }

            BlockType? blockType = TemplateHelper.Instance.GetBlockType(sourceBlockId.Value);
            if (blockType == null)
            {
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetRowOrientateValue");
            }

            int? tableIndex;
            int? rowIndex;
            TableParam sourceTable = null;
            // For a two-dimensional source, the code's table index chooses the table, with the
            // same bounds check as for table orientation. Any other known type reads the block's
            // single table.
            if (blockType == BlockType.TwoDimen)
            {
                Table2dParam sourceTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId.Value);
                tableIndex = SourceDataCodeHelper.Instance.GetTableIndex(sourceDataCode);
                if (tableIndex == null || tableIndex < 0 || tableIndex >= sourceTable2d.TableParams.Count)
                {
                    throw new ErrorCodeException((int)SourceLinkErrorType.IndexOutRange, "GetRowOrientateValue IndexOutRange(1)!");
                }
                sourceTable = sourceTable2d.TableParams[tableIndex.Value];
            }
            else 
            {
                sourceTable = TemplateHelper.Instance.GetTable(template, sourceBlockId.Value);
            }
            // The decoded row index must address an existing row of that table. A code built
            // without a row index fails here with IndexOutRange(2).
            rowIndex = SourceDataCodeHelper.Instance.GetRowIndex(sourceDataCode);
            if (rowIndex == null || rowIndex < 0 || rowIndex >= sourceTable.RowParams.Count)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.IndexOutRange, "GetRowOrientateValue IndexOutRange(2)!");
            }
            // Only the one addressed row is wrapped, so the orientate reports values from that row
            // alone.
            RowCollection rowsCollection = new RowCollection(sourceTable);
            rowsCollection.Rows.Add(sourceTable.RowParams[rowIndex.Value]);

            Dictionary<int, List<string>> orientateParamValues = orientateItem.GetAllOrientateParamValues(rowsCollection);
            if (orientateParamValues == null 
                || !orientateParamValues.Any()
                || !orientateParamValues.FirstOrDefault().Value.Any())
            {
                return dataValues;
            }

            foreach (KeyValuePair<int, List<string>> orientateParamValue in orientateParamValues)
            {
                dataValues.Add(orientateParamValue.Key, orientateParamValue.Value.FirstOrDefault());
            }

            return dataValues;
        }

        /// <summary>
        /// 获取映射相关ID-值对应关系列表
        /// </summary>
        /// <param name="template"></param>
        /// <param name="linkItem"></param>
        /// <param name="sourceDataCode"></param>
        /// <returns></returns>
        internal Dictionary<int, string> GetMapValue(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode)
        {
            // With no data map items, the mapping source contributes nothing.
            Dictionary<int, string> dataValues = new Dictionary<int, string>();
            if (linkItem.DataMapItems == null || !linkItem.DataMapItems.Any())
            {
                return dataValues;
            }

            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            // Only map items that list the decoded source block apply. The Where is lazy, so the
            // filter runs again for Any and for the loop.
            IEnumerable<IDataMap> dataMapItems = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (dataMapItems == null || !dataMapItems.Any())
            {
                return dataValues;
            }

            BlockType? blockType = TemplateHelper.Instance.GetBlockType(sourceBlockId.Value);
            if (blockType == null)
            {
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetMapValue");
            }

            // The orientate type decides whether the mapped values are read from a whole table or
            // from one row.
            SourceOrientateDataType? orientateType = SourceLinkItemHelper.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
            if (orientateType == null)
            {
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetMapValue");
            }
            TableParam sourceTable = null;
            CollectionDataBase propertyDataCollection = null;
            // For a two-dimensional source the table index is always decoded and checked, even
            // when the mapping then uses a single row of that table.
            if (blockType == BlockType.TwoDimen)
            {
                Table2dParam sourceTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId.Value);
                int? tableIndex = SourceDataCodeHelper.Instance.GetTableIndex(sourceDataCode);
                if (tableIndex == null || tableIndex < 0 || tableIndex >= sourceTable2d.TableParams.Count)
                {
                    throw new ErrorCodeException((int)SourceLinkErrorType.IndexOutRange, "GetMapValue IndexOutRange(1)!");
                }
                sourceTable = sourceTable2d.TableParams[tableIndex.Value];
                if (orientateType == SourceOrientateDataType.Table)
                {
                    // Table orientation exposes the one addressed table as a TableCollection for
                    // the map items to read.
                    propertyDataCollection = new TableCollection(sourceTable2d) { Tables = { sourceTable } };
                }
            }
            else
            {
                sourceTable = TemplateHelper.Instance.GetTable(template, sourceBlockId.Value);
            }
            // Row orientation narrows the data to one row, taken from the table chosen above or
            // from the block's only table.
            if (orientateType == SourceOrientateDataType.Row)
            {
                int? rowIndex = SourceDataCodeHelper.Instance.GetRowIndex(sourceDataCode);
                if (rowIndex == null || rowIndex < 0 || rowIndex >= sourceTable.RowParams.Count)
                {
                    throw new ErrorCodeException((int)SourceLinkErrorType.IndexOutRange, "GetMapValue IndexOutRange(2)!");
                }

                RowItemParam row = sourceTable.RowParams[rowIndex.Value];
                propertyDataCollection = new RowCollection(sourceTable) { Rows = { row } };
            }

            // When no collection was built, for example Table orientation on a one-dimensional
            // source, no mapped values are produced.
            if (propertyDataCollection == null)
            {
                return dataValues;
            }

            foreach (IDataMap dataMapItem in dataMapItems)
            {
                // Each applicable map item reads from the same collection. For a parameter mapped
                // by several items, the first item's first value is kept.
                IEnumerable<KeyValuePair<int, List<string>>> mapParamValues = dataMapItem.GetAllMapParamValues(propertyDataCollection);
                foreach (KeyValuePair<int, List<string>> mapParamValue in mapParamValues)
                {
                    if (!dataValues.ContainsKey(mapParamValue.Key))
                    {
                        dataValues.Add(mapParamValue.Key, mapParamValue.Value.FirstOrDefault());
                    }
                }
            }
            return dataValues;
        }

        /// <summary>
        /// 验证资料块列表是否正确
        /// </summary>
        /// <param name="linkItem"></param>
        /// <returns></returns>
        private bool VerifySourceItems(SourceLinkItem linkItem)
        {
            // At least one source block is required.
            if (linkItem.SourceBlocks == null || !linkItem.SourceBlocks.Any())
            {
                return false;
            }

            foreach (SourceBlock sourceItem in linkItem.SourceBlocks)
            {
                // A block of type Common cannot act as a row-link source. Every other type,
                // including an unresolved one, passes this particular test.
                BlockType? modelType = TemplateHelper.Instance.GetBlockType(sourceItem.BlockId);
                if (modelType == BlockType.Common)
                {
                    return false;
                }
                // Every source block must be located by a table orientate, a row orientate, or
                // both. Otherwise nothing could say which of its data a target row uses.
                bool isInTableLocator = linkItem.TableOrientateItems != null &&
                    linkItem.TableOrientateItems.Exists(p => 
                        p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceItem.BlockId));

                bool isInRowLocator = linkItem.RowOrientateItems != null &&
                    linkItem.RowOrientateItems.Exists(p => 
                        p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceItem.BlockId));

                if (!isInTableLocator && !isInRowLocator)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 验证表格方位针项是否正确
        /// </summary>
        /// <param name="linkItem"></param>
        /// <returns></returns>
        private bool VerifyTableOrientateItems(SourceLinkItem linkItem)
        {
            //表格方位项非必须设置项，未设置时返回true
            if (linkItem.TableOrientateItems == null)
            {
                return true;
            }

            // Parameter ids of the target block, read through the database adapter. Used below to
            // tell whether orientate parameters address the target row.
            List<int> dataTemplateParamIds = DataBaseAdapter.Instance.FindBlock(linkItem.BlockId.Value).Params.Select(p => p.Id).ToList();
            foreach (ITableOrientate tableOrientateItem in linkItem.TableOrientateItems)
            {
                List<OrientateBlockItem> blockItems = tableOrientateItem.GetOrientateBlockItems();
                // Each table orientate must name at least one block and at least one orientate
                // parameter.
                if (blockItems == null || !blockItems.Any())
                {
                    return false;
                }
                List<int> paramIds = tableOrientateItem.GetOrientateParamIds();
                if (paramIds == null || !paramIds.Any())
                {
                    return false;
                }
                foreach (OrientateBlockItem blockItem in blockItems)
                {
                    BlockType? modelType = TemplateHelper.Instance.GetBlockType(blockItem.BlockId);
                    // Table orientation is allowed only on two-dimensional blocks that are also
                    // configured as source blocks of this link.
                    if (modelType == null || modelType != BlockType.TwoDimen)
                    {
                        return false;
                    }
                    if (!linkItem.SourceBlocks.Exists(p => p.BlockId == blockItem.BlockId))
                    {
                        return false;
                    }
                    // Parameter-based orientation needs parameter ids, and every one of them must
                    // belong to the block it is listed under.
                    if (blockItem.OrientateType == OrientateType.Param)
                    {
                        if (blockItem.ParamIds == null || !blockItem.ParamIds.Any())
                        {
                            return false;
                        }
                        foreach (int paramId in blockItem.ParamIds)
                        {
                            int? blockId = ParamHelper.Instance.GetBlockByParamId(paramId);
                            if (blockId != blockItem.BlockId)
                            {
                                return false;
                            }
                        }
                        // When no row orientate covers this block, the table orientate's
                        // parameters must not include any target-block parameter. Those are only
                        // accepted when a row orientate also locates data in this block.
                        if (linkItem.RowOrientateItems == null || !linkItem.RowOrientateItems.Exists(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == blockItem.BlockId)))
                        {
                            if (paramIds.Exists(p => dataTemplateParamIds.Contains(p)))
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 验证行方位项是否正确
        /// </summary>
        /// <param name="linkItem"></param>
        /// <returns></returns>
        private bool VerifyRowOrientateItems(SourceLinkItem linkItem)
        {
            //行方位项非必须设置项，未设置时返回true
            if (linkItem.RowOrientateItems == null)
            {
                return true;
            }

            // The target block's parameter ids, against which every row orientate parameter is
            // checked at the end of each item.
            List<int> dataTemplateParamIds = DataBaseAdapter.Instance.FindBlock(linkItem.BlockId.Value).Params.Select(p => p.Id).ToList();
            foreach (IRowOrientate rowOrientateItem in linkItem.RowOrientateItems)
            {
                List<OrientateBlockItem> blockItems = rowOrientateItem.GetOrientateBlockItems();
                if (blockItems == null || !blockItems.Any())
                {
                    return false;
                }
                List<int> paramIds = rowOrientateItem.GetOrientateParamIds();
                if (paramIds == null || !paramIds.Any())
                {
                    return false;
                }
                foreach (OrientateBlockItem blockItem in blockItems)
                {
                    // Each block a row orientate names must be a configured source block with a
                    // resolvable type.
                    if (!linkItem.SourceBlocks.Exists(p => p.BlockId == blockItem.BlockId))
                    {
                        return false;
                    }
                    BlockType? modelType = TemplateHelper.Instance.GetBlockType(blockItem.BlockId);
                    if (modelType == null)
                    {
                        return false;
                    }
                    // Rows in a two-dimensional block can be located only after a table is chosen,
                    // so such a block must also be covered by a table orientate.
                    if (modelType == BlockType.TwoDimen)
                    {
                        if (linkItem.TableOrientateItems == null ||
                            linkItem.TableOrientateItems.FirstOrDefault(tableOrientateItem =>
                                tableOrientateItem.GetOrientateBlockItems().Exists(blockItemInner =>
                                    blockItemInner.BlockId == blockItem.BlockId)) == null)
                        {
                            return false;
                        }
                    }
                    // As for table orientation, parameter-based row orientation needs parameter
                    // ids that all belong to the listed block.
                    if (blockItem.OrientateType == OrientateType.Param)
                    {
                        if (blockItem.ParamIds == null || !blockItem.ParamIds.Any())
                        {
                            return false;
                        }
                        foreach (int paramId in blockItem.ParamIds)
                        {
                            int? blockId = ParamHelper.Instance.GetBlockByParamId(paramId);
                            if (blockId != blockItem.BlockId)
                            {
                                return false;
                            }
                        }
                    }
                }
                // Every row orientate parameter must be a parameter of the target block. A single
                // id outside it rejects the whole configuration.
                if (paramIds.Exists(p => !dataTemplateParamIds.Contains(p)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 验证数据映射项是否正确
        /// </summary>
        /// <param name="linkItem"></param>
        /// <returns></returns>
        private bool VerifyDataMapItems(SourceLinkItem linkItem)
        {
            // Unlike the orientate sections, data mapping is mandatory: a missing or empty map
            // list fails verification.
            if (linkItem.DataMapItems == null || !linkItem.DataMapItems.Any())
            {
                return false;
            }
            List<int> dataTemplateParamIds = DataBaseAdapter.Instance.FindBlock(linkItem.BlockId.Value).Params.Select(p => p.Id).ToList();
            foreach (IDataMap dataMapItem in linkItem.DataMapItems)
            {
                List<MapBlockItem> blockItems = dataMapItem.GetMapBlockItems();
                if (blockItems == null || !blockItems.Any())
                {
                    return false;
                }
                List<int> paramIds = dataMapItem.GetMapParamIds();
                if (paramIds == null || !paramIds.Any())
                {
                    return false;
                }
                foreach (MapBlockItem blockItem in blockItems)
                {
                    // Each mapped block must be a configured source block and must list parameter
                    // ids that all belong to it.
                    if (!linkItem.SourceBlocks.Exists(p => p.BlockId == blockItem.BlockId))
                    {
                        return false;
                    }
                    if (blockItem.ParamIds == null || !blockItem.ParamIds.Any())
                    {
                        return false;
                    }
                    foreach (int paramId in blockItem.ParamIds)
                    {
                        int? blockId = ParamHelper.Instance.GetBlockByParamId(paramId);
                        if (blockId != blockItem.BlockId)
                        {
                            return false;
                        }
                    }
                }
                // Only positive map parameter ids must exist in the target block. Zero and
                // negative ids pass this check, matching GetMapParamIdInTargetRow, which keeps
                // negative ids unchecked.
                if (paramIds.Exists(p => p > 0 && !dataTemplateParamIds.Contains(p)))
                {
                    return false;
                }
            }
            return true;
        }

    }

}
