/*
 * Keeps the rows of a target table block in step with the rows or tables of one or more source
 * blocks, as configured by a SourceLinkItem. InitData wraps every target row as a
 * SourceRowItemParam that carries hidden virtual params. It then stamps each row with a long
 * source data code, built by SourceDataCodeHelper from a source block id, table index and row
 * index, and copies mapped values across. ApplyLink takes each source-side event. DataFilter may
 * delete target rows whose source data is gone or filtered out, or revert the event; otherwise
 * LinkHander dispatches by event type to add, delete, move or refresh target rows, shifting stored
 * codes and index param values afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Log4Net;
using DotNet.Language;
using WELRITO.ErrorService;
using CommonBase.CommonLib;
using CommonBase.BaseDefine;
using WELRITO.Data.BusinessData;
using CommonBase.LinkBase;
using WELRITO.Controls;
using WELRITO.DataBaseService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 行关联处理基类
    /// </summary>
    class RowSourceLinkProcessorBase
    {
        /// <summary>
        /// 关联块Id
        /// </summary>
        public int BlockId { get; protected set; }

        /// <summary>
        /// Apply关联结果
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="linkItem">关联项</param>
        /// <param name="args">作用于源数据的行为</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        public List<BaseSourceArgs> ApplyLink(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // All three arguments are required; a null one raises ArgumentNullException before any
            // lookup or link-type check happens.
            if (null == template || null == linkItem || null == args)
            {
                throw new ArgumentNullException("ApplyLink Argument null!");
            }

            // Only a link item that SourceLinkItemHelper classifies as RowLink is handled here; a
            // missing type or any other type is handed to LinkHelper.ThrowLinkConfigError before
            // filtering starts.
            SourceLinkType? type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (!type.HasValue || SourceLinkType.RowLink != type.Value)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "ApplyLink");
            }

            // DataFilter runs before LinkHander for two reasons. Target rows whose source data is
            // gone or filtered out are removed first. A deletion refused because of the block's
            // minimum row count can also set stopLinkRun, which keeps LinkHander from acting on a
            // source change that is being reverted.
            bool stopLinkRun = false;
            List<BaseSourceArgs> filterResult = DataFilter(template, linkItem, args, ref stopLinkRun);

            // Filter changes are placed ahead of link changes in the result, so a caller applying
            // them in order sees deletions before additions or refreshes. Either step may return
            // null, which contributes nothing.
            List<BaseSourceArgs> changes = new List<BaseSourceArgs>();
            if (null != filterResult && filterResult.Any())
            {
                changes.AddRange(filterResult);
            }

            // When stopLinkRun is set, the only change in the list is the revert produced by
            // CheckAndDeleteTargetRows, and the event is not linked any further.
            if (stopLinkRun)
            {
                return changes;
            }

            List<BaseSourceArgs> linkResult = LinkHander(template, linkItem, args);

            if (null != linkResult && linkResult.Any())
            {
                changes.AddRange(linkResult);
            }

            return changes;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="template">模板数据</param>
        /// <param name="linkItem">关联项</param>
        public virtual void InitData(TemplateBase template, SourceLinkItem linkItem)
        {
            if (null == template || null == linkItem)
            {
                throw new ArgumentNullException("InitData Argument null!");
            }

            // This is the same row-link check as in ApplyLink. InitData has to run before
            // ApplyLink, because every later step casts target rows to SourceRowItemParam and
            // reads their SourceDataCode.
            SourceLinkType? type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (!type.HasValue || SourceLinkType.RowLink != type.Value)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "InitData");
            }

            // Wrapping must come first. MapAllTargetRowData and the mapping helpers write
            // SourceDataCode through a cast to SourceRowItemParam, and that cast would give null
            // on a row that is not wrapped.
            CreateSourceRowItemParams(template, linkItem);

            MapAllTargetRowData(template, linkItem);
        }

        /// <summary>
        /// 关联处理器,覆盖实现定制自己的IsDestData逻辑
        /// </summary>
        /// <param name="template">模板数据</param>
        /// <param name="linkItem">关联项</param>
        /// <param name="args">作用于源数据的行为</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        protected virtual List<BaseSourceArgs> LinkHander(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // Move events are normalised by ConvertDataMoveArgs before dispatch, and its result
            // replaces args for every handler below.
            args = InstanceBase<SourceLinkItemHelper>.Instance.ConvertDataMoveArgs(args);
            List<BaseSourceArgs> sourceArgs = new List<BaseSourceArgs>();
            // Event types without a case here, RowValueChanged among them, leave the list empty,
            // so only DataFilter can react to them. Each handler returns null for an event it does
            // not own, and ApplyLink accepts that.
            switch (args.Source)
            {
                case UpdateSource.AddTable:
                    {
                        sourceArgs = AddTable(template, linkItem, args);
                    }
                    break;
                case UpdateSource.DeleteRow:
                case UpdateSource.BatchDeleteRow:
                    {
                        sourceArgs = DeleteRows(template, linkItem, args);
                    }
                    break;
                case UpdateSource.BatchDeleteTable:
                case UpdateSource.DeleteTable:
                    {
                        sourceArgs = DeleteTables(template, linkItem, args);
                    }
                    break;
                case UpdateSource.TableMove:
                    {
                        sourceArgs = MoveTable(template, linkItem, args);
                    }
                    break;
                case UpdateSource.RowMove:
                    {
                        sourceArgs = MoveRows(template, linkItem, args);
                    }
                    break;
                case UpdateSource.ValueChange:
                    {
                        sourceArgs = ValueChanged(template, linkItem, args);
                    }
                    break;
                case UpdateSource.RowChanged:
                    {
                        sourceArgs = ChangeRow(template, linkItem, args);
                    }
                    break;
            }

            return sourceArgs;
        }

        /// <summary>
        /// 添加了表格
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="linkItem">关联项</param>
        /// <param name="args">作用于源数据的行为</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        protected virtual List<BaseSourceArgs> AddTable(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // Each handler checks the event type again, so a derived class can call it directly
            // without going through LinkHander.
            if (UpdateSource.AddTable != args.Source)
            {
                return null;
            }

            AddTableArgs addTableArgs = args as AddTableArgs;
            // The added table must belong to the link item's own block, which is the target block,
            // not a source block. Tables added in any other block are ignored here.
            if (addTableArgs.GetBlockId() != linkItem.BlockId.Value)
            {
                return null;
            }

            // A new table that starts with no rows needs no linked rows, so nothing is derived.
            if (addTableArgs.AddTable.DefaultRowCount <= 0)
            {
                return null;
            }

            RowCollection defaultTable = null;

            // A new table is filled in one of two ways. Configured default data replaces its rows
            // outright. Without default data, its existing rows are wrapped and mapped from the
            // source blocks, the same way InitData treats rows.
            if (null != linkItem.DefaultData)
            {
                CollectionDataBase collectionData = linkItem.DefaultData.GetDefaultData(template);
                // The default data must be a row collection; any other collection type is a
                // configuration error and is raised as an ErrorCodeException.
                if (CollectionDataType.Row != collectionData.DataType)
                {
                    throw new ErrorCodeException(1179664, "AddTable GetDefaultDataError! Block ID : " + linkItem.BlockId.ToString());
                }
                defaultTable = collectionData as RowCollection;
                // Default rows replace the table's rows only when there is at least one. An empty
                // default set leaves the original RowParams in place, while defaultTable stays
                // empty.
                if (null != defaultTable.Rows && defaultTable.Rows.Any())
                {
                    addTableArgs.AddTable.RowParams.Clear();
                    foreach (RowItemParam row in defaultTable.Rows)
                    {
                        addTableArgs.AddTable.RowParams.Add(row);
                    }
                }
            }
            else
            {
                defaultTable = new RowCollection(addTableArgs.AddTable, null);
                // Each row is wrapped once, and the same SourceRowItemParam object is stored in
                // the table and in defaultTable, so both hold the same row.
                for (int i = 0; i < addTableArgs.AddTable.RowParams.Count; i++)
                {
                    RowItemParam row = addTableArgs.AddTable.RowParams[i];
                    SourceRowItemParam sourceDataRow = new SourceRowItemParam(row, row.VirtualParams);
                    addTableArgs.AddTable.RowParams[i] = sourceDataRow;
                    defaultTable.Rows.Add(sourceDataRow);
                }

                // Assigns SourceDataCode and copies mapped values into the wrapped rows; this
                // relies on the wrapping loop above having finished.
                MapTargetRowDataAndGetSourceDataCode(template, linkItem, addTableArgs.AddTable);
            }

            // A single AddRowArgs is returned, carrying the first row and the table.
            // FirstOrDefault gives null for the row when defaultTable holds no rows.
            AddRowArgs link = new AddRowArgs(defaultTable.Rows.FirstOrDefault(), addTableArgs.AddTable);
            return new List<BaseSourceArgs> { link };
        }

        /// <summary>
        /// 删除表格
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="linkItem">关联项</param>
        /// <param name="args">作用于源数据的行为</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        protected virtual List<BaseSourceArgs> DeleteTables(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.DeleteTable != args.Source && UpdateSource.BatchDeleteTable != args.Source)
            {
                return null;
            }

            // The deleted table must come from one of the link item's source blocks, because
            // tables in other blocks do not feed this link.
            int sourceBlockId = args.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return null;
            }

            List<BaseSourceArgs> changes = new List<BaseSourceArgs>();

            // Codes of the deleted source tables are worked out from the event. Target rows
            // carrying those codes, or a code inside a deleted table, are then removed, and the
            // codes of surviving rows from the same block are shifted down.
            SortedSet<long> deletedSourceDataCode = GetSourceDeletedDataCodes(template, linkItem, args);
            changes = DeleteTargetRowsAfterSourceDataDeleted(template, linkItem, deletedSourceDataCode);

            // The index param is adjusted only when this source block is table-oriented. For any
            // other orientation only the code shift above takes place.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!orientateType.HasValue || SourceOrientateDataType.Table != orientateType.Value)
            {
                return changes;
            }

            // The first table orientate item that lists this source block supplies both the
            // block's start and end range and the param id whose value holds the table position.
            ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            OrientateBlockItem orientateBlockItem = tableOrientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            // With Param orientation, target rows find their source through a param value instead
            // of a position, so there is no index value to shift.
            if (OrientateType.Param == orientateBlockItem.OrientateType)
            {
                return changes;
            }

            // Rows are gathered after the removal above, so only surviving target rows that still
            // point at this source block get their index param recalculated. A row whose value
            // does not change returns null and adds nothing to the list.
            List<RowItemParam> needAsynTargetRows = GetNeedAsynTargetRows(template, linkItem, args);
            foreach (RowItemParam row in needAsynTargetRows)
            {
                // The first orientate param id is used as the index param. StartIndex and EndIndex
                // bound the values that count as positions in this block.
                BaseSourceArgs change = AsynIndexParamValueAfterSourceDataDeleted(row, tableOrientate.GetOrientateParamIds().FirstOrDefault(), args, orientateBlockItem.StartIndex, orientateBlockItem.EndIndex);
                if (null != change)
                {
                    changes.Add(change);
                }
            }

            return changes;
        }

        /// <summary>
        /// 移动了表格
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="linkItem">关联项</param>
        /// <param name="args">作用于源数据的行为</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        protected virtual List<BaseSourceArgs> MoveTable(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.TableMove != args.Source)
            {
                return null;
            }

            // Only a move in one of this link's source blocks matters here.
            int sourceBlockId = args.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return null;
            }

            // Target rows are collected once, before their codes are renumbered, and the same list
            // is then used for both the code shift and the index param update.
            List<RowItemParam> rows = GetNeedAsynTargetRows(template, linkItem, args);
            // Codes are shifted first, so that each target row's SourceDataCode names the source
            // table's position after the move.
            AsynCodeAfterSourceDataMoved(args, rows);

            List<BaseSourceArgs> changes = new List<BaseSourceArgs>();

            // From here on an empty list is returned rather than null, even when no index param
            // needs to change.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);

            if (!orientateType.HasValue || SourceOrientateDataType.Table != orientateType.Value)
            {
                return changes;
            }

            ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            OrientateBlockItem orientateBlockItem = tableOrientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (OrientateType.Param == orientateBlockItem.OrientateType)
            {
                return changes;
            }

            // Each target row from the moved block gets its index param value remapped to follow
            // the move; rows outside the affected range give null and are skipped.
            foreach (RowItemParam row in rows)
            {
                BaseSourceArgs change = AsynIndexParamValueAfterSourceDataMoved(row, tableOrientate.GetOrientateParamIds().FirstOrDefault(), args, orientateBlockItem.StartIndex, orientateBlockItem.EndIndex);
                if (null != change)
                {
                    changes.Add(change);
                }
            }

            return changes;
        }

        /// <summary>
        /// 删除行
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="linkItem">关联项</param>
        /// <param name="args">作用于源数据的行为</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        protected virtual List<BaseSourceArgs> DeleteRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.BatchDeleteRow != args.Source && UpdateSource.DeleteRow != args.Source)
            {
                return null;
            }

            // Only a row deletion in one of this link's source blocks matters here.
            int sourceBlockId = args.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return null;
            }

            List<BaseSourceArgs> changes = new List<BaseSourceArgs>();

            // Linked target rows are removed and surviving codes shifted down, exactly as in
            // DeleteTables, but the codes here are row codes.
            SortedSet<long> deletedSourceDataCode = GetSourceDeletedDataCodes(template, linkItem, args);
            changes = DeleteTargetRowsAfterSourceDataDeleted(template, linkItem, deletedSourceDataCode);

            // This is the row counterpart of DeleteTables: it needs Row orientation, and the row
            // orientate item supplies the index param and its range.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!orientateType.HasValue || SourceOrientateDataType.Row != orientateType.Value)
            {
                return changes;
            }

            IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            OrientateBlockItem orientateBlockItem = rowOrientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (OrientateType.Param == orientateBlockItem.OrientateType)
            {
                return changes;
            }

            // Rows are collected after the removal, so only surviving target rows from the same
            // source table have their index values lowered.
            List<RowItemParam> needAsynTargetRows = GetNeedAsynTargetRows(template, linkItem, args);
            foreach (RowItemParam row in needAsynTargetRows)
            {
                BaseSourceArgs change = AsynIndexParamValueAfterSourceDataDeleted(row, rowOrientate.GetOrientateParamIds().FirstOrDefault(), args, orientateBlockItem.StartIndex, orientateBlockItem.EndIndex);
                if (null != change)
                {
                    changes.Add(change);
                }
            }

            return changes;
        }

        /// <summary>
        /// 移动了行
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="linkItem">关联项</param>
        /// <param name="args">作用于源数据的行为</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        protected virtual List<BaseSourceArgs> MoveRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.RowMove != args.Source)
            {
                return null;
            }

            int sourceBlockId = args.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return null;
            }

            // For a two-dimensional source block, only target rows whose code lies in the moved
            // row's table are picked, so codes in other tables keep their row indexes.
            List<RowItemParam> rows = GetNeedAsynTargetRows(template, linkItem, args);
            AsynCodeAfterSourceDataMoved(args, rows);

            List<BaseSourceArgs> changes = new List<BaseSourceArgs>();

            // The index param is rewritten only for row-oriented source blocks; otherwise only the
            // code shift above is done.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!orientateType.HasValue || SourceOrientateDataType.Row != orientateType.Value)
            {
                return changes;
            }

            IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            OrientateBlockItem orientateBlockItem = rowOrientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (OrientateType.Param == orientateBlockItem.OrientateType)
            {
                return changes;
            }

            foreach (RowItemParam row in rows)
            {
                BaseSourceArgs change = AsynIndexParamValueAfterSourceDataMoved(row, rowOrientate.GetOrientateParamIds().FirstOrDefault(), args, orientateBlockItem.StartIndex, orientateBlockItem.EndIndex);
                if (null != change)
                {
                    changes.Add(change);
                }
            }

            return changes;
        }

        /// <summary>
        /// 改变了行
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="linkItem">关联项</param>
        /// <param name="args">作用于源数据的行为</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        protected virtual List<BaseSourceArgs> ChangeRow(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.RowChanged != args.Source)
            {
                return null;
            }

            RowChangedArgs rowChangedArgs = args as RowChangedArgs;
            // The changed row must belong to a source block of this link, otherwise nothing is
            // derived.
            int sourceBlockId = rowChangedArgs.GetBlockId();
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (null == sourceBlock)
            {
                return null;
            }

            // For a one-dimensional source block the block's table is fetched to build the filter
            // collection. For a two-dimensional block only the current table's index is derived
            // here.
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
            TableParam table = null;
            int? tableIndex = null;
            if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                tableIndex = table2d.TableParams.IndexOf(rowChangedArgs.CurrentTable);
            }
            else if (BlockType.OneDimen == blockType)
            {
                table = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlockId);
            }

            // Without a table for the filter collection, the change is not linked.
            if (null == table)
            {
                return null;
            }

            // The row's position in its table, together with the block id and table index, gives
            // the same code that InitData stamped on the linked target rows.
            int rowIndex = rowChangedArgs.CurrentTable.RowParams.IndexOf(rowChangedArgs.CurrentRow);
            long? dataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId, tableIndex, rowIndex);
            IEnumerable<IDataFilter> filterItems = null;

            // Only row-type filters of this source block apply to a single changed row.
            if (null != sourceBlock.FilterItems)
            {
                filterItems = sourceBlock.FilterItems.Where(q => q.GetFilterDataType() == CollectionDataType.Row);
            }

            if (null != filterItems && filterItems.Any())
            {
                RowCollection row = new RowCollection(table);
                row.Rows.Add(rowChangedArgs.CurrentRow);
                // Filters run in order on a one-row collection. As soon as one empties it, the row
                // no longer passes, and the target rows linked to its code are deleted instead of
                // refreshed.
                foreach (IDataFilter filter in filterItems)
                {
                    filter.FilterData(template, row);

                    if (!row.Rows.Any())
                    {
                        List<long> sourceDataCodes = new List<long>();
                        sourceDataCodes.Add(dataCode.Value);
                        return DeleteTargetRowsAfterSourceDataDeleted(template, linkItem, sourceDataCodes);
                    }
                }
            }

            // GetLinkTargetRows returns the target rows that carry this code. It also adds a
            // RowChangedArgs for each of them to resultResult, so the returned list reports every
            // refreshed row.
            List<BaseSourceArgs> resultResult = new List<BaseSourceArgs>();
            List<RowItemParam> linkRows = GetLinkTargetRows(template, linkItem, dataCode.Value, resultResult);
            // SetSourceDataToTargetRow copies the source data for this code into each linked
            // target row.
            foreach (RowItemParam linkRow in linkRows)
            {
                InstanceBase<RowLinkItemHelper>.Instance.SetSourceDataToTargetRow(template, linkItem, dataCode.Value, linkRow);
            }

            return resultResult;
        }

        /// <summary>
        /// 参数值改变
        /// </summary>
        /// <param name="template">模板</param>
        /// <param name="linkItem">关联项</param>
        /// <param name="args">作用于源数据的行为</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        protected virtual List<BaseSourceArgs> ValueChanged(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.ValueChange != args.Source)
            {
                return null;
            }

            ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;

            // The param's owning block must be a source block of this link and two-dimensional.
            // The param itself must be a row param listed among that block's link params. Any
            // other value change is ignored here.
            int? sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
            if (!sourceBlockId.HasValue)
            {
                return null;
            }

            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (null == sourceBlock)
            {
                return null;
            }

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId.Value);
            if (BlockType.TwoDimen != blockType)
            {
                return null;
            }

            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
            if (ParamType.RowParam != paramType)
            {
                return null;
            }

            if (!InstanceBase<SourceLinkItemHelper>.Instance.GetLinkParamIdsInSourceBlock(template, linkItem, sourceBlockId.Value).Contains(valueChangedArgs.CurrentParamBase.Id))
            {
                return null;
            }

            // The changed param is located in one table of the two-dimensional block. The code
            // built from the block id and table index names that whole table, so every target row
            // linked to the table is affected.
            Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId.Value);
            TableParam table = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(table2d, valueChangedArgs.CurrentParamBase);
            if (null == table)
            {
                return null;
            }

            int tableIndex = table2d.TableParams.IndexOf(table);
            long? dataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId.Value, tableIndex);
            if (!dataCode.HasValue)
            {
                return null;
            }

            // Table-type filters are tested on a collection holding only this table; if any filter
            // removes it, target rows carrying the table's code are deleted.
            IEnumerable<IDataFilter> filterItems = null;
            if (null != sourceBlock.FilterItems)
            {
                filterItems = sourceBlock.FilterItems.Where(q => CollectionDataType.Table == q.GetFilterDataType());
            }

            if (null != filterItems && filterItems.Any())
            {
                TableCollection sourceTable = new TableCollection(table2d);
                sourceTable.Tables.Add(table);

                foreach (IDataFilter filter in filterItems)
                {
                    filter.FilterData(template, sourceTable);

                    if (!sourceTable.Tables.Any())
                    {
                        List<long> sourceDataCodes = new List<long>();
                        sourceDataCodes.Add(dataCode.Value);
                        return DeleteTargetRowsAfterSourceDataDeleted(template, linkItem, sourceDataCodes);
                    }
                }
            }

            // If the table still passes, each target row linked to its code is refreshed and
            // reported as a RowChangedArgs.
            List<BaseSourceArgs> resultResult = new List<BaseSourceArgs>();
            List<RowItemParam> linkRows = GetLinkTargetRows(template, linkItem, dataCode.Value, resultResult);
            foreach (RowItemParam linkRow in linkRows)
            {
                InstanceBase<RowLinkItemHelper>.Instance.SetSourceDataToTargetRow(template, linkItem, dataCode.Value, linkRow);
            }
            return resultResult;
        }

        #region 关联处理相关

        /// <summary>
        /// 根据虚拟参数别名配置,在源数据块中创建虚拟参数.
        /// </summary>
        private void CreateSourceRowItemParams(TemplateBase template, SourceLinkItem linkItem)
        {
            // Alias configuration is looked up for the link item's own block. Without it no
            // virtual params can be created, and an ErrorCodeException is thrown.
            BlockItem blockVirtualParamAliasConfig = InstanceBase<VirtualParamAliasConfigHelper>.Instance.Config.BlockItems.FirstOrDefault(p => p.BlockId == linkItem.BlockId);
            if (null == blockVirtualParamAliasConfig)
            {
                throw new ErrorCodeException(1180160, "CreateVirtualParams NotFindVirtualParamConfig! Block ID : " + linkItem.BlockId.ToString());
            }

            List<int> virtualParamIds = null;
            if (null != linkItem.DataMapItems)
            {
                // Virtual params are recognised by negative ids among the map param ids of every
                // data map item. With no DataMapItems the list stays null and no virtual params
                // are added.
                virtualParamIds = linkItem.DataMapItems.SelectMany(p => p.GetMapParamIds().Where(q => q < 0)).ToList();
            }

            List<VirtualParam> paramTemplates = GetVirtualParams(virtualParamIds, blockVirtualParamAliasConfig);

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            // The block's DataTemplate and every existing row are wrapped with the same
            // paramTemplates list, so the template and each row carry the same virtual param set.
            if (BlockType.OneDimen == blockType)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                if (null == table)
                {
                    throw new ErrorCodeException(1180161, "CreateVirtualParams NotFindData!");
                }
                table.DataTemplate = new SourceRowItemParam(table.DataTemplate, paramTemplates);
                for (int i = 0; i < table.RowParams.Count; i++)
                {
                    table.RowParams[i] = new SourceRowItemParam(table.RowParams[i], paramTemplates);
                }
            }
            else if (BlockType.TwoDimen == blockType)
            {
                // For a two-dimensional block the outer template, each table's template and each
                // row are all wrapped; a missing table set throws.
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                if (null == table2d)
                {
                    throw new ErrorCodeException(1180161, "CreateVirtualParams NotFindData!");
                }
                table2d.DataTemplate = new SourceRowItemParam(table2d.DataTemplate, paramTemplates);
                foreach (TableParam table in table2d.TableParams)
                {
                    table.DataTemplate = new SourceRowItemParam(table.DataTemplate, paramTemplates);
                    for (int i = 0; i < table.RowParams.Count; i++)
                    {
                        table.RowParams[i] = new SourceRowItemParam(table.RowParams[i], paramTemplates);
                    }
                }
            }
        }

        /// <summary>
        /// 获取给定Ids的虚拟参数
        /// </summary>
        private List<VirtualParam> GetVirtualParams(List<int> virtualParamIds, BlockItem blockVirtualParamAliasConfig)
        {
            List<VirtualParam> paramTemplates = new List<VirtualParam>();
            if (null == virtualParamIds)
            {
                return paramTemplates;
            }

            // Duplicate ids are dropped, because several map items can name the same virtual
            // param; each id yields exactly one hidden VirtualParam.
            virtualParamIds = virtualParamIds.Distinct().ToList();

            foreach (int id in virtualParamIds)
            {
                VirtualParam param = new VirtualParam();
                param.Id = id;
                param.Visiable = false;
                param.UiType = ParamUiType.NoneDisplayType;

                paramTemplates.Add(param);

                // An id missing from the alias config still gets a param, only without alias text.
                VirtualParamItem alias = blockVirtualParamAliasConfig.VirtualParams.FirstOrDefault(p => p.ParamId == id);
                if (null != alias)
                {
                    // The alias key is translated once, and the same text is set as both the
                    // Chinese and the English alias.
                    string aliasCn = LanguagePackage.FindKey(alias.AliasKey);

                    param.AliasCn = aliasCn;
                    param.AliasEn = aliasCn;
                }
            }

            return paramTemplates;
        }

        /// <summary>
        /// Map所有目标行数据
        /// </summary>
        protected virtual void MapAllTargetRowData(TemplateBase template, SourceLinkItem linkItem)
        {
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            if (BlockType.OneDimen == blockType)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                if (null == table)
                {
                    throw new ErrorCodeException(1180161, "MapAllTargetRowData NotFindData!");
                }

                // An empty target table has nothing to map, so the method returns without error; a
                // missing table throws instead.
                if (null == table.RowParams || !table.RowParams.Any())
                {
                    return;
                }
                MapTargetRowDataAndGetSourceDataCode(template, linkItem, table);
            }
            else if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                if (null == table2d)
                {
                    throw new ErrorCodeException(1180161, "MapAllTargetRowData NotFindData!");
                }

                if (null == table2d.TableParams || !table2d.TableParams.Any())
                {
                    return;
                }

                // Each table of a two-dimensional target block is mapped separately, because rows
                // are grouped by source block within one table.
                foreach (TableParam table in table2d.TableParams)
                {
                    MapTargetRowDataAndGetSourceDataCode(template, linkItem, table);
                }
            }
        }

        /// <summary>
        /// Map TargetRow 数据 && 获取SourceDataCode
        /// </summary>
        private void MapTargetRowDataAndGetSourceDataCode(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable)
        {
            if (null == targetTable)
            {
                throw new ArgumentNullException("MapTargetRowDataAndGetSourceDataCode Argument null!");
            }

            // Target rows are grouped by the source block that feeds them, so each source block is
            // matched once against all of its target rows in this table.
            Dictionary<int, List<RowItemParam>> rows = new Dictionary<int, List<RowItemParam>>();
            foreach (RowItemParam row in targetTable.RowParams)
            {
                // By default every row comes from the first source block. A BlockOrientate item
                // can pick a different block per row, or no block at all.
                int? sourceBlockId = linkItem.SourceBlocks.FirstOrDefault().BlockId;
                if (null != linkItem.BlockOrientate)
                {
                    sourceBlockId = linkItem.BlockOrientate.GetSourceBlockId(template, targetTable, row);
                }

                // A row with no source block is matched against the extend rows instead. Its code
                // becomes that of the matching extend row, or null if nothing matches.
                if (!sourceBlockId.HasValue)
                {
                    (row as SourceRowItemParam).SourceDataCode = MapExtendData(template, linkItem, row);
                }
                else
                {
                    if (!rows.ContainsKey(sourceBlockId.Value))
                    {
                        rows.Add(sourceBlockId.Value, new List<RowItemParam>());
                    }
                    rows[sourceBlockId.Value].Add(row);
                }
            }

            foreach (KeyValuePair<int, List<RowItemParam>> sourceBlockIdRow in rows)
            {
                RowCollection targetRowCollection = new RowCollection(targetTable, sourceBlockIdRow.Value);

                // Any block type other than OneDimen takes the two-dimensional path, including an
                // unknown type.
                BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockIdRow.Key);
                if (BlockType.OneDimen == blockType.Value)
                {
                    TableParam sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlockIdRow.Key);
                    MapOneDimenSourceData(template, linkItem, targetRowCollection, sourceTable);
                }
                else
                {
                    Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockIdRow.Key);
                    MapTwoDimenSourceData(template, linkItem, targetRowCollection, sourceTable2d);
                }
            }
        }

        /// <summary>
        /// 延展处理
        /// </summary>
        private long? MapExtendData(TemplateBase template, SourceLinkItem linkItem, RowItemParam targetRow)
        {
            // Without original extend rows there is nothing to match against, so the row gets no
            // code.
            List<RowItemParam> orginalExtendRows = InstanceBase<RowLinkItemHelper>.Instance.GetOriginalExtendRows(template, linkItem);
            if (null == orginalExtendRows || !orginalExtendRows.Any())
            {
                return null;
            }

            // The target row's orientate params form the key for finding its extend row; an empty
            // key list is a link configuration error.
            List<int> paramIds = InstanceBase<RowLinkItemHelper>.Instance.GetOrientateParamIdInTargetRow(template, linkItem);
            if(!paramIds.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapExtendData");
            }
            paramIds = paramIds.Distinct().ToList();
            // Key positions are taken from the target row's Params list and reused on each extend
            // row, so extend rows are compared by position, not by id. Example: if orientate param
            // 12 is third in the target row with value "A", an extend row matches only if its
            // third param also has value "A".
            Dictionary<int, int> paramsIndex = new Dictionary<int, int>();
            Dictionary<int, string> paramValues = new Dictionary<int, string>();

            foreach (int paramId in paramIds)
            {
                ParamBase param = targetRow.GetParamByParamId(paramId);
                if (null == param)
                {
                    throw new ErrorCodeException(1180161, "MapExtendData NotFindData(1)!");
                }
                paramsIndex.Add(paramId, (targetRow as SourceRowItemParam).Params.IndexOf(param));
                paramValues.Add(paramId, param.Value);
            }

            SourceRowItemParam extendRow = null;
            // The first extend row whose values match at every key position wins, and later
            // matches are ignored.
            foreach (RowItemParam row in orginalExtendRows)
            {
                bool isMatch = true;
                SourceRowItemParam sourceRow = row as SourceRowItemParam;
                List<ParamBase> sourceParams = sourceRow.Params;

                foreach (int paramId in paramIds)
                {
                    int index = paramsIndex[paramId];
                    // An extend row shorter than a key position is treated as bad data and throws,
                    // rather than being skipped.
                    if (index >= sourceParams.Count)
                    {
                        throw new ErrorCodeException(1180169, "MapExtendData IndexOutRange!");
                    }

                    // Values are compared as exact strings, so "1" and "01" do not match.
                    if (sourceParams[index].Value != paramValues[paramId])
                    {
                        isMatch = false;
                        break;
                    }
                }

                if (isMatch)
                {
                    extendRow = sourceRow;
                    break;
                }
            }

            // With no match the row stays unlinked: its code becomes null and its values are left
            // as they are.
            if (null == extendRow)
            {
                return null;
            }

            // Mapped params are then looked up by id on both rows, and a param missing on either
            // side throws.
            List<int> mapParamIds = InstanceBase<RowLinkItemHelper>.Instance.GetMapParamIdInTargetRow(template, linkItem).Distinct().ToList();
            foreach (int paramId in mapParamIds)
            {
                ParamBase targetParam = targetRow.GetParamByParamId(paramId);
                ParamBase sourceParam = extendRow.GetParamByParamId(paramId);
                if (null == targetParam || null == sourceParam)
                {
                    throw new ErrorCodeException(1180161, "MapExtendData NotFindData(2)!");
                }

                // SetRamValue writes the source value into the target param. Returning the extend
                // row's code lets later events find this target row.
                targetParam.SetRamValue(sourceParam.Value);
            }

            return extendRow.SourceDataCode;
        }

        /// <summary>
        /// Map一维表(源数据块)
        /// </summary>
        /// <param name="tableIndex">当Map的数据块是二维表,此参数代表表格索引,否则为null</param>
        private void MapOneDimenSourceData(TemplateBase template, SourceLinkItem linkItem, RowCollection targetRowCollection, TableParam sourceTable, int? tableIndex = null)
        {
            // Mapping from one-dimensional source rows needs Row orientation for this source
            // block.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceTable.BlockID);
            if (!orientateType.HasValue || SourceOrientateDataType.Row != orientateType.Value)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapOneDimenSourceParamData");
            }

            // The first row orientate item that lists the source block decides which source row
            // feeds each target row.
            IRowOrientate rowIndentify = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));
            // ToList hands the collection a new list, so the source table's own row list is not
            // the one being filtered.
            RowCollection sourceTableRowCollection = new RowCollection(sourceTable, sourceTable.RowParams.ToList());
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable.BlockID);
            IEnumerable<IDataFilter> filterItems = null;
            if (null != sourceBlock.FilterItems)
            {
                filterItems = sourceBlock.FilterItems.Where(q => q.GetFilterDataType() == CollectionDataType.Row).ToList();
            }

            if (null != filterItems && filterItems.Any())
            {
                // Row filters receive the target table as context as well as the source rows.
                foreach (IDataFilter filter in filterItems)
                {
                    filter.FilterData(template, sourceTableRowCollection, targetRowCollection.Table);
                }
            }

            // GetSourceRows returns one entry per target row, in the same order, and a null entry
            // marks a target row with no source row. An empty result, or a count that differs from
            // the target rows, leaves every target row in this group untouched, including its
            // code.
            List<RowItemParam> sourceRows = rowIndentify.GetSourceRows(template, sourceTableRowCollection, targetRowCollection);
            if (null == sourceRows || !sourceRows.Any() || sourceRows.Count != targetRowCollection.Rows.Count)
            {
                return;
            }

            List<IDataMap> mapItems = null;
            if (null != linkItem.DataMapItems)
            {
                // Only data map items that cover this source block and have NeedAsynData set copy
                // values. Codes are assigned even when no map item applies.
                mapItems = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable.BlockID) && p.NeedAsynData).ToList();
            }

            for (int i = 0; i < targetRowCollection.Rows.Count; i++)
            {
                RowItemParam targetRow = targetRowCollection.Rows[i];
                RowItemParam sourceRow = sourceRows[i];
                if (null == sourceRow)
                {
                    (targetRow as SourceRowItemParam).SourceDataCode = MapExtendData(template, linkItem, targetRow);
                }
                else
                {
                    // The code combines the source block id, the table index passed in (null for a
                    // one-dimensional block) and the source row's position in the unfiltered
                    // table. Example: the row at index 2 of table 1 gives GetSourceDataCode(block,
                    // 1, 2).
                    int sourceRowIndex = sourceTable.RowParams.IndexOf(sourceRow);
                    long? sourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceTable.BlockID, tableIndex, sourceRowIndex);
                    (targetRow as SourceRowItemParam).SourceDataCode = sourceDataCode;

                    // Each target row is mapped from a one-row collection that holds only its own
                    // source row.
                    RowCollection mapData = new RowCollection(sourceTable);
                    mapData.Rows.Add(sourceRow);
                    if (null != mapItems && mapItems.Any())
                    {
                        MapTagertRowData(targetRow, mapItems, mapData);
                    }
                }
            }
        }

        /// <summary>
        /// Map二维表(源数据块)
        /// </summary>
        private void MapTwoDimenSourceData(TemplateBase template, SourceLinkItem linkItem, RowCollection targetRowCollection, Table2dParam sourceTable2d)
        {
            // A two-dimensional source block needs an orientate type, at least one table orientate
            // item and, for Row orientation, row orientate items too. Each missing piece is
            // reported as a link configuration error.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceTable2d.BlockID);
            if (!orientateType.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapTwoDimenSourceParamData");
            }

            if (null == linkItem.TableOrientateItems || !linkItem.TableOrientateItems.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapTwoDimenSourceParamData");
            }

            if (SourceOrientateDataType.Row == orientateType.Value)
            {
                if (null == linkItem.RowOrientateItems || !linkItem.RowOrientateItems.Any())
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapTwoDimenSourceParamData");
                }
            }

            ITableOrientate tableIndentify = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable2d.BlockID));
            if (null == tableIndentify)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapTwoDimenSourceParamData");
            }

            // As with rows, a copied table list is filtered, not the block's own TableParams.
            TableCollection sourceTableCollection = new TableCollection(sourceTable2d, sourceTable2d.TableParams.ToList());
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable2d.BlockID);
            IEnumerable<IDataFilter> filterItems = null;
            if (null != sourceBlock.FilterItems)
            {
                filterItems = sourceBlock.FilterItems.Where(q => CollectionDataType.Table == q.GetFilterDataType()).ToList();
            }

            if (null != filterItems && filterItems.Any())
            {
                foreach (IDataFilter filter in filterItems)
                {
                    filter.FilterData(template, sourceTableCollection, targetRowCollection.Table);
                }
            }

            // Target rows are grouped by the source table that GetSourceTable picks for them. A
            // target row with no source table falls back to the extend rows.
            Dictionary<TableParam, List<RowItemParam>> sourceTable2IdentifyRows = new Dictionary<TableParam, List<RowItemParam>>();
            foreach (RowItemParam targetRow in targetRowCollection.Rows)
            {
                TableParam sourceTable = tableIndentify.GetSourceTable(template, sourceTableCollection, targetRowCollection.Table, targetRow);
                if (null == sourceTable)
                {
                    (targetRow as SourceRowItemParam).SourceDataCode = MapExtendData(template, linkItem, targetRow);
                }
                else
                {
                    if (!sourceTable2IdentifyRows.ContainsKey(sourceTable))
                    {
                        sourceTable2IdentifyRows.Add(sourceTable, new List<RowItemParam>());
                    }
                    sourceTable2IdentifyRows[sourceTable].Add(targetRow);
                }
            }

            // With Table orientation, a target row is linked to a whole source table: its code
            // carries only the table index, and its values are mapped from that single table.
            if (SourceOrientateDataType.Table == orientateType.Value)
            {
                List<IDataMap> mapItems = null;
                if (null != linkItem.DataMapItems)
                {
                    mapItems = linkItem.DataMapItems.Where(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable2d.BlockID) && p.NeedAsynData).ToList();
                }

                foreach (KeyValuePair<TableParam, List<RowItemParam>> pair in sourceTable2IdentifyRows)
                {
                    int tableIndex = sourceTable2d.TableParams.IndexOf(pair.Key);
                    long? tableCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceTable2d.BlockID, tableIndex);
                    // sourceTableCollection is rebuilt for each group, so the map items see only
                    // that group's source table.
                    sourceTableCollection = new TableCollection(sourceTable2d);
                    sourceTableCollection.Tables.Add(pair.Key);

                    foreach (RowItemParam targetRow in pair.Value)
                    {
                        (targetRow as SourceRowItemParam).SourceDataCode = tableCode;

                        if (null != mapItems && mapItems.Any())
                        {
                            MapTagertRowData(targetRow, mapItems, sourceTableCollection);
                        }
                    }
                }
            }
            else
            {
                // With Row orientation, each group is passed to MapOneDimenSourceData with its
                // table index, so the resulting codes name both the table and the row.
                foreach (KeyValuePair<TableParam, List<RowItemParam>> pair in sourceTable2IdentifyRows)
                {
                    int tableIndex = sourceTable2d.TableParams.IndexOf(pair.Key);
                    MapOneDimenSourceData(template, linkItem, new RowCollection(targetRowCollection.Table, pair.Value), pair.Key, tableIndex);
                }
            }
        }

        /// <summary>
        /// Map目标行数据
        /// </summary>
        private void MapTagertRowData(RowItemParam targetRow, List<IDataMap> mapItems, CollectionDataBase collectionData)
        {
            // For each param id the first value found wins. Earlier map items take priority, and
            // from a list of values only the first is used, which is null when the list is empty.
            Dictionary<int, string> mapParamsValue = new Dictionary<int, string>();

            foreach (IDataMap map in mapItems)
            {
                foreach (KeyValuePair<int, List<string>> pair in map.GetAllMapParamValues(collectionData))
                {
                    if (!mapParamsValue.ContainsKey(pair.Key))
                    {
                        mapParamsValue.Add(pair.Key, pair.Value.FirstOrDefault());
                    }
                }
            }

            foreach (KeyValuePair<int, string> pair in mapParamsValue)
            {
                ParamBase targetParam = targetRow.GetParamByParamId(pair.Key);
                // Params that the target row lacks are skipped without error.
                if (null != targetParam)
                {
                    targetParam.SetRamValue(pair.Value);
                }
            }
        }

        #endregion

        #region 数据过滤相关

        /// <summary>
        /// 数据过滤
        /// </summary>
        /// <param name="stopLinkRun">是否停止接下来的关联控制调度</param>
        private List<BaseSourceArgs> DataFilter(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args, ref bool stopLinkRun)
        {
            // The checks are tried in order, and only the first that applies runs: a source
            // deletion, a source change that trips a source filter, a change that trips an extend
            // filter, and finally any change that trips a source filter. In the first three cases
            // the codes passed are the ones to delete.
            if (IsSourceDataDeleted(linkItem, args))
            {
                SortedSet<long> deletedDataCodes = GetSourceDeletedDataCodes(template, linkItem, args);
                return CheckAndDeleteTargetRows(template, linkItem, args, deletedDataCodes, true, ref stopLinkRun);
            }

            if (IsTriggerSourceFilterWhenSourceDataChanged(template, linkItem, args))
            {
                SortedSet<long> filteredDataCodes = GetFilteredSourceDataCodesAferSourceDataChanged(template, linkItem, args);
                return CheckAndDeleteTargetRows(template, linkItem, args, filteredDataCodes, true, ref stopLinkRun);
            }

            if (IsTriggerExtendFilterWhenDataChanged(linkItem, args))
            {
                SortedSet<long> extendCodes = GetExtendDataCodesAferDataChanged(template, linkItem, true);
                return CheckAndDeleteTargetRows(template, linkItem, args, extendCodes, true, ref stopLinkRun);
            }

            // Here the codes are the ones to keep: source data that passes the filters plus the
            // current extend rows. Passing false makes CheckAndDeleteTargetRows delete every coded
            // target row whose code is not in this set.
            if (IsTriggerSourceFilterWhenDataChanged(linkItem, args))
            {
                SortedSet<long> filteredSourceDataCodes = GetSourceDataCodesAfterFilter(template, linkItem);
                foreach (long code in GetExtendDataCodesAferDataChanged(template, linkItem, false))
                {
                    filteredSourceDataCodes.Add(code);
                }

                return CheckAndDeleteTargetRows(template, linkItem, args, filteredSourceDataCodes, false, ref stopLinkRun);
            }

            // When no filter applies, DataFilter contributes nothing and stopLinkRun stays false.
            return null;
        }

        /// <summary>
        /// 判断是否需要进行源数据过滤(数据改变后)
        /// </summary>
        private bool IsTriggerSourceFilterWhenSourceDataChanged(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // Only row value changes, row changes and param value changes can trip a source filter
            // through the event's own data; any other event returns false.
            if (UpdateSource.RowValueChanged == args.Source)
            {
                return IsTriggerSourceFilterWhenSourceRowValueChanged(template, linkItem, args as RowValueChangedArgs);
            }
            else if (UpdateSource.RowChanged == args.Source)
            {
                return IsTriggerSourceFilterWhenSourceRowChanged(template, linkItem, args as RowChangedArgs);
            }
            else if (UpdateSource.ValueChange == args.Source)
            {
                return IsTriggerSourceFilterWhenSourceParamValueChange(template, linkItem, args as ValueChangedArgs);
            }

            return false;
        }

        /// <summary>
        /// 判断是否需要进行源数据过滤(源数据行值改变后)
        /// </summary>
        private bool IsTriggerSourceFilterWhenSourceRowValueChanged(TemplateBase template, SourceLinkItem linkItem, RowValueChangedArgs rowValueChangedArgs)
        {
            // This needs the changed row's block to be a row-oriented source block with row
            // filters. Only then is the event's trigger compared by unique id with the triggers of
            // those filters.
            int sourceBlockId = rowValueChangedArgs.GetBlockId();

            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (null == sourceBlock || null == sourceBlock.FilterItems)
            {
                return false;
            }

            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!orientateType.HasValue || SourceOrientateDataType.Row != orientateType.Value)
            {
                return false;
            }

            List<IDataFilter> filterItems = sourceBlock.FilterItems.Where(q => q.GetFilterDataType() == CollectionDataType.Row).ToList();
            if (null == filterItems || !filterItems.Any())
            {
                return false;
            }

            TriggerBase trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(rowValueChangedArgs);
            if (null == trigger)
            {
                return false;
            }

            if (!filterItems.SelectMany(p => p.GetTriggers()).ToList().Exists(p => p.GetUniqueId() == trigger.GetUniqueId()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断是否需要进行源数据过滤(源数据行改变后)
        /// </summary>
        private bool IsTriggerSourceFilterWhenSourceRowChanged(TemplateBase template, SourceLinkItem linkItem, RowChangedArgs rowChangedArgs)
        {
            // The preconditions match the row-value case: a row-oriented source block that has row
            // filters and an event that yields a trigger.
            int sourceBlockId = rowChangedArgs.GetBlockId();

            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (null == sourceBlock || null == sourceBlock.FilterItems)
            {
                return false;
            }

            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!orientateType.HasValue || SourceOrientateDataType.Row != orientateType.Value)
            {
                return false;
            }

            List<IDataFilter> filterItems = sourceBlock.FilterItems.Where(q => q.GetFilterDataType() == CollectionDataType.Row).ToList();
            if (null == filterItems || !filterItems.Any())
            {
                return false;
            }

            TriggerBase trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(rowChangedArgs);
            if (null == trigger)
            {
                return false;
            }

            // If no filter trigger matches directly, a TableParamPropertyChange trigger on a
            // different block that watches a row or virtual param still makes this return true.
            List<TriggerBase> triggers = filterItems.SelectMany(p => p.GetTriggers()).ToList();
            if (!triggers.Exists(p => p.GetUniqueId() == trigger.GetUniqueId()))
            {
                foreach (TriggerBase t in triggers)
                {
                    if (TriggerType.TableParamPropertyChange == t.TriggerType)
                    {
                        TableParamPropertyTrigger tr = t as TableParamPropertyTrigger;
                        if (tr.BlockId != sourceBlockId)
                        {
                            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(tr.ParamId);
                            if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断是否需要进行源数据过滤(源数据参数值改变后)
        /// </summary>
        private bool IsTriggerSourceFilterWhenSourceParamValueChange(TemplateBase template, SourceLinkItem linkItem, ValueChangedArgs valueChangedArgs)
        {
            // Row param changes are excluded from this path. For other params, the table filters
            // or the row filters of the owning source block may watch the param.
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
            if (paramType.HasValue && ParamType.RowParam == paramType.Value)
            {
                return false;
            }

            int? sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (null == sourceBlock || null == sourceBlock.FilterItems)
            {
                return false;
            }

            List<IDataFilter> filterItems = sourceBlock.FilterItems.Where(q => CollectionDataType.Table == q.GetFilterDataType() || q.GetFilterDataType() == CollectionDataType.Row).ToList();
            if (null == filterItems || !filterItems.Any())
            {
                return false;
            }

            TriggerBase trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(valueChangedArgs);
            if (null == trigger)
            {
                return false;
            }

            if (!filterItems.SelectMany(p => p.GetTriggers()).ToList().Exists(p => p.GetUniqueId() == trigger.GetUniqueId()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 触发源数据过滤器的条件:源行值改变后,获取过滤后的数据
        /// </summary>
        private SortedSet<long> GetFilteredSourceDataCodesAferSourceDataChanged(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            SortedSet<long> dataCodes = new SortedSet<long>();
            if (UpdateSource.RowValueChanged == args.Source)
            {
                RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;
                long? dataCode = GetFilteredRowCodeAfterSourceRowValueChanged(template, linkItem, rowValueChangedArgs);
                if (dataCode.HasValue)
                {
                    dataCodes.Add(dataCode.Value);
                }
            }
            else if (UpdateSource.RowChanged == args.Source)
            {
                RowChangedArgs rowChangedArgs = args as RowChangedArgs;
                long? dataCode = GetFilteredRowCodeAfterSourceRowChanged(template, linkItem, rowChangedArgs);
                if (dataCode.HasValue)
                {
                    dataCodes.Add(dataCode.Value);
                }
            }
            else if (UpdateSource.ValueChange == args.Source)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
                // A row param change is recast as a row value change on the row that owns the
                // param, carrying the changed value, so that it can reuse the row-value path.
                if (ParamType.RowParam == paramType)
                {
                    RowValueChangedArgs rrowValueChangedArgs = new RowValueChangedArgs(InstanceBase<ParamHelper>.Instance.GetSourceRow(template, valueChangedArgs.CurrentParamBase)
                        , valueChangedArgs.CurrentParamBase.Id
                        , valueChangedArgs.ChangedValue
                        , null);
                    long? dataCode = GetFilteredRowCodeAfterSourceRowValueChanged(template, linkItem, rrowValueChangedArgs);
                    if (dataCode.HasValue)
                    {
                        dataCodes.Add(dataCode.Value);
                    }
                    return dataCodes;
                }

                // Other params can filter out a whole table or several rows at once, so a set of
                // codes is returned, and that set may be null.
                return GetFilteredCodesAfterSourceAttachParamValueChanged(template, linkItem, valueChangedArgs);
            }

            return dataCodes;
        }

        /// <summary>
        /// 源行值改变后,获取过滤后数据的Code
        /// </summary>
        private long? GetFilteredRowCodeAfterSourceRowValueChanged(TemplateBase template, SourceLinkItem linkItem, RowValueChangedArgs rowValueChangedArgs)
        {
            int sourceBlockId = rowValueChangedArgs.GetBlockId();

            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (null == sourceBlock || null == sourceBlock.FilterItems)
            {
                return null;
            }

            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!orientateType.HasValue || SourceOrientateDataType.Row != orientateType.Value)
            {
                return null;
            }

            List<IDataFilter> filterItems = sourceBlock.FilterItems.Where(q => q.GetFilterDataType() == CollectionDataType.Row).ToList();
            if (null == filterItems || !filterItems.Any())
            {
                return null;
            }

            bool needDelete = false;
            // The changed row is tested alone against the row filters, and the first filter that
            // empties the one-row collection marks it as filtered out.
            TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlockId);
            RowCollection row = new RowCollection(table);
            row.Rows.Add(rowValueChangedArgs.CurrentRow);

            foreach (IDataFilter filter in filterItems)
            {
                filter.FilterData(template, row);

                if (!row.Rows.Any())
                {
                    needDelete = true;
                    break;
                }
            }

            if (!needDelete)
            {
                return null;
            }

            // For a two-dimensional block the code includes the table's index within the block;
            // otherwise the table index stays null. Example: the row at index 4 of the table at
            // index 2 gives GetSourceDataCode(block, 2, 4).
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
            int? parentTableIndex = null;
            if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                parentTableIndex = table2d.TableParams.IndexOf(table);
            }

            int rowIndex = table.RowParams.IndexOf(rowValueChangedArgs.CurrentRow);
            return InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId, parentTableIndex, rowIndex);
        }

        /// <summary>
        /// 源行改变后,获取过滤后数据的Code
        /// </summary>
        private long? GetFilteredRowCodeAfterSourceRowChanged(TemplateBase template, SourceLinkItem linkItem, RowChangedArgs rowChangedArgs)
        {
            int sourceBlockId = rowChangedArgs.GetBlockId();

            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (null == sourceBlock || null == sourceBlock.FilterItems)
            {
                return null;
            }

            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!orientateType.HasValue || SourceOrientateDataType.Row != orientateType.Value)
            {
                return null;
            }

            List<IDataFilter> filterItems = sourceBlock.FilterItems.Where(q => q.GetFilterDataType() == CollectionDataType.Row).ToList();
            if (null == filterItems || !filterItems.Any())
            {
                return null;
            }

            bool needDelete = false;
            // Unlike the row-value case, the table comes from the event itself.
            RowCollection row = new RowCollection(rowChangedArgs.CurrentTable);
            row.Rows.Add(rowChangedArgs.CurrentRow);

            foreach (IDataFilter filter in filterItems)
            {
                filter.FilterData(template, row);

                if (!row.Rows.Any())
                {
                    needDelete = true;
                    break;
                }
            }

            if (!needDelete)
            {
                return null;
            }

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
            int? parentTableIndex = null;
            if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                parentTableIndex = table2d.TableParams.IndexOf(rowChangedArgs.CurrentTable);
            }

            int rowIndex = rowChangedArgs.CurrentTable.RowParams.IndexOf(rowChangedArgs.CurrentRow);

            return InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId, parentTableIndex, rowIndex);
        }

        /// <summary>
        /// 被过滤的源块关联参数改变且其将会导致过滤
        /// </summary>
        private SortedSet<long> GetFilteredCodesAfterSourceAttachParamValueChanged(TemplateBase template, SourceLinkItem linkItem, ValueChangedArgs valueChangedArgs)
        {
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
            if (paramType.HasValue && ParamType.RowParam == paramType.Value)
            {
                return null;
            }

            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == blockId.Value);
            if (null == sourceBlock || null == sourceBlock.FilterItems)
            {
                return null;
            }

            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, blockId.Value);
            // With Table orientation only the table holding the changed param is filtered. If a
            // table filter removes it, its table code is the only code returned.
            if (SourceOrientateDataType.Table == orientateType)
            {
                List<IDataFilter> filterItems = sourceBlock.FilterItems.Where(q => CollectionDataType.Table == q.GetFilterDataType()).ToList();
                if (null == filterItems || !filterItems.Any())
                {
                    return null;
                }

                bool dataFilter = false;
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
                TableParam tableParam = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(table2d, valueChangedArgs.CurrentParamBase);
                TableCollection tableCollection = new TableCollection(table2d);
                tableCollection.Tables.Add(tableParam);
                foreach (IDataFilter filter in filterItems)
                {
                    filter.FilterData(template, tableCollection);
                    if (!tableCollection.Tables.Any())
                    {
                        dataFilter = true;
                        break;
                    }
                }

                if (!dataFilter)
                {
                    return null;
                }

                SortedSet<long> dataCodes = new SortedSet<long>();
                int tableIndex = table2d.TableParams.IndexOf(tableParam);
                dataCodes.Add(InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(blockId, tableIndex).Value);
                return dataCodes;
            }

            // Otherwise every row of that table is filtered, and the codes of rows that did not
            // survive are returned. Example: in a table with rows 0 to 3 where rows 1 and 3 are
            // filtered out, the codes for rows 1 and 3 are returned.
            List<IDataFilter> rowFilterItems = sourceBlock.FilterItems.Where(q => q.GetFilterDataType() == CollectionDataType.Row).ToList();
            if (null == rowFilterItems || !rowFilterItems.Any())
            {
                return null;
            }

            Table2dParam table2dParam = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
            TableParam table = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(table2dParam, valueChangedArgs.CurrentParamBase);
            RowCollection rowCollection = new RowCollection(table);
            rowCollection.Rows.AddRange(table.RowParams);
            foreach (IDataFilter filter in rowFilterItems)
            {
                filter.FilterData(template, rowCollection);
            }

            SortedSet<long> filteredCodes = new SortedSet<long>();
            int tableIdx = table2dParam.TableParams.IndexOf(table);

            foreach (RowItemParam row in table.RowParams)
            {
                if (!rowCollection.Rows.Contains(row))
                {
                    long? dataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(blockId, tableIdx, table.RowParams.IndexOf(row));
                    filteredCodes.Add(dataCode.Value);
                }
            }

            return filteredCodes;
        }

        /// <summary>
        /// 是否触发延展过滤器的条件:源数据块的延展区发生改变
        /// </summary>
        private bool IsTriggerExtendFilterWhenDataChanged(SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // Without extend items no extend filter can be tripped; otherwise the event's trigger
            // must match one of their triggers by unique id.
            if (null == linkItem.DataExtendItems)
            {
                return false;
            }

            TriggerBase trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(args);
            if (null == trigger)
            {
                return false;
            }

            if (!linkItem.DataExtendItems.SelectMany(p => p.GetTriggers()).ToList().Exists(p => p.GetUniqueId() == trigger.GetUniqueId()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取过滤掉的数据行的源数据Code
        /// 触发延展过滤器的条件:源数据块的延展区发生改变 
        /// </summary>
        private SortedSet<long> GetExtendDataCodesAferDataChanged(TemplateBase template, SourceLinkItem linkItem, bool getFilteredCodes)
        {
            SortedSet<long> sourceDataCodes = new SortedSet<long>();
            List<RowItemParam> orgExtendRows = InstanceBase<RowLinkItemHelper>.Instance.GetOriginalExtendRows(template, linkItem);
            List<RowItemParam> extendRows = (InstanceBase<SourceLinkItemHelper>.Instance.GetExtendDataCollection(template, linkItem, true) as RowCollection).Rows;

            // With getFilteredCodes true, the result is the codes of original extend rows missing
            // from the filtered extend collection, which are the rows to delete. With false, it is
            // the codes of the extend rows still present, which are the rows to keep.
            if (getFilteredCodes)
            {
                foreach (RowItemParam row in orgExtendRows)
                {
                    if (!extendRows.Contains(row))
                    {
                        sourceDataCodes.Add((row as SourceRowItemParam).SourceDataCode.Value);
                    }
                }
            }
            else
            {
                foreach (RowItemParam row in extendRows)
                {
                    long? dataCode = (row as SourceRowItemParam).SourceDataCode;
                    if (dataCode.HasValue)
                    {
                        sourceDataCodes.Add(dataCode.Value);
                    }
                }
            }

            return sourceDataCodes;
        }

        /// <summary>
        /// 是否触发源数据块过滤器的条件:源数据块的过滤区发生改变 
        /// </summary>
        private bool IsTriggerSourceFilterWhenDataChanged(SourceLinkItem linkItem, BaseSourceArgs args)
        {
            TriggerBase trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(args);
            if (null == trigger)
            {
                return false;
            }

            // The triggers of every source block's filters are pooled, so a change to any one of
            // them re-filters the whole link.
            List<TriggerBase> ownerTriggers = new List<TriggerBase>();
            foreach (SourceBlock sourceBlock in linkItem.SourceBlocks)
            {
                if (null != sourceBlock.FilterItems)
                {
                    ownerTriggers.AddRange(sourceBlock.FilterItems.SelectMany(p => p.GetTriggers()));
                }
            }

            if (ownerTriggers.Exists(p => p.GetUniqueId() == trigger.GetUniqueId()))
            {
                return true;
            }

            // A row change also triggers when any filter watches a row or virtual param of a
            // different block.
            if (UpdateSource.RowChanged == args.Source)
            {
                int blockId = args.GetBlockId();
                foreach (TriggerBase t in ownerTriggers)
                {
                    if (TriggerType.TableParamPropertyChange == t.TriggerType)
                    {
                        TableParamPropertyTrigger tr = t as TableParamPropertyTrigger;
                        if (tr.BlockId != blockId)
                        {
                            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(tr.ParamId);
                            if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 获取过滤掉的数据行的源数据Code
        /// 触发源数据块过滤器的条件:源数据块的过滤区发生改变 
        /// </summary>
        private SortedSet<long> GetSourceDataCodesAfterFilter(TemplateBase template, SourceLinkItem linkItem)
        {
            // Collects the codes of source data that passes the filters; DataFilter uses this set
            // as the codes to keep.
            SortedSet<long> filteredDataCodes = new SortedSet<long>();
            foreach (SourceBlock sourceBlock in linkItem.SourceBlocks)
            {
                SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlock.BlockId);
                BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlock.BlockId);

                // Three combinations are handled. Row-oriented one-dimensional blocks give row
                // codes with no table index. Table-oriented two-dimensional blocks give table
                // codes. Row-oriented two-dimensional blocks give row codes, but only within
                // tables that pass the table filters. Other combinations add no codes.
                if (SourceOrientateDataType.Row == orientateType && BlockType.OneDimen == blockType)
                {
                    TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlock.BlockId);
                    foreach (RowItemParam row in GetOneDimenSourceRowsAfterFilter(template, linkItem, table))
                    {
                        long? rowCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlock.BlockId, null, table.RowParams.IndexOf(row));
                        filteredDataCodes.Add(rowCode.Value);
                    }
                }
                else if (SourceOrientateDataType.Table == orientateType && BlockType.TwoDimen == blockType)
                {
                    Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlock.BlockId);
                    foreach (TableParam table in GetTwoDimenSourceTablesAfterFilter(template, linkItem, table2d))
                    {
                        long? tableCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlock.BlockId, table2d.TableParams.IndexOf(table), null);
                        filteredDataCodes.Add(tableCode.Value);
                    }
                }
                else if (SourceOrientateDataType.Row == orientateType && BlockType.TwoDimen == blockType)
                {
                    Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlock.BlockId);

                    foreach (TableParam table in GetTwoDimenSourceTablesAfterFilter(template, linkItem, table2d))
                    {
                        foreach (RowItemParam row in GetOneDimenSourceRowsAfterFilter(template, linkItem, table))
                        {
                            // The row index is looked up in the table's own row list, so it is the
                            // row's position before filtering, matching the codes stamped at
                            // InitData time.
                            int tableIndex = table2d.TableParams.IndexOf(table);
                            int rowIndex = table2d.TableParams[tableIndex].RowParams.IndexOf(row);
                            long? dataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlock.BlockId, tableIndex, rowIndex);
                            filteredDataCodes.Add(dataCode.Value);
                        }
                    }
                }
            }

            return filteredDataCodes;
        }

        /// <summary>
        /// 对MatchOneDimenTableRows中的rows执行OneDimenTableRow's filter,
        /// 将OneDimenTableRow's filter中所有以SourceBlock = sourceId为数据源的数据过滤器应用到rows上, 并返回过滤结果
        /// </summary>
        /// <param name="sourceTable">源数据中sourceId的TableParam</param>
        /// <returns>OneDimenTableRow's filter过滤后的目标关联行数据</returns>
        private List<RowItemParam> GetOneDimenSourceRowsAfterFilter(TemplateBase template, SourceLinkItem linkItem, TableParam sourceTable)
        {
            if (null == template || null == linkItem || null == sourceTable)
            {
                throw new ArgumentNullException("GetOneDimenSourceRowsAfterFilter Argument null!");
            }

            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable.BlockID);
            if (null == sourceBlock)
            {
                throw new ErrorCodeException(1180161, "GetOneDimenSourceRowsAfterFilter NotFindData! Source Block ID : " + sourceTable.BlockID.ToString());
            }

            // Filtering starts from a copy of the source rows, so the source table's own list is
            // not the one filtered.
            List<RowItemParam> filteredRows = sourceTable.RowParams.ToList();

            // With no row-type filter configured, the unfiltered copy is returned as it is.
            if (null == sourceBlock.FilterItems || !sourceBlock.FilterItems.Exists(p => p.GetFilterDataType() == CollectionDataType.Row))
            {
                return filteredRows;
            }

            RowCollection sourceRows = new RowCollection(sourceTable, filteredRows);
            foreach (IDataFilter filter in sourceBlock.FilterItems)
            {
                // Only row filters that have at least one trigger are applied.
                if (filter.GetTriggers().Any() && CollectionDataType.Row == filter.GetFilterDataType())
                {
                    filter.FilterData(template, sourceRows);
                }
            }

            return filteredRows;
        }

        /// <summary>
        /// 对MatchTwoDimenTableRows中的Tables执行TwoDimenTableRow's filter,
        /// 将TwoDimenTableRow's filter中所有以SourceBlock = sourceId为数据源的数据过滤器应用到Tables上, 并返回过滤结果
        /// </summary>
        /// <param name="sourceTable2d">源数据中sourceId的TableParam</param>
        /// <returns>TwoDimenTableRow's filter过滤后的目标关联二维表数据</returns>
        private List<TableParam> GetTwoDimenSourceTablesAfterFilter(TemplateBase template, SourceLinkItem linkItem, Table2dParam sourceTable2d)
        {
            if (null == template || null == linkItem || null == sourceTable2d)
            {
                throw new ArgumentNullException("GetTwoDimenSourceTablesAfterFilter Argument null!");
            }

            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable2d.BlockID);
            if (null == sourceBlock)
            {
                throw new ErrorCodeException(1180161, "GetTwoDimenSourceTablesAfterFilter NotFindData! Source Block ID : " + sourceTable2d.BlockID.ToString());
            }

            // As with rows, filtering starts from a copy of the block's table list.
            List<TableParam> filteredTables = sourceTable2d.TableParams.ToList();

            if (null == sourceBlock.FilterItems || !sourceBlock.FilterItems.Exists(p => p.GetFilterDataType() == CollectionDataType.Table))
            {
                return filteredTables;
            }

            TableCollection sourceTables = new TableCollection(sourceTable2d, filteredTables);
            foreach (IDataFilter filter in sourceBlock.FilterItems)
            {
                // Only table filters that have at least one trigger are applied.
                if (filter.GetTriggers().Any() && CollectionDataType.Table == filter.GetFilterDataType())
                {
                    filter.FilterData(template, sourceTables);
                }
            }

            return filteredTables;
        }

        #endregion

        #region 数据变化相关

        /// <summary>
        /// 是不是源数据删除了
        /// </summary>
        private bool IsSourceDataDeleted(SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // Only the four deletion event types count, and only when they come from one of this
            // link's source blocks.
            if (UpdateSource.DeleteTable != args.Source &&
                UpdateSource.BatchDeleteTable != args.Source &&
                UpdateSource.DeleteRow != args.Source &&
                UpdateSource.BatchDeleteRow != args.Source)
            {
                return false;
            }

            int sourceBlockId = args.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 增加删除、移动、值改变的引发了数据块内容的变化,需要applay links
        /// 按照源目标进行规则进行过虑
        /// </summary>
        private List<BaseSourceArgs> CheckAndDeleteTargetRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args, SortedSet<long> dataCodes, bool isInDataCodes, ref bool stopLinkRun)
        {
            // A null set means there is nothing to filter, so no change is made and stopLinkRun
            // keeps its value.
            if (null == dataCodes)
            {
                return null;
            }

            // Deletion is refused when any target table would drop below the block's minimum row
            // count. The user sees a prompt, the triggering source change is reverted through
            // RevertDataChanged, and stopLinkRun is set so ApplyLink returns only that revert. If
            // no revert is produced, nothing is returned and stopLinkRun stays as it was.
            if (!CanDeleteSourceData(template, linkItem, dataCodes, isInDataCodes))
            {
                // CanDeleteSourceData has already thrown when the minimum is missing, so Value is
                // present here.
                int? minRowNumber = InstanceBase<TemplateHelper>.Instance.GetMinimumNumberOfTableRow(linkItem.BlockId.Value);
                MinimumNumberOfTableRowPromptMessage(linkItem.BlockId.Value, minRowNumber.Value);

                BaseSourceArgs change = InstanceBase<RowLinkItemHelper>.Instance.RevertDataChanged(args);
                if (null == change)
                {
                    return null;
                }

                List<BaseSourceArgs> changes = new List<BaseSourceArgs>();
                changes.Add(change);
                stopLinkRun = true;
                return changes;
            }

            stopLinkRun = false;
            // A row value change inside a source block only goes through the minimum-row check
            // above; its target rows are not deleted here.
            if (UpdateSource.RowValueChanged == args.Source)
            {
                if (linkItem.SourceBlocks.Exists(p => p.BlockId == args.GetBlockId()))
                {
                    return null;
                }
            }

            return DeleteTargetRows(template, linkItem, dataCodes, isInDataCodes);
        }

        /// <summary>
        /// 能否删除能除数据(不能删除会导致数据少于最低保留行)
        /// </summary>
        /// <param name="dataCodes">根据isInDataCodes是反表示需要删除的数据,还是不删除的数据</param>
        private bool CanDeleteSourceData(TemplateBase template, SourceLinkItem linkItem, SortedSet<long> dataCodes, bool isInDataCodes)
        {
            // A missing minimum throws, and a minimum of zero or below allows any deletion.
            int? minRowNumber = InstanceBase<TemplateHelper>.Instance.GetMinimumNumberOfTableRow(linkItem.BlockId.Value);
            if (!minRowNumber.HasValue)
            {
                throw new ErrorCodeException(1180161, "CanDeleteSourceData NotFindData!");
            }

            if (minRowNumber.Value <= 0)
            {
                return true;
            }

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            // default(BlockType) is treated as an unset type and reported as a configuration
            // error.
            if (!blockType.HasValue || default(BlockType) == blockType.Value)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "CanDeleteSourceData");
            }

            List<TableParam> tables = new List<TableParam>();
            if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                if (null == table2d)
                {
                    throw new ErrorCodeException(1180161, "CanDeleteSourceData NotFindData!");
                }
                tables.AddRange(table2d.TableParams);
            }
            else if (BlockType.OneDimen == blockType)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                if (null == table)
                {
                    throw new ErrorCodeException(1180161, "CanDeleteSourceData NotFindData!");
                }
                tables.Add(table);
            }

            // Each target table is checked on its own. With isInDataCodes true, a coded row counts
            // as deleted when its code is in dataCodes; with false, when it is not. Rows without a
            // code never count. Example: 5 rows, minimum 2 and 4 counted gives 4 + 2 = 6 > 5, so
            // deletion is refused; with 3 counted, 5 is not above 5, so it is allowed.
            foreach (TableParam table in tables)
            {
                int deleteCount = 0;
                foreach (RowItemParam row in table.RowParams)
                {
                    SourceRowItemParam sourceRow = row as SourceRowItemParam;

                    long? dataCode = sourceRow.SourceDataCode;
                    if (dataCode.HasValue)
                    {
                        if (isInDataCodes)
                        {
                            if (dataCodes.Contains(dataCode.Value))
                            {
                                deleteCount++;
                                continue;
                            }
                        }

                        if (!isInDataCodes)
                        {
                            if (!dataCodes.Contains(dataCode.Value))
                            {
                                deleteCount++;
                                continue;
                            }
                        }
                    }
                }

                int? tableAfterDeleteRowCount = deleteCount + minRowNumber;
                if (tableAfterDeleteRowCount > table.RowParams.Count)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 删除目标数据
        /// </summary>
        /// <param name="dataCodes">根据isInDataCodes是反表示需要删除的数据,还是不删除的数据</param>
        /// <returns>衍生的作用于目标数据的行为</returns>
        private List<BaseSourceArgs> DeleteTargetRows(TemplateBase template, SourceLinkItem linkItem, SortedSet<long> dataCodes, bool isInDataCodes)
        {
            if (null == dataCodes)
            {
                return null;
            }

            List<TableParam> tables = new List<TableParam>();

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                if (null == table2d)
                {
                    throw new ErrorCodeException(1180161, "DeleteTargetRows NotFindData!");
                }
                foreach (TableParam table in table2d.TableParams)
                {
                    tables.Add(table);
                }
            }
            else if (BlockType.OneDimen == blockType)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                if (null == table)
                {
                    throw new ErrorCodeException(1180161, "DeleteTargetRows NotFindData!");
                }
                tables.Add(table);
            }

            List<BaseSourceArgs> changes = new List<BaseSourceArgs>();
            foreach (TableParam table in tables)
            {
                List<int> deleteRowIndexs = new List<int>();
                List<RowItemParam> deletedRows = new List<RowItemParam>();
                // Indexes are recorded before anything is removed, so each is the row's position
                // in the table as it stood; removal by object happens after the loop. Rows without
                // a code are never deleted.
                for (int i = 0; i < table.RowParams.Count; i++)
                {
                    SourceRowItemParam sourceRow = table.RowParams[i] as SourceRowItemParam;

                    if (sourceRow.SourceDataCode.HasValue)
                    {
                        if (isInDataCodes)
                        {
                            if (dataCodes.Contains(sourceRow.SourceDataCode.Value))
                            {
                                deleteRowIndexs.Add(i);
                                deletedRows.Add(table.RowParams[i]);
                                continue;
                            }
                        }
                        if (!isInDataCodes)
                        {
                            if (!dataCodes.Contains(sourceRow.SourceDataCode.Value))
                            {
                                deleteRowIndexs.Add(i);
                                deletedRows.Add(table.RowParams[i]);
                            }
                        }
                    }
                }

                // One BatchDeleteRowArgs is emitted for each table that lost rows; tables with no
                // removals add nothing.
                deletedRows.ForEach(p => table.RowParams.Remove(p));
                if (deletedRows.Any())
                {
                    BatchDeleteRowArgs rowArgs = new BatchDeleteRowArgs(deleteRowIndexs, deletedRows, table);
                    changes.Add(rowArgs);
                }
            }

            return changes;
        }

        /// <summary>
        /// 数据块Row数目小于最低行数时进行提示
        /// </summary>
        /// <param name="blockId">数据块Id</param>
        /// <param name="minRowNumber">最低保留行数</param>
        private void MinimumNumberOfTableRowPromptMessage(int blockId, int minRowNumber)
        {
            // The block is looked up only to get its alias for the message, and a missing block
            // throws.
            DBService.DBData.DBBlock block = DataBaseAdapter.Instance.FindBlock(blockId);
            if (null == block)
            {
                throw new ErrorCodeException(1180161, "MinimumNumberOfTableRowPromptMessage NotFindData(1)!");
            }

            string msg = null;
            // The Chinese message joins its parts without spaces, the English one with single
            // spaces between them.
            if (LanguageType.Chinese == InstanceBase<LinkHelper>.Instance.GetCurrentLanguageType())
            {
                msg = block.AliasCn + LanguagePackage.FindKey("LeastKeep") + minRowNumber.ToString() + LanguagePackage.FindKey("DataCount");
            }
            else
            {
                msg = block.AliasEn + " " + LanguagePackage.FindKey("LeastKeep") + " " + minRowNumber.ToString() + " " + LanguagePackage.FindKey("DataCount");
            }

            CMessageBox.Show(msg, CMessageBoxButton.OK);
        }

        /// <summary>
        /// 获取数据Code对应的目标数据
        /// </summary>
        private List<RowItemParam> GetLinkTargetRows(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode, List<BaseSourceArgs> changeSources)
        {
            // Each target row whose code equals this code is returned and also reported in
            // changeSources as a RowChangedArgs whose old and new row are the same object. Rows
            // with null codes never match.
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            List<RowItemParam> matchRows = new List<RowItemParam>();
            if (BlockType.OneDimen == blockType)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                for (int i = 0; i < table.RowParams.Count; i++)
                {
                    long? code = (table.RowParams[i] as SourceRowItemParam).SourceDataCode;
                    if (code == sourceDataCode)
                    {
                        if (i < table.RowParams.Count)
                        {
                            RowItemParam targetRow = table.RowParams[i];
                            matchRows.Add(targetRow);
                            RowChangedArgs changedArgs = new RowChangedArgs(table, targetRow, targetRow);
                            changeSources.Add(changedArgs);
                        }
                    }
                }
            }
            else if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                for (int j = 0; j < table2d.TableParams.Count; j++)
                {
                    if (j < table2d.TableParams.Count)
                    {
                        TableParam table = table2d.TableParams[j];
                        for (int i = 0; i < table.RowParams.Count; i++)
                        {
                            long? code = (table.RowParams[i] as SourceRowItemParam).SourceDataCode;
                            if (code == sourceDataCode)
                            {
                                if (i < table.RowParams.Count)
                                {
                                    RowItemParam targetRow = table.RowParams[i];
                                    matchRows.Add(targetRow);
                                    RowChangedArgs changedArgs = new RowChangedArgs(table, targetRow, targetRow);
                                    changeSources.Add(changedArgs);
                                }
                            }
                        }
                    }
                }
            }

            return matchRows;
        }

        #endregion

        #region 源数据删除后,剩余数据重新赋值Code

        /// <summary>
        /// 移除编码的目标数据行,并返回移除行集合
        /// </summary>
        private List<BaseSourceArgs> DeleteTargetRowsAfterSourceDataDeleted(TemplateBase template, SourceLinkItem linkItem, IEnumerable<long> sourceDeletedDataCodes)
        {
            // An empty or null code list returns null rather than an empty list.
            if (null == sourceDeletedDataCodes || !sourceDeletedDataCodes.Any())
            {
                return null;
            }

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            List<BaseSourceArgs> changes = new List<BaseSourceArgs>();
            List<RowItemParam> targetRows = new List<RowItemParam>();

            if (BlockType.OneDimen == blockType)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                BatchDeleteRowArgs change = DeleteTargetRowsAfterSourceDataDeleted(table, sourceDeletedDataCodes);
                if (null != change)
                {
                    changes.Add(change);
                }
                // Surviving rows are gathered after removal, so only they are renumbered.
                targetRows.AddRange(table.RowParams);
            }
            else if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                for (int i = 0; i < table2d.TableParams.Count; i++)
                {
                    TableParam table = table2d.TableParams[i];
                    BatchDeleteRowArgs change = DeleteTargetRowsAfterSourceDataDeleted(table, sourceDeletedDataCodes);
                    if (null != change)
                    {
                        changes.Add(change);
                    }
                    targetRows.AddRange(table.RowParams);
                }
            }

            // Renumbering must follow removal. Codes still in the deleted list are skipped by
            // AsynCodeAfterSourceDataDeleted, and the other codes from that block are shifted down
            // to the source data's new positions.
            AsynCodeAfterSourceDataDeleted(sourceDeletedDataCodes, targetRows);

            return changes;
        }

        /// <summary>
        /// 删除源数据在目标数据里面的映射
        /// </summary>
        /// <param name="table">被执行删除操作的表格</param>
        /// <param name="sourceDeletedDataCodes">被删除的源数据DataCode合集</param>
        /// <returns>被删除的目标行数据</returns>
        private BatchDeleteRowArgs DeleteTargetRowsAfterSourceDataDeleted(TableParam table, IEnumerable<long> sourceDeletedDataCodes)
        {
            List<int> removeIndexs = new List<int>();
            List<RowItemParam> removeRows = new List<RowItemParam>();
            int i = 0;
            // The loop advances i only when a row is kept, because after RemoveAt the next row has
            // moved into position i. Adding removeIndexs.Count turns the current position back
            // into the row's index before any removal. Example: with rows A, B, C, D and B and C
            // deleted, B is removed at 1 and recorded as 1; C then sits at 1 and is recorded as 1
            // + 1 = 2.
            while (i < table.RowParams.Count)
            {
                SourceRowItemParam row = table.RowParams[i] as SourceRowItemParam;
                if (!NeedDeleteTargetRowAfterSourceDataDeleted(sourceDeletedDataCodes, row.SourceDataCode))
                {
                    i++;
                    continue;
                }

                table.RowParams.RemoveAt(i);
                removeIndexs.Add(i + removeIndexs.Count);
                removeRows.Add(row);
            }

            if (!removeIndexs.Any())
            {
                return null;
            }
            return new BatchDeleteRowArgs(removeIndexs, removeRows, table);
        }

        /// <summary>
        /// 判断 targetRowCode 是否属于 deletedDataCodes
        /// </summary>
        private bool NeedDeleteTargetRowAfterSourceDataDeleted(IEnumerable<long> deletedDataCodes, long? targetRowCode)
        {
            // A row without a code is never deleted.
            if (null == deletedDataCodes || !deletedDataCodes.Any() || !targetRowCode.HasValue)
            {
                return false;
            }

            foreach (long deletedDataCode in deletedDataCodes)
            {
                // A deleted table code removes every target row whose code AtSameTable places in
                // that table. Any other deleted code removes only a target row with exactly that
                // code.
                if (InstanceBase<SourceDataCodeHelper>.Instance.IsTableCode(deletedDataCode) && InstanceBase<SourceDataCodeHelper>.Instance.AtSameTable(deletedDataCode, targetRowCode))
                {
                    return true;
                }

                if (deletedDataCode == targetRowCode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 数据删除后,重新对目标数据赋新Code
        /// </summary>
        private void AsynCodeAfterSourceDataDeleted(IEnumerable<long> sourceDeletedDataCodes, List<RowItemParam> targetRows)
        {
            if (null == sourceDeletedDataCodes || !sourceDeletedDataCodes.Any() || null == targetRows || !targetRows.Any())
            {
                return;
            }

            // The block and the code kind are read from the first deleted code only, so all codes
            // in one call are expected to come from one block and to be all table codes or all row
            // codes.
            int? blockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(sourceDeletedDataCodes.FirstOrDefault());
            bool isTableCode = InstanceBase<SourceDataCodeHelper>.Instance.IsTableCode(sourceDeletedDataCodes.FirstOrDefault());
            bool isRowCode = InstanceBase<SourceDataCodeHelper>.Instance.IsRowCode(sourceDeletedDataCodes.FirstOrDefault());

            foreach (RowItemParam targetRow in targetRows)
            {
                SourceRowItemParam sourceRow = targetRow as SourceRowItemParam;

                long? sourceRowCode = sourceRow.SourceDataCode;
                // Only source-data codes from that same block that were not themselves deleted are
                // shifted.
                if (!sourceRowCode.HasValue || !InstanceBase<SourceDataCodeHelper>.Instance.IsSourceData(sourceRowCode.Value))
                {
                    continue;
                }

                int? sourceRowBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(sourceRowCode.Value);
                if (sourceRowBlockId != blockId)
                {
                    continue;
                }

                if (sourceDeletedDataCodes.Contains(sourceRowCode.Value))
                {
                    continue;
                }

                if (isTableCode)
                {
                    int? tableIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(sourceRowCode.Value);
                    if (!tableIndex.HasValue)
                    {
                        throw new ErrorCodeException(1179665, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(1)!");
                    }

                    // The new index is the old index minus the number of deleted indexes below it.
                    // Example: with tables 1 and 3 deleted, a row linked to table 4 moves to 4 - 2
                    // = 2, one linked to table 2 moves to 1, and table 0 stays 0.
                    int deleteNumber = sourceDeletedDataCodes.Count(p => InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(p) < tableIndex);
                    if (tableIndex < deleteNumber)
                    {
                        throw new ErrorCodeException(1179665, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(2)!");
                    }

                    sourceRow.SourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.SetTableIndex(sourceRow.SourceDataCode.Value, tableIndex.Value - deleteNumber);
                }
                else if (isRowCode)
                {
                    int? rowIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetRowIndex(sourceRowCode.Value);
                    if (!rowIndex.HasValue)
                    {
                        throw new ErrorCodeException(1179665, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(3)!");
                    }

                    // Row codes shift the same way, using the row index. Example: with rows 0 and
                    // 2 deleted, a row code at index 5 becomes 3.
                    int deleteNumber = sourceDeletedDataCodes.Count(p => InstanceBase<SourceDataCodeHelper>.Instance.GetRowIndex(p) < rowIndex);
                    if (rowIndex < deleteNumber)
                    {
                        throw new ErrorCodeException(1179665, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(4)!");
                    }

                    sourceRow.SourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.SetRowIndex(sourceRow.SourceDataCode.Value, rowIndex.Value - deleteNumber);
                }
            }
        }

        /// <summary>
        /// 数据删除后,重新对目标数据的索引参数赋值
        /// </summary>
        private BaseSourceArgs AsynIndexParamValueAfterSourceDataDeleted(RowItemParam targetRow, int indexParamId, BaseSourceArgs args, int startIndex, int? endIndex = null)
        {
            // The target row must carry the index param, and its value must parse as an integer,
            // or an ErrorCodeException is thrown.
            ParamBase param = targetRow.GetParamByParamId(indexParamId);
            if (null == param)
            {
                throw new ErrorCodeException(1180161, "CalculateIndexValueSourceDataDelete NotFindData!");
            }

            // When the event lists no deleted indexes, no value moves.
            List<int> deleteIndexs = InstanceBase<SourceLinkItemHelper>.Instance.GetDeleteIndexs(args);
            if (null == deleteIndexs || !deleteIndexs.Any())
            {
                return null;
            }

            int index = 0;
            if (!int.TryParse(param.Value, out index))
            {
                throw new ErrorCodeException(1179649, "CalculateIndexValueSourceDataDelete ParseDataError!");
            }

            // Values below startIndex, or above endIndex when an end is set, are not positions in
            // this block and are left alone. An end that is not above the start disables the
            // adjustment entirely.
            if (index < startIndex)
            {
                return null;
            }

            if (null != endIndex)
            {
                if ((endIndex < startIndex) || (endIndex == startIndex) || (index > endIndex))
                {
                    return null;
                }
            }

            // This counts the deleted positions that lie before this row's value once startIndex
            // is added to them. Negative deleted indexes are ignored. Example with startIndex 1,
            // value 5 and deleted indexes 2 and 7: 2+1=3 is below 5 and counts, while 7+1=8 does
            // not. The value becomes 4.
            int value = deleteIndexs.Count(p => p >= 0 && p + startIndex < index);
            // With no earlier deletion, or a result that would fall below startIndex, the value is
            // left unchanged and no change is reported.
            if (value <= 0 || index - value < startIndex)
            {
                return null;
            }

            int result = index - value;
            if (result < startIndex)
            {
                return null;
            }

            // The change record is built before the value is overwritten, so it carries the old
            // value; the caller adds it to the derived changes.
            RowValueChangedArgs changedArgs = new RowValueChangedArgs(targetRow, param.Id, param.Value, null);
            param.SetRamValue(result.ToString());

            return changedArgs;
        }

        #endregion

        #region 源数据移动后,剩余数据重新赋值Code

        /// <summary>
        /// 数据移动后,重新对目标数据赋新Code
        /// </summary>
        private void AsynCodeAfterSourceDataMoved(BaseSourceArgs args, List<RowItemParam> targetRows)
        {
            if (UpdateSource.RowMove != args.Source && UpdateSource.TableMove != args.Source)
            {
                return;
            }

            int cuurentIndex = 0;
            int newIndex = 0;
            // GetMoveInformation fills cuurentIndex and newIndex; when it cannot, nothing is
            // renumbered.
            if (!InstanceBase<SourceLinkItemHelper>.Instance.GetMoveInformation(args, ref cuurentIndex, ref newIndex))
            {
                return;
            }

            int sourceBlockId = args.GetBlockId();
            foreach (RowItemParam targetRow in targetRows)
            {
                SourceRowItemParam sourceRow = targetRow as SourceRowItemParam;

                long? sourceRowCode = sourceRow.SourceDataCode;
                // Only source-data codes from the moved block are remapped.
                if (!sourceRowCode.HasValue || !InstanceBase<SourceDataCodeHelper>.Instance.IsSourceData(sourceRowCode.Value))
                {
                    continue;
                }

                int? blockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(sourceRowCode.Value);
                if (blockId != sourceBlockId)
                {
                    continue;
                }

                if (UpdateSource.TableMove == args.Source)
                {
                    int? tableIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(sourceRowCode.Value);
                    if (!tableIndex.HasValue)
                    {
                        throw new ErrorCodeException(1179665, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(1)!");
                    }

                    int? tableIdx = tableIndex;
                    // Three cases apply. A code at newIndex takes cuurentIndex. Codes above
                    // newIndex up to cuurentIndex drop by one. Codes from cuurentIndex up to below
                    // newIndex rise by one. Example with cuurentIndex 1 and newIndex 3: codes 3, 1
                    // and 2 become 1, 2 and 3, and indexes outside 1 to 3 keep their value.
                    if (tableIndex == newIndex)
                    {
                        tableIdx = cuurentIndex;
                    }
                    else if (tableIndex > newIndex && tableIndex <= cuurentIndex)
                    {
                        tableIdx = tableIndex - 1;
                    }
                    else if (tableIndex < newIndex && tableIndex >= cuurentIndex)
                    {
                        tableIdx = tableIndex + 1;
                    }

                    sourceRow.SourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.SetTableIndex(sourceRow.SourceDataCode.Value, tableIdx.Value);
                }
                else if (UpdateSource.RowMove == args.Source)
                {
                    int? rowIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetRowIndex(sourceRowCode.Value);
                    if (!rowIndex.HasValue)
                    {
                        throw new ErrorCodeException(1179665, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(2)!");
                    }

                    int? rowIdx = rowIndex;
                    // Row codes follow the same three-case rule, using the row index within the
                    // code.
                    if (rowIndex == newIndex)
                    {
                        rowIdx = cuurentIndex;
                    }
                    else if (rowIndex > newIndex && rowIndex <= cuurentIndex)
                    {
                        rowIdx = rowIndex - 1;
                    }
                    else if (rowIndex < newIndex && rowIndex >= cuurentIndex)
                    {
                        rowIdx = rowIndex + 1;
                    }

                    sourceRow.SourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.SetRowIndex(sourceRow.SourceDataCode.Value, rowIdx.Value);
                }
            }
        }


        /// <summary>
        /// 数据移动后,重新对目标数据的索引参数赋值
        /// </summary>
        private BaseSourceArgs AsynIndexParamValueAfterSourceDataMoved(RowItemParam targetRow, int indexParamId, BaseSourceArgs args, int startIndex, int? endIndex = null)
        {
            ParamBase param = targetRow.GetParamByParamId(indexParamId);
            if (null == param)
            {
                throw new ErrorCodeException(1180161, "CalculateIndexValueSourceDataMove NotFindData!");
            }

            int cuurentIndex = 0;
            int newIndex = 0;
            if (!InstanceBase<SourceLinkItemHelper>.Instance.GetMoveInformation(args, ref cuurentIndex, ref newIndex))
            {
                return null;
            }

            int index = 0;
            if (!int.TryParse(param.Value, out index))
            {
                throw new ErrorCodeException(1179649, "CalculateIndexValueSourceDataMove ParseDataError!");
            }

            if (index < startIndex)
            {
                return null;
            }

            if (null != endIndex)
            {
                if ((endIndex < startIndex) || (endIndex == startIndex) || (index > endIndex))
                {
                    return null;
                }
            }

            // Positions are compared after adding startIndex. Example with startIndex 1,
            // cuurentIndex 0 and newIndex 2: value 3 becomes 1, values 1 and 2 become 2 and 3, and
            // any other value returns null with no change.
            if (index == newIndex + startIndex)
            {
                index = cuurentIndex + startIndex;
            }
            else if (index > newIndex + startIndex && index <= cuurentIndex + startIndex)
            {
                index = index - 1;
            }
            else if (index < newIndex + startIndex && index >= cuurentIndex + startIndex)
            {
                index = index + 1;
            }
            else
            {
                return null;
            }

            // The change record captures the old value before the new index is written.
            RowValueChangedArgs changedArgs = new RowValueChangedArgs(targetRow, param.Id, param.Value, null);
            param.SetRamValue(index.ToString());

            return changedArgs;
        }

        #endregion

        /// <summary>
        /// 获取源数据中被删除部分的DataCode
        /// </summary>
        private SortedSet<long> GetSourceDeletedDataCodes(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // An event from a block that is not a source block of this link gives an empty set.
            SortedSet<long> dataCodes = new SortedSet<long>();

            int sourceBlockId = args.GetBlockId();
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (null == sourceBlock)
            {
                return dataCodes;
            }

            // Table deletions give table codes built from the block id and table index. Row
            // deletions give row codes whose table index comes from the block's two-dimensional
            // table when one exists, and is null otherwise.
            if (UpdateSource.DeleteTable == args.Source)
            {
                DeleteTableArgs changedArgs = args as DeleteTableArgs;
                long dataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(changedArgs.GetBlockId(), changedArgs.DeletedIndex).Value;
                dataCodes.Add(dataCode);
            }
            else if (UpdateSource.BatchDeleteTable == args.Source)
            {
                BatchDeleteTableArgs changedArgs = args as BatchDeleteTableArgs;
                foreach (int index in changedArgs.DeletedIndexs)
                {
                    long dataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(changedArgs.GetBlockId(), index).Value;
                    dataCodes.Add(dataCode);
                }
            }
            else if (UpdateSource.DeleteRow == args.Source)
            {
                DeleteRowArgs changedArgs = args as DeleteRowArgs;
                int blockId = changedArgs.GetBlockId();
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId);
                int? tableIdx = null;
                if (null != table2d)
                {
                    tableIdx = table2d.TableParams.IndexOf(changedArgs.CurrentTable);
                }
                long dataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(blockId, tableIdx, changedArgs.DeletedIndex).Value;
                dataCodes.Add(dataCode);
            }
            else if (UpdateSource.BatchDeleteRow == args.Source)
            {
                BatchDeleteRowArgs changedArgs = args as BatchDeleteRowArgs;
                int blockId = changedArgs.GetBlockId();
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId);
                int? tableIdx = null;
                if (null != table2d)
                {
                    tableIdx = table2d.TableParams.IndexOf(changedArgs.CurrentTable);
                }
                foreach (int index in changedArgs.DeletedIndexs)
                {
                    long dataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(blockId, tableIdx, index).Value;
                    dataCodes.Add(dataCode);
                }
            }

            return dataCodes;
        }

        /// <summary>
        /// 获取需要执行异步Code的目标Rows
        /// </summary>
        private List<RowItemParam> GetNeedAsynTargetRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // checkTableIndex narrows the result for row deletions and row moves in a
            // two-dimensional source block to target rows whose code lies in the affected table.
            // For table events, every coded row from the block is kept.
            bool checkTableIndex = false;
            int tableIndex = 0;

            int blockId = args.GetBlockId();
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(blockId);

            if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId);
                if (UpdateSource.DeleteRow == args.Source)
                {
                    DeleteRowArgs rowArgs = args as DeleteRowArgs;
                    tableIndex = table2d.TableParams.IndexOf(rowArgs.CurrentTable);
                    checkTableIndex = true;
                }
                else if (UpdateSource.BatchDeleteRow == args.Source)
                {
                    BatchDeleteRowArgs rowArgs = args as BatchDeleteRowArgs;
                    tableIndex = table2d.TableParams.IndexOf(rowArgs.CurrentTable);
                    checkTableIndex = true;
                }
                else if (UpdateSource.RowMove == args.Source)
                {
                    RowMoveArgs rowArgs = args as RowMoveArgs;
                    tableIndex = table2d.TableParams.IndexOf(rowArgs.Table);
                    checkTableIndex = true;
                }
            }

            // The scan runs over the link item's own block; rows without a code, or with a code
            // from another block, are skipped.
            BlockType? orgblockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            List<RowItemParam> needAsynTargetRows = new List<RowItemParam>();
            if (BlockType.OneDimen == orgblockType)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                for (int i = 0; i < table.RowParams.Count; i++)
                {
                    long? rowCode = (table.RowParams[i] as SourceRowItemParam).SourceDataCode;
                    if (!rowCode.HasValue)
                    {
                        continue;
                    }

                    int? rowBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(rowCode.Value);
                    if (rowBlockId != blockId)
                    {
                        continue;
                    }

                    if (checkTableIndex)
                    {
                        int? rowTableIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(rowCode.Value);
                        if (rowTableIndex != tableIndex)
                        {
                            continue;
                        }
                    }

                    needAsynTargetRows.Add(table.RowParams[i]);
                }
            }
            else if (BlockType.TwoDimen == orgblockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                for (int j = 0; j < table2d.TableParams.Count; j++)
                {
                    if (j >= table2d.TableParams.Count)
                    {
                        continue;
                    }

                    TableParam table = table2d.TableParams[j];
                    for (int i = 0; i < table.RowParams.Count; i++)
                    {
                        long? rowCode = (table.RowParams[i] as SourceRowItemParam).SourceDataCode;
                        if (!rowCode.HasValue)
                        {
                            continue;
                        }

                        int? rowBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(rowCode.Value);
                        if (rowBlockId != blockId)
                        {
                            continue;
                        }

                        if (checkTableIndex)
                        {
                            int? rowTableIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(rowCode.Value);
                            if (rowTableIndex != tableIndex)
                            {
                                continue;
                            }
                        }

                        needAsynTargetRows.Add(table.RowParams[i]);
                    }
                }
            }

            return needAsynTargetRows;
        }
    }
}
