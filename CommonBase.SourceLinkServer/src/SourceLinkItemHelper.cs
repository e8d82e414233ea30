/*
 * Answers questions about a SourceLinkItem: its link kind, the block it writes to, whether each
 * source block is oriented by row or by table, which source rows or tables pass its filters, what
 * merged extend data it yields, and which triggers and affects it registers. Link type decides
 * most branches: ParamLink when the item has a ParamId, RowLink when it has only a BlockId of a
 * known non-Common block. GetTriggerInformation fans out to GetSourceItemTriggers and
 * GetOrientateTriggers. GetSourceItemTriggers calls GetSourceBlockOrientateType, which caches its
 * answers in the helper's two dictionaries, and nothing in this class clears them. The index
 * helpers turn move, delete and add event args into plain positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.LinkBase;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using WELRITO.ErrorService;
using WELRITO.DataBaseService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// The source link item helper
    /// </summary>
    class SourceLinkItemHelper : InstanceBase<SourceLinkItemHelper>
    {
        /// <summary>
        /// The source orientate type
        /// </summary>
        Dictionary<long, SourceOrientateDataType?> _sourceOrientateTypeItems = new Dictionary<long, SourceOrientateDataType?>();
        /// <summary>
        /// Get source block orientate type
        /// </summary>
        /// <param name="linkItem">link item</param>
        /// <param name="blockId">block id</param>
        /// <returns>source orientate type</returns>
        public SourceOrientateDataType? GetSourceBlockOrientateType(SourceLinkItem linkItem, int blockId)
        {
            // A null link throws. GetTriggerInformation and the other helpers that begin with
            // GetSourceLinkType already throw for a null link before reaching this method.
            if (linkItem == null)
            {
                throw new ArgumentNullException("GetSourceBlockOrientateType Argument null!");
            }
            // The code is null when blockId is not positive or when none of the link's
            // SourceBlocks has this id. Such blocks get no orientation, and nothing is cached for
            // them.
            long? blockTypecode = GetSourceBlockOrientateTypeCode(linkItem, blockId);
            if (blockTypecode == null)
            {
                return null;
            }
            // Results are cached per code, so the orientation of a given link and block pair is
            // worked out once. Later calls return the stored value, a stored null included, and
            // nothing in this class clears the cache.
            if (_sourceOrientateTypeItems.ContainsKey(blockTypecode.Value))
            {
                return _sourceOrientateTypeItems[blockTypecode.Value];
            }
            // A null placeholder is stored before any check, so every early return below leaves
            // null cached for this code. Only the Row and Table branches overwrite it.
            _sourceOrientateTypeItems.Add(blockTypecode.Value, null);
            // Common blocks, and block ids the template does not know, get no orientation.
            BlockType? sourceBlockType = TemplateHelper.Instance.GetBlockType(blockId);
            if (sourceBlockType == null || sourceBlockType.Value == BlockType.Common)
            {
                return null;
            }
            // The link type comes from the link item itself, not from blockId. A link with neither
            // a ParamId nor a known non-Common BlockId stops here.
            SourceLinkType? linkType = GetSourceLinkType(linkItem);
            if (linkType == null)
            {
                return null;
            }
            // A ParamLink only orients a source block that one of its data maps also reads.
            // Without such a map block item the result is null.
            if (SourceLinkType.ParamLink == linkType.Value)
            {
                if (linkItem.DataMapItems == null
                    || !linkItem.DataMapItems.Exists(p => p.GetMapBlockItems().Exists
                    (q => q.BlockId == blockId)))
                {
                    return null;
                }
            }
            // Row orientation is tried first and wins over table orientation when both name this
            // block.
            if (linkItem.RowOrientateItems != null && linkItem.RowOrientateItems.Any())
            {
                // Only the first row orientate item that names this block is considered.
                IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == blockId));
                if (rowOrientate != null)
                {
                    // A two-dimensional source block is row-oriented only when a table orientate
                    // item also names it. Otherwise the method returns null here and never tries
                    // the table branch below.
                    if (BlockType.TwoDimen == sourceBlockType.Value
                        && (linkItem.TableOrientateItems == null || !linkItem.TableOrientateItems.Exists(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == blockId))))
                    {
                        return null;
                    }
                    // For a ParamLink, the link's own ParamId must be one of this orientate item's
                    // params. If it is missing, the result is null and table orientation is not
                    // tried.
                    if (SourceLinkType.ParamLink == linkType.Value)
                    {
                        if (!rowOrientate.GetOrientateParamIds().Contains(linkItem.ParamId.Value))
                        {
                            return null;
                        }
                    }
                    _sourceOrientateTypeItems[blockTypecode.Value] = SourceOrientateDataType.Row;
                    return SourceOrientateDataType.Row;
                }
            }

            // Reached only when no row orientate item names the block. Table orientation applies
            // only to TwoDimen source blocks, so a one-dimensional block with only a table
            // orientate item ends as null.
            if (linkItem.TableOrientateItems != null && linkItem.TableOrientateItems.Any())
            {
                ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == blockId));
                if (tableOrientate != null)
                {
                    if (BlockType.TwoDimen == sourceBlockType.Value)
                    {
                        if (SourceLinkType.ParamLink == linkType.Value)
                        {
                            // Same ParamId rule as in the row branch, checked against the table
                            // orientate item's params.
                            if (!tableOrientate.GetOrientateParamIds().Contains(linkItem.ParamId.Value))
                            {
                                return null;
                            }
                        }
                        _sourceOrientateTypeItems[blockTypecode.Value] = SourceOrientateDataType.Table;
                        return SourceOrientateDataType.Table;
                    }
                }
            }
            // No orientate item matched, so the cached placeholder null stays in place.
            return null;
        }


        /// <summary>
        /// Get link type
        /// 1) ParamId ==> ParamLink
        /// 2) BlockId ==> RowLink
        /// 3) BlockId(None) ==> InvalidLink
        /// </summary>
        /// <param name="linkItem">link item</param>
        /// <returns>source link type</returns>
        public SourceLinkType? GetSourceLinkType(SourceLinkItem linkItem)
        {
            // A null link throws. Every public helper that starts by calling this inherits the
            // same behaviour.
            if (linkItem == null)
            {
                throw new ArgumentNullException("GetSourceLinkType Argument null!");
            }
            // ParamId takes precedence. An item with both a ParamId and a BlockId is a ParamLink,
            // and its BlockId is never checked.
            if (linkItem.ParamId != null)
            {
                return SourceLinkType.ParamLink;
            }
            if (linkItem.BlockId != null)
            {
                // Only a BlockId whose block the template knows and which is not Common makes a
                // RowLink. An unknown or Common block gives null, the same as an item with neither
                // id.
                BlockType? blockType = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);
                if (blockType == null)
                {
                    return null;
                }
                else if (BlockType.Common == blockType)
                {
                    return null;
                }
                else
                {
                    return SourceLinkType.RowLink;
                }
            }
            return null;
        }

        /// <summary>
        /// The get source link block id
        /// if linkitem.blockid is exist, return blockid
        /// if linkitem.paramid is exist, return paramid's blockid
        /// </summary>
        /// <param name="linkItem">link item</param>
        /// <returns>influence block id</returns>
        public int? GetSourceLinkBlockId(SourceLinkItem linkItem)
        {
            if (linkItem == null)
            {
                throw new ArgumentNullException("GetSourceLinkBlockId Argument null!");
            }
            int? result = null;
            // This is the opposite precedence to GetSourceLinkType. A BlockId is returned even
            // when a ParamId is also set, and the param's block is looked up only when BlockId is
            // null.
            if (linkItem.BlockId != null)
            {
                result = linkItem.BlockId.Value;
            }
            else if (linkItem.ParamId != null)
            {
                // This can still be null if the param lookup finds no block.
                result = ParamHelper.Instance.GetBlockByParamId(linkItem.ParamId.Value);
            }
            return result;
        }

        /// <summary>
        /// Get collection data block id
        /// </summary>
        /// <param name="dataCollection">data collection</param>
        /// <returns>block id</returns>
        public int? GetCollectionDataBlockId(CollectionDataBase dataCollection)
        {
            if (dataCollection == null)
            {
                throw new ArgumentNullException("GetBlockId Argument null!");
            }
            // A table collection reports the BlockID of its first table. If that list is null or
            // empty, it falls back to its Table2d holder, and it gives null when both are missing.
            if (CollectionDataType.Table == dataCollection.DataType)
            {
                TableCollection tableCollection = dataCollection as TableCollection;
                if (tableCollection.Tables != null && tableCollection.Tables.Any())
                {
                    return tableCollection.Tables.FirstOrDefault().BlockID;
                }
                if (tableCollection.Table2d != null)
                {
                    return tableCollection.Table2d.BlockID;
                }
            }
            else if (CollectionDataType.Row == dataCollection.DataType)
            {
                // Row collections work the same way: the first row's BlockID, otherwise the owning
                // table's BlockID.
                RowCollection rowCollection = dataCollection as RowCollection;
                if (rowCollection.Rows != null && rowCollection.Rows.Any())
                {
                    return rowCollection.Rows.FirstOrDefault().BlockID;
                }
                if (rowCollection.Table != null)
                {
                    return rowCollection.Table.BlockID;
                }
            }
            // Also reached for any data type other than Table and Row, such as RamUiValue.
            return null;
        }

        /// <summary>
        /// Get one dimension source rows after filter 
        /// </summary>
        /// <param name="template">temaplte</param>
        /// <param name="linkItem">link item</param>
        /// <param name="sourceTable">source table</param>
        /// <param name="targetTable">target table</param>
        /// <param name="targetRow">row row</param>
        /// <returns>row item param list</returns>
        public List<RowItemParam> GetOneDimenSourceRowsAfterFilter(TemplateBase template, SourceLinkItem linkItem, TableParam sourceTable, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null
                    || linkItem == null || sourceTable == null)
            {
                throw new ArgumentNullException("GetOneDimenSourceRowsAfterFilter Argument null!");
            }
            // The source table must be one of the link's source blocks. Otherwise error code
            // 1180161 is thrown, with the block id in its message.
            SourceBlock sourceBlockItem = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable.BlockID);
            if (sourceBlockItem == null)
            {
                throw new ErrorCodeException(1180161, "GetOneDimenSourceRowsAfterFilter NotFindData! Source Block ID : " + sourceTable.BlockID);
            }
            // This builds a new list holding the same row objects, so changing which rows the list
            // holds does not touch sourceTable.RowParams.
            List<RowItemParam> resultRowItems = sourceTable.RowParams.ToList()
                .ConvertAll<RowItemParam>((p) => { return p; }).ToList();
            // With no Row-type filter, the unfiltered copy is returned and no RowCollection is
            // built.
            if (sourceBlockItem.FilterItems == null || !sourceBlockItem.FilterItems.Exists(p => p.GetFilterDataType() == CollectionDataType.Row))
            {
                return resultRowItems;
            }
            // The collection wraps the same list object that is returned below. The method never
            // reads the collection back, so any filtering shows up only through that list.
            RowCollection rowCollection = new RowCollection(sourceTable, resultRowItems);
            // Row filters run in their configured order, all on the same collection, and non-Row
            // filters are skipped. targetTable and targetRow are passed through as given and may
            // be null.
            foreach (IDataFilter filterItem in sourceBlockItem.FilterItems)
            {
                if (filterItem.GetFilterDataType() == CollectionDataType.Row)
                {
                    filterItem.FilterData(template, rowCollection, targetTable, targetRow);
                }
            }
            return resultRowItems;
        }

        /// <summary>
        /// Get Two dimension soruce tables after filter
        /// </summary>
        /// <param name="template">template</param>
        /// <param name="linkItem">link item</param>
        /// <param name="sourceTable2d">Array Param table2d</param>
        /// <param name="targetTable">target table</param>
        /// <param name="targetRow">target row</param>
        /// <returns>table param list</returns>
        public List<TableParam> GetTwoDimenSourceTablesAfterFilter(TemplateBase template, SourceLinkItem linkItem, Table2dParam sourceTable2d, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null
                    || linkItem == null || sourceTable2d == null)
            {
                throw new ArgumentNullException("GetTwoDimenSourceTablesAfterFilter Argument null!");
            }
            // Same lookup and error code as the one-dimensional variant, keyed by the Table2d's
            // block id.
            SourceBlock sourceBlockItem = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable2d.BlockID);
            if (sourceBlockItem == null)
            {
                throw new ErrorCodeException(1180161, "GetTwoDimenSourceTablesAfterFilter NotFindData! Source Block ID : " + sourceTable2d.BlockID);
            }
            // This builds a new list of the same table objects, separate from
            // sourceTable2d.TableParams.
            List<TableParam> resultTableItems = sourceTable2d.TableParams.ToList()
                .ConvertAll<TableParam>((p) => { return p; }).ToList();
            // Only Table-type filters apply here. Without any, the copy is returned unfiltered.
            if (sourceBlockItem.FilterItems == null || !sourceBlockItem.FilterItems.Exists(p => p.GetFilterDataType() == CollectionDataType.Table))
            {
                return resultTableItems;
            }
            // As with rows, the collection wraps the very list that is returned.
            TableCollection tableCollection = new TableCollection(sourceTable2d, resultTableItems);
            foreach (IDataFilter filterItem in sourceBlockItem.FilterItems)
            {
                if (filterItem.GetFilterDataType() == CollectionDataType.Table)
                {
                    filterItem.FilterData(template, tableCollection, targetTable, targetRow);
                }
            }
            return resultTableItems;
        }

        /// <summary>
        /// Get original data collection
        /// </summary>
        /// <param name="template">template</param>
        /// <param name="linkItem">link item</param>
        /// <param name="doFilter">do filter</param>
        /// <param name="targetTable">target table</param>
        /// <param name="targetRow">target row</param>
        /// <returns>collection data base</returns>
        public CollectionDataBase GetExtendDataCollection(TemplateBase template,
            SourceLinkItem linkItem,
            bool doFilter,
            TableParam targetTable = null,
            RowItemParam targetRow = null)
        {
            // This stays null for a link that is neither ParamLink nor RowLink, so callers get
            // null in that case rather than an empty collection.
            CollectionDataBase orgDataCollection = null;
            // A null linkItem throws inside GetSourceLinkType.
            SourceLinkType? linkType = SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem);
            //orginal link
            if (SourceLinkType.ParamLink == linkType)
            {
                // ParamLink results are merged into one RamUiValueCollection. With no extend
                // items, that collection is returned empty.
                RamUiValueCollection ramResultCollection = new RamUiValueCollection(null);
                if (linkItem.DataExtendItems == null || !linkItem.DataExtendItems.Any())
                {
                    return ramResultCollection;
                }
                foreach (IDataExtend dataExtendItem in linkItem.DataExtendItems)
                {
                    // doFilter, targetTable and targetRow are forwarded unchanged to every extend
                    // item.
                    CollectionDataBase dataCollection =
                        dataExtendItem.GetExtendDatas(template, doFilter, targetTable, targetRow);
                    // Every extend item of a ParamLink must yield RamUiValue data. Any other type
                    // stops the merge with error code 1179650, and the values gathered so far are
                    // dropped.
                    if (CollectionDataType.RamUiValue != dataCollection.DataType)
                    {
                        throw new ErrorCodeException(1179650,
                            "GetOriginalExtendDataCollection GetExtendDataError! Block ID : " + linkItem.BlockId +
                            " Param ID : " + linkItem.ParamId);
                    }
                    foreach (var itemValue in (dataCollection as RamUiValueCollection).Values)
                    {
                        // The first extend item that supplies a key wins, and later values for
                        // that key are ignored. For example, if the first and third items both
                        // give key 5, the first item's value is kept.
                        if (!ramResultCollection.Values.ContainsKey(itemValue.Key))
                        {
                            ramResultCollection.Values.Add(itemValue.Key, itemValue.Value);
                        }
                    }
                }
                orgDataCollection = ramResultCollection;
            }
            //block link
            else if (SourceLinkType.RowLink == linkType)
            {
                // RowLink results are gathered into one RowCollection created with no table and no
                // rows. With no extend items it is returned as it is.
                RowCollection rowCollection = new RowCollection(null, null);
                if (linkItem.DataExtendItems == null || !linkItem.DataExtendItems.Any())
                {
                    return rowCollection;
                }
                foreach (IDataExtend dataExtendItem in linkItem.DataExtendItems)
                {
                    CollectionDataBase dataCollection = dataExtendItem.GetExtendDatas(template, doFilter, targetTable, targetRow);
                    // Every extend item must yield Row data, under the same error code as the
                    // ParamLink branch.
                    if (CollectionDataType.Row != dataCollection.DataType)
                    {
                        throw new ErrorCodeException(1179650,
                            "GetOriginalExtendDataCollection GetExtendDataError! Block ID : " + linkItem.BlockId +
                            " Param ID : " + linkItem.ParamId);
                    }
                    RowCollection rowToRamCollection = dataCollection as RowCollection;
                    // Rows are appended in extend-item order and are not de-duplicated, unlike the
                    // key merge in the ParamLink branch.
                    rowCollection.Rows.AddRange(rowToRamCollection.Rows);
                }
                orgDataCollection = rowCollection;
            }
            return orgDataCollection;
        }

        /// <summary>
        /// Get move information
        /// </summary>
        /// <param name="args">base source args</param>
        /// <param name="currentIndex">current index</param>
        /// <param name="previousIndex">previous index</param>
        /// <returns>have findinformation</returns>
        public bool GetMoveInformation(BaseSourceArgs args, ref int currentIndex, ref int previousIndex)
        {
            // currentIndex and previousIndex are written only for the two move sources. For any
            // other source both keep the caller's values and the method returns false.
            if (UpdateSource.MoveRow == args.Source)
            {
                RowMoveArgs rowMoveArgs = args as RowMoveArgs;
                // The current index is the moved row's position after the move, found by reference
                // in the table's RowParams. It is -1 if the row is not in that list.
                currentIndex = rowMoveArgs.Table.RowParams.IndexOf(rowMoveArgs.MovedRow);
                previousIndex = rowMoveArgs.PreviousIndex;
            }
            else if (UpdateSource.TableMove == args.Source)
            {
                TableMoveArgs tableMoveArgs = args as TableMoveArgs;
                // Same for a moved table, looked up in the Table2d's TableParams.
                currentIndex = tableMoveArgs.Table2d.TableParams.IndexOf(tableMoveArgs.MovedTable);
                previousIndex = tableMoveArgs.PreviousIndex;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get delete indexs
        /// </summary>
        /// <param name="args">base source ags</param>
        /// <returns>delete indexs</returns>
        public List<int> GetDeleteIndexs(BaseSourceArgs args)
        {
            // Any source other than the four delete kinds gives an empty list, not null.
            List<int> deleteIndexs = new List<int>();
            if (UpdateSource.DeleteRow == args.Source)
            {
                DeleteRowArgs deleteRowArgs = args as DeleteRowArgs;
                deleteIndexs.Add(deleteRowArgs.DeletedIndex);
            }
            else if (UpdateSource.BatchDeleteRow == args.Source)
            {
                BatchDeleteRowArgs batchDeleteRowArgs = args as BatchDeleteRowArgs;
                // Batch indices are copied in the order the args hold them, without sorting.
                deleteIndexs.AddRange(batchDeleteRowArgs.DeletedIndexs);
            }
            else if (UpdateSource.DeleteTable == args.Source)
            {
                DeleteTableArgs deleteTableArgs = args as DeleteTableArgs;
                deleteIndexs.Add(deleteTableArgs.DeletedIndex);
            }
            else if (UpdateSource.BatchDeleteTable == args.Source)
            {
                BatchDeleteTableArgs batchDeleteTableArgs = args as BatchDeleteTableArgs;
                deleteIndexs.AddRange(batchDeleteTableArgs.DeletedIndexs);
            }
            return deleteIndexs;
        }

        /// <summary>
        /// Get insert indexs
        /// </summary>
        /// <param name="args">base source args</param>
        /// <returns>insert indexs</returns>
        public List<int> GetInsertIndexs(BaseSourceArgs args)
        {
            List<int> insertIndexs = new List<int>();
            // Added items are taken to be already at the end of their collection, so their indices
            // are counted back from Count.
            if (UpdateSource.AddRow == args.Source)
            {
                // A single added row is the last one. For example, with 8 rows after the add, the
                // index is 7.
                int index = (args as AddRowArgs).CurrentTable.RowParams.Count - 1;
                insertIndexs.Add(index);
            }
            else if (UpdateSource.BatchAddRow == args.Source)
            {
                BatchAddRowArgs batchAddRowArgs = args as BatchAddRowArgs;
                // This yields the last AddCount indices in ascending order. With Count 10 and
                // AddCount 3, i runs 3, 2, 1 and gives 7, 8, 9. An AddCount of zero or less adds
                // nothing.
                for (int i = batchAddRowArgs.AddCount; i > 0; i--)
                {
                    insertIndexs.Add(batchAddRowArgs.CurrentTable.RowParams.Count - i);
                }
            }
            else if (UpdateSource.AddTable == args.Source)
            {
                // The same last-position rule applies to a table added to a Table2d.
                int index = (args as AddTableArgs).CurrentTable2dParam.TableParams.Count - 1;
                insertIndexs.Add(index);
            }
            // Any other source gives an empty list.
            return insertIndexs;
        }

        /// <summary>
        /// The trigger information
        /// </summary>
        /// <param name="linkItem">link item</param>
        /// <returns>trigger information</returns>
        public TriggerInformation GetTriggerInformation(SourceLinkItem linkItem)
        {
            // Triggers are gathered in this order: the link's own block, then each source block,
            // then orientate params, then data-map params, then extend items.
            TriggerInformation triggerInformation = new TriggerInformation();
            // A null linkItem throws here.
            SourceLinkType? linkType = GetSourceLinkType(linkItem);
            if (SourceLinkType.RowLink == linkType)
            {
                // A RowLink watches its own block for changes in table count and row count.
                BlockType? linkBlockType = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);
                if (linkBlockType != null)
                {
                    triggerInformation.Triggers.Add(new TableTrigger(TriggerType.TableNumberChange, linkItem.BlockId.Value, false));
                    triggerInformation.Triggers.Add(new TableTrigger(TriggerType.TableRowNumberChange, linkItem.BlockId.Value, false));
                }
            }
            // A source block contributes triggers only when it is non-Common and has an
            // orientation. Working that out also fills the orientation cache.
            foreach (SourceBlock sourceItem in linkItem.SourceBlocks)
            {
                triggerInformation.Triggers.AddRange(this.GetSourceItemTriggers(linkItem, sourceItem));
            }
            // Orientate params on other blocks, or common params, become Value triggers.
            triggerInformation.Triggers.AddRange(this.GetOrientateTriggers(linkItem));
            if (linkItem.DataMapItems != null)
            {
                foreach (IDataMap mapItem in linkItem.DataMapItems)
                {
                    foreach (MapBlockItem blockItem in mapItem.GetMapBlockItems())
                    {
                        // Every param of every map block item gets a Value trigger on its block. A
                        // param named by two map items gets two triggers.
                        blockItem.ParamIds.ForEach(p => triggerInformation.Triggers.Add(new TableParamPropertyTrigger(blockItem.BlockId, p, "Value", false)));
                    }
                }
            }
            if (linkItem.DataExtendItems != null)
            {
                foreach (IDataExtend extendItem in linkItem.DataExtendItems)
                {
                    // Each extend item supplies its own triggers, which are added as they are.
                    triggerInformation.Triggers.AddRange(extendItem.GetTriggers());
                }
            }
            return triggerInformation;
        }

        /// <summary>
        /// The init affect information
        /// </summary>
        /// <param name="linkItem">link item</param>
        /// <returns>affect information</returns>
        public AffectInformation GetInitAffectInformation(SourceLinkItem linkItem)
        {
            // A link with no type returns this empty object.
            AffectInformation affectInformation = new AffectInformation();

            SourceLinkType? linkType = GetSourceLinkType(linkItem);
            if (linkType == null)
            {
                return affectInformation;
            }
            // For a ParamLink, the affect target depends on the param's type: a CommonParam's
            // Value, or, for any other known type, the param's Value within its owning block.
            if (linkType.Value == SourceLinkType.ParamLink)
            {
                ParamType? paramType = ParamHelper.Instance.GetParamType(linkItem.ParamId.Value);
                // An unknown param type yields no affect.
                if (paramType == null)
                {
                    return affectInformation;
                }
                else if (paramType == ParamType.CommonParam)
                {
                    affectInformation.Affects.Add(new CommonParamPropertyAffect(linkItem.ParamId.Value, "Value"));
                }
                else
                {
                    int? linkBlockId = ParamHelper.Instance.GetBlockByParamId(linkItem.ParamId.Value);
                    // GetBlockByParamId has to find a block here, because calling .Value on a null
                    // result throws InvalidOperationException.
                    affectInformation.Affects.Add(new TableParamPropertyAffect(linkBlockId.Value, linkItem.ParamId.Value, "Value"));
                }
            }
            else
            {
                // Only a RowLink reaches this point, and it marks its whole block for row changes.
                affectInformation.Affects.Add(new TableAffect(AffectType.TableRowChange, linkItem.BlockId.Value));
            }
            return affectInformation;
        }

        /// <summary>
        /// The codes given to each link BlockId, link ParamId and source block id
        /// </summary>
        private Dictionary<Tuple<int?, int?, int>, long> _sourceOrientateTypeCodes = new Dictionary<Tuple<int?, int?, int>, long>();
        /// <summary>
        /// The get source orientate type code: one sequential code for each distinct link
        /// BlockId, link ParamId and SourceBlockId
        /// </summary>
        /// <param name="linkItem">link item</param>
        /// <param name="blockId">block id</param>
        /// <returns>long</returns>
        private long? GetSourceBlockOrientateTypeCode(SourceLinkItem linkItem, int blockId)
        {
            // Non-positive block ids, and blocks that are not among the link's SourceBlocks, get
            // no code. GetSourceBlockOrientateType treats that as no orientation.
            if (linkItem == null || blockId <= 0)
            {
                return null;
            }
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == blockId))
            {
                return null;
            }
            // A new combination of the link BlockId, the link ParamId and the source block id gets
            // the next free code, so two combinations never share a cache key.
            var key = Tuple.Create(linkItem.BlockId, linkItem.ParamId, blockId);
            long typeCode;
            if (!_sourceOrientateTypeCodes.TryGetValue(key, out typeCode))
            {
                // Codes come from the dictionary size, so they run 0, 1, 2 in order of first
                // request. For example, the first distinct triple gets 0 and the next new one gets
                // 1. This class never removes entries, so a code is never handed out twice.
                typeCode = _sourceOrientateTypeCodes.Count;
                _sourceOrientateTypeCodes.Add(key, typeCode);
            }
            return typeCode;
        }

        /// <summary>
        /// Get link param in source block
        /// </summary>
        /// <param name="template">template</param>
        /// <param name="linkItem">link item</param>
        /// <param name="sourceBlockId">source block id</param>
        /// <returns>param id list</returns>
        public List<int> GetLinkParamIdsInSourceBlock(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
        {
            // A null template or link throws.
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("ApplyLink Argument null!");
            }
            List<int> result = new List<int>();
            // A block that is not one of the link's sources gives an empty list.
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return result;
            }
            // Param ids are appended from three sources in order: table orientation, row
            // orientation, then data maps. Each source uses only its first block item naming
            // sourceBlockId. Ids are not de-duplicated, so a param named by two sources appears
            // twice.
            if (linkItem.TableOrientateItems != null && linkItem.TableOrientateItems.Any())
            {
                OrientateBlockItem orientateBlockItem = linkItem.TableOrientateItems.SelectMany(
                    p => p.GetOrientateBlockItems()).FirstOrDefault(q => q.BlockId == sourceBlockId);
                // Only Param-type orientation contributes ids.
                if (orientateBlockItem != null && OrientateType.Param == orientateBlockItem.OrientateType)
                {
                    result.AddRange(orientateBlockItem.ParamIds);
                }
            }

            if (linkItem.RowOrientateItems != null && linkItem.RowOrientateItems.Any())
            {
                OrientateBlockItem orientateBlockItem = linkItem.RowOrientateItems.SelectMany(
                    p => p.GetOrientateBlockItems()).FirstOrDefault(q => q.BlockId == sourceBlockId);
                if (orientateBlockItem != null && OrientateType.Param == orientateBlockItem.OrientateType)
                {
                    result.AddRange(orientateBlockItem.ParamIds);
                }
            }

            if (linkItem.DataMapItems != null && linkItem.DataMapItems.Any())
            {
                MapBlockItem mapblockItem = linkItem.DataMapItems.SelectMany(
                    p => p.GetMapBlockItems()).FirstOrDefault(q => q.BlockId == sourceBlockId);
                // Only map items that read table param values contribute ids.
                if (mapblockItem != null && MapSourceDataType.TableParamValue == mapblockItem.MapDataType)
                {
                    result.AddRange(mapblockItem.ParamIds);
                }
            }
            return result;
        }

        /// <summary>
        /// Convert data move 
        /// </summary>
        /// <param name="args">base source args</param>
        /// <returns>base source args</returns>
        public BaseSourceArgs ConvertDataMoveArgs(BaseSourceArgs args)
        {
            // Table2DMove, TableMoveDown and TableMoveUp args are rebuilt as TableMoveArgs or
            // RowMoveArgs. Any other args object is returned unchanged.
            if (UpdateSource.Table2DMove == args.Source)
            {
                Table2DMoveArgs tableMoveArgs = args as Table2DMoveArgs;
                // The Table2d's PreviousPos is carried over as the table's previous position.
                return new TableMoveArgs(tableMoveArgs.CurrentTable2dParam, tableMoveArgs.CurrentTable, tableMoveArgs.PreviousPos);
            }
            else if (UpdateSource.TableMoveDown == args.Source)
            {
                TableMoveDownArgs rowMoveArgs = args as TableMoveDownArgs;
                // The row is already in its new place, so its current index is read and the
                // previous one is taken as one less. For example, a row now at index 4 gives a
                // previous index of 3.
                int previousIndex = rowMoveArgs.CurrentTable.RowParams.IndexOf(rowMoveArgs.CurrentRow);
                return new RowMoveArgs(rowMoveArgs.CurrentTable, rowMoveArgs.CurrentRow, (previousIndex - 1));
            }
            else if (UpdateSource.TableMoveUp == args.Source)
            {
                TableMoveUpArgs rowMoveArgs = args as TableMoveUpArgs;
                // The mirror case: the previous index is one more than the current one. For
                // example, a row now at index 4 gives 5.
                int previousIndex = rowMoveArgs.CurrentTable.RowParams.IndexOf(rowMoveArgs.CurrentRow);
                return new RowMoveArgs(rowMoveArgs.CurrentTable, rowMoveArgs.CurrentRow, (previousIndex + 1));
            }
            return args;
        }

        /// <summary>
        /// Get source item triggers
        /// </summary>
        /// <param name="linkItem">link item</param>
        /// <param name="sourceItem">source block</param>
        /// <returns>trigger base list</returns>
        private IList<TriggerBase> GetSourceItemTriggers(SourceLinkItem linkItem, SourceBlock sourceItem)
        {
            List<TriggerBase> triggers = new List<TriggerBase>();
            // A null source block yields no triggers.
            if (sourceItem == null)
            {
                return triggers;
            }
            // Common or unknown source blocks yield no triggers, matching the rule in
            // GetSourceBlockOrientateType.
            BlockType? sourceBlockType = TemplateHelper.Instance.GetBlockType(sourceItem.BlockId);
            if (sourceBlockType == null || sourceBlockType.Value == BlockType.Common)
            {
                return triggers;
            }
            // This call also decides and caches the block's orientation, so collecting triggers
            // fills the same cache that later orientation queries read.
            SourceOrientateDataType? sourceOrientateDataType = this.GetSourceBlockOrientateType(linkItem, sourceItem.BlockId);
            if (sourceOrientateDataType == null)
            {
                return triggers;
            }
            // A two-dimensional source block gets count triggers for any RowLink. A ParamLink gets
            // them only when the block is table-oriented.
            if (BlockType.TwoDimen == sourceBlockType.Value)
            {
                if (SourceLinkItemHelper.Instance.GetSourceLinkType(linkItem) != SourceLinkType.ParamLink
                    || SourceOrientateDataType.Table == sourceOrientateDataType.Value)
                {
                    //invalid
                    triggers.Add(new TableTrigger(TriggerType.TableNumberChange, sourceItem.BlockId, false));
                    //value
                    triggers.Add(new TableTrigger(TriggerType.TableRowNumberChange, sourceItem.BlockId, false));
                }
            }
            // Table-oriented blocks also react to row moves, row changes and table moves.
            // Row-oriented blocks get none of these three.
            if (SourceOrientateDataType.Table == sourceOrientateDataType)
            {
                //orientate
                triggers.Add(new TableTrigger(TriggerType.TableRowMove, sourceItem.BlockId, false));
                //select
                triggers.Add(new TableTrigger(TriggerType.TableRowChange, sourceItem.BlockId, false));
                //move
                triggers.Add(new TableTrigger(TriggerType.TableMove, sourceItem.BlockId, false));
            }
            // Any block that passed the checks above also adds the triggers of each of its
            // filters.
            if (sourceItem.FilterItems != null)
            {
                foreach (IDataFilter configItem in sourceItem.FilterItems)
                {
                    triggers.AddRange(configItem.GetTriggers());
                }
            }
            return triggers;
        }


        /// <summary>
        /// Get orientate triggers
        /// </summary>
        /// <param name="linkItem">link item</param>
        /// <returns>trigger base list</returns>
        private IList<TriggerBase> GetOrientateTriggers(SourceLinkItem linkItem)
        {
            List<TriggerBase> triggers = new List<TriggerBase>();
            if (linkItem == null)
            {
                return triggers;
            }
            // A link with no type gets no orientate triggers.
            SourceLinkType? linkType = GetSourceLinkType(linkItem);
            if (linkType == null)
            {
                return triggers;
            }
            // Param ids from the block orientate, every table orientate item and every row
            // orientate item are pooled. An id listed more than once gives one trigger per
            // listing.
            List<int> orientateParamIds = new List<int>();
            if (linkItem.BlockOrientate != null)
            {
                orientateParamIds.AddRange(linkItem.BlockOrientate.GetOrientateParamIds());
            }
            if (linkItem.TableOrientateItems != null)
            {
                foreach (ITableOrientate tableOrientate in linkItem.TableOrientateItems)
                {
                    orientateParamIds.AddRange(tableOrientate.GetOrientateParamIds());
                }
            }
            if (linkItem.RowOrientateItems != null)
            {
                foreach (IRowOrientate rowOrientate in linkItem.RowOrientateItems)
                {
                    orientateParamIds.AddRange(rowOrientate.GetOrientateParamIds());
                }
            }

            // A ParamLink drops its own ParamId from the pool, even when an orientate item names
            // it.
            if (GetSourceLinkType(linkItem) == SourceLinkType.ParamLink)
            {
                orientateParamIds.RemoveAll(p => p == linkItem.ParamId);
            }
            foreach (var paramId in orientateParamIds)
            {
                // The trigger kind follows the param type. Common params watch their Value;
                // table-attached, row and virtual params watch their Value within their block. Any
                // other or unknown type adds nothing.
                ParamType? paramType = ParamHelper.Instance.GetParamType(paramId);
                if (paramType == ParamType.CommonParam)
                {
                    triggers.Add(new CommonParamPropertyTrigger(paramId, "Value", false));
                }
                else if (paramType == ParamType.TableAttachParam)
                {
                    triggers.Add(new TableParamPropertyTrigger(ParamHelper.Instance.GetBlockByParamId(paramId).Value, paramId, "Value", false));
                }
                else if (paramType == ParamType.RowParam || paramType == ParamType.VirtualParam)
                {
                    // GetBlockByParamId has to find a block for row and virtual params, because
                    // calling .Value on a null result throws.
                    int orientateBlockId = ParamHelper.Instance.GetBlockByParamId(paramId).Value;
                    //if value's in the same block, continue 
                    //it will link to 1) Block link 2) itself link
                    if (SourceLinkType.RowLink == linkType && (orientateBlockId == linkItem.BlockId.Value))
                    {
                        continue;
                    }
                    triggers.Add(new TableParamPropertyTrigger(orientateBlockId, paramId, "Value", false));
                }
            }
            return triggers;
        }
    }
}
