/*
 * Resolves row links: for a link item whose type is a row link, it finds which source tables or
 * rows the current block's rows point to. It also turns a target row into a source data code and
 * fills a target row from the data a code designates. A source data code is built through
 * SourceDataCodeHelper from a block ID, an optional table index and an optional row index, and the
 * same helper recovers those parts. GetSourceDataCode builds such codes from the orientation
 * items, while SetSourceDataToTargetRow decodes one through four value readers and merges their
 * dictionaries before writing into the row. RevertDataChanged applies the inverse of a recorded
 * table or row change and returns args describing that inverse. The Verify methods check a link's
 * configuration, and two per-block caches hold parameter ID lists used for reverse processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using DBService.DBData;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using WELRITO.DataBaseService;


namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 行数据关联 辅助类
    /// </summary>
    internal  class RowLinkItemHelper : InstanceBase<RowLinkItemHelper>
    {
        #region 错误码
        /// <summary>
        /// Passed to ErrorCodeException when an extend item yields no data or data that is not row
        /// data.
        /// </summary>
        private const int ExtendDataErrorCode = 1179650;
        /// <summary>
        /// Passed to ErrorCodeException when a code's block is not a source block of the link, or
        /// when a source table or 2D table cannot be found.
        /// </summary>
        private const int DataNotExistErrorCode = 1180161;
        /// <summary>
        /// Passed to ErrorCodeException when a table index or row index decoded from a source data
        /// code falls outside its collection.
        /// </summary>
        private const int IndexOutRangeErrorCode = 1180169;
        #endregion

        #region 公共方法


        #region 获取指向中的源数据

        /// <summary>
        /// 获取指向  中的源数据
        /// </summary>
        /// <param name="template">当前交易模板(不能为空)</param>
        /// <param name="linkItem">当前关联道具(不能为空)</param>
        /// <param name="sourceBlockId">源分块ID</param>
        /// <returns>指向集合（可能为空）</returns>
        /// <exception cref="ArgumentNullException">参数为空异常</exception>
        public List<CollectionDataBase> GetOrientateSourcedData(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
        {
            // Both arguments are required, and a missing one throws before any configuration is
            // read.
            if (template == null || linkItem == null)
                throw new ArgumentNullException("GetOrientateSourcedData Argument null!");

            // Only row links are handled here; any other link type, or one that cannot be
            // determined, is passed to ThrowLinkConfigError.
            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");

            // The orientation type configured for this particular source block decides whether it
            // is addressed as whole tables or as rows.
            SourceOrientateDataType? sourceOrientateDataType = SourceLinkItemHelper.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (sourceOrientateDataType == null)
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetOrientateSourcedData");

            // The block's own shape is needed as well, because the same orientation type is read
            // differently from a plain table and from a 2D table.
            BlockType? sourceBlockType = TemplateHelper.Instance.GetBlockType(sourceBlockId);

            List<CollectionDataBase> ret = new List<CollectionDataBase>();
            // Three pairings are handled. Table orientation on a 2D block yields one
            // TableCollection, and Row orientation on a 2D block yields one RowCollection per
            // source table hit. Row orientation on a plain table yields a single RowCollection.
            // Any other pairing, such as Table orientation on a plain table, falls through and the
            // empty list is returned.
            if (sourceOrientateDataType == SourceOrientateDataType.Table && sourceBlockType == BlockType.Table2d)
            {
                TableCollection tableCollection = this.GetOrientateTablesInTwoDimenSource(template, linkItem, sourceBlockId);
                if (tableCollection != null)
                    ret.Add(tableCollection);
            }
            else if (sourceOrientateDataType == SourceOrientateDataType.Row && sourceBlockType == BlockType.Table2d)
            {
                // A null result ends the call with the empty list, and null entries are skipped,
                // so callers can iterate the result without checks.
                List<RowCollection> collection = this.GetOrientateRowsInTwoDimenSource(template, linkItem, sourceBlockId);
                if (collection == null)
                    return ret;

                foreach (RowCollection row in collection)
                {
                    if (row != null)
                        ret.Add(row);
                }
            }
            else if (sourceOrientateDataType == SourceOrientateDataType.Row && sourceBlockType == BlockType.Table)
            {
                RowCollection rowCollection = this.GetOrientateRowsInOneDimenSource(template, linkItem, sourceBlockId);
                if (rowCollection != null)
                    ret.Add(rowCollection);
            }

            return ret;
        }


        #endregion

        #region 获取指向中的源数据的 sourceDataCode

        /// <summary>
        /// 获取指向  中的源数据的 sourceDataCode
        /// </summary>
        /// <param name="template">当前交易模板(不能为空)</param>
        /// <param name="linkItem">当前关联道具(不能为空)</param>
        /// <param name="targetTable">目标表格(不能为空)</param>
        /// <param name="targetRow">目标行对象（不能为空）</param>
        /// <returns>sourceDataCode</returns>
        /// <exception cref="ArgumentNullException">参数为空异常</exception>
        public long? GetSourceDataCode(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable, RowItemParam targetRow)
        {
            // All four arguments are required. The lookup tries extend data first and only then
            // the link's source blocks.
            if (template == null || linkItem == null || targetTable == null || targetRow == null)
                throw new ArgumentNullException("GetSourceDataCode Argument null!");

            // Extend rows carry codes assigned by position in GetOriginalExtendRows. If the target
            // row's code matches one of them, the row came from extend data and that code is
            // returned unchanged. Both sides are cast to SourceRowItemParam, so the target row and
            // every extend row are expected to be of that type.
            List<RowItemParam> extendRows = this.GetOriginalExtendRows(template, linkItem);
            RowItemParam searchedRow = extendRows.FirstOrDefault(p => ((SourceRowItemParam)p).SourceDataCode == ((SourceRowItemParam)targetRow).SourceDataCode);

            if (searchedRow != null)
                return ((SourceRowItemParam)searchedRow).SourceDataCode;

            // Without a block orientation, the first configured source block is used. A block
            // orientation overrides this by choosing the block from the target table and row, and
            // a null choice ends the lookup with null.
            int? sourceBlockId = linkItem.SourceBlocks.FirstOrDefault().BlockId;
            if (linkItem.BlockOrientate != null)
            {
                sourceBlockId = linkItem.BlockOrientate.GetSourceBlockId(template, targetTable, targetRow);
            }
            if (sourceBlockId == null)
                return null;

            long? ret = null;
            // For a plain table only a row index goes into the code. For a 2D block the table
            // index always goes in, plus the row index when rows are the orientation unit.
            BlockType? sourceBlockType = TemplateHelper.Instance.GetBlockType(sourceBlockId.Value);
            if (BlockType.Table == sourceBlockType.Value)
            {
                // The row orientation chosen is the first one whose block items include the source
                // block. The source row's position in the source table becomes the row index; for
                // example, the fourth row of the table gives GetSourceDataCode(blockId, null, 3).
                IRowOrientate orientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
                TableParam sourceTable = TemplateHelper.Instance.GetTable(template, sourceBlockId.Value);
                RowItemParam sourceRow = orientate.GetSourceRow(template, sourceTable, targetTable, targetRow);
                if (sourceRow == null)
                    return null;

                int rowIndex = sourceTable.RowParams.IndexOf(sourceRow);
                ret = SourceDataCodeHelper.Instance.GetSourceDataCode(sourceBlockId, null, rowIndex);
            }
            else
            {
                // A 2D source block must have a configured orientation type and a table
                // orientation covering it; a missing one is passed to ThrowLinkConfigError.
                SourceOrientateDataType? sourceOrientateDataType = SourceLinkItemHelper.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
                if (sourceOrientateDataType == null)
                    LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetSourceDataCode");

                ITableOrientate orientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId.Value));
                if (orientate == null)
                    LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetSourceDataCode");
                
                // The table orientation picks which table inside the 2D block the target row
                // refers to, and no match means no code.
                TableParam sourceTable = orientate.GetSourceTable(template, sourceBlockId.Value, targetTable, targetRow);
                if (sourceTable == null)
                    return null;

                Table2dParam sourceTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId.Value);
                // The table's position inside the 2D block is the table index. For example, a
                // target row mapping to the second table gives (blockId, 1, null) under Table
                // orientation. If it maps to that table's third row under Row orientation, it
                // gives (blockId, 1, 2).
                int tableIndex = sourceTable2d.TableParams.IndexOf(sourceTable);

                if (sourceOrientateDataType == SourceOrientateDataType.Table)
                {
                    ret = SourceDataCodeHelper.Instance.GetSourceDataCode(sourceBlockId, tableIndex, null);
                }
                else
                {
                    // Rows inside the chosen table are resolved by the first row orientation
                    // covering the same block, with the chosen table passed as the source table.
                    IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId.Value));
                    RowItemParam sourceRow = rowOrientate.GetSourceRow(template, sourceTable, targetTable, targetRow);
                    if (sourceRow == null)
                        return null;

                    int rowIndex = sourceTable.RowParams.IndexOf(sourceRow);
                    ret = SourceDataCodeHelper.Instance.GetSourceDataCode(sourceBlockId, tableIndex, rowIndex);
                }
            }

            return ret;
        }
        #endregion

        #region  获取指向中的原始扩展数据


        /// <summary>
        /// 获取  指向中的原始扩展数据,例如 文件列表等
        /// </summary>
        /// <param name="template">当前交易模板(不能为空)</param>
        /// <param name="linkItem">当前关联道具(不能为空)</param>
        /// <returns>指向集合（可能包含0个子项）</returns>
        /// <exception cref="ArgumentNullException">参数为空异常</exception>
        /// <exception cref="ErrorCodeException">数据集末通过源扩展类型获取</exception>
        public List<RowItemParam> GetOriginalExtendRows(TemplateBase template, SourceLinkItem linkItem)
        {
            // Both arguments are required, and the link must be a row link before its extend items
            // are read.
            if (template == null || linkItem == null)
                throw new ArgumentNullException("GetOriginalExtendRows Argument null!");

            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetOriginalExtendRows");

            List<RowItemParam> rows = new List<RowItemParam>();
            // A link with no extend items gets an empty list, not an error.
            if (linkItem.DataExtendItems == null)
                return rows;
            
            foreach (IDataExtend extendItem in linkItem.DataExtendItems)
            {
                // Each extend item is asked for its data with the flag false and two null
                // arguments. Anything other than a row collection throws with ExtendDataErrorCode,
                // so one bad extend item aborts the whole call.
                CollectionDataBase extendData = extendItem.GetExtendDatas(template, false, null, null);
                if (extendData == null || extendData.DataType != SourceDataType.Row)
                    throw new ErrorCodeException(ExtendDataErrorCode, "GetOriginalExtendRows GetExtendDataError!");

                rows.AddRange((extendData as RowCollection).Rows);
            }

            // 添加行号信息
             for (int i = 0; i < rows.Count; i++)
            {
                // Rows from all extend items are numbered in one running sequence, with no block
                // or table part in the code. For example, two items returning 2 and 3 rows give
                // row indexes 0 to 4. These codes are rewritten on every call, and
                // GetSourceDataCode matches target rows against them.
                SourceRowItemParam row = rows[i] as SourceRowItemParam;
                row.SourceDataCode = SourceDataCodeHelper.Instance.GetSourceDataCode(null, null, i, false);                 
            }
            return rows;
        }

        #endregion


        #region 设置数据到 指定目标行数据对象中
        /// <summary>
        /// 设置数据到 指定目标行数据对象中
        /// </summary>
        /// <param name="template">当前交易模板</param>
        /// <param name="linkItem">行关联道具</param>
        /// <param name="sourceDataCode">源数据编码</param>
        /// <param name="targetRow">目标行数据对象</param>
        public void SetSourceDataToTargetRow(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode, RowItemParam targetRow)
        {
            // The three object arguments are required, and the link must be a row link.
            if (template == null || linkItem == null || targetRow == null)
                throw new ArgumentNullException("SetSourceDataToTargetRow Argument null!");

            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "SetSourceDataToTargetRow");

            // The block part of the code must be one of the link's source blocks. Otherwise
            // ErrorCodeException with DataNotExistErrorCode is thrown, carrying the decoded block
            // ID, which may be empty, in its message.
            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            if (sourceBlockId == null || !linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
                throw new ErrorCodeException(DataNotExistErrorCode, "SetSourceDataToTargetRow NotFindData ! Source Block ID : " + sourceBlockId);
                                    
            // 获取现有机制的数据
            List<Dictionary<int, string>> existSources = new List<Dictionary<int, string>>();
            // The four readers are queried in a fixed order: block orientation, table orientation,
            // row orientation, then data mapping. Each one returns an empty dictionary when its
            // kind of item is not configured or does not cover the code's block.
            existSources.Add(this.GetBlockOrientateValue(template, linkItem, sourceDataCode));// 分块定位
            existSources.Add(this.GetTableOrientateValue(template, linkItem, sourceDataCode));// 表格定位
            existSources.Add(this.GetRowOrientateValue(template, linkItem, sourceDataCode));// 行定位
            existSources.Add(this.GetMapValue(template, linkItem, sourceDataCode));// 数据映射
            Dictionary<int, string> dicSource = new Dictionary<int, string>();
            // When two readers supply the same parameter ID, the earlier reader wins. For example,
            // if block orientation gives parameter 5 the value "A" and the data map gives it "B",
            // the row receives "A". Reordering the Add calls above changes which value prevails.
            foreach (Dictionary<int, string> d in existSources)
            {
                foreach (int paramId in d.Keys)
                {
                    if (!dicSource.ContainsKey(paramId))
                        dicSource.Add(paramId, d[paramId]);
                }
            }
            // 为目标数据赋值
            foreach (int paramId in dicSource.Keys)
            {
                // Parameter IDs that the target row does not contain are skipped, and values are
                // written through SetRamValue with false. Afterwards the row is stamped with the
                // code, which GetSourceDataCode compares against extend row codes.
                ParamBase param = targetRow.GetParamByParamId(paramId);
                if (param != null)
                    param.SetRamValue(dicSource[paramId], false);

            }
            // 如果发生变化，方便逆向处理，将源数据记录到行对象中
            ((SourceRowItemParam)targetRow).SourceDataCode = sourceDataCode;

        }


        #endregion


        #region  获取存放在分块定位中的参数ID集合
        /// <summary>
        ///  获取存放在分块定位中的参数ID集合(主要用于逆向处理时，对关联数据集的判断逻辑)
        /// </summary>
        /// <param name="template">模板对象</param>
        /// <param name="linkItem">关联道具</param>
        /// <returns>分块参数ID集合(可能包含0个子项)</returns>
        public List<int> GetOrientateParamIdInTargetRow(TemplateBase template, SourceLinkItem linkItem)
        {
            // Results are cached per target block ID in _rowOrientateParamIds for the life of this
            // instance. A cached list is returned as is, even for a different link item with the
            // same block ID, and the caller receives the very list held in the cache. A null block
            // ID gives an empty list without caching.
            List<int> ret = new List<int>();
            if (linkItem.BlockId == null)
                return ret;

            if (_rowOrientateParamIds.ContainsKey(linkItem.BlockId.Value))
                return _rowOrientateParamIds[linkItem.BlockId.Value];

            // A non-row link returns an empty list and nothing is cached, so this check repeats on
            // later calls for that block.
            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
                return ret;

            // 表或行数据模板
            RowItemParam dataTemplate = TemplateHelper.Instance.GetTableDataTemplate(template, linkItem.BlockId.Value);

            // Block, table and row orientations are gathered into one list so their parameter IDs
            // are scanned alike; any orientation collection that is null is left out.
            List<IOrientate> allOrientate = new List<IOrientate>();
            if (linkItem.BlockOrientate != null)
                allOrientate.Add(linkItem.BlockOrientate);
            if (linkItem.TableOrientateItems != null)
                allOrientate.AddRange(linkItem.TableOrientateItems);
            if (linkItem.RowOrientateItems != null)
                allOrientate.AddRange(linkItem.RowOrientateItems);

            foreach (IOrientate orientate in allOrientate)
            {
                // A parameter ID is kept only if it belongs to the target block and appears in
                // that block's data template. Each ID is kept once, even when several orientations
                // name it.
                List<int> orientateParamIds = orientate.GetOrientateParamIds();
                foreach (int id in orientateParamIds)
                {
                    int? blockId = ParamHelper.Instance.GetBlockByParamId(id);
                    if (blockId == null)
                        continue;

                    if (blockId.Value == linkItem.BlockId.Value)
                    {
                        if (dataTemplate.GetParamList().Exists(p => p.Id == id))
                        {
                            if (!ret.Contains(id))
                                ret.Add(id);
                        }
                    }
                }
            }

            // The list is cached only after it is fully built, including when it ends up empty.
            _rowOrientateParamIds.Add(linkItem.BlockId.Value, ret);

            return ret;
        }
        #endregion

        #region  获取存放在数据映射中的参数ID集合
        /// <summary>
        ///  获取存放在数据映射中的参数ID集合(主要用于逆向处理时，对关联数据集的判断逻辑)
        /// </summary>
        /// <param name="template">模板对象</param>
        /// <param name="linkItem">关联道具</param>
        /// <returns>分块参数ID集合(可能包含0个子项)</returns>
        /// <exception cref="ArgumentNullException">关联道具为空</exception>
        public List<int> GetMapParamIdInTargetRow(TemplateBase template, SourceLinkItem linkItem)
        {
            // Both arguments are required. The rest follows GetOrientateParamIdInTargetRow, but
            // reads data map items and caches into _rowMapParamIds.
            if (template == null || linkItem == null)
                throw new ArgumentNullException("ApplyLink Argument null!");

            List<int> ret = new List<int>();
            if (linkItem.BlockId == null)
                return ret;

            // A cached list for the block ID is returned directly, whatever link item is passed,
            // and it is the same list instance stored in the cache.
            if (_rowMapParamIds.ContainsKey(linkItem.BlockId.Value))
                return _rowMapParamIds[linkItem.BlockId.Value];

            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            if (linkType == null || linkType != SourceLinkType.RowLink)
                return ret;

            // 表或行数据模板
            RowItemParam dataTemplate = TemplateHelper.Instance.GetTableDataTemplate(template, linkItem.BlockId.Value);

            // Unlike the orientation version, IDs are not de-duplicated, so an ID named by two
            // maps appears twice. Negative IDs are added without any block or template check.
            foreach (IDataMap dataMapItem in linkItem.DataMapItems)
            {
                List<int> mapParamIds = dataMapItem.GetMapParamIds();
                foreach (int id in mapParamIds)
                {
                    // -1 -2 为自定义的类型，比如文件列表等
                    if (id < 0)
                    {
                        ret.Add(id);
                        continue;
                    }

                    #region 非自定义扩展类型
                    // A positive ID counts only if its parameter lives in the target block and
                    // appears in the block's data template; IDs with no known block are dropped.
                    int? blockId = ParamHelper.Instance.GetBlockByParamId(id);
                    if (blockId == null)
                        continue;

                    if (blockId.Value == linkItem.BlockId.Value)
                    {
                        if (dataTemplate.GetParamList().Exists(p => p.Id == id))
                        {
                            ret.Add(id);
                        }
                    }
                    #endregion
                }
            }
            // Cached whatever its size; a non-row link returns before this point and is not
            // cached.
            _rowMapParamIds.Add(linkItem.BlockId.Value, ret);

            return ret;
        }
        #endregion

        #region 对数据进行反向操作

        /// <summary>
        /// 对数据进行反向操作
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public BaseSourceArgs RevertDataChanged(BaseSourceArgs args)
        {
            // Each case applies the inverse of the recorded change to the live table or 2D table
            // and returns new args describing that inverse, so passing the result back in reverses
            // it again. The cases that only break, and any source not listed, return null and
            // change nothing.
            BaseSourceArgs ret = null;
            switch (args.Source)
            {
                case UpdateSource.CancelAddTable:
                    // An added table is removed, and its index is captured first so the returned
                    // DeleteTableArgs can restore it to the same place.
                    AddTableArgs cancelAddTableArgs = args as AddTableArgs;
                    int insertTableIndex = cancelAddTableArgs.CurrentTable2dParam.TableParams.IndexOf(cancelAddTableArgs.AddTable);
                    cancelAddTableArgs.CurrentTable2dParam.TableParams.Remove(cancelAddTableArgs.AddTable);
                    ret = new DeleteTableArgs(insertTableIndex, cancelAddTableArgs.AddTable, cancelAddTableArgs.CurrentTable2dParam);
                    break;

                case UpdateSource.CancelAddRow:
                    // A single added row is undone the same way: record its index, remove it, and
                    // return DeleteRowArgs.
                    AddRowArgs cancelAddRowArgs = args as AddRowArgs;
                    int insertRowIndex = cancelAddRowArgs.CurrentTable.RowParams.IndexOf(cancelAddRowArgs.CurrentRow);
                    cancelAddRowArgs.CurrentTable.RowParams.Remove(cancelAddRowArgs.CurrentRow);
                    ret = new DeleteRowArgs(insertRowIndex, cancelAddRowArgs.CurrentRow, cancelAddRowArgs.CurrentTable);
                    break;

                case UpdateSource.BatchAddRow:
                    BatchAddRowArgs cancelBatchAddRowArgs = args as BatchAddRowArgs;
                    // 倒序关联/反向操作
                    List<RowItemParam> addedRows = new List<RowItemParam>();
                    List<int> addedIndexs = new List<int>();
                    // The batch is taken to be the last AddCount rows of the table. For example,
                    // with 10 rows and AddCount 3, indexes 7, 8 and 9 and their rows are recorded
                    // in that order.
                    for (int i = cancelBatchAddRowArgs.CurrentTable.RowParams.Count - cancelBatchAddRowArgs.AddCount; i < cancelBatchAddRowArgs.CurrentTable.RowParams.Count; i++)
                    {
                        addedIndexs.Add(i);
                        addedRows.Add(cancelBatchAddRowArgs.CurrentTable.RowParams[i]);
                    }
                    // 删除添加的节点
                    int removeIndex = cancelBatchAddRowArgs.CurrentTable.RowParams.Count - cancelBatchAddRowArgs.AddCount;
                    // Removing at the same index AddCount times clears the trailing rows, because
                    // each removal shifts the next row down into that index. In the example above,
                    // RemoveAt(7) runs three times and leaves 7 rows.
                    for (int i = 0; i < cancelBatchAddRowArgs.AddCount; i++)
                    {
                        cancelBatchAddRowArgs.CurrentTable.RowParams.RemoveAt(removeIndex);
                    }
                    ret = new BatchDeleteRowArgs(addedIndexs, addedRows, cancelBatchAddRowArgs.CurrentTable);
                    break;
                case UpdateSource.CancelDeleteTable:

                    // The deleted table goes back at its recorded index, and the result is an
                    // InsertTablesArgs holding just that table.
                    DeleteTableArgs cancelDeleteTableArgs = args as DeleteTableArgs;
                    cancelDeleteTableArgs.CurrentTable2dParam.TableParams.Insert(cancelDeleteTableArgs.DeletedIndex, cancelDeleteTableArgs.DeletedTable);
                    List<TableParam> list = new List<TableParam>();
                    list.Add(cancelDeleteTableArgs.DeletedTable);
                    ret = new InsertTablesArgs(cancelDeleteTableArgs.CurrentTable2dParam, list);
                    break;

                case UpdateSource.CancelBatchDeleteTable:
                    BatchDeleteTableArgs cancelBatchDeleteTableArgs = args as BatchDeleteTableArgs;
                    // Indexes are paired with their tables in a dictionary, so a repeated index
                    // makes Add throw ArgumentException.
                    Dictionary<int, TableParam> deletedTables = new Dictionary<int, TableParam>();
                    for (int i = 0; i < cancelBatchDeleteTableArgs.DeletedIndexs.Count; i++)
                    {
                        deletedTables.Add(cancelBatchDeleteTableArgs.DeletedIndexs[i], cancelBatchDeleteTableArgs.DeletedTables[i]);
                    }
                    List<KeyValuePair<int, TableParam>> listDeletedTables = deletedTables.ToList();
                    // 对值进行升序排列
                    listDeletedTables.Sort((m, n) => m.Key.CompareTo(n.Key));
                    // Inserting in ascending index order restores the original positions. Deleting
                    // indexes 2 and 5 from 7 tables leaves 5; inserting at 2 makes 6, then
                    // inserting at 5 makes 7 with both tables back in place. An index at or past
                    // the current count is appended instead.
                    foreach (KeyValuePair<int, TableParam> kvp in listDeletedTables)
                    {
                        if (kvp.Key >= cancelBatchDeleteTableArgs.CurrentTable2dParam.TableParams.Count)
                            cancelBatchDeleteTableArgs.CurrentTable2dParam.TableParams.Add(kvp.Value);
                        else
                            cancelBatchDeleteTableArgs.CurrentTable2dParam.TableParams.Insert(kvp.Key, kvp.Value);
                    }
                    // The returned args list the tables in DeletedTables order, not in the sorted
                    // order used for insertion.
                    ret = new InsertTablesArgs(cancelBatchDeleteTableArgs.CurrentTable2dParam, cancelBatchDeleteTableArgs.DeletedTables);
                    break;

                case UpdateSource.CancelDeleteRow:
                    DeleteRowArgs cancelDeleteRowArgs = args as DeleteRowArgs;
                    // The deleted row goes back at its recorded index, and an InsertRowsArgs for
                    // that single row is returned.
                    cancelDeleteRowArgs.CurrentTable.RowParams.Insert(cancelDeleteRowArgs.DeletedIndex, cancelDeleteRowArgs.DeletedRow);
                    List<RowItemParam> rows = new List<RowItemParam>();
                    rows.Add(cancelDeleteRowArgs.DeletedRow);
                    ret = new InsertRowsArgs(cancelDeleteRowArgs.CurrentTable, rows);
                    break;
                case UpdateSource.CancelBatchDeleteRow:
                    BatchDeleteRowArgs cancelBatchDeleteRowArgs = args as BatchDeleteRowArgs;
                    // Follows the batch table case: indexes are paired with rows, sorted
                    // ascending, and inserted one by one. An index at or past the end is appended,
                    // and a duplicate index throws in Add.
                    Dictionary<int, RowItemParam> deletedRows = new Dictionary<int, RowItemParam>();
                    for (int i = 0; i < cancelBatchDeleteRowArgs.DeletedIndexs.Count; i++)
                    {
                        deletedRows.Add(cancelBatchDeleteRowArgs.DeletedIndexs[i], cancelBatchDeleteRowArgs.DeletedRows[i]);
                    }
                    List<KeyValuePair<int, RowItemParam>> listDeletedRows = deletedRows.ToList();
                    // 对值进行升序排列
                    listDeletedRows.Sort((m, n) => m.Key.CompareTo(n.Key));
                    foreach (KeyValuePair<int, RowItemParam> kvp in listDeletedRows)
                    {
                        if (kvp.Key >= cancelBatchDeleteRowArgs.CurrentTable.RowParams.Count)
                            cancelBatchDeleteRowArgs.CurrentTable.RowParams.Add(kvp.Value);
                        else
                            cancelBatchDeleteRowArgs.CurrentTable.RowParams.Insert(kvp.Key, kvp.Value);
                    }
                    // As with tables, the returned args keep the DeletedRows order.
                    ret = new InsertRowsArgs(cancelBatchDeleteRowArgs.CurrentTable, cancelBatchDeleteRowArgs.DeletedRows);
                    break;
                case UpdateSource.CancelDowunTable2DMove:
                    Table2DMoveArgs cancelTable2DMoveArgs = args as Table2DMoveArgs;
                    // The table's current position is captured before it is moved back to
                    // PreviousPos. That position becomes PreviousPos of the returned args, so
                    // applying them again restores the move.
                    insertTableIndex = cancelTable2DMoveArgs.CurrentTable2dParam.TableParams.IndexOf(cancelTable2DMoveArgs.CurrentTable);
                    cancelTable2DMoveArgs.CurrentTable2dParam.TableParams.Remove(cancelTable2DMoveArgs.CurrentTable);
                    cancelTable2DMoveArgs.CurrentTable2dParam.TableParams.Insert(cancelTable2DMoveArgs.PreviousPos, cancelTable2DMoveArgs.CurrentTable);

                    ret = new Table2DMoveArgs(cancelTable2DMoveArgs.CurrentTable2dParam, cancelTable2DMoveArgs.CurrentTable, insertTableIndex);
                    break;
                case UpdateSource.CancelUpTableMove:
                    TableMoveUpArgs cancelTableMoveUpArgs = args as TableMoveUpArgs;
                    // Undoing a move up shifts the row one place later, with the target index
                    // computed before removal. In [a, b, X, c, d], X at index 2 gives 3; after
                    // removal, inserting at 3 yields [a, b, c, X, d]. The returned args are a
                    // move-down.
                    insertRowIndex = cancelTableMoveUpArgs.CurrentTable.RowParams.IndexOf(cancelTableMoveUpArgs.CurrentRow) + 1;
                    cancelTableMoveUpArgs.CurrentTable.RowParams.Remove(cancelTableMoveUpArgs.CurrentRow);
                    cancelTableMoveUpArgs.CurrentTable.RowParams.Insert(insertRowIndex, cancelTableMoveUpArgs.CurrentRow);
                    ret = new TableMoveDownArgs(cancelTableMoveUpArgs.CurrentTable, cancelTableMoveUpArgs.CurrentRow);
                    break;
                case UpdateSource.CancelDownTableMove:
                    TableMoveDownArgs cancelTableMoveDownArgs = args as TableMoveDownArgs;
                    // Undoing a move down shifts the row one place earlier. In [a, b, c, X, d], X
                    // at index 3 gives 2; after removal, inserting at 2 yields [a, b, X, c, d].
                    // The returned args are a move-up.
                    insertRowIndex = cancelTableMoveDownArgs.CurrentTable.RowParams.IndexOf(cancelTableMoveDownArgs.CurrentRow) - 1;
                    cancelTableMoveDownArgs.CurrentTable.RowParams.Remove(cancelTableMoveDownArgs.CurrentRow);
                    cancelTableMoveDownArgs.CurrentTable.RowParams.Insert(insertRowIndex, cancelTableMoveDownArgs.CurrentRow);
                    ret = new TableMoveUpArgs(cancelTableMoveDownArgs.CurrentTable, cancelTableMoveDownArgs.CurrentRow);
                    break;
                case UpdateSource.CancelParamValueChanged:
                    ValueChangedArgs cancelParamValueChanged = args as ValueChangedArgs;
                    // The parameter's current value is read before ChangedValue is written back,
                    // and it becomes the changed value of the returned args, so the two values
                    // swap on each pass.
                    string targetValue = cancelParamValueChanged.CurrentParamBase.Value;
                    cancelParamValueChanged.CurrentParamBase.SetRamValue(cancelParamValueChanged.ChangedValue, false);
                    ret = new ValueChangedArgs(cancelParamValueChanged.CurrentParamBase, targetValue);
                    break;
                case UpdateSource.CancelRowValueChanged:
                    RowValueChangedArgs cancelRowValueChanged = args as RowValueChangedArgs;
                    // The same swap for a row-level change; the returned args name the row and
                    // identify the parameter by its ID.
                    targetValue = cancelRowValueChanged.CurrentParamBase.Value;
                    cancelRowValueChanged.CurrentParamBase.SetRamValue(cancelRowValueChanged.ChangedValue, false);
                    ret = new RowValueChangedArgs(cancelRowValueChanged.CurrentRow, cancelRowValueChanged.CurrentParamBase.Id, targetValue);
                    break;
                case UpdateSource.UndoRedoRowChanged:
                    RowChangedArgs cancelRowChangedArgs = args as RowChangedArgs;
                    // The current row is replaced in place by SourceRow at the same index. The
                    // returned args swap the two rows, so a second pass puts the current row back.
                    insertRowIndex = cancelRowChangedArgs.CurrentTable.RowParams.IndexOf(cancelRowChangedArgs.CurrentRow);
                    cancelRowChangedArgs.CurrentTable.RowParams[insertRowIndex] = cancelRowChangedArgs.SourceRow;
                    ret = new RowChangedArgs(cancelRowChangedArgs.CurrentTable, cancelRowChangedArgs.SourceRow, cancelRowChangedArgs.CurrentRow);
                    break;
                // These sources need no structural change here and leave the result null.
                case UpdateSource.EscSelectedVaryNodes:
                    break;
                case UpdateSource.CancelSelectedVaryNodes:
                    break;
                case UpdateSource.EscBatchDeleteVaryNodes:
                    break;
                case UpdateSource.CancelBatchDeleteVaryNodes:
                    break;
                case UpdateSource.SpreadProc:
                    break;
            }

            return ret;
        }
        #endregion

        #region 行关联校验
        /// <summary>
        /// 行关联校验
        /// </summary>
        /// <param name="linkItem">当前行关联道具</param>
        /// <returns>关联是否正确</returns>
        public bool VerifyRowSourceLink(SourceLinkItem linkItem)
        {
            // 关联类型
            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            // The checks run in order and stop at the first failure: link type, source blocks,
            // table orientations, row orientations, data maps. An absent table or row orientation
            // list passes its own check, but data maps must exist.
            if (linkType == null || linkType != SourceLinkType.RowLink)
                return false;
            // 源信息项
            if (!this.VerifySourceItems(linkItem))
                return false;
            // 表格定位项
            if (!this.VerifyTableOrientateItems(linkItem))
                return false;
            // 行格定位项
            if (!this.VerifyRowOrientateItems(linkItem))
                return false;
            // 数据映射项
            if (!this.VerifyDataMapItems(linkItem))
                return false;

            return true;

        }

        #endregion

        #endregion

        #region 内部方法

        #region 获取指向中的来源数据


        /// <summary>
        /// 获取指向 一维数据 中的来源数据
        /// </summary>
        /// <param name="template">当前交易模板(不能为空)</param>
        /// <param name="linkItem">当前关联道具(不能为空)</param>
        /// <param name="sourceBlockId">源分块ID</param>
        /// <returns>指向对象</returns>
        /// <exception cref="ErrorCodeException">源表格不存在</exception>
        private RowCollection GetOrientateRowsInOneDimenSource(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
        {
            // Despite its name, targetTable holds the source block's table; a missing table throws
            // with DataNotExistErrorCode.
            TableParam targetTable = TemplateHelper.Instance.GetTable(template, sourceBlockId);
            if (targetTable == null)
                throw new ErrorCodeException(DataNotExistErrorCode, "GetOrientateRowsInOneDimenSource NotFindData! Source Block ID : " + sourceBlockId);

            RowCollection rowCollection = new RowCollection(targetTable, null);

            // The row orientation is the first one covering the source block. linkItem.BlockId is
            // read with .Value below, so a link without a block ID throws
            // InvalidOperationException.
            IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(
                    p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));

            BlockType? blockType = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);
            // 如果当前为一维，则直接获取当前表格节点，然后通过行定位 获得源块的行数据
            if (BlockType.Table == blockType.Value)
            {
                // Each row of the current plain table maps to at most one source row. Rows are not
                // de-duplicated, so a source row matched by two current rows appears twice. A
                // current block of any other type leaves the collection empty.
                TableParam currTable = TemplateHelper.Instance.GetTable(template, linkItem.BlockId.Value);
                foreach (RowItemParam row in currTable.RowParams)
                {
                    RowItemParam mapRow = rowOrientate.GetSourceRow(template, targetTable, currTable, row);
                    if (mapRow != null)
                        rowCollection.Rows.Add(mapRow);
                }
            }
            else if (BlockType.Table2d == blockType.Value)// 如果当前为二维，则通过表格和行定位锁定行
            {
                // For a 2D current block, every row of every table is mapped the same way, and all
                // results go into the single collection.
                Table2dParam currTable2d = TemplateHelper.Instance.GetTable2d(template, linkItem.BlockId.Value);
                foreach (TableParam currTable in currTable2d.TableParams)
                {
                    foreach (RowItemParam currRow in currTable.RowParams)
                    {
                        RowItemParam mapRow = rowOrientate.GetSourceRow(template, targetTable, currTable, currRow);
                        if (mapRow != null)
                            rowCollection.Rows.Add(mapRow);
                    }
                }

            }

            return rowCollection;
        }

        /// <summary>
        /// 获取指向 二维数据 中的来源数据(指向 Table )
        /// </summary>
        /// <param name="template">当前交易模板(不能为空)</param>
        /// <param name="linkItem">当前关联道具(不能为空)</param>
        /// <param name="sourceBlockId">源分块ID</param>
        /// <returns>指向对象</returns>
        private TableCollection GetOrientateTablesInTwoDimenSource(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
        {
            // The first table orientation covering the source block decides, for each current row,
            // which source table that row points to.
            Table2dParam targetTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId);
            TableCollection tableCollection = new TableCollection(targetTable2d, null);

            ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(
                p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));

            BlockType? blockType = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);
            // 如果当前为一维，则直接获取当前行格子点，然后通过表格定位和 行定位 获得源块的表 格子相关数据
            if (BlockType.Table == blockType.Value)
            {
                TableParam currTable = TemplateHelper.Instance.GetTable(template, linkItem.BlockId.Value);
                // Each current row contributes its mapped table, so the same source table is added
                // once for every row that maps to it.
                foreach (RowItemParam row in currTable.RowParams)
                {
                    TableParam mapTable = tableOrientate.GetSourceTable(template, sourceBlockId, currTable, row);
                    if (mapTable != null)
                        tableCollection.Tables.Add(mapTable);
                }
            }
            else if (BlockType.Table2d == blockType.Value)
            // 如果当前为二维，则通过表格和行定位锁定格子点，然后通过 表格定位和 行定位 获得源块的表 格子相关数据
            {
                // For a 2D current block, each row of each table is mapped to a source table the
                // same way, without de-duplication.
                Table2dParam currTable2d = TemplateHelper.Instance.GetTable2d(template, linkItem.BlockId.Value);
                foreach (TableParam currTable in currTable2d.TableParams)
                {
                    foreach (RowItemParam currRow in currTable.RowParams)
                    {
                        TableParam mapTable = tableOrientate.GetSourceTable(template, sourceBlockId, currTable, currRow);
                        if (mapTable != null)
                            tableCollection.Tables.Add(mapTable);
                    }
                }
            }

            return tableCollection;
        }

        /// <summary>
        /// 获取指向 二维数据 中的来源数据(指向 Row)
        /// </summary>
        /// <param name="template">当前交易模板(不能为空)</param>
        /// <param name="linkItem">当前关联道具(不能为空)</param>
        /// <param name="sourceBlockId">源分块ID</param>
        /// <returns>指向对象集合（可能为空）</returns>
        /// <exception cref="ErrorCodeException">源二维表格不存在</exception>
        private List<RowCollection> GetOrientateRowsInTwoDimenSource(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
        {
            // A missing source 2D table throws with DataNotExistErrorCode.
            Table2dParam targetTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId);
            if (targetTable2d == null)
                throw new ErrorCodeException(DataNotExistErrorCode, "GetOrientateRowsInTwoDimenSource NotFindData! Source Block ID : " + sourceBlockId);

            List<RowCollection> rowCollections = new List<RowCollection>();
            // Two orientations covering the source block are used: the table orientation picks the
            // source table, and the row orientation picks the row within it.
            ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            BlockType? blockType = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);

            // 如果当前为一维，则直接获取当前行格子点，然后通过表格定位和 行定位 获得源块的表 格子相关数据
            if (BlockType.Table == blockType.Value)
            {
                TableParam currTable = TemplateHelper.Instance.GetTable(template, linkItem.BlockId.Value);
                foreach (RowItemParam row in currTable.RowParams)
                {
                    TableParam mapTable = tableOrientate.GetSourceTable(template, sourceBlockId, currTable, row);
                    if (mapTable == null)
                        continue;

                    RowItemParam mapRow = rowOrientate.GetSourceRow(template, mapTable, currTable, row);
                    if (mapRow == null)
                        continue;

                    // Rows are grouped by source table, matched by reference, with one
                    // RowCollection per table in first-seen order. For example, current rows
                    // mapping to (T1, r0), (T2, r4) and (T1, r2) give T1 with r0 and r2, then T2
                    // with r4. A row whose table or row lookup fails is skipped.
                    RowCollection collection = rowCollections.FirstOrDefault(p => p.Table == mapTable);
                    if (collection == null)
                    {
                        collection = new RowCollection(mapTable, null);
                        rowCollections.Add(collection);
                    }

                    collection.Rows.Add(mapRow);
                }
            }
            else if (BlockType.Table2d == blockType.Value)
            {
                // A 2D current block is walked table by table and row by row, with the same
                // grouping.
                Table2dParam currTable2d = TemplateHelper.Instance.GetTable2d(template, linkItem.BlockId.Value);
                foreach (TableParam currTable in currTable2d.TableParams)
                {
                    foreach (RowItemParam currRow in currTable.RowParams)
                    {
                        TableParam mapTable = tableOrientate.GetSourceTable(template, sourceBlockId, currTable, currRow);
                        if (mapTable == null)
                            continue;

                        RowItemParam mapRow = rowOrientate.GetSourceRow(template, mapTable, currTable, currRow);
                        if (mapRow == null)
                            continue;

                        RowCollection collection = rowCollections.FirstOrDefault(p => p.Table == mapTable);
                        if (collection == null)
                        {
                            collection = new RowCollection(mapTable, null);
                            rowCollections.Add(collection);
                        }

                        collection.Rows.Add(mapRow);
                    }
                }
            }

            return rowCollections;
        }



        #endregion

        #region 获取现有机制下的数据

        /// <summary>
        /// 获取 分块定位源 的值字典
        /// </summary>
        /// <param name="template">交易模板</param>
        /// <param name="linkItem">当前关联道具</param>
        /// <param name="sourceDataCode">源数据编码</param>
        /// <returns>参数ID - 参数值 字典</returns>
        private Dictionary<int, string> GetBlockOrientateValue(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode)
        {
            // Returns empty when no block orientation is configured. Otherwise the orientation is
            // asked for the values of the code's block only, and the first value of each
            // parameter's list is kept.
            Dictionary<int, string> dicRet = new Dictionary<int, string>();
            if (linkItem.BlockOrientate == null)
                return dicRet;

            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            Dictionary<int, List<string>> dicDatas = linkItem.BlockOrientate.GetAllOrientateParamValues(new List<int> { sourceBlockId.Value });

            // If the first entry's list is empty, the whole result is treated as empty, even when
            // other parameters have values.
            if (dicDatas == null || !dicDatas.Any() || !dicDatas.FirstOrDefault().Value.Any())
                return dicRet;

            foreach (KeyValuePair<int, List<string>> kvp in dicDatas)
            {
                dicRet.Add(kvp.Key, kvp.Value.FirstOrDefault());
            }
            return dicRet;
        }

        /// <summary>
        /// 获取 表格定位源 的值字典
        /// </summary>
        /// <param name="template">交易模板</param>
        /// <param name="linkItem">当前关联道具</param>
        /// <param name="sourceDataCode">源数据编码</param>
        /// <returns>参数ID - 参数值 字典</returns>
        /// <exception cref="ErrorCodeException">
        /// 当前分块中数量索引超过当前关联表格中的最大值
        /// </exception>
        internal Dictionary<int, string> GetTableOrientateValue(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode)
        {
            // Returns empty when no table orientations exist or none of them covers the code's
            // block.
            Dictionary<int, string> dicRet = new Dictionary<int, string>();
            if (linkItem.TableOrientateItems == null || !linkItem.TableOrientateItems.Any())
                return dicRet;

            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            ITableOrientate orientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (orientate == null)
                return dicRet;

            // Table orientation needs a 2D source block; any other type is passed to
            // ThrowLinkConfigError.
            BlockType? sourceBlockType = TemplateHelper.Instance.GetBlockType(sourceBlockId.Value);
            if (sourceBlockType == null || sourceBlockType != BlockType.Table2d)
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetTableOrientateValue");

            Table2dParam sourceTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId.Value);
            // The table index from the code must lie between 0 and TableParams.Count minus 1, or
            // IndexOutRangeErrorCode is thrown; with 4 tables, index 4 throws.
            int? tableIndex = SourceDataCodeHelper.Instance.GetTableIndex(sourceDataCode);
            if (tableIndex == null || tableIndex < 0 || tableIndex >= sourceTable2d.TableParams.Count)
                throw new ErrorCodeException(IndexOutRangeErrorCode, "GetTableOrientateValue IndexOutRange!");

            // A one-table collection makes the orientation report values for just the coded table,
            // and each parameter keeps its first value.
            TableCollection collection = new TableCollection(sourceTable2d, null);
            collection.Tables.Add(sourceTable2d.TableParams[tableIndex.Value]);
            Dictionary<int, List<string>> dics = orientate.GetAllOrientateParamValues(collection);
            if (dics == null || !dics.Any() || !dics.FirstOrDefault().Value.Any())
                return dicRet;

            foreach (KeyValuePair<int, List<string>> kvp in dics)
            {
                dicRet.Add(kvp.Key, kvp.Value.FirstOrDefault());
            }
            return dicRet;
        }

        /// <summary>
        /// 获取 行定位源 的值字典
        /// </summary>
        /// <param name="template">交易模板</param>
        /// <param name="linkItem">当前关联道具</param>
        /// <param name="sourceDataCode">源数据编码</param>
        /// <returns>参数ID - 参数值 字典</returns>
        /// <exception cref="ErrorCodeException">
        /// 当前分块中的表格索引超出值范围
        /// 当前表格中的行索引超出值范围
        /// </exception>
        internal Dictionary<int, string> GetRowOrientateValue(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode)
        {
            Dictionary<int, string> dicRet = new Dictionary<int, string>();
            if (linkItem.RowOrientateItems == null || !linkItem.RowOrientateItems.Any())
                return dicRet;

            // Returns empty when no row orientation covers the code's block; an unknown block type
            // is passed to ThrowLinkConfigError.
            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            IRowOrientate orientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (orientate == null)
                return dicRet;
            BlockType? sourceBlockType = TemplateHelper.Instance.GetBlockType(sourceBlockId.Value);
            if (sourceBlockType == null)
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetRowOrientateValue");

            TableParam sourceTable = null;
            // For a 2D block the code's table index selects the table. For any other type the
            // block's plain table is used and the table index is not read.
            if (sourceBlockType == BlockType.Table2d)
            {
                Table2dParam sourceTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId.Value);
                int? tableIndex = SourceDataCodeHelper.Instance.GetTableIndex(sourceDataCode);
                if (tableIndex == null || tableIndex < 0 || tableIndex >= sourceTable2d.TableParams.Count)
                    throw new ErrorCodeException(IndexOutRangeErrorCode, "GetRowOrientateValue IndexOutRange(1)!");

                sourceTable = sourceTable2d.TableParams[tableIndex.Value];
            }
            else
            {
                sourceTable = TemplateHelper.Instance.GetTable(template, sourceBlockId.Value);
            }

            // The row index must lie within the chosen table's rows, or IndexOutRangeErrorCode is
            // thrown. The row is then wrapped alone in a RowCollection.
            int? rowIndex = SourceDataCodeHelper.Instance.GetRowIndex(sourceDataCode);
            if (rowIndex == null || rowIndex < 0 || rowIndex >= sourceTable.RowParams.Count)
                throw new ErrorCodeException(IndexOutRangeErrorCode, "GetRowOrientateValue IndexOutRange(2)!");
            
            RowCollection collection = new RowCollection(sourceTable, null);
            collection.Rows.Add(sourceTable.RowParams[rowIndex.Value]);
            Dictionary<int, List<string>> dics = orientate.GetAllOrientateParamValues(collection);
            if (dics == null || !dics.Any() || !dics.FirstOrDefault().Value.Any())
                return dicRet;

            foreach (KeyValuePair<int, List<string>> kvp in dics)
            {
                dicRet.Add(kvp.Key, kvp.Value.FirstOrDefault());
            }
            return dicRet;
        }

        /// <summary>
        /// 获取 数据映射源 的值字典
        /// </summary>
        /// <param name="template">交易模板</param>
        /// <param name="linkItem">当前关联道具</param>
        /// <param name="sourceDataCode">源数据编码</param>
        /// <returns>参数ID - 参数值 字典</returns>
        /// <exception cref="ErrorCodeException">当前分块中数量索引超过当前关联表格中的最大值</exception>
        internal Dictionary<int, string> GetMapValue(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode)
        {
            // Returns empty when there are no data maps. Unlike the orientation readers, every map
            // covering the code's block is used, not just the first.
            Dictionary<int, string> dicRet = new Dictionary<int, string>();
            if (linkItem.DataMapItems == null || !linkItem.DataMapItems.Any())
                return dicRet;

            int? sourceBlockId = SourceDataCodeHelper.Instance.GetBlockId(sourceDataCode);
            IEnumerable<IDataMap> dataMaps = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (dataMaps == null || !dataMaps.Any())
                return dicRet;

            BlockType? sourceBlockType = TemplateHelper.Instance.GetBlockType(sourceBlockId.Value);
            if (sourceBlockType == null)
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetMapValue");

            // Both the block type and the orientation type must be known; a missing one is passed
            // to ThrowLinkConfigError.
            SourceOrientateDataType? sourceOrientateDataType = SourceLinkItemHelper.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
            if (sourceOrientateDataType == null)
                LinkHelper.Instance.ThrowLinkConfigError(linkItem, "GetMapValue");

            TableParam sourceTable = null;
            CollectionDataBase sourceData = null;
            // The data handed to the maps follows the orientation type. Table on a 2D block gives
            // the coded table alone in a TableCollection. Row gives the coded row alone in a
            // RowCollection, taken from the coded table of a 2D block or from the block's plain
            // table. Table orientation on a plain table leaves sourceData null and the result
            // empty.
            if (sourceBlockType == BlockType.Table2d)
            {
                Table2dParam sourceTable2d = TemplateHelper.Instance.GetTable2d(template, sourceBlockId.Value);
                int? tableIndex = SourceDataCodeHelper.Instance.GetTableIndex(sourceDataCode);
                if (tableIndex == null || tableIndex < 0 || tableIndex >= sourceTable2d.TableParams.Count)
                    throw new ErrorCodeException(IndexOutRangeErrorCode, "GetMapValue IndexOutRange(1)!");

                sourceTable = sourceTable2d.TableParams[tableIndex.Value];

                if (sourceOrientateDataType == SourceOrientateDataType.Table)
                {
                    sourceData = (new TableCollection(sourceTable2d, null) { Tables = { sourceTable } });
                }
            }
            else
            {
                sourceTable = TemplateHelper.Instance.GetTable(template, sourceBlockId.Value);
            }

            if (sourceOrientateDataType == SourceOrientateDataType.Row)
            {
                int? rowIndex = SourceDataCodeHelper.Instance.GetRowIndex(sourceDataCode);
                if (rowIndex == null || rowIndex < 0 || rowIndex >= sourceTable.RowParams.Count)
                    throw new ErrorCodeException(IndexOutRangeErrorCode, "GetMapValue IndexOutRange(2)!");

                RowItemParam sourceRow = sourceTable.RowParams[rowIndex.Value];

                sourceData = (new RowCollection(sourceTable, null) { Rows = { sourceRow } });
            }

            if (sourceData == null)
                return dicRet;
            
            // Maps are applied in configuration order, and the first map to supply a parameter
            // wins; later maps only add new IDs. Each parameter keeps the first value of its list.
            foreach (IDataMap dataMap in dataMaps)
            {
                Dictionary<int, List<string>> dics = dataMap.GetAllMapParamValues(sourceData);
                foreach (KeyValuePair<int, List<string>> kvp in dics)
                {
                    if (!dicRet.ContainsKey(kvp.Key))
                        dicRet.Add(kvp.Key, kvp.Value.FirstOrDefault());
                }
            }

            return dicRet;
        }
        #endregion

        #region 内部验证

        /// <summary>
        /// 源信息项的关联验证
        /// </summary>
        /// <param name="linkItem">当前行关联道具</param>
        /// <returns>关联是否正确</returns>
        private bool VerifySourceItems(SourceLinkItem linkItem)
        {
            // 是否存在

            if (linkItem.SourceBlocks == null || !linkItem.SourceBlocks.Any())
                return false;

            // 源分块中的定位项是否都只支持两种之一
            foreach (SourceBlock sourceItem in linkItem.SourceBlocks)
            {
                // At least one source block is required. Each source block's type must not be
                // Invalid, and some table or row orientation must cover it; a block covered by
                // neither fails.
                BlockType? blockType = TemplateHelper.Instance.GetBlockType(sourceItem.BlockId);
                if (blockType == BlockType.Invalid)
                    return false;

                bool isSupportTableOrientate = linkItem.TableOrientateItems == null ? false :
                  linkItem.TableOrientateItems.Exists(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceItem.BlockId));

                bool isSupportRowOrientate = linkItem.RowOrientateItems == null ? false :
                  linkItem.RowOrientateItems.Exists(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceItem.BlockId));

                if (!isSupportTableOrientate && !isSupportRowOrientate)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 表格定位项的关联验证
        /// </summary>
        /// <param name="linkItem">当前行关联道具</param>
        /// <returns>关联是否正确</returns>
        private bool VerifyTableOrientateItems(SourceLinkItem linkItem)
        {
            // A link with no table orientations passes. Otherwise the current block's parameter
            // IDs are loaded through DataBaseAdapter for the check further down.
            if (linkItem.TableOrientateItems == null)
                return true;

            // 当前分块的道具集合
            DBBlock currBlock = DataBaseAdapter.Instance.FindBlock(linkItem.BlockId.Value);
            List<int> dataTemplateParamIds = currBlock.Params.Select(p => p.Id).ToList();

            // Every table orientation must name at least one block item and at least one
            // orientation parameter.
            foreach (ITableOrientate tabOrientate in linkItem.TableOrientateItems)
            {
                List<OrientateBlockItem> blockItems = tabOrientate.GetOrientateBlockItems();

                if (blockItems == null || !blockItems.Any())
                    return false;

                List<int> orientateParamIds = tabOrientate.GetOrientateParamIds();
                if (orientateParamIds == null || !orientateParamIds.Any())
                    return false;

                // Each block item must be a 2D block and also one of the link's source blocks.
                foreach (OrientateBlockItem blockItem in blockItems)
                {
                    // 数据模板块的分块类型是否ok
                    BlockType? blockType = TemplateHelper.Instance.GetBlockType(blockItem.BlockId);
                    if (blockType == null || blockType != BlockType.Table2d)
                        return false;

                    // 定位源中的分块ID是否存在于关联的数据源分块资料集中
                    if (!linkItem.SourceBlocks.Exists(p => p.BlockId == blockItem.BlockId))
                        return false;
                    // 定位属性类型非“无定位”的情况下
                    if (blockItem.OrientateType != TableOrientateType.None)
                    {
                        // 分块类型为“关联道具对象对应数据块Block”时，其参数ID集合不应为空;
                        if (blockItem.ParamIds == null || !blockItem.ParamIds.Any())
                            return false;

                        // 其关联属性类型为“分块定位”时，其关联道具参数应属于当前“表格数据级”数据
                        foreach (int paramId in blockItem.ParamIds)
                        {
                            // When an item's orientation type is not None, it needs parameter IDs,
                            // and each of them must belong to the item's own block.
                            int? blockId = ParamHelper.Instance.GetBlockByParamId(paramId);
                            if (blockId == null || blockId.Value != blockItem.BlockId)
                                return false;

                        }

                        // 如果存在行定位,则定位项只能存在行定位参数集合中
                        bool isRowOrientateParam = linkItem.RowOrientateItems == null ? false :
                            linkItem.RowOrientateItems.Exists(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == blockItem.BlockId));
                        // If no row orientation covers this block, none of this orientation's
                        // parameters may belong to the current block. When a row orientation does
                        // cover it, this restriction is not applied.
                        if (!isRowOrientateParam && orientateParamIds.Exists(p => dataTemplateParamIds.Contains(p)))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 行定位项的关联验证
        /// </summary>
        /// <param name="linkItem">当前行关联道具</param>
        /// <returns>关联是否正确</returns>
        private bool VerifyRowOrientateItems(SourceLinkItem linkItem)
        {
            // A link with no row orientations passes. Each row orientation needs block items and
            // orientation parameters, and each block item must be a source block with a known
            // type.
            if (linkItem.RowOrientateItems == null)
                return true;

            // 当前分块的道具集合
            DBBlock currBlock = DataBaseAdapter.Instance.FindBlock(linkItem.BlockId.Value);
            List<int> dataTemplateParamIds = currBlock.Params.Select(p => p.Id).ToList();
            // After its block items pass, every orientation parameter of a row orientation must
            // also be a parameter of the current block; any outside it fails the check.
            foreach (IRowOrientate rowOrientate in linkItem.RowOrientateItems)
            {
                List<OrientateBlockItem> blockItems = rowOrientate.GetOrientateBlockItems();

                if (blockItems == null || !blockItems.Any())
                    return false;

                List<int> orientateParamIds = rowOrientate.GetOrientateParamIds();
                if (orientateParamIds == null || !orientateParamIds.Any())
                    return false;

                foreach (OrientateBlockItem blockItem in blockItems)
                {
                    // 定位源中的分块ID是否存在于关联的数据源分块资料集中
                    if (!linkItem.SourceBlocks.Exists(p => p.BlockId == blockItem.BlockId))
                        return false;

                    // 块类型是否ok
                    BlockType? blockType = TemplateHelper.Instance.GetBlockType(blockItem.BlockId);
                    if (blockType == null)
                        return false;

                    // 块类型如果为二维，则必须存在表格定位项
                    if (blockType == BlockType.Table2d)
                    {
                        // A 2D source block also needs a table orientation covering it, since rows
                        // there are looked up inside a table chosen by table orientation, as in
                        // GetOrientateRowsInTwoDimenSource.
                        if (linkItem.TableOrientateItems == null)
                            return false;

                        ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == blockItem.BlockId));
                        if (tableOrientate == null)
                            return false;
                    }
                    // 定位属性类型非“无定位”的情况下
                    if (blockItem.OrientateType != TableOrientateType.None)
                    {
                        // 分块类型为“关联道具对象对应数据块Block”时，其参数ID集合不应为空;
                        if (blockItem.ParamIds == null || !blockItem.ParamIds.Any())
                            return false;

                        // 其关联属性类型为“分块定位”时，其关联道具参数应属于当前“表格数据级”数据
                        foreach (int paramId in blockItem.ParamIds)
                        {
                            // Items whose type is not None need parameter IDs owned by their
                            // block, as for table orientations.
                            int? blockId = ParamHelper.Instance.GetBlockByParamId(paramId);
                            if (blockId == null || blockId.Value != blockItem.BlockId)
                                return false;

                        }
                    }
                }
                // 其关联属性类型为“行定位”时，其关联道具参数属于行级数据中;
                if (orientateParamIds.Exists(p => !dataTemplateParamIds.Contains(p)))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 数据映射项的关联验证
        /// </summary>
        /// <param name="linkItem">当前行关联道具</param>
        /// <returns>关联是否正确</returns>
        private bool VerifyDataMapItems(SourceLinkItem linkItem)
        {
            // 是否存在映射数据
            if (linkItem.DataMapItems == null || !linkItem.DataMapItems.Any())
                return false;

            // 当前分块的道具集合
            DBBlock currBlock = DataBaseAdapter.Instance.FindBlock(linkItem.BlockId.Value);
            // Data maps must exist, unlike the orientation checks. The current block's parameter
            // IDs are loaded for the final target check.
            List<int> dataTemplateParamIds = currBlock.Params.Select(p => p.Id).ToList();

            // Only positive mapped IDs must exist in the current block; zero and negative IDs are
            // not checked. GetMapParamIdInTargetRow likewise treats negative IDs as custom types.
            foreach (IDataMap dataMap in linkItem.DataMapItems)
            {
                List<MapBlockItem> blockItems = dataMap.GetMapBlockItems();

                // Each map needs at least one block item and at least one mapped parameter ID.
                if (blockItems == null || !blockItems.Any())
                    return false;

                List<int> mapParamIds = dataMap.GetMapParamIds();
                if (mapParamIds == null || !mapParamIds.Any())
                    return false;

                // Each map block item must be a source block of the link and list parameters that
                // all belong to that block.
                foreach (MapBlockItem blockItem in blockItems)
                {
                    // 映射源中的分块ID是否存在于关联的数据源分块资料集中
                    if (!linkItem.SourceBlocks.Exists(p => p.BlockId == blockItem.BlockId))
                        return false;

                    // 所关联的当前道具块没有参数
                    if (blockItem.ParamIds == null || !blockItem.ParamIds.Any())
                        return false;
                    // 其关联道具参数应属于当前“行级数据”数据
                    foreach (int paramId in blockItem.ParamIds)
                    {
                        int? blockId = ParamHelper.Instance.GetBlockByParamId(paramId);
                        if (blockId == null || blockId.Value != blockItem.BlockId)
                            return false;
                    }
                }

                // 判断所映射目标属性都存在于行级数据中
                if (mapParamIds.Exists(p => p > 0 && !dataTemplateParamIds.Contains(p)))
                    return false;
            }
            return true;
        }

        #endregion



        #endregion

        #region 缓存数据
        /// <summary>
        /// Maps a target block ID to its orientation parameter IDs. It is filled only by
        /// GetOrientateParamIdInTargetRow, and no code here removes entries.
        /// </summary>
        private Dictionary<int, List<int>> _rowOrientateParamIds = new Dictionary<int, List<int>>();
        /// <summary>
        /// Maps a target block ID to its data map parameter IDs. It is filled only by
        /// GetMapParamIdInTargetRow, and no code here removes entries.
        /// </summary>
        private Dictionary<int, List<int>> _rowMapParamIds = new Dictionary<int, List<int>>();


        #endregion
    }
}
