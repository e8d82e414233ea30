/*
 * Keeps the rows of a link's target block in step with the rows and tables of its source blocks.
 * InitData first wraps every target row in SourceRowItemParam. It then matches each row to a
 * source row, a source table or an extend row, stores that item's code on the row and copies the
 * mapped values. ApplyLink handles each later edit event in two stages: DataFilter removes target
 * rows whose source data was deleted or filtered out, or reverts the edit when a minimum row count
 * forbids this, and LinkHander then adds, renumbers or refreshes rows by event type. Deletes and
 * moves rewrite the stored codes and optional index parameter values in place so that they keep
 * pointing at the same source data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.ErrorService;
using DotNet.Language;
using WELRITO.DataBaseService;
using WELRITO.Controls;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// Apart from BlockId, no state is kept between calls. Every method works on the template and
    /// link item it is given, and the shared data lives in the SourceDataCode of each wrapped
    /// target row. InitData must therefore have run for a link before ApplyLink, because the
    /// handlers cast target rows to SourceRowItemParam without checking.
    /// </summary>
    internal class RowSourceLinkProcessorBase
    {
        public int BlockId { get; protected set; }

        /// <summary>
        /// Returns a list that is never null: the DataFilter args come first, then the handler
        /// args, and either part may be missing. Example: deleting source row 2 of a Table first
        /// lets DataFilter remove the target rows coded with that row. DeleteRows then finds no
        /// exact match left, so it mostly renumbers the survivors, and a target row coded with row
        /// 3 now holds the code for row 2.
        /// </summary>
        public List<BaseSourceArgs> ApplyLink(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (template == null || linkItem == null || args == null)
            {
                throw new ArgumentNullException("ApplyLink Argument null!");
            }
            // Only row links are processed by this class. Any other link type raises a config
            // error.
            SourceLinkType? sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (sourceLinkType == null || sourceLinkType.Value != SourceLinkType.RowLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "ApplyLink");
            }

            List<BaseSourceArgs> linkArgs = new List<BaseSourceArgs>();
            // Passed by reference into DataFilter. CheckAndDeleteTargetRows sets it to true when a
            // refused deletion produced revert args, and to false when a deletion was allowed. In
            // every other case it stays false and the handlers run.
            bool stopRun = false;
            // Filtering runs before the event handlers, and its args come first in the result.
            // When filtering refuses a deletion, it reverts the change and stopRun ends the link
            // run with only the revert args.
            List<BaseSourceArgs> filterArgs = this.DataFilter(template, linkItem, args, ref stopRun);
            // DataFilter returns null when none of its checks applied or when there was nothing to
            // revert. That is why null is tested before Any().
            if (filterArgs != null && filterArgs.Any())
            {
                linkArgs.AddRange(filterArgs);
            }
            if (stopRun)
            {
                return linkArgs;
            }

            // A handler returns null when the event is not its own, for example a delete coming
            // from a block that is not a source of this link. Null results are therefore not
            // added.
            List<BaseSourceArgs> resultArgs = this.LinkHander(template, linkItem, args);
            if (resultArgs != null && resultArgs.Any())
            {
                linkArgs.AddRange(resultArgs);
            }

            return linkArgs;
        }

        /// <summary>
        /// All target rows are first wrapped as SourceRowItemParam, then mapped. Every later cast
        /// to SourceRowItemParam depends on this having run.
        /// </summary>
        public virtual void InitData(TemplateBase template, SourceLinkItem linkItem)
        {
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("InitData Argument null!");
            }
            SourceLinkType? sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (sourceLinkType == null || sourceLinkType.Value != SourceLinkType.RowLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "InitData");
            }

            // The wrapping must come before mapping, because mapping writes SourceDataCode on each
            // row.
            this.CreateSourceRowItemParams(template, linkItem);
            // Codes are computed from the current positions of source rows and tables. Later
            // delete and move events adjust these stored codes in place, so that each target row
            // keeps pointing at the same source item even after the source positions have shifted.
            this.MapAllTargetRowData(template, linkItem);
        }

        /// <summary>
        /// Each handler checks args.Source again and looks up the source block itself, so a handler
        /// can be called directly with any args and simply declines those that are not its own. The
        /// result can be an empty list, null, or the list built by the handler.
        /// </summary>
        protected virtual List<BaseSourceArgs> LinkHander(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // The move args are normalised before dispatch, so every handler below reads the
            // converted args.
            args = InstanceBase<SourceLinkItemHelper>.Instance.ConvertDataMoveArgs(args);
            List<BaseSourceArgs> resultArgs = new List<BaseSourceArgs>();
            // An event type that has no case returns an empty list, not null.
            switch (args.Source)
            {
                // A matched case assigns the handler's result directly. A handler that declines
                // the event therefore turns the initial empty list into null.
                case UpdateSource.AddTable:
                    {
                        resultArgs = this.AddTable(template, linkItem, args);
                        break;
                    }
                // Single and batch deletes share one handler. GetSourceDeletedDataCodes turns
                // either form into a sorted set of row codes, so the later steps do not need to
                // tell the two apart.
                case UpdateSource.DeleteRow:
                case UpdateSource.DeleteRows:
                    {
                        resultArgs = this.DeleteRows(template, linkItem, args);
                        break;
                    }
                case UpdateSource.DeleteTable:
                case UpdateSource.DeleteTables:
                    {
                        resultArgs = this.DeleteTables(template, linkItem, args);
                        break;
                    }
                case UpdateSource.MoveTable:
                    {
                        resultArgs = this.MoveTable(template, linkItem, args);
                        break;
                    }
                case UpdateSource.MoveRows:
                    {
                        resultArgs = this.MoveRows(template, linkItem, args);
                        break;
                    }
                // Only attached parameters of a Table2d source are handled in this case. Other
                // parameter changes take effect through DataFilter or through row events.
                case UpdateSource.ValueChanged:
                    {
                        resultArgs = this.ValueChanged(template, linkItem, args);
                        break;
                    }
                case UpdateSource.ChangeRow:
                    {
                        resultArgs = this.ChangeRow(template, linkItem, args);
                        break;
                    }
            }
            return resultArgs;
        }

        /// <summary>
        /// Reacts to a table being added to the link's own target block, not to a source block. The
        /// new table's rows are either replaced by the link's default data or wrapped and mapped
        /// against the sources. The whole result is reported as a single AddRowArgs.
        /// </summary>
        protected virtual List<BaseSourceArgs> AddTable(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.AddTable != args.Source)
            {
                return null;
            }

            AddTableArgs addTableArgs = args as AddTableArgs;
            // Only the link's own target block reacts to a new table.
            if (addTableArgs.GetBlockId() != linkItem.BlockId.Value)
            {
                return null;
            }

            // A new table with no default rows produces no event.
            int rowCount = addTableArgs.AddTable.DefaultRowCount;
            if (rowCount <= 0)
            {
                return null;
            }

            RowCollection targetRows = null;
            // Two paths exist. With DefaultData, the rows supplied by it are placed in the table
            // as they are, and no source mapping runs. Without it, the table's existing rows are
            // wrapped and mapped, so each of them gets a source code and the mapped values.
            if (linkItem.DefaultData != null)
            {
                CollectionDataBase linkDefaultData = linkItem.DefaultData.GetDefaultData(template);
                if (linkDefaultData.DataType != CollectionDataType.Row)
                {
                    throw new ErrorCodeException(0x120010, "AddTable GetDefaultDataError! Block ID : " + linkItem.BlockId);
                }

                targetRows = linkDefaultData as RowCollection;
                // Default link data replaces the new table's rows, but only when it supplies at
                // least one row.
                if (targetRows.Rows != null && targetRows.Rows.Any())
                {
                    // Clear and Add replace the contents of the same RowParams list object, so any
                    // other holder of that list sees the new rows.
                    addTableArgs.AddTable.RowParams.Clear();
                    foreach (RowItemParam row in targetRows.Rows)
                    {
                        addTableArgs.AddTable.RowParams.Add(row);
                    }
                }
            }
            else
            {
                // The collection starts without rows and is filled by the loop, so it ends up
                // holding the wrapped rows in table order. Its first row is the one reported in
                // the event.
                targetRows = new RowCollection(addTableArgs.AddTable, null);
                for (int j = 0; j < addTableArgs.AddTable.RowParams.Count; j++)
                {
                    RowItemParam row = addTableArgs.AddTable.RowParams[j];
                    // Each new row is wrapped so that it can carry a source code, and the table
                    // keeps the wrapped instance.
                    SourceRowItemParam mapRow = new SourceRowItemParam(row, row.VirtualParams);
                    addTableArgs.AddTable.RowParams[j] = mapRow;
                    targetRows.Rows.Add(mapRow);
                }
                // Mapping runs only after every row has been wrapped, because the mapping steps
                // cast each target row to SourceRowItemParam in order to store its code.
                this.MapTargetRowDataAndGetSourceDataCode(template, linkItem, addTableArgs.AddTable);
            }
            // The event names the first row of the new table, or null when there are none.
            AddRowArgs addRowArgs = new AddRowArgs(targetRows.Rows.FirstOrDefault(), addTableArgs.AddTable);

            List<BaseSourceArgs> resultArgs = new List<BaseSourceArgs>()
            {
                addRowArgs
            };
            return resultArgs;
        }

        /// <summary>
        /// Handles one or several tables deleted from a Table2d source. Linked target rows are
        /// removed and the survivors' table codes are renumbered. For a table-oriented link whose
        /// orientation is by position, the displayed index values of the remaining target rows are
        /// also lowered.
        /// </summary>
        protected virtual List<BaseSourceArgs> DeleteTables(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.DeleteTable != args.Source && UpdateSource.DeleteTables != args.Source)
            {
                return null;
            }

            int sourceBlockId = args.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return null;
            }
            List<BaseSourceArgs> resultArgs = new List<BaseSourceArgs>();
            // For table deletes these are table codes, one per deleted index, built without a row
            // index. A table code also removes target rows that carry row codes from that table,
            // through the AtSameTable test.
            SortedSet<long> deletedDataCodes = this.GetSourceDeletedDataCodes(template, linkItem, args);
            // Target rows of the deleted data are removed, and survivors are renumbered, before
            // the index parameters below are updated.
            resultArgs = DeleteTargetRowsAfterSourceDataDeleted(template, linkItem, deletedDataCodes);

            // Index values are only shifted when the source block is oriented by table. A
            // row-oriented Table2d source stops here, after the code update.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (orientateType == null || orientateType.Value != SourceOrientateDataType.Table)
            {
                return resultArgs;
            }
            // The first table orientation that lists this source block supplies both the block's
            // start and end index and the id of the index parameter.
            ITableOrientate orientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            OrientateBlockItem orientateBlockItem = orientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            // Param orientation keys rows by parameter value, not by position, so there is no
            // index to shift.
            if (OrientateType.Param == orientateBlockItem.OrientateType)
            {
                return resultArgs;
            }

            List<RowItemParam> asynRows = this.GetNeedAsynTargetRows(template, linkItem, args);
            // The rows are gathered after the delete above, so only surviving target rows coded
            // from this block are visited. Each returns either args holding its old index value or
            // null when its value is unchanged. Rows left unchanged are not reported.
            foreach (RowItemParam row in asynRows)
            {
                // Only the first orientation parameter id is treated as the index parameter.
                BaseSourceArgs changeArgs = AsynIndexParamValueAfterSourceDataDeleted(row, orientate.GetOrientateParamIds().FirstOrDefault(), args, orientateBlockItem.StartIndex, orientateBlockItem.EndIndex);
                if (changeArgs != null)
                {
                    resultArgs.Add(changeArgs);
                }
            }
            return resultArgs;
        }

        /// <summary>
        /// Handles a table moved within a Table2d source. No target rows are added or removed. The
        /// stored table codes are remapped to the new positions, and for table-oriented links with
        /// positional orientation the displayed index values follow the same remapping.
        /// </summary>
        protected virtual List<BaseSourceArgs> MoveTable(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.MoveTable != args.Source)
            {
                return null;
            }

            int sourceBlockId = args.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return null;
            }
            // A table move is not narrowed to one table, so every target row coded from this
            // source block is collected.
            List<RowItemParam> asynRows = this.GetNeedAsynTargetRows(template, linkItem, args);
            // Codes are moved before index values, because the index update below works on the
            // same rows.
            this.AsynCodeAfterSourceDataMoved(args, asynRows);

            // Remapping codes produces no args. Only index parameter changes are reported, so a
            // link without a positional table orientation returns an empty list here, not null.
            List<BaseSourceArgs> resultArgs = new List<BaseSourceArgs>();
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (orientateType == null || orientateType.Value != SourceOrientateDataType.Table)
            {
                return resultArgs;
            }
            ITableOrientate orientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            OrientateBlockItem orientateBlockItem = orientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (OrientateType.Param == orientateBlockItem.OrientateType)
            {
                return resultArgs;
            }

            foreach (RowItemParam row in asynRows)
            {
                BaseSourceArgs changeArgs = AsynIndexParamValueAfterSourceDataMoved(row, orientate.GetOrientateParamIds().FirstOrDefault(), args, orientateBlockItem.StartIndex, orientateBlockItem.EndIndex);
                if (changeArgs != null)
                {
                    resultArgs.Add(changeArgs);
                }
            }
            return resultArgs;
        }

        /// <summary>
        /// Follows the same sequence as DeleteTables, for rows of a Table or of one table inside a
        /// Table2d. The index step needs a row-oriented source and row orientation items instead of
        /// a table-oriented source.
        /// </summary>
        protected virtual List<BaseSourceArgs> DeleteRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.DeleteRow != args.Source && UpdateSource.DeleteRows != args.Source)
            {
                return null;
            }
            int sourceBlockId = args.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return null;
            }

            List<BaseSourceArgs> resultArgs = new List<BaseSourceArgs>();
            // In a Table2d source, row codes also carry the table index. Rows deleted from one
            // table therefore match only target rows coded from that same table.
            SortedSet<long> deletedDataCodes = this.GetSourceDeletedDataCodes(template, linkItem, args);
            resultArgs = DeleteTargetRowsAfterSourceDataDeleted(template, linkItem, deletedDataCodes);

            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (orientateType == null || orientateType.Value != SourceOrientateDataType.Row)
            {
                return resultArgs;
            }

            // Row orientations are searched here, whereas DeleteTables and MoveTable use the table
            // orientations.
            IRowOrientate orientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            OrientateBlockItem orientateBlockItem = orientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (OrientateType.Param == orientateBlockItem.OrientateType)
            {
                return resultArgs;
            }

            // For a Table2d source this list is narrowed to target rows whose code points into the
            // table the rows were deleted from. Index values that belong to other tables stay as
            // they are.
            List<RowItemParam> asynRows = this.GetNeedAsynTargetRows(template, linkItem, args);
            foreach (RowItemParam row in asynRows)
            {
                BaseSourceArgs changeArgs = AsynIndexParamValueAfterSourceDataDeleted(row, orientate.GetOrientateParamIds().FirstOrDefault(), args, orientateBlockItem.StartIndex, orientateBlockItem.EndIndex);
                if (changeArgs != null)
                {
                    resultArgs.Add(changeArgs);
                }
            }
            return resultArgs;
        }

        /// <summary>
        /// Handles rows moved within a Table, or within one table of a Table2d. The row codes of
        /// the affected target rows are remapped first. Then, for row-oriented links with
        /// positional orientation, their index values are shifted in the same way.
        /// </summary>
        protected virtual List<BaseSourceArgs> MoveRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.MoveRows != args.Source)
            {
                return null;
            }
            int sourceBlockId = args.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return null;
            }
            // In a Table2d, only target rows coded from the table that holds the moved rows are
            // collected, because the row positions of other tables did not change.
            List<RowItemParam> asynRows = this.GetNeedAsynTargetRows(template, linkItem, args);
            this.AsynCodeAfterSourceDataMoved(args, asynRows);

            // As in MoveTable, the code remapping above reports nothing, so an empty list means
            // that no index values were changed.
            List<BaseSourceArgs> resultArgs = new List<BaseSourceArgs>();
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (orientateType == null || orientateType.Value != SourceOrientateDataType.Row)
            {
                return resultArgs;
            }

            IRowOrientate orientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            OrientateBlockItem orientateBlockItem = orientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (OrientateType.Param == orientateBlockItem.OrientateType)
            {
                return resultArgs;
            }

            foreach (RowItemParam row in asynRows)
            {
                BaseSourceArgs changeArgs = AsynIndexParamValueAfterSourceDataMoved(row, orientate.GetOrientateParamIds().FirstOrDefault(), args, orientateBlockItem.StartIndex, orientateBlockItem.EndIndex);
                if (changeArgs != null)
                {
                    resultArgs.Add(changeArgs);
                }
            }
            return resultArgs;
        }

        /// <summary>
        /// Responds to a source row being edited or replaced. If the row now fails a row filter of
        /// its block, the target rows linked to it are deleted. Otherwise the new source data is
        /// copied into every target row that carries the row's code, and one RowChangedArgs is
        /// reported for each of them.
        /// </summary>
        protected virtual List<BaseSourceArgs> ChangeRow(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.ChangeRow != args.Source)
            {
                return null;
            }

            RowChangedArgs rowChangedArgs = args as RowChangedArgs;
            int sourceBlockId = rowChangedArgs.GetBlockId();
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlock == null)
            {
                return null;
            }

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
            // A Table2d source uses the table from the args, and that table's position becomes
            // part of the code. A Table source uses the block's single table with a null table
            // index.
            TableParam sourceTable = null;
            int? sourceTableIndex = null;
            if (BlockType.Table2d == blockType)
            {
                Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                sourceTableIndex = sourceTable2d.TableParams.IndexOf(rowChangedArgs.CurrentTable);
                sourceTable = rowChangedArgs.CurrentTable;
            }
            else if (BlockType.Table == blockType)
            {
                sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlockId);
            }
            // Only a Table or Table2d source gets past this check.
            if (sourceTable == null)
            {
                return null;
            }

            // The row index is taken in the table named by the args, not in sourceTable, and is
            // combined with the table index found above.
            int sourceRowIndex = rowChangedArgs.CurrentTable.RowParams.IndexOf(rowChangedArgs.CurrentRow);
            // This is the code of the changed row, built the same way target rows store it.
            long? sourceDeletedCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId, sourceTableIndex, sourceRowIndex);

            // Only row-level filters apply to a changed row. Table-level filters on the same block
            // are not consulted here.
            var filterItems = sourceBlock.FilterItems == null ? null : sourceBlock.FilterItems.Where(q => CollectionDataType.Row == q.GetFilterDataType());
            if (filterItems != null && filterItems.Any())
            {
                bool canFilterOut = false;
                // The filters run in order on a collection holding only this row, so the result
                // shows whether this row alone survives them. The loop stops at the first filter
                // that empties the collection.
                RowCollection filterData = new RowCollection(sourceTable, null);
                filterData.Rows.Add(rowChangedArgs.CurrentRow);
                foreach (IDataFilter filter in filterItems)
                {
                    filter.FilterData(template, filterData, null);
                    if (!filterData.Rows.Any())
                    {
                        canFilterOut = true;
                        break;
                    }
                }
                // A row that no longer passes the filters is handled as if its source had been
                // deleted.
                if (canFilterOut)
                {
                    // A List is passed here, while other callers pass a SortedSet. The deletion
                    // helper accepts any IEnumerable<long>, and with a single code the ordering
                    // makes no difference.
                    List<long> deletedDataCodes = new List<long>();
                    deletedDataCodes.Add(sourceDeletedCode.Value);
                    List<BaseSourceArgs> deleteArgs = DeleteTargetRowsAfterSourceDataDeleted(template, linkItem, deletedDataCodes);
                    return deleteArgs;
                }
            }

            List<BaseSourceArgs> resultArgs = new List<BaseSourceArgs>();
            // GetLinkTargetRows adds one change event per affected target row to resultArgs, and
            // those events are returned.
            List<RowItemParam> linkTargetRows = GetLinkTargetRows(template, linkItem, sourceDeletedCode.Value, resultArgs);
            foreach (RowItemParam row in linkTargetRows)
            {
                // Each linked target row is refilled from the source data after its change event
                // was recorded.
                InstanceBase<RowLinkItemHelper>.Instance.SetSourceDataToTargetRow(template, linkItem, sourceDeletedCode.Value, row);
            }
            return resultArgs;     
        }

        /// <summary>
        /// Handles a change to a TableAttachParam of a Table2d source when the link uses that
        /// parameter id. The table that owns the parameter is treated as the changed source item
        /// and is identified by its table code. Either the target rows coded from it are deleted
        /// because the table fails a table filter, or those rows are refreshed.
        /// </summary>
        protected virtual List<BaseSourceArgs> ValueChanged(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.ValueChanged != args.Source)
            {
                return null;
            }

            ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
            // The source block is resolved from the changed parameter's id. A parameter that
            // belongs to no block ends the handler with null.
            int? sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
            if (sourceBlockId == null)
            {
                return null;
            }

            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlock == null)
            {
                return null;
            }

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId.Value);
            // Only attached parameters of a Table2d source are handled here. Other value changes
            // reach the link through row events.
            if (blockType == null || blockType.Value != BlockType.Table2d)
            {
                return null;
            }

            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
            if (paramType == null || paramType.Value != ParamType.TableAttachParam)
            {
                return null;
            }

            // Attached parameters that are not among the link's parameter ids for this source
            // block are ignored. Changing them produces no target event.
            List<int> sourceParamIds = InstanceBase<SourceLinkItemHelper>.Instance.GetLinkParamIdsInSourceBlock(template, linkItem, sourceBlockId.Value);
            if (!sourceParamIds.Contains(valueChangedArgs.CurrentParamBase.Id))
            {
                return null;
            }

            Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId.Value);
            TableParam sourceTable = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(sourceTable2d, valueChangedArgs.CurrentParamBase);
            if (sourceTable == null)
            {
                return null;
            }

            int sourceTableIndex = sourceTable2d.TableParams.IndexOf(sourceTable);
            // This is the code of the whole source table that owns the changed attached parameter.
            long? sourceDeletedCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId, sourceTableIndex);
            if (sourceDeletedCode == null)
            {
                return null;
            }

            // Unlike ChangeRow, only table-level filters are used, because the whole owning table
            // is the item being tested.
            var filterItems = sourceBlock.FilterItems == null ? null : sourceBlock.FilterItems.Where(q => CollectionDataType.Table == q.GetFilterDataType());
            if (filterItems != null && filterItems.Any())
            {
                bool canFilterOut = false;
                TableCollection filterData = new TableCollection(sourceTable2d, null);
                filterData.Tables.Add(sourceTable);
                foreach (IDataFilter filter in filterItems)
                {
                    filter.FilterData(template, filterData, null);
                    if (!filterData.Tables.Any())
                    {
                        canFilterOut = true;
                        break;
                    }
                }
                if (canFilterOut)
                {
                    List<long> deletedDataCodes = new List<long>();
                    deletedDataCodes.Add(sourceDeletedCode.Value);
                    List<BaseSourceArgs> deleteArgs = DeleteTargetRowsAfterSourceDataDeleted(template, linkItem, deletedDataCodes);
                    return deleteArgs;
                }
            }

            List<BaseSourceArgs> resultArgs = new List<BaseSourceArgs>();
            // Only target rows whose code equals this table code exactly are found, such as rows
            // mapped by table orientation. Rows holding row codes from this table are not matched
            // here.
            List<RowItemParam> linkTargetRows = GetLinkTargetRows(template, linkItem, sourceDeletedCode.Value, resultArgs);
            foreach (RowItemParam row in linkTargetRows)
            {
                InstanceBase<RowLinkItemHelper>.Instance.SetSourceDataToTargetRow(template, linkItem, sourceDeletedCode.Value, row);
            }
            return resultArgs;
        }

        #region Private Method

        /// <summary>
        /// Replaces every row and data template of the link's target block with a
        /// SourceRowItemParam that carries the list of virtual parameters, so that each row can
        /// hold a source code. A missing virtual parameter alias config for the target block is an
        /// error, even when the link maps no virtual parameters.
        /// </summary>
        private void CreateSourceRowItemParams(TemplateBase template, SourceLinkItem linkItem)
        {
            BlockItem blockVirtualParamAliasConfig = InstanceBase<VirtualParamAliasConfigHelper>.Instance.Config.BlockItems.FirstOrDefault(p => p.BlockId == linkItem.BlockId);
            if (blockVirtualParamAliasConfig == null)
            {
                throw new ErrorCodeException(0x120200, "CreateVirtualParams NotFindVirtualParamConfig! Block ID : " + linkItem.BlockId);
            }

            List<int> virtualParamIds = null;
            if (linkItem.DataMapItems != null)
            {
                // Mapped parameter ids below zero are virtual parameters that exist only on the
                // target rows.
                virtualParamIds = linkItem.DataMapItems.SelectMany(p => p.GetMapParamIds().Where(q => q < 0)).ToList();
            }
            // Without data maps, virtualParamIds stays null and GetVirtualParams returns an empty
            // list. The rows are still wrapped but gain no virtual parameters.
            List<VirtualParam> virtualParams = GetVirtualParams(virtualParamIds, blockVirtualParamAliasConfig);
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            // Target blocks of any type other than Table or Table2d are left unwrapped.
            if (BlockType.Table == blockType)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                if (table == null)
                {
                    throw new ErrorCodeException(0x120201, "CreateVirtualParams NotFindData!");
                }
                // The data template is wrapped as well, so rows created from it later also carry
                // the virtual parameters and a source code.
                table.DataTemplate = new SourceRowItemParam(table.DataTemplate, virtualParams);
                for (int i = 0; i < table.RowParams.Count; i++)
                {
                    table.RowParams[i] = new SourceRowItemParam(table.RowParams[i], virtualParams);
                }
            }
            else if (BlockType.Table2d == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                if (table2d == null)
                {
                    throw new ErrorCodeException(0x120201, "CreateVirtualParams NotFindData!");
                }
                // For a Table2d, three levels are wrapped: the block's data template, each table's
                // data template, and each existing row of each table.
                table2d.DataTemplate = new SourceRowItemParam(table2d.DataTemplate, virtualParams);
                foreach (TableParam table in table2d.TableParams)
                {
                    table.DataTemplate = new SourceRowItemParam(table.DataTemplate, virtualParams);
                    for (int i = 0; i < table.RowParams.Count; i++)
                    {
                        table.RowParams[i] = new SourceRowItemParam(table.RowParams[i], virtualParams);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one hidden label VirtualParam per distinct id, in the order the ids first appear.
        /// Example: ids [-2, -5, -2] give two parameters, -2 and then -5. An id without an alias
        /// entry gets a parameter with no alias set. Null input gives an empty list.
        /// </summary>
        private List<VirtualParam> GetVirtualParams(List<int> virtualParamIds, BlockItem blockVirtualParamAliasConfig)
        {
            List<VirtualParam> virtualParams = new List<VirtualParam>();
            if (virtualParamIds == null)
            {
                return virtualParams;
            }

            // Duplicate ids would create two virtual params with the same id, so they are removed
            // here.
            virtualParamIds = virtualParamIds.Distinct().ToList();
            foreach (int virtualParamId in virtualParamIds)
            {
                VirtualParam virtualParam = new VirtualParam();
                virtualParam.Id = virtualParamId;
                // Virtual params are hidden labels. The alias is set only when the block config
                // lists the id.
                virtualParam.Visiable = false;
                virtualParam.UiType = ParamUiType.Label;
                virtualParams.Add(virtualParam);
                VirtualParamItem virtualParamItem = blockVirtualParamAliasConfig.VirtualParams.FirstOrDefault(p => p.ParamId == virtualParamId);
                if (virtualParamItem != null)
                {
                    // The same translated alias is stored for both languages.
                    string alias = LanguagePackage.FindKey(virtualParamItem.AliasKey);
                    virtualParam.AliasCn = alias;
                    virtualParam.AliasEn = alias;
                }
            }
            return virtualParams;
        }

        /// <summary>
        /// Runs the source mapping over every existing target row. An empty table, or a Table2d
        /// without tables, returns quietly, while a missing target table is an error. Each table of
        /// a Table2d target is mapped separately, so rows from different tables are never grouped
        /// together.
        /// </summary>
        protected virtual void MapAllTargetRowData(TemplateBase template, SourceLinkItem linkItem)
        {
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            if (BlockType.Table == blockType)
            {
                TableParam targetTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                if (targetTable == null)
                {
                    throw new ErrorCodeException(0x120201, "MapAllTargetRowData NotFindData!");
                }
                if (targetTable.RowParams == null || !targetTable.RowParams.Any())
                {
                    return;
                }
                this.MapTargetRowDataAndGetSourceDataCode(template, linkItem, targetTable);
            }
            else if (BlockType.Table2d == blockType)
            {
                Table2dParam targetTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                if (targetTable2d == null)
                {
                    throw new ErrorCodeException(0x120201, "MapAllTargetRowData NotFindData!");
                }

                if (targetTable2d.TableParams == null || !targetTable2d.TableParams.Any())
                {
                    return;
                }
                foreach (TableParam targetTable in targetTable2d.TableParams)
                {
                    this.MapTargetRowDataAndGetSourceDataCode(template, linkItem, targetTable);
                }
            }
        }

        /// <summary>
        /// Decides for each target row which source block feeds it. Rows without a block are filled
        /// from extend data straight away, and the rest are mapped block by block. Example: with
        /// sources A (a Table) and B (a Table2d), and an orientation sending rows 0 and 2 to A and
        /// row 1 to B, A's mapper receives rows 0 and 2 and B's mapper receives row 1.
        /// </summary>
        private void MapTargetRowDataAndGetSourceDataCode(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable)
        {
            if (targetTable == null)
            {
                throw new ArgumentNullException("MapTargetRowDataAndGetSourceDataCode Argument null!");
            }
            // Target rows are grouped by source block so that each block is mapped in one pass
            // over its rows.
            Dictionary<int, List<RowItemParam>> blockRowsDic = new Dictionary<int, List<RowItemParam>>();
            // The variable is reset for every row inside the loop, so no value carries over from
            // one row to the next.
            int? calculateSourceBlockId = null;
            foreach (RowItemParam targetRow in targetTable.RowParams)
            {
                // The first source block is the default. A configured block orientation can
                // override it per row. A null result means the row is filled from extend data.
                calculateSourceBlockId = linkItem.SourceBlocks.FirstOrDefault().BlockId;
                if (linkItem.BlockOrientate != null)
                {
                    calculateSourceBlockId = linkItem.BlockOrientate.GetSourceBlockId(template, targetTable, targetRow);
                }
                
                if (calculateSourceBlockId == null)
                {
                    ((SourceRowItemParam)targetRow).SourceDataCode = MapExtendData(template, linkItem, targetRow);
                    continue;
                }
                if (!blockRowsDic.ContainsKey(calculateSourceBlockId.Value))
                {
                    blockRowsDic.Add(calculateSourceBlockId.Value, new List<RowItemParam>());
                }
                blockRowsDic[calculateSourceBlockId.Value].Add(targetRow);
            }

            RowCollection targetRowCollection = null;
            BlockType? blockType = null;
            foreach (KeyValuePair<int, List<RowItemParam>> item in blockRowsDic)
            {
                // Each collection holds only the rows sent to that block, in target table order.
                // The mappers pair these rows with source data by this order.
                targetRowCollection = new RowCollection(targetTable, item.Value);
                blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(item.Key);
                // Every source block that is not a Table is mapped as a Table2d.
                if (BlockType.Table == blockType.Value)
                {
                    TableParam sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, item.Key);
                    this.MapOneDimenSourceData(template, linkItem, targetRowCollection, sourceTable);
                }
                else
                {
                    Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, item.Key);
                    this.MapTwoDimenSourceData(template, linkItem, targetRowCollection, sourceTable2d);
                }
            }
        }

        /// <summary>
        /// Returns the code of the first extend row whose orientation values equal the target
        /// row's, after copying that row's mapped parameter values into the target. Returns null,
        /// without touching the row, when there are no extend rows or none of them matches. A link
        /// without orientation parameters for the target row is a config error.
        /// </summary>
        private long? MapExtendData(TemplateBase template, SourceLinkItem linkItem, RowItemParam targetRow)
        {
            // Extend rows are matched to the target row by comparing orientation parameter values
            // at the same positions. The first row where all of them match is used.
            List<RowItemParam> originalExtendRows = InstanceBase<RowLinkItemHelper>.Instance.GetOriginalExtendRows(template, linkItem);
            if (originalExtendRows == null || !originalExtendRows.Any())
            {
                return null;
            }
            List<int> orientateParamIdsInTargetRow = InstanceBase<RowLinkItemHelper>.Instance.GetOrientateParamIdInTargetRow(template, linkItem);
            if (!orientateParamIdsInTargetRow.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapExtendData");
            }
            // Duplicate ids are removed before the dictionaries are filled, because Dictionary.Add
            // throws on a repeated key.
            orientateParamIdsInTargetRow = orientateParamIdsInTargetRow.Distinct().ToList();
            Dictionary<int, int> orientateParamsIndex = new Dictionary<int, int>();
            Dictionary<int, string> orientateParamsValue = new Dictionary<int, string>();
            foreach (int paramId in orientateParamIdsInTargetRow)
            {
                ParamBase orientateParam = targetRow.GetParamByParamId(paramId);
                if (orientateParam == null)
                {
                    throw new ErrorCodeException(0x120201, "MapExtendData NotFindData(1)!");
                }
                // This is the position of the parameter within the target row. The extend rows are
                // read at this same position, so both row layouts must line up.
                orientateParamsIndex.Add(paramId, (targetRow as SourceRowItemParam).Params.IndexOf(orientateParam));
                // Values are later compared with the string != operator, which is ordinal. For
                // example "1" and "01" do not match, and two null values do match.
                orientateParamsValue.Add(paramId, orientateParam.Value);
            }

            // Extend rows are cast without a check, so each of them must be a SourceRowItemParam
            // to supply its Params and its code.
            SourceRowItemParam sourceRow = null;
            foreach (RowItemParam row in originalExtendRows)
            {
                bool conditionSame = true;
                SourceRowItemParam sourceRowItem = row as SourceRowItemParam;
                List<ParamBase> sourceParams = sourceRowItem.Params;
                foreach (int paramId in orientateParamIdsInTargetRow)
                {
                    int index = orientateParamsIndex[paramId];
                    // An extend row shorter than the target row's orientation position is a config
                    // error, not a mismatch.
                    if (index >= sourceParams.Count)
                    {
                        throw new ErrorCodeException(0x120209, "MapExtendData IndexOutRange!");
                    }
                    ParamBase sourceParam = sourceParams[index];
                    if (sourceParam.Value != orientateParamsValue[paramId])
                    {
                        conditionSame = false;
                        break;
                    }
                }
                if (conditionSame)
                {
                    sourceRow = sourceRowItem;
                    break;
                }
            }
            // No matching extend row leaves the target row without a source code.
            if (sourceRow == null)
            {
                return null;
            }
            // The mapped values are copied by parameter id, not by position as in the orientation
            // match above.
            List<int> mapParamIdsInTargetRow = InstanceBase<RowLinkItemHelper>.Instance.GetMapParamIdInTargetRow(template, linkItem);
            mapParamIdsInTargetRow = mapParamIdsInTargetRow.Distinct().ToList();
            foreach (int paramId in mapParamIdsInTargetRow)
            {
                ParamBase targetParam = targetRow.GetParamByParamId(paramId);
                ParamBase sourceParam = sourceRow.GetParamByParamId(paramId);
                if (targetParam == null || sourceParam == null)
                {
                    throw new ErrorCodeException(0x120201, "MapExtendData NotFindData(2)!");
                }
                // Every value copy in this class goes through SetRamValue with the flag set to
                // false.
                targetParam.SetRamValue(sourceParam.Value, false);
            }
            // The target row takes over the matched extend row's code, so later deletions of that
            // data find it.
            return sourceRow.SourceDataCode;
        }

        /// <summary>
        /// Maps target rows onto rows of one source table. It filters a copy of the source rows,
        /// asks the row orientation for one source row per target row, then stores each row's code
        /// and copies the mapped values. tableIndex is null for a Table source and the table's
        /// position for a table within a Table2d, and it becomes part of every row code produced
        /// here.
        /// </summary>
        private void MapOneDimenSourceData(TemplateBase template, SourceLinkItem linkItem, RowCollection targetRowCollection, 
            TableParam sourceTable, int? tableIndex = null)
        {
            // One-dimensional sources must be row-oriented.
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceTable.BlockID);
            if (orientateType == null || orientateType.Value != SourceOrientateDataType.Row)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapOneDimenSourceParamData");
            }
            IRowOrientate orientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));
            // The collection is built from a copy of RowParams (ToList), so the source table's own
            // row list is not changed by the filtering step.
            RowCollection sourceCollection = new RowCollection(sourceTable, sourceTable.RowParams.ToList());
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable.BlockID);
            var filterItems = sourceBlock.FilterItems == null ? null : sourceBlock.FilterItems.Where(q => CollectionDataType.Row == q.GetFilterDataType()).ToList();
            if (filterItems != null && filterItems.Any())
            {
                foreach (IDataFilter filter in filterItems)
                {
                    // The filters receive the target table as context and reduce sourceCollection
                    // in place.
                    filter.FilterData(template, sourceCollection, targetRowCollection.Table);
                }
            }

            // The orientation receives the filtered source rows together with the target rows, and
            // the result is read by position in the loop below.
            List<RowItemParam> sourceRows = orientate.GetSourceRows(template, sourceCollection, targetRowCollection);
            // Rows are paired by position, so the orientation must return exactly one entry per
            // target row. Any other count maps nothing and leaves the codes as they were.
            if (sourceRows == null || !sourceRows.Any() || sourceRows.Count != targetRowCollection.Rows.Count)
            {
                return;
            }

            List<IDataMap> dataMaps = null;
            if (linkItem.DataMapItems != null)
            {
                // Only data maps that touch this source block and have NeedAsynData set copy
                // values.
                dataMaps = linkItem.DataMapItems.Where(p => 
                    p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable.BlockID) && p.NeedAsynData).ToList();
            }

            // Example: with target rows [t0, t1] and sourceRows [s3, null], t0 takes the code of
            // s3 and its values, while t1 is filled from extend data.
            for (int i = 0; i < targetRowCollection.Rows.Count; i++)
            {
                RowItemParam targetRow = targetRowCollection.Rows[i];
                RowItemParam sourceRow = sourceRows[i];
                // A null entry means no source row fits, so the target row falls back to extend
                // data.
                if (sourceRow == null)
                {
                    ((SourceRowItemParam)targetRow).SourceDataCode = this.MapExtendData(template, linkItem, targetRow);
                    continue;
                }
                // The code is built from the row's position in the unfiltered source table, not in
                // the filtered collection.
                int rowIndex = sourceTable.RowParams.IndexOf(sourceRow);
                long? sourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceTable.BlockID, tableIndex, rowIndex);
                ((SourceRowItemParam)targetRow).SourceDataCode = sourceDataCode;

                // Data maps read from a one-row collection, so every map sees only the matched
                // source row.
                RowCollection sourceRowCollection = new RowCollection(sourceTable, null);
                sourceRowCollection.Rows.Add(sourceRow);
                if (dataMaps != null && dataMaps.Any())
                {
                    this.MapTagertRowData(targetRow, dataMaps, sourceRowCollection);
                }
            }
        }

        /// <summary>
        /// Maps target rows onto a Table2d source in two steps. The table orientation first picks a
        /// source table for each target row. Then either every row grouped under that table gets
        /// the table code (table orientation), or MapOneDimenSourceData pairs rows inside it (row
        /// orientation). Table orientation items are required in both cases, and row orientation
        /// items as well for the second.
        /// </summary>
        private void MapTwoDimenSourceData(TemplateBase template, SourceLinkItem linkItem, RowCollection targetRowCollection,
            Table2dParam sourceTable2d)
        {
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceTable2d.BlockID);
            if (orientateType == null)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapTwoDimenSourceParamData");
            }
            if (linkItem.TableOrientateItems == null || !linkItem.TableOrientateItems.Any())
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapTwoDimenSourceParamData");
            }
            if (orientateType == SourceOrientateDataType.Row)
            {
                if (linkItem.RowOrientateItems == null || !linkItem.RowOrientateItems.Any())
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapTwoDimenSourceParamData");
                }
            }
            ITableOrientate orientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable2d.BlockID));
            if (orientate == null)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "MapTwoDimenSourceParamData");
            }
            // The tables are filtered in a copy of the table list, and the orientation receives
            // this filtered collection. The table index used for codes is still taken in the
            // unfiltered sourceTable2d.
            TableCollection sourceCollection = new TableCollection(sourceTable2d, sourceTable2d.TableParams.ToList());
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable2d.BlockID);
            var filterItems = sourceBlock.FilterItems == null ? null : sourceBlock.FilterItems.Where(q => CollectionDataType.Table == q.GetFilterDataType()).ToList();
            if (filterItems != null && filterItems.Any())
            {
                foreach (IDataFilter filter in filterItems)
                {
                    filter.FilterData(template, sourceCollection, targetRowCollection.Table);
                }
            }

            // Target rows are grouped by the source table they orient to, so each table's code is
            // computed once.
            Dictionary<TableParam, List<RowItemParam>> tableTargetRowsDic = new Dictionary<TableParam, List<RowItemParam>>();
            // A target row for which the orientation finds no table is filled from extend data at
            // once and is left out of the grouping.
            foreach (RowItemParam targetRow in targetRowCollection.Rows)
            {
                TableParam sourceTable = orientate.GetSourceTable(template, sourceCollection, targetRowCollection.Table, targetRow);
                if (sourceTable == null)
                {
                    ((SourceRowItemParam)targetRow).SourceDataCode = this.MapExtendData(template, linkItem, targetRow);
                    continue;
                }
                if (!tableTargetRowsDic.ContainsKey(sourceTable))
                {
                    tableTargetRowsDic.Add(sourceTable, new List<RowItemParam>());
                }
                tableTargetRowsDic[sourceTable].Add(targetRow);
            }

            // Table orientation gives every row of one source table the same table-level code. Row
            // orientation maps rows inside each matched table, with its index passed as
            // tableIndex.
            if (SourceOrientateDataType.Table == orientateType)
            {
                List<IDataMap> dataMaps = null;
                if (linkItem.DataMapItems != null)
                {
                    dataMaps = linkItem.DataMapItems.Where(p =>
                        p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable2d.BlockID) && p.NeedAsynData).ToList();
                }

                foreach (KeyValuePair<TableParam, List<RowItemParam>> item in tableTargetRowsDic)
                {
                    TableParam sourceTable = item.Key;
                    // The index is taken in the unfiltered Table2d, so codes follow the real
                    // positions even when filters removed earlier tables. Example: with tables 0
                    // to 3 and table 1 filtered out, table 2 still gets index 2.
                    int tableIndex = sourceTable2d.TableParams.IndexOf(sourceTable);
                    long? sourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceTable2d.BlockID, tableIndex);

                    // One TableCollection per source table is shared by all the target rows
                    // grouped under it, so each of those rows receives that table's values.
                    TableCollection sourceTableCollection = new TableCollection(sourceTable2d, null);
                    sourceTableCollection.Tables.Add(sourceTable);
                    foreach (RowItemParam targetRow in item.Value)
                    {
                        ((SourceRowItemParam)targetRow).SourceDataCode = sourceDataCode;
                        if (dataMaps != null && dataMaps.Any())
                        {
                            this.MapTagertRowData(targetRow, dataMaps, sourceTableCollection);
                        }
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<TableParam, List<RowItemParam>> item in tableTargetRowsDic)
                {
                    TableParam sourceTable = item.Key;
                    // Row orientation inside a Table2d runs the row filters and the row
                    // orientation again for each source table. The table index passed here becomes
                    // part of each row code.
                    int tableIndex = sourceTable2d.TableParams.IndexOf(sourceTable);
                    // Only the target rows grouped under this source table are passed.
                    this.MapOneDimenSourceData(template, linkItem, new RowCollection(targetRowCollection.Table, item.Value), item.Key, tableIndex);
                }
            }
        }

        /// <summary>
        /// Collects one value per parameter id from the data maps in list order, then writes those
        /// values into the target row. Example: if maps M1 and M2 both supply id 7, with [a, b] and
        /// [c], the row receives a. An empty value list yields null, and that null is written as
        /// well.
        /// </summary>
        private void MapTagertRowData(RowItemParam targetRow, List<IDataMap> mapItems, CollectionDataBase collectionData)
        {
            Dictionary<int, string> sourceData = new Dictionary<int, string>();
            foreach (IDataMap mapItem in mapItems)
            {
                Dictionary<int, List<string>> allMapData = mapItem.GetAllMapParamValues(collectionData);
                foreach (KeyValuePair<int, List<string>> mapItemData in allMapData)
                {
                    if (sourceData.ContainsKey(mapItemData.Key))
                    {
                        continue;
                    }
                    // When several map items supply the same parameter, the first one wins, and
                    // only its first value is used.
                    sourceData.Add(mapItemData.Key, mapItemData.Value.FirstOrDefault());
                }
            }

            // Writing happens only after every map has been read, so a later map can never
            // overwrite a value that an earlier map already supplied.
            foreach (KeyValuePair<int, string> mapData in sourceData)
            {
                ParamBase targetParam = targetRow.GetParamByParamId(mapData.Key);
                // Parameters missing from the target row are skipped without error.
                if (targetParam != null)
                {
                    targetParam.SetRamValue(mapData.Value, false);
                }
            }
        }

        /// <summary>
        /// Returns the args of deleted target rows, the revert args when a minimum row count
        /// refuses the deletion, or null when no check applies. Through the ref flag it tells
        /// ApplyLink whether to skip the handlers.
        /// </summary>
        private List<BaseSourceArgs> DataFilter(TemplateBase template, SourceLinkItem linkItem, 
            BaseSourceArgs args, ref bool stopLinkRun)
        {
            // The checks run in this order and only the first match applies. Source deletion comes
            // first, then source filter triggers for the changed source data, then extend-data
            // triggers, then any source filter trigger.
            if (this.IsSourceDataDeleted(linkItem, args))
            {
                // These are the same codes that DeleteRows and DeleteTables compute later. This
                // pass enforces the minimum row count and removes target rows whose code matches a
                // deleted code exactly.
                SortedSet<long> deletedDataCodes = this.GetSourceDeletedDataCodes(template, linkItem, args);
                return this.CheckAndDeleteTargetRows(template, linkItem, args, deletedDataCodes, true, ref stopLinkRun);
            }
            else if (this.IsTriggerSourceFilterWhenSourceDataChanged(template, linkItem, args))
            {
                SortedSet<long> filterDataCodes = this.GetFilteredSourceDataCodesAferSourceDataChanged(template, linkItem, args);
                return this.CheckAndDeleteTargetRows(template, linkItem, args, filterDataCodes, true, ref stopLinkRun);
            }
            else if (this.IsTriggerExtendFilterWhenDataChanged(linkItem, args))
            {
                // True requests the codes of extend rows that no longer pass, and these are
                // deleted.
                SortedSet<long> deletedDataCodes = this.GetExtendDataCodesAferDataChanged(template, linkItem, true);
                return this.CheckAndDeleteTargetRows(template, linkItem, args, deletedDataCodes, true, ref stopLinkRun);
            }
            else if (this.IsTriggerSourceFilterWhenDataChanged(linkItem, args))
            {
                // The union of source codes that pass the filters and codes of valid extend rows.
                // It is passed with isInDataCodes false, so target rows whose code is in neither
                // set are deleted.
                SortedSet<long> filterDataCodes = this.GetSourceDataCodesAfterFilter(template, linkItem);
                // False requests the codes of extend rows that are still valid, and these are
                // kept.
                SortedSet<long> validDataCode = this.GetExtendDataCodesAferDataChanged(template, linkItem, false);
                foreach (long dataCode in validDataCode)
                {
                    filterDataCodes.Add(dataCode);
                }
                return this.CheckAndDeleteTargetRows(template, linkItem, args, filterDataCodes, false, ref stopLinkRun);
            }
            return null;
        }

        /// <summary>
        /// Dispatches by event type to the row value, row change or parameter check. Other event
        /// types never trigger source filtering through this path.
        /// </summary>
        private bool IsTriggerSourceFilterWhenSourceDataChanged(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.RowValueChanged == args.Source)
            {
                return this.IsTriggerSourceFilterWhenSourceRowValueChanged(template, linkItem, args as RowValueChangedArgs);
            }
            else if (UpdateSource.ChangeRow == args.Source)
            {
                return this.IsTriggerSourceFilterWhenSourceRowChanged(template, linkItem, args as RowChangedArgs);
            }
            else if (UpdateSource.ValueChanged == args.Source)
            {
                return this.IsTriggerSourceFilterWhenSourceParamValueChange(template, linkItem, args as ValueChangedArgs);
            }
            return false;
        }

        /// <summary>
        /// True only when the changed row belongs to a row-oriented source block that has row
        /// filters, and the event's trigger matches one of those filters' triggers by unique id.
        /// </summary>
        private bool IsTriggerSourceFilterWhenSourceRowValueChanged(TemplateBase template, SourceLinkItem linkItem, RowValueChangedArgs rowValueChangedArgs)
        {
            int sourceBlockId = rowValueChangedArgs.GetBlockId();
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlock == null || sourceBlock.FilterItems == null)
            {
                return false;
            }
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (orientateType == null || orientateType.Value != SourceOrientateDataType.Row)
            {
                return false;
            }
            List<IDataFilter> filters = sourceBlock.FilterItems.Where(q => CollectionDataType.Row == q.GetFilterDataType()).ToList();
            if (filters == null || !filters.Any())
            {
                return false;
            }
            // A null trigger means the event cannot be compared with the filter triggers, so no
            // filtering is started.
            TriggerBase rowTrigger = InstanceBase<LinkHelper>.Instance.GetTrigger(rowValueChangedArgs);
            if (rowTrigger == null)
            {
                return false;
            }
            List<TriggerBase> filterTriggers = filters.SelectMany(p => p.GetTriggers()).ToList();
            if (!filterTriggers.Exists(p => p.GetUniqueId() == rowTrigger.GetUniqueId()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Works like the row value check, but a changed row also qualifies when a filter has a
        /// TableParamProperty trigger on a different block whose parameter is a row or virtual
        /// parameter.
        /// </summary>
        private bool IsTriggerSourceFilterWhenSourceRowChanged(TemplateBase template, SourceLinkItem linkItem, RowChangedArgs rowChangedArgs)
        {
            int sourceBlockId = rowChangedArgs.GetBlockId();
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlock == null || sourceBlock.FilterItems == null)
            {
                return false;
            }
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (orientateType == null || orientateType.Value != SourceOrientateDataType.Row)
            {
                return false;
            }
            List<IDataFilter> filters = sourceBlock.FilterItems.Where(q => CollectionDataType.Row == q.GetFilterDataType()).ToList();
            if (filters == null || !filters.Any())
            {
                return false;
            }
            TriggerBase rowTrigger = InstanceBase<LinkHelper>.Instance.GetTrigger(rowChangedArgs);
            if (rowTrigger == null)
            {
                return false;
            }
            List<TriggerBase> filterTriggers = filters.SelectMany(p => p.GetTriggers()).ToList();
            if (filterTriggers.Exists(p => p.GetUniqueId() == rowTrigger.GetUniqueId()))
            {
                return true;
            }
            // A trigger on the changed block itself is not matched by this loop. Only triggers on
            // other blocks with row or virtual parameters return true.
            foreach (TriggerBase trigger in filterTriggers)
            {
                if (trigger.TriggerType == TriggerType.TableParamProperty)
                {
                    TableParamPropertyTrigger changeTrigger = trigger as TableParamPropertyTrigger;
                    if (changeTrigger.BlockId != sourceBlockId)
                    {
                        ParamType? triggerParamType = InstanceBase<ParamHelper>.Instance.GetParamType(changeTrigger.ParamId);
                        if (ParamType.RowParam != triggerParamType && ParamType.VirtualParam != triggerParamType)
                        {
                            continue;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Handles parameters that are not attached parameters. The source block is found from the
        /// parameter id, and both the row filters and the table filters of that block are
        /// considered.
        /// </summary>
        private bool IsTriggerSourceFilterWhenSourceParamValueChange(TemplateBase template, SourceLinkItem linkItem, ValueChangedArgs valueChangedArgs)
        {
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
            // Attached parameters are handled by the ValueChanged handler, not by this trigger
            // check.
            if (paramType != null && paramType.Value == ParamType.TableAttachParam)
            {
                return false;
            }

            int? sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
            // A parameter that belongs to no block matches no source block.
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlock == null || sourceBlock.FilterItems == null)
            {
                return false;
            }
            // Both filter kinds are collected here, while
            // GetFilteredCodesAfterSourceAttachParamValueChanged later picks one kind based on the
            // block's orientation.
            List<IDataFilter> filters = 
                sourceBlock.FilterItems.Where(q => CollectionDataType.Table == q.GetFilterDataType() || 
                                                   CollectionDataType.Row == q.GetFilterDataType()).ToList();
            if (filters == null || !filters.Any())
            {
                return false;
            }
            TriggerBase paramTrigger = InstanceBase<LinkHelper>.Instance.GetTrigger(valueChangedArgs);
            if (paramTrigger == null)
            {
                return false;
            }
            List<TriggerBase> filterTriggers = filters.SelectMany(p => p.GetTriggers()).ToList();
            if (!filterTriggers.Exists(p => p.GetUniqueId() == paramTrigger.GetUniqueId()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the codes of source data that the change pushed out of the filters. An empty set
        /// passes the minimum row check and deletes nothing. Null, which can come from the
        /// attached-parameter path, makes CheckAndDeleteTargetRows return null.
        /// </summary>
        private SortedSet<long> GetFilteredSourceDataCodesAferSourceDataChanged(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            SortedSet<long> filterDataCodes = new SortedSet<long>();
            if (UpdateSource.RowValueChanged == args.Source)
            {
                RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;
                long? filterDataCode = GetFilteredRowCodeAfterSourceRowValueChanged(template, linkItem, rowValueChangedArgs);
                if (filterDataCode != null)
                {
                    filterDataCodes.Add(filterDataCode.Value);
                }
            }
            else if (UpdateSource.ChangeRow == args.Source)
            {
                RowChangedArgs rowChangedArgs = args as RowChangedArgs;
                long? filterDataCode = GetFilteredRowCodeAfterSourceRowChanged(template, linkItem, rowChangedArgs);
                if (filterDataCode != null)
                {
                    filterDataCodes.Add(filterDataCode.Value);
                }
            }
            else if (UpdateSource.ValueChanged == args.Source)
            {
                ValueChangedArgs valueChangedArgs = args as ValueChangedArgs;
                ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
                // A row parameter change is rewritten as a row value change so that the row filter
                // path can handle it.
                if (paramType != null && paramType.Value == ParamType.RowParam)
                {
                    // The row that holds the changed parameter is looked up so that the same
                    // single-row filter test can run on it.
                    RowItemParam row = InstanceBase<ParamHelper>.Instance.GetSourceRow(template, valueChangedArgs.CurrentParamBase);
                    RowValueChangedArgs rowValueChangedArgs = new RowValueChangedArgs(row, valueChangedArgs.CurrentParamBase.Id,
                        valueChangedArgs.ChangedValue, null, false);
                    long? filterDataCode = GetFilteredRowCodeAfterSourceRowValueChanged(template, linkItem, rowValueChangedArgs);
                    if (filterDataCode != null)
                    {
                        filterDataCodes.Add(filterDataCode.Value);
                    }
                    return filterDataCodes;
                }
                else
                {
                    // Any other parameter goes to the attached-parameter path, which may return
                    // null.
                    return GetFilteredCodesAfterSourceAttachParamValueChanged(template, linkItem, valueChangedArgs);
                }
            }

            return filterDataCodes;
        }

        /// <summary>
        /// Returns the code of the changed row when it fails a row filter of its row-oriented
        /// source block, and null otherwise. The caller treats null as nothing to delete.
        /// </summary>
        private long? GetFilteredRowCodeAfterSourceRowValueChanged(TemplateBase template, SourceLinkItem linkItem, RowValueChangedArgs rowValueChangedArgs)
        {
            int sourceBlockId = rowValueChangedArgs.GetBlockId();
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlock == null || sourceBlock.FilterItems == null)
            {
                return null;
            }

            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (orientateType == null || orientateType.Value != SourceOrientateDataType.Row)
            {
                return null;
            }

            List<IDataFilter> filters = sourceBlock.FilterItems.Where(q => CollectionDataType.Row == q.GetFilterDataType()).ToList();
            if (filters == null || !filters.Any())
            {
                return null;
            }
            // The changed row is filtered on its own. It counts as filtered out as soon as any
            // filter leaves the collection empty.
            bool canFilterOut = false;
            // The table is fetched by block id here, whereas
            // GetFilteredRowCodeAfterSourceRowChanged takes it from the args.
            TableParam sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlockId);
            RowCollection filterData = new RowCollection(sourceTable, null);
            filterData.Rows.Add(rowValueChangedArgs.CurrentRow);
            foreach (IDataFilter filter in filters)
            {
                filter.FilterData(template, filterData, null);
                if (!filterData.Rows.Any())
                {
                    canFilterOut = true;
                    break;
                }
            }
            if (!canFilterOut)
            {
                return null;
            }

            // For a Table2d the code also needs the position of the table inside the block. For a
            // Table, the table index stays null.
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
            int? sourceTableIndex = null;
            if (BlockType.Table2d == blockType)
            {
                Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                sourceTableIndex = sourceTable2d.TableParams.IndexOf(sourceTable);
            }
            // The row index is taken from the table that holds the row before any deletion, so the
            // code matches the one stored on target rows.
            int sourceRowIndex = sourceTable.RowParams.IndexOf(rowValueChangedArgs.CurrentRow);
            return InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId, sourceTableIndex, sourceRowIndex);
        }

        /// <summary>
        /// Works like the row value version, but the table comes from the args, which also gives
        /// that table's position within a Table2d.
        /// </summary>
        private long? GetFilteredRowCodeAfterSourceRowChanged(TemplateBase template, SourceLinkItem linkItem, RowChangedArgs rowChangedArgs)
        {
            int sourceBlockId = rowChangedArgs.GetBlockId();
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlock == null || sourceBlock.FilterItems == null)
            {
                return null;
            }

            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (orientateType == null || orientateType.Value != SourceOrientateDataType.Row)
            {
                return null;
            }

            List<IDataFilter> filters = sourceBlock.FilterItems.Where(q => CollectionDataType.Row == q.GetFilterDataType()).ToList();
            if (filters == null || !filters.Any())
            {
                return null;
            }

            bool canFilterOut = false;
            // The changed row is tested inside the table it belongs to, so filters that read table
            // context see the right table.
            TableParam sourceTable = rowChangedArgs.CurrentTable;
            RowCollection filterData = new RowCollection(sourceTable, null);
            filterData.Rows.Add(rowChangedArgs.CurrentRow);
            foreach (IDataFilter filter in filters)
            {
                filter.FilterData(template, filterData, null);
                if (!filterData.Rows.Any())
                {
                    canFilterOut = true;
                    break;
                }
            }
            if (!canFilterOut)
            {
                return null;
            }

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
            int? sourceTableIndex = null;
            if (BlockType.Table2d == blockType)
            {
                Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                sourceTableIndex = sourceTable2d.TableParams.IndexOf(rowChangedArgs.CurrentTable);
            }
            int sourceRowIndex = rowChangedArgs.CurrentTable.RowParams.IndexOf(rowChangedArgs.CurrentRow);
            return InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId, sourceTableIndex, sourceRowIndex);
        }

        /// <summary>
        /// For a parameter inside a Table2d source table, that table is filtered again. With table
        /// orientation, the whole table is tested by the table filters. Otherwise every row of the
        /// table is tested by the row filters. Null is returned when no relevant filter exists or,
        /// in the table case, when the table passes.
        /// </summary>
        private SortedSet<long> GetFilteredCodesAfterSourceAttachParamValueChanged(TemplateBase template, SourceLinkItem linkItem, ValueChangedArgs valueChangedArgs)
        {
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
            if (paramType != null && paramType.Value == ParamType.TableAttachParam)
            {
                return null;
            }

            int? sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
            // sourceBlockId is read with .Value. DataFilter reaches this method only after
            // IsTriggerSourceFilterWhenSourceParamValueChange found a source block for the same
            // parameter.
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId.Value);
            if (sourceBlock == null || sourceBlock.FilterItems == null)
            {
                return null;
            }
            SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
            // A null orientation type falls into the row branch below.
            if (SourceOrientateDataType.Table == orientateType)
            {
                List<IDataFilter> filters = sourceBlock.FilterItems.Where(q => CollectionDataType.Table == q.GetFilterDataType()).ToList();
                if (filters == null || !filters.Any())
                {
                    return null;
                }
                bool canFilterOut = false;
                Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId.Value);
                TableParam sourceTable = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(sourceTable2d, valueChangedArgs.CurrentParamBase);
                TableCollection filterData = new TableCollection(sourceTable2d, null);
                filterData.Tables.Add(sourceTable);
                foreach (IDataFilter filter in filters)
                {
                    filter.FilterData(template, filterData, null);
                    if (!filterData.Tables.Any())
                    {
                        canFilterOut = true;
                        break;
                    }
                }
                if (!canFilterOut)
                {
                    return null;
                }

                SortedSet<long> result = new SortedSet<long>();
                int sourceTableIndex = sourceTable2d.TableParams.IndexOf(sourceTable);
                // A table filtered out yields the code of the whole table. That table code removes
                // every target row from the table.
                result.Add(InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId, sourceTableIndex).Value);
                return result;
            }
            else
            {
                List<IDataFilter> filters = sourceBlock.FilterItems.Where(q => CollectionDataType.Row == q.GetFilterDataType()).ToList();
                if (filters == null || !filters.Any())
                {
                    return null;
                }

                Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId.Value);
                TableParam sourceTable = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(sourceTable2d, valueChangedArgs.CurrentParamBase);
                // All rows are filtered together, unlike the single-row checks, so the filters see
                // the whole table at once. Example: for rows 0 to 3 with rows 1 and 3 dropped, the
                // result holds the row codes for rows 1 and 3 of this table.
                RowCollection filterData = new RowCollection(sourceTable, null);
                filterData.Rows.AddRange(sourceTable.RowParams);
                foreach (IDataFilter filter in filters)
                {
                    filter.FilterData(template, filterData, null);
                }
                SortedSet<long> result = new SortedSet<long>();
                int sourceTableIndex = sourceTable2d.TableParams.IndexOf(sourceTable);
                // With row filters on a Table2d, every row of the table that did not survive
                // filtering yields its row code.
                foreach (RowItemParam row in sourceTable.RowParams)
                {
                    if (filterData.Rows.Contains(row))
                    {
                        continue;
                    }
                    long? sourceDeletedCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlockId, sourceTableIndex, sourceTable.RowParams.IndexOf(row));
                    result.Add(sourceDeletedCode.Value);
                }
                return result;
            }
        }

        /// <summary>
        /// Any event type can qualify, since only the unique id of the event's trigger is compared.
        /// No link item without extend items ever qualifies.
        /// </summary>
        private bool IsTriggerExtendFilterWhenDataChanged(SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (linkItem.DataExtendItems == null)
            {
                return false;
            }
            // Extend filtering runs only when the event's trigger is one of the extend items'
            // triggers.
            TriggerBase trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(args);
            if (trigger == null)
            {
                return false;
            }
            List<TriggerBase> extendTriggers = linkItem.DataExtendItems.SelectMany(p => p.GetTriggers()).ToList();
            if (!extendTriggers.Exists(p => p.GetUniqueId() == trigger.GetUniqueId()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares the original extend rows with the rows of the collection from
        /// GetExtendDataCollection. With getFilteredCodes, it returns the codes of originals
        /// missing from that collection, and otherwise the codes of the rows in it. Example:
        /// originals coded {10, 11, 12} and a collection holding the rows for 10 and 12 give {11}
        /// or {10, 12}.
        /// </summary>
        private SortedSet<long> GetExtendDataCodesAferDataChanged(TemplateBase template, SourceLinkItem linkItem, bool getFilteredCodes)
        {
            SortedSet<long> filteredDataCodes = new SortedSet<long>();
            // The two lists are compared with List.Contains, so the collection must hold the same
            // row objects, or rows equal to them, for a row to count as still valid.
            List<RowItemParam> originalExtendRows = InstanceBase<RowLinkItemHelper>.Instance.GetOriginalExtendRows(template, linkItem);
            CollectionDataBase extendCollectionData = InstanceBase<SourceLinkItemHelper>.Instance.GetExtendDataCollection(template, linkItem, true);
            List<RowItemParam> validExtendRows = (extendCollectionData as RowCollection).Rows;
            if (getFilteredCodes)
            {
                // The codes of original extend rows that are missing from the filtered collection
                // are the codes that were filtered out.
                foreach (RowItemParam row in originalExtendRows)
                {
                    if (validExtendRows.Contains(row))
                    {
                        continue;
                    }
                    // Every original extend row is expected to carry a source code here, because
                    // .Value throws on null.
                    filteredDataCodes.Add((row as SourceRowItemParam).SourceDataCode.Value);
                }
            }
            else
            {
                foreach (RowItemParam row in validExtendRows)
                {
                    long? dataCode = (row as SourceRowItemParam).SourceDataCode;
                    if (dataCode.HasValue)
                    {
                        filteredDataCodes.Add(dataCode.Value);
                    }
                }
            }
            return filteredDataCodes;
        }

        /// <summary>
        /// This check is broader than the per-event checks. The event's trigger is compared with
        /// the filter triggers of every source block, and any row change also qualifies when some
        /// filter watches a row or virtual parameter of a block other than the changed one.
        /// </summary>
        private bool IsTriggerSourceFilterWhenDataChanged(SourceLinkItem linkItem, BaseSourceArgs args)
        {
            TriggerBase trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(args);
            if (trigger == null)
            {
                return false;
            }
            List<TriggerBase> filterTriggers = new List<TriggerBase>();
            foreach (SourceBlock sourceBlock in linkItem.SourceBlocks)
            {
                if (sourceBlock.FilterItems != null)
                {
                    filterTriggers.AddRange(sourceBlock.FilterItems.SelectMany(q => q.GetTriggers()).ToList());
                }
            }
            if (filterTriggers.Exists(p => p.GetUniqueId() == trigger.GetUniqueId()))
            {
                return true;
            }

            // The extra test applies only to ChangeRow events, and the block comparison uses the
            // changed block from the args.
            if (UpdateSource.ChangeRow == args.Source)
            {
                int sourceBlockId = args.GetBlockId();
                foreach (TriggerBase filterTrigger in filterTriggers)
                {
                    if (filterTrigger.TriggerType == TriggerType.TableParamProperty)
                    {
                        TableParamPropertyTrigger changeTrigger = filterTrigger as TableParamPropertyTrigger;
                        if (changeTrigger.BlockId != sourceBlockId)
                        {
                            ParamType? triggerParamType = InstanceBase<ParamHelper>.Instance.GetParamType(changeTrigger.ParamId);
                            if (ParamType.RowParam != triggerParamType && ParamType.VirtualParam != triggerParamType)
                            {
                                continue;
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Recomputes, over all source blocks, the codes of every row or table that currently
        /// passes the triggered filters. DataFilter uses the result as a keep set, so target rows
        /// whose code is not in it are deleted. Example: for a Table whose rows 1 and 4 pass, the
        /// codes of rows 1 and 4 are added.
        /// </summary>
        private SortedSet<long> GetSourceDataCodesAfterFilter(TemplateBase template, SourceLinkItem linkItem)
        {
            SortedSet<long> filteredDataCodes = new SortedSet<long>();
            foreach (SourceBlock sourceBlock in linkItem.SourceBlocks)
            {
                SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlock.BlockId);
                BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlock.BlockId);
                // Only three pairings produce codes: a row-oriented Table, a table-oriented
                // Table2d, and a row-oriented Table2d. Other pairings contribute nothing.
                if (orientateType != null && orientateType.Value == SourceOrientateDataType.Row &&
                    blockType != null && blockType.Value == BlockType.Table)
                {
                    TableParam sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlock.BlockId);
                    List<RowItemParam> filteredRows = this.GetOneDimenSourceRowsAfterFilter(template, linkItem, sourceTable);

                    foreach (RowItemParam row in filteredRows)
                    {
                        long? filterDataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlock.BlockId,
                            null, sourceTable.RowParams.IndexOf(row));
                        filteredDataCodes.Add(filterDataCode.Value);
                    }
                }
                else if (orientateType != null && orientateType.Value == SourceOrientateDataType.Table &&
                    blockType != null && blockType.Value == BlockType.Table2d)
                {
                    // Table-oriented Table2d sources contribute table codes, matching the codes
                    // stored on target rows mapped by table orientation.
                    Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlock.BlockId);
                    List<TableParam> filteredTables = this.GetTwoDimenSourceTablesAfterFilter(template, linkItem, sourceTable2d);
                    foreach (TableParam table in filteredTables)
                    {
                        long? filterDataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlock.BlockId,
                            sourceTable2d.TableParams.IndexOf(table));
                        filteredDataCodes.Add(filterDataCode.Value);
                    }
                }
                else if (orientateType != null && orientateType.Value == SourceOrientateDataType.Row &&
                    blockType != null && blockType.Value == BlockType.Table2d)
                {
                    Table2dParam sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlock.BlockId);
                    List<TableParam> filteredTables = this.GetTwoDimenSourceTablesAfterFilter(template, linkItem, sourceTable2d);
                    foreach (TableParam table in filteredTables)
                    {
                        List<RowItemParam> filteredRows = this.GetOneDimenSourceRowsAfterFilter(template, linkItem, table);
                        foreach (RowItemParam row in filteredRows)
                        {
                            // Row codes in a Table2d combine the table's index with the row's
                            // index inside that table.
                            int tableIndex = sourceTable2d.TableParams.IndexOf(table);
                            int rowIndex = sourceTable2d.TableParams[tableIndex].RowParams.IndexOf(row);
                            long? filterDataCode = InstanceBase<SourceDataCodeHelper>.Instance.GetSourceDataCode(sourceBlock.BlockId,
                                tableIndex, rowIndex);
                            filteredDataCodes.Add(filterDataCode.Value);
                        }
                    }
                }
            }
            return filteredDataCodes;
        }

        /// <summary>
        /// Returns the rows of sourceTable after the triggered row filters of its block have been
        /// applied. When the block has no row filter, every row is returned. A table whose block is
        /// not a source of the link is an error.
        /// </summary>
        private List<RowItemParam> GetOneDimenSourceRowsAfterFilter(TemplateBase template, SourceLinkItem linkItem, TableParam sourceTable)
        {
            if (template == null || linkItem == null || sourceTable == null)
            {
                throw new ArgumentNullException("GetOneDimenSourceRowsAfterFilter Argument null!");
            }
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable.BlockID);
            if (sourceBlock == null)
            {
                throw new ErrorCodeException(0x120201, "GetOneDimenSourceRowsAfterFilter NotFindData! Source Block ID : " + sourceTable.BlockID);
            }
            // Only filters that have triggers are applied when recomputing the full filtered set.
            List<RowItemParam> result = sourceTable.RowParams.ToList();
            // This test looks at row filters with or without triggers, while the loop below
            // applies only those that have triggers.
            if (sourceBlock.FilterItems == null || !sourceBlock.FilterItems.Exists(p => p.GetFilterDataType() == CollectionDataType.Row))
            {
                return result;
            }
            RowCollection filterTable = new RowCollection(sourceTable, result);
            foreach (IDataFilter filter in sourceBlock.FilterItems)
            {
                if (filter.GetTriggers().Any() && filter.GetFilterDataType() == CollectionDataType.Row)
                {
                    filter.FilterData(template, filterTable, null);
                }
            }
            return result;
        }

        /// <summary>
        /// Works like GetOneDimenSourceRowsAfterFilter at table level. The tables of the Table2d go
        /// through the triggered table filters of its source block.
        /// </summary>
        private List<TableParam> GetTwoDimenSourceTablesAfterFilter(TemplateBase template, SourceLinkItem linkItem, Table2dParam sourceTable2d)
        {
            if (template == null || linkItem == null || sourceTable2d == null)
            {
                throw new ArgumentNullException("GetTwoDimenSourceTablesAfterFilter Argument null!");
            }
            SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceTable2d.BlockID);
            if (sourceBlock == null)
            {
                throw new ErrorCodeException(0x120201, "GetTwoDimenSourceTablesAfterFilter NotFindData! Source Block ID : " + sourceTable2d.BlockID);
            }
            // The list is a copy of TableParams, so the Table2d's own table list is not changed by
            // the filtering step.
            List<TableParam> result = sourceTable2d.TableParams.ToList();
            if (sourceBlock.FilterItems == null || !sourceBlock.FilterItems.Exists(p => p.GetFilterDataType() == CollectionDataType.Table))
            {
                return result;
            }
            TableCollection filterTable = new TableCollection(sourceTable2d, result);
            foreach (IDataFilter filter in sourceBlock.FilterItems)
            {
                if (filter.GetTriggers().Any() && filter.GetFilterDataType() == CollectionDataType.Table)
                {
                    filter.FilterData(template, filterTable, null);
                }
            }

            return result;
        }

        /// <summary>
        /// True for any of the four delete events when it comes from one of this link's source
        /// blocks. Table deletes and row deletes are treated alike here.
        /// </summary>
        private bool IsSourceDataDeleted(SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.DeleteTable != args.Source && UpdateSource.DeleteTables != args.Source &&
                UpdateSource.DeleteRow != args.Source && UpdateSource.DeleteRows != args.Source)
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
        /// Every DataFilter deletion passes through here. The target's minimum row count is checked
        /// first. The method then either deletes the selected target rows, or shows a prompt and
        /// reverts the change that triggered the deletion.
        /// </summary>
        private List<BaseSourceArgs> CheckAndDeleteTargetRows(TemplateBase template, SourceLinkItem linkItem,
            BaseSourceArgs args, SortedSet<long> dataCodes, bool isInDataCodes, ref bool stopLinkRun)
        {
            if (dataCodes == null)
            {
                return null;
            }

            // The prompt is shown before the revert is attempted, so it appears even when
            // RevertDataChanged returns null.
            if (!this.CanDeleteSourceData(template, linkItem, dataCodes, isInDataCodes))
            {
                int? minRowNumber = InstanceBase<TemplateHelper>.Instance.GetMinimumNumberOfTableRow(linkItem.BlockId.Value);
                // minRowNumber has a value here because CanDeleteSourceData throws when it is
                // null.
                this.MinimumNumberOfTableRowPromptMessage(linkItem.BlockId.Value, minRowNumber.Value);

                // A refused deletion undoes the triggering change. The revert args are returned,
                // and stopLinkRun makes ApplyLink skip the normal handlers.
                BaseSourceArgs revertDataChangedArgs = InstanceBase<RowLinkItemHelper>.Instance.RevertDataChanged(args);
                if (revertDataChangedArgs == null)
                {
                    return null;
                }
                List<BaseSourceArgs> revertArgs = new List<BaseSourceArgs>();
                revertArgs.Add(revertDataChangedArgs);
                // stopLinkRun is set only when revert args exist. With no revert args, null is
                // returned and the flag keeps its prior value.
                stopLinkRun = true;
                return revertArgs;
            }

            // A permitted deletion clears the flag, so ApplyLink goes on to the event handlers
            // after it.
            stopLinkRun = false;
            // A value change on a row of a source block passes the minimum-row check but deletes
            // nothing here.
            if (UpdateSource.RowValueChanged == args.Source &&
                linkItem.SourceBlocks.Exists(p => p.BlockId == args.GetBlockId()))
            {
                return null;
            }
            return this.DeleteTargetRows(template, linkItem, dataCodes, isInDataCodes);
        }

        /// <summary>
        /// Counts, for each target table, the rows the deletion would remove, and compares that
        /// count with the table's size. If one table fails, the whole deletion is refused, and no
        /// table is touched.
        /// </summary>
        private bool CanDeleteSourceData(TemplateBase template, SourceLinkItem linkItem,
            SortedSet<long> dataCodes, bool isInDataCodes)
        {
            int? minRowNumber = InstanceBase<TemplateHelper>.Instance.GetMinimumNumberOfTableRow(linkItem.BlockId.Value);
            if (minRowNumber == null)
            {
                throw new ErrorCodeException(0x120201, "CanDeleteSourceData NotFindData!");
            }
            // A minimum of zero or below means no limit applies, so any deletion is allowed.
            if (minRowNumber != null && minRowNumber.Value <= 0)
            {
                return true;
            }
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            if (blockType == null || (blockType.Value != BlockType.Table && blockType.Value != BlockType.Table2d))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "CanDeleteSourceData");
            }
            // The target block's tables are collected so that each of them can be tested against
            // the same minimum.
            List<TableParam> tables = new List<TableParam>();
            if (blockType == BlockType.Table2d)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                if (table2d == null)
                {
                    throw new ErrorCodeException(0x120201, "CanDeleteSourceData NotFindData!");
                }
                tables.AddRange(table2d.TableParams);
            }
            else if (blockType == BlockType.Table)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                if (table == null)
                {
                    throw new ErrorCodeException(0x120201, "CanDeleteSourceData NotFindData!");
                }
                tables.Add(table);
            }

            // Rows are matched the same way DeleteTargetRows selects them, so the count equals the
            // number of rows that call would remove from this table.
            foreach (TableParam table in tables)
            {
                int selectedCount = 0;
                foreach (RowItemParam row in table.RowParams)
                {
                    SourceRowItemParam sourceRow = row as SourceRowItemParam;
                    // Rows without a source code never count toward a deletion, which matches
                    // DeleteTargetRows skipping them.
                    if (sourceRow.SourceDataCode == null)
                    {
                        continue;
                    }
                    // With isInDataCodes true, rows whose code is in the set are the ones to
                    // delete. With false, rows whose code is not in the set are deleted, meaning
                    // the set lists the codes to keep.
                    if (isInDataCodes)
                    {
                        if (dataCodes.Contains(sourceRow.SourceDataCode.Value))
                        {
                            selectedCount++;
                        }
                    }
                    else if (!isInDataCodes)
                    {
                        if (!dataCodes.Contains(sourceRow.SourceDataCode.Value))
                        {
                            selectedCount++;
                        }
                    }
                }
                // Deletion is refused when the rows that would be deleted, added to the minimum,
                // exceed the table's row count. Example: with 5 rows, a minimum of 2 and 4
                // matching rows, 4+2 = 6 > 5, so deletion is refused. With 3 matching rows, 5 ≤ 5,
                // so it is allowed. Each table of a Table2d is checked on its own.
                if (selectedCount + minRowNumber > table.RowParams.Count)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the target rows selected by code, using the same rule that CanDeleteSourceData
        /// counts by, and reports one BatchDeleteRowArgs per table that lost rows. Example: rows
        /// coded [c1, null, c2, c3], isInDataCodes true and dataCodes {c1, c3} remove rows 0 and 3,
        /// report indexes [0, 3], and keep the uncoded row.
        /// </summary>
        private List<BaseSourceArgs> DeleteTargetRows(TemplateBase template, SourceLinkItem linkItem, SortedSet<long> dataCodes, bool isInDataCodes)
        {
            if (dataCodes == null)
            {
                return null;
            }
            List<TableParam> sourceTables = new List<TableParam>();
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            if (blockType == BlockType.Table2d)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                if (table2d == null)
                {
                    throw new ErrorCodeException(0x120201, "DeleteTargetRows NotFindData!");
                }
                foreach (TableParam table in table2d.TableParams)
                {
                    sourceTables.Add(table);
                }
            }
            else if (blockType == BlockType.Table)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                if (table == null)
                {
                    throw new ErrorCodeException(0x120201, "DeleteTargetRows NotFindData!");
                }
                sourceTables.Add(table);
            }

            List<BaseSourceArgs> result = new List<BaseSourceArgs>();
            // Tables that lose no rows produce no args, so the result can be an empty list.
            foreach (TableParam table in sourceTables)
            {
                List<int> deleteItemIndexs = new List<int>();
                List<RowItemParam> deleteItems = new List<RowItemParam>();
                for (int i = 0; i < table.RowParams.Count; i++)
                {
                    SourceRowItemParam row = table.RowParams[i] as SourceRowItemParam;
                    if (row.SourceDataCode == null)
                    {
                        continue;
                    }
                    if (isInDataCodes)
                    {
                        if (dataCodes.Contains(row.SourceDataCode.Value))
                        {
                            deleteItemIndexs.Add(i);
                            deleteItems.Add(table.RowParams[i]);
                        }
                    }
                    else if (!isInDataCodes)
                    {
                        if (!dataCodes.Contains(row.SourceDataCode.Value))
                        {
                            deleteItemIndexs.Add(i);
                            deleteItems.Add(table.RowParams[i]);
                        }
                    }

                }
                // Rows are removed by reference after the scan, so the indices recorded in
                // deleteItemIndexs are positions in the table before any removal.
                deleteItems.ForEach(p => table.RowParams.Remove(p));
                if (deleteItems.Any())
                {
                    BatchDeleteRowArgs batchDeleteRowArgs = new BatchDeleteRowArgs(deleteItemIndexs, deleteItems, table);
                    result.Add(batchDeleteRowArgs);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a message from the target block's alias, the LeastKeep text, the minimum and the
        /// DataCount text, and shows it. Example: in English with alias X and minimum 2, the text
        /// is X, a space, the LeastKeep text, a space, 2, a space, then the DataCount text.
        /// </summary>
        private void MinimumNumberOfTableRowPromptMessage(int blockId, int minRowNumber)
        {
            // A block missing from the database is an error, because no name is available for the
            // message.
            DBService.DBData.DBBlock still = DataBaseAdapter.Instance.FindBlock(blockId);
            if (still == null)
            {
                throw new ErrorCodeException(0x120201, "MinimumNumberOfTableRowPromptMessage NotFindData(1)!");
            }
            // The alias field is chosen by the current language: AliasCn for Chinese and AliasEn
            // for every other language.
            string promptMessage = null;
            // Chinese text is joined without spaces. Other languages put a space between the
            // parts.
            if (LanguageType.Chinese == InstanceBase<LinkHelper>.Instance.GetCurrentLanguageType())
            {
                promptMessage = still.AliasCn +
                    LanguagePackage.FindKey("LeastKeep") +
                    minRowNumber.ToString() +
                    LanguagePackage.FindKey("DataCount");
            }
            else
            {
                promptMessage = still.AliasEn +
                    " " + LanguagePackage.FindKey("LeastKeep") +
                    " " + minRowNumber.ToString() +
                    " " + LanguagePackage.FindKey("DataCount");
            }
            CMessageBox.Show(promptMessage);
        }

        /// <summary>
        /// Returns every target row, across all tables of the target block, whose stored code
        /// equals sourceDataCode. For each of them a RowChangedArgs is appended to changeSources,
        /// in the same order. No AtSameTable test is done here.
        /// </summary>
        private List<RowItemParam> GetLinkTargetRows(TemplateBase template, SourceLinkItem linkItem, long sourceDataCode, List<BaseSourceArgs> changeSources)
        {
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            List<RowItemParam> targetRows = new List<RowItemParam>();
            if (BlockType.Table == blockType)
            {
                TableParam targetTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                for (int i = 0; i < targetTable.RowParams.Count; i++)
                {
                    long? sourceCode = (targetTable.RowParams[i] as SourceRowItemParam).SourceDataCode;
                    // A null code never matches, because the code is tested for null before the
                    // comparison.
                    if (sourceCode != null && sourceCode == sourceDataCode)
                    {
                        if (i >= targetTable.RowParams.Count)
                        {
                            continue;
                        }
                        RowItemParam targetRow = targetTable.RowParams[i];
                        targetRows.Add(targetRow);

                        // The same row is passed as both old and new, which reports an in-place
                        // update.
                        RowChangedArgs changedArgs = new RowChangedArgs(targetTable, targetRow, targetRow);
                        changeSources.Add(changedArgs);
                    }
                }
            }
            else if (BlockType.Table2d == blockType)
            {
                Table2dParam targetTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                for (int i = 0; i < targetTable2d.TableParams.Count; i++)
                {
                    if (i >= targetTable2d.TableParams.Count)
                    {
                        continue;
                    }
                    TableParam targetTable = targetTable2d.TableParams[i];
                    for (int j = 0; j < targetTable.RowParams.Count; j++)
                    {
                        long? sourceCode = (targetTable.RowParams[j] as SourceRowItemParam).SourceDataCode;
                        if (sourceCode != null && sourceCode == sourceDataCode)
                        {
                            if (j >= targetTable.RowParams.Count)
                            {
                                continue;
                            }
                            RowItemParam targetRow = targetTable.RowParams[j];
                            targetRows.Add(targetRow);

                            RowChangedArgs changedArgs = new RowChangedArgs(targetTable, targetRow, targetRow);
                            changeSources.Add(changedArgs);
                        }
                    }
                }
            }
            return targetRows;
        }

        /// <summary>
        /// Removes target rows linked to deleted source data. A deleted table code also removes
        /// rows coded from any row of that table. The codes of the remaining rows are then
        /// renumbered so that they point at the shifted source positions. Null is returned for an
        /// empty code set.
        /// </summary>
        private List<BaseSourceArgs> DeleteTargetRowsAfterSourceDataDeleted(TemplateBase template, SourceLinkItem linkItem, IEnumerable<long> sourceDeletedDataCodes)
        {
            // An empty set is treated as nothing deleted, so null is returned, not an empty list.
            if (sourceDeletedDataCodes == null || !sourceDeletedDataCodes.Any())
            {
                return null;
            }
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            List<BaseSourceArgs> resultArgs = new List<BaseSourceArgs>();
            List<RowItemParam> targetRows = new List<RowItemParam>();
            // A target block of another type deletes nothing, and its empty row list makes the
            // renumbering step return at once.
            if (BlockType.Table == blockType)
            {
                TableParam targetTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                // The batch delete event is added only when this table actually lost rows.
                BatchDeleteRowArgs changeArgs = this.DeleteTargetRowsAfterSourceDataDeleted(targetTable, sourceDeletedDataCodes);
                if (changeArgs != null)
                {
                    resultArgs.Add(changeArgs);
                }
                // The rows are collected after the batch delete above. Only surviving rows are
                // passed on to have their codes shifted.
                targetRows.AddRange(targetTable.RowParams);
            }
            else if (BlockType.Table2d == blockType)
            {
                Table2dParam targetTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                for (int i = 0; i < targetTable2d.TableParams.Count; i++)
                {
                    TableParam targetTable = targetTable2d.TableParams[i];
                    BatchDeleteRowArgs changeArgs = this.DeleteTargetRowsAfterSourceDataDeleted((targetTable as TableParam), sourceDeletedDataCodes);
                    if (changeArgs != null)
                    {
                        resultArgs.Add(changeArgs);
                    }
                    targetRows.AddRange(targetTable.RowParams);
                }
            }
            // Codes are renumbered after the rows are removed. Running this first would change
            // survivors' codes before the delete pass compares them against the deleted set.
            this.AsynCodeAfterSourceDataDeleted(sourceDeletedDataCodes, targetRows);
            return resultArgs;
        }

        /// <summary>
        /// Removes matching rows from one table in a single forward pass and returns null when none
        /// matched.
        /// </summary>
        private BatchDeleteRowArgs DeleteTargetRowsAfterSourceDataDeleted(TableParam table, IEnumerable<long> sourceDeletedDataCodes)
        {
            List<int> deleteItemIndexs = new List<int>();
            List<RowItemParam> deleteItems = new List<RowItemParam>();
            // The loop has no increment. i advances only when a row is kept, because RemoveAt
            // moves the next row into slot i.
            for (int i = 0; i < table.RowParams.Count;)
            {
                SourceRowItemParam param = table.RowParams[i] as SourceRowItemParam;
                if (!NeedDeleteTargetRowAfterSourceDataDeleted(sourceDeletedDataCodes, param.SourceDataCode))
                {
                    i++;
                    continue;
                }
                table.RowParams.RemoveAt(i);
                // RowParams.RemoveAt has already shifted later rows down by one for each earlier
                // removal, so adding the count of removals so far gives the row's index in the
                // table as it was before this pass. Example: removing original rows 1 and 3
                // records 1 (i=1, count 0), then the old row 3 is at i=2 with count 1, which
                // records 3.
                deleteItemIndexs.Add(i + deleteItemIndexs.Count);
                deleteItems.Add(param);
            }
            if (!deleteItemIndexs.Any())
            {
                return null;
            }

            BatchDeleteRowArgs changeArgs = new BatchDeleteRowArgs(deleteItemIndexs, deleteItems, table);
            return changeArgs;
        }

        /// <summary>
        /// Decides for one target row whether any deleted code covers it, either through an exact
        /// match or through a table code of the same table.
        /// </summary>
        private bool NeedDeleteTargetRowAfterSourceDataDeleted(IEnumerable<long> deletedDataCodes, long? targetRowCode)
        {
            // Rows without a code, and an empty deletion set, never lead to a delete.
            if (deletedDataCodes == null || !deletedDataCodes.Any() || targetRowCode == null)
            {
                return false;
            }
            // A deleted table code matches every row code of the same table. Otherwise the codes
            // must be equal.
            foreach (long dataCode in deletedDataCodes)
            {
                bool isTableCode = InstanceBase<SourceDataCodeHelper>.Instance.IsTableCode(dataCode);
                if (isTableCode && 
                    InstanceBase<SourceDataCodeHelper>.Instance.AtSameTable(dataCode, targetRowCode))
                {
                    return true;
                }
                else if (dataCode == targetRowCode)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rewrites the codes of the surviving target rows so that they follow the source's new
        /// positions after a deletion. Codes without a value, codes that IsSourceData rejects, and
        /// codes from other blocks are skipped.
        /// </summary>
        private void AsynCodeAfterSourceDataDeleted(IEnumerable<long> sourceDeletedDataCodes, List<RowItemParam> targetRows)
        {
            if (sourceDeletedDataCodes == null || !sourceDeletedDataCodes.Any() ||
                targetRows == null || !targetRows.Any())
            {
                return;
            }
            // The block, and whether codes are table codes or row codes, is read from the first
            // deleted code only. Every code in the set is treated as belonging to that block and
            // being of that kind.
            int? sourceBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(sourceDeletedDataCodes.FirstOrDefault());
            bool isTableCode = InstanceBase<SourceDataCodeHelper>.Instance.IsTableCode(sourceDeletedDataCodes.FirstOrDefault());
            bool isRowCode = InstanceBase<SourceDataCodeHelper>.Instance.IsRowCode(sourceDeletedDataCodes.FirstOrDefault());
            foreach (RowItemParam targetRow in targetRows)
            {
                SourceRowItemParam sourceRow = targetRow as SourceRowItemParam;
                long? targetRowCode = sourceRow.SourceDataCode;
                // Rows without a code, and codes that IsSourceData does not accept, are left
                // untouched.
                if (!targetRowCode.HasValue || !InstanceBase<SourceDataCodeHelper>.Instance.IsSourceData(targetRowCode.Value))
                {
                    continue;
                }
                int? targetBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(targetRowCode.Value);
                // Codes from another block are left as they are. Codes that are themselves in the
                // deleted set are skipped, so only survivors are renumbered.
                if (targetBlockId != sourceBlockId || sourceDeletedDataCodes.Contains(targetRowCode.Value))
                {
                    continue;
                }
                // Exactly one branch runs, chosen by the kind of the first deleted code. A set
                // whose first code is neither kind changes nothing.
                if (isTableCode)
                {
                    int? targetTableIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(targetRowCode.Value);
                    if (targetTableIndex == null)
                    {
                        throw new ErrorCodeException(0x120011, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(1)!");
                    }
                    // Each surviving code's table index drops by the number of deleted tables that
                    // sat before it. Example: target table index 5 with deleted tables 1 and 3
                    // gives a count of 2, so the new index is 3. A deleted index equal to the
                    // target is not counted.
                    int deletedSameBlockCount = sourceDeletedDataCodes.Count(p =>
                    {
                        int? deletedTableIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(p);
                        return deletedTableIndex < targetTableIndex;
                    });
                    // A deleted code without a table index compares as false in the count above
                    // and is not counted. With distinct table codes, at most targetTableIndex of
                    // them can lie below it, so a larger count signals inconsistent codes.
                    if (targetTableIndex.Value < deletedSameBlockCount)
                    {
                        throw new ErrorCodeException(0x120011, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(2)!");
                    }
                    sourceRow.SourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.SetTableIndex(sourceRow.SourceDataCode.Value, 
                        targetTableIndex.Value - deletedSameBlockCount);
                }
                else if (isRowCode)
                {
                    // In the row branch, deleted codes are compared by row index alone, so the
                    // result depends on all deleted codes referring to the same table as the
                    // target code.
                    int? targetRowIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetRowIndex(targetRowCode.Value);
                    if (targetRowIndex == null)
                    {
                        throw new ErrorCodeException(0x120011, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(3)!");
                    }
                    // Each surviving code's row index drops by the number of deleted rows before
                    // it. Example: row 4 with deleted rows 0 and 2 becomes row 2.
                    int deletedSameBlockCount = sourceDeletedDataCodes.Count(p =>
                    {
                        int? deletedRowIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetRowIndex(p);
                        return deletedRowIndex < targetRowIndex;
                    });
                    // As in the table branch, a count larger than the row index cannot arise from
                    // consistent row codes and is reported as a code error.
                    if (targetRowIndex.Value < deletedSameBlockCount)
                    {
                        throw new ErrorCodeException(0x120011, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(4)!");
                    }
                    sourceRow.SourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.SetRowIndex(sourceRow.SourceDataCode.Value,
                        targetRowIndex.Value - deletedSameBlockCount);
                }
            }
        }

        /// <summary>
        /// Lowers a target row's numeric index parameter by the number of deleted source positions
        /// in front of it. It returns args holding the old value, or null when the value stays as
        /// it is. The parameter value must parse as an int, and any other value throws.
        /// </summary>
        private BaseSourceArgs AsynIndexParamValueAfterSourceDataDeleted(RowItemParam targetRow, int indexParamId, BaseSourceArgs args, 
            int startIndex, int? endIndex = null)
        {
            ParamBase indexParam = targetRow.GetParamByParamId(indexParamId);
            if (indexParam == null)
            {
                throw new ErrorCodeException(0x120201, "CalculateIndexValueSourceDataDelete NotFindData!");
            }
            // The deleted positions come from the event args, so they are positions from before
            // the deletion, matched against the displayed value through startIndex.
            List<int> deleteIndexs = InstanceBase<SourceLinkItemHelper>.Instance.GetDeleteIndexs(args);
            if (deleteIndexs == null || !deleteIndexs.Any())
            {
                return null;
            }

            // The parsed value is the displayed index. Values below startIndex do not count as
            // positions and are left alone.
            int indexValue = 0;
            if (!int.TryParse(indexParam.Value, out indexValue))
            {
                throw new ErrorCodeException(0x120001, "CalculateIndexValueSourceDataDelete ParseDataError!");
            }
            if (indexValue < startIndex)
            {
                return null;
            }
            // When endIndex is given, the value is left alone if endIndex is not above startIndex
            // or if the value lies beyond endIndex. With no endIndex there is no upper bound.
            if ((endIndex != null && endIndex > startIndex && startIndex >= endIndex) ||
                (endIndex != null && endIndex <= startIndex) ||
                (endIndex != null && indexValue > endIndex))
            {
                return null;
            }
            // Counts deleted positions p, with p + startIndex < indexValue, that lie in front of
            // the row's displayed index. Example: startIndex 1, indexValue 4 and deleted positions
            // 0 and 2 give displayed values 1 and 3, both below 4, so the count is 2 and the new value is
            // 2.
            int deleteCount = deleteIndexs.Count(p => p >= 0 && (p + startIndex) < indexValue);
            // No change is made when nothing was deleted in front of the row, or when the shifted
            // value would fall below startIndex.
            if (deleteCount <= 0 || (indexValue - deleteCount) < startIndex)
            {
                return null;
            }
            int changedIndex = indexValue - deleteCount;
            if (changedIndex < startIndex)
            {
                return null;
            }
            // The change args are built before SetRamValue, so they carry the old value of the
            // index parameter.
            RowValueChangedArgs changeArgs = new RowValueChangedArgs(targetRow, indexParam.Id, indexParam.Value, null, false);
            indexParam.SetRamValue(changedIndex.ToString(), false);
            return changeArgs;
        }

        /// <summary>
        /// Remaps the table index (MoveTable) or the row index (MoveRows) inside each target row's
        /// code for a single move from moveIndex to targetIndex. Codes from other blocks and codes
        /// that are not source data are untouched. Nothing happens when the move information cannot
        /// be read.
        /// </summary>
        private void AsynCodeAfterSourceDataMoved(BaseSourceArgs args, List<RowItemParam> targetRows)
        {
            if (UpdateSource.MoveRows != args.Source && UpdateSource.MoveTable != args.Source)
            {
                return;
            }
            int moveIndex = 0;
            int targetIndex = 0;
            // GetMoveInformation fills both indexes by reference, with the target index first and
            // the moved index second.
            if (!InstanceBase<SourceLinkItemHelper>.Instance.GetMoveInformation(args, ref targetIndex, ref moveIndex))
            {
                return;
            }
            int sourceBlockId = args.GetBlockId();
            foreach (RowItemParam targetRow in targetRows)
            {
                SourceRowItemParam sourceRow = targetRow as SourceRowItemParam;
                long? targetRowCode = sourceRow.SourceDataCode;
                if (!targetRowCode.HasValue || !InstanceBase<SourceDataCodeHelper>.Instance.IsSourceData(targetRowCode.Value))
                {
                    continue;
                }
                int? targetBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(targetRowCode.Value);
                if (targetBlockId != sourceBlockId)
                {
                    continue;
                }

                // A table move changes the table index in the code and keeps the row index. A row
                // move changes the row index and keeps the table index.
                if (UpdateSource.MoveTable == args.Source)
                {
                    int? targetTableIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(targetRowCode.Value);
                    if (targetTableIndex == null)
                    {
                        throw new ErrorCodeException(0x120011, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(1)!");
                    }
                    // This is a single-item move from moveIndex to targetIndex. The moved item
                    // takes the target slot, and the items between shift one step to close the
                    // gap. Example: moving 1 to 4 maps 1→4 and 2,3,4→1,2,3. Moving 4 to 1 maps 4→1
                    // and 1,2,3→2,3,4. Indices outside the range keep their value.
                    if (targetTableIndex == moveIndex)
                    {
                        targetTableIndex = targetIndex;
                    }
                    else if (targetTableIndex > moveIndex && targetTableIndex <= targetIndex)
                    {
                        targetTableIndex--;
                    }
                    else if (targetTableIndex < moveIndex && targetTableIndex >= targetIndex)
                    {
                        targetTableIndex++;
                    }
                    sourceRow.SourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.SetTableIndex(sourceRow.SourceDataCode.Value, 
                        targetTableIndex.Value);
                }
                else if (UpdateSource.MoveRows == args.Source)
                {
                    int? targetRowIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetRowIndex(targetRowCode.Value);
                    if (targetRowIndex == null)
                    {
                        throw new ErrorCodeException(0x120011, "AsynCodeAfterSourceDataDeleted SourceDataCodeError(2)!");
                    }
                    // Row codes use the same move remapping as table codes above. Example: moving
                    // row 0 to row 2 maps 0→2, 1→1... more exactly 1→0 and 2→1, while row 3 is
                    // unchanged.
                    if (targetRowIndex == moveIndex)
                    {
                        targetRowIndex = targetIndex;
                    }
                    else if (targetRowIndex > moveIndex && targetRowIndex <= targetIndex)
                    {
                        targetRowIndex--;
                    }
                    else if (targetRowIndex < moveIndex && targetRowIndex >= targetIndex)
                    {
                        targetRowIndex++;
                    }
                    sourceRow.SourceDataCode = InstanceBase<SourceDataCodeHelper>.Instance.SetRowIndex(sourceRow.SourceDataCode.Value,
                        targetRowIndex.Value);
                }
            }
        }

        /// <summary>
        /// Applies the move remapping to a target row's displayed index value. Args holding the old
        /// value are returned when the value changes, and null otherwise. A value that does not
        /// parse as an int throws, and values outside startIndex and endIndex are left alone.
        /// </summary>
        private BaseSourceArgs AsynIndexParamValueAfterSourceDataMoved(RowItemParam targetRow, int indexParamId, BaseSourceArgs args,
            int startIndex, int? endIndex = null)
        {
            ParamBase indexParam = targetRow.GetParamByParamId(indexParamId);
            if (indexParam == null)
            {
                throw new ErrorCodeException(0x120201, "CalculateIndexValueSourceDataMove NotFindData!");
            }

            // As in AsynCodeAfterSourceDataMoved, the move information is read from the args again
            // here. If it cannot be read, no index value changes.
            int moveIndex = 0;
            int targetIndex = 0;
            if (!InstanceBase<SourceLinkItemHelper>.Instance.GetMoveInformation(args, ref targetIndex, ref moveIndex))
            {
                return null;
            }

            // The value is parsed only after the move information has been read, so an unreadable
            // move returns before a bad value can throw.
            int indexValue = 0;
            if (!int.TryParse(indexParam.Value, out indexValue))
            {
                throw new ErrorCodeException(0x120001, "CalculateIndexValueSourceDataMove ParseDataError!");
            }
            if (indexValue < startIndex)
            {
                return null;
            }
            if ((endIndex != null && endIndex > startIndex && startIndex >= endIndex) ||
                (endIndex != null && endIndex <= startIndex) ||
                (endIndex != null && indexValue > endIndex))
            {
                return null;
            }
            // This is the same move remapping applied to a displayed index value, which is offset
            // by startIndex. Example: with startIndex 1, moving item 0 to 2 maps value 1→3 and
            // values 2,3→1,2.
            if (indexValue == (moveIndex + startIndex))
            {
                indexValue = targetIndex + startIndex;
            }
            else if (indexValue > (moveIndex + startIndex) && indexValue <= (targetIndex + startIndex))
            {
                indexValue--;
            }
            else if (indexValue < (moveIndex + startIndex) && indexValue >= (targetIndex + startIndex))
            {
                indexValue++;
            }
            else
            {
                // Values outside the moved range are unchanged, so no change event is produced for
                // them.
                return null;
            }

            // The args are created before the new value is written, so they hold the value from
            // before the move.
            RowValueChangedArgs changeArgs = new RowValueChangedArgs(targetRow, indexParam.Id, indexParam.Value, null, false);
            indexParam.SetRamValue(indexValue.ToString(), false);
            return changeArgs;
        }

        /// <summary>
        /// Turns a delete event into the set of source codes it removes: one table code per deleted
        /// table, or one row code per deleted row, built from the positions before the deletion.
        /// Example: BatchDeleteRowArgs for rows 1 and 3 of table 2 in a Table2d give the row codes
        /// for table 2 row 1 and table 2 row 3.
        /// </summary>
        private SortedSet<long> GetSourceDeletedDataCodes(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            SortedSet<long> deletedDataCodes = new SortedSet<long>();
            int sourceBlockId = args.GetBlockId();
            // Events from blocks that are not sources of this link give an empty set, not null.
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return deletedDataCodes;
            }

            // Only the four delete event types add codes. Any other event from a source block
            // returns the empty set.
            if (UpdateSource.DeleteTable == args.Source)
            {
                DeleteTableArgs deleteTableArgs = args as DeleteTableArgs;
                deletedDataCodes.Add(InstanceBase<SourceDataCodeHelper>.Instance.
                    GetSourceDataCode(deleteTableArgs.GetBlockId(), deleteTableArgs.DeletedIndex).Value);
            }
            else if (UpdateSource.DeleteTables == args.Source)
            {
                BatchDeleteTableArgs batchDeleteTableArgs = args as BatchDeleteTableArgs;
                foreach (int index in batchDeleteTableArgs.DeletedIndexs)
                {
                    deletedDataCodes.Add(InstanceBase<SourceDataCodeHelper>.Instance.
                        GetSourceDataCode(batchDeleteTableArgs.GetBlockId(), index).Value);
                }
            }
            else if (UpdateSource.DeleteRow == args.Source)
            {
                DeleteRowArgs deleteRowArgs = args as DeleteRowArgs;
                int blockId = deleteRowArgs.GetBlockId();
                // A null result from GetTable2d is taken to mean a Table source, which leaves
                // tableIndex null.
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId);
                int? tableIndex = null;
                // A null tableIndex is used for a Table source. For a Table2d, the code also holds
                // the index of the table the row came from.
                if (table2d != null)
                {
                    tableIndex = table2d.TableParams.IndexOf(deleteRowArgs.CurrentTable);
                }
                deletedDataCodes.Add(InstanceBase<SourceDataCodeHelper>.Instance.
                    GetSourceDataCode(blockId, tableIndex, deleteRowArgs.DeletedIndex).Value);
            }
            else if (UpdateSource.DeleteRows == args.Source)
            {
                BatchDeleteRowArgs batchDeleteRowArgs = args as BatchDeleteRowArgs;
                int blockId = batchDeleteRowArgs.GetBlockId();
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId);
                int? tableIndex = null;
                if (table2d != null)
                {
                    tableIndex = table2d.TableParams.IndexOf(batchDeleteRowArgs.CurrentTable);
                }
                // A SortedSet is used, so duplicate indexes in the args give one code each and the
                // codes come out in ascending order.
                foreach (int index in batchDeleteRowArgs.DeletedIndexs)
                {
                    deletedDataCodes.Add(InstanceBase<SourceDataCodeHelper>.Instance.
                        GetSourceDataCode(blockId, tableIndex, index).Value);
                }
            }
            return deletedDataCodes;
        }

        /// <summary>
        /// Collects target rows, in table and then row order, whose code belongs to the event's
        /// source block, optionally narrowed to those coded from one source table. Rows without a
        /// code are never collected.
        /// </summary>
        private List<RowItemParam> GetNeedAsynTargetRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // For row deletes and row moves inside a Table2d source, only target rows coded from
            // that one source table are affected. Table-level events take every row of the block.
            bool isSpecailTable = false;
            int selectTableIndex = 0;
            int sourceBlockId = args.GetBlockId();
            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
            // Narrowing to one table only happens for a Table2d source. Events from a Table source
            // take every target row coded from that block.
            if (BlockType.Table2d == blockType)
            {
                Table2dParam sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
                if (UpdateSource.DeleteRow == args.Source)
                {
                    selectTableIndex = sourceTable.TableParams.IndexOf((args as DeleteRowArgs).CurrentTable);
                    isSpecailTable = true;
                }
                else if (UpdateSource.DeleteRows == args.Source)
                {
                    selectTableIndex = sourceTable.TableParams.IndexOf((args as BatchDeleteRowArgs).CurrentTable);
                    isSpecailTable = true;
                }
                else if (UpdateSource.MoveRows == args.Source)
                {
                    selectTableIndex = sourceTable.TableParams.IndexOf((args as RowMoveArgs).Table);
                    isSpecailTable = true;
                }
            }

            // The rows gathered here are searched across the whole target block, not only the
            // target table named in the args.
            BlockType? targetBlockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(linkItem.BlockId.Value);
            List<RowItemParam> needAsynRows = new List<RowItemParam>();
            if (BlockType.Table == targetBlockType)
            {
                // For a Table target, the rows of its single table are scanned.
                TableParam targetTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, linkItem.BlockId.Value);
                for (int i = 0; i < targetTable.RowParams.Count; i++)
                {
                    long? targetRowCode = (targetTable.RowParams[i] as SourceRowItemParam).SourceDataCode;
                    if (targetRowCode == null)
                    {
                        continue;
                    }
                    int? targetBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(targetRowCode.Value);
                    if (targetBlockId != sourceBlockId)
                    {
                        continue;
                    }
                    // A code whose table index differs from the selected one, including a code
                    // with no table index, is skipped when narrowing is on.
                    if (isSpecailTable)
                    {
                        int? targetTableIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(targetRowCode.Value);
                        if (targetTableIndex != selectTableIndex)
                        {
                            continue;
                        }
                    }
                    needAsynRows.Add(targetTable.RowParams[i]);
                }
            }
            else if (BlockType.Table2d == targetBlockType)
            {
                Table2dParam targetTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, linkItem.BlockId.Value);
                for (int i = 0; i < targetTable2d.TableParams.Count; i++)
                {
                    if (i >= targetTable2d.TableParams.Count)
                    {
                        continue;
                    }
                    TableParam targetTable = targetTable2d.TableParams[i];
                    for (int j = 0; j < targetTable.RowParams.Count; j++)
                    {
                        long? targetRowCode = (targetTable.RowParams[j] as SourceRowItemParam).SourceDataCode;
                        if (targetRowCode == null)
                        {
                            continue;
                        }
                        int? targetBlockId = InstanceBase<SourceDataCodeHelper>.Instance.GetBlockId(targetRowCode.Value);
                        if (targetBlockId != sourceBlockId)
                        {
                            continue;
                        }
                        if (isSpecailTable)
                        {
                            int? targetTableIndex = InstanceBase<SourceDataCodeHelper>.Instance.GetTableIndex(targetRowCode.Value);
                            if (targetTableIndex != selectTableIndex)
                            {
                                continue;
                            }
                        }
                        needAsynRows.Add(targetTable.RowParams[j]);
                    }
                }
            }
            return needAsynRows;
        }
        #endregion
    }
}
