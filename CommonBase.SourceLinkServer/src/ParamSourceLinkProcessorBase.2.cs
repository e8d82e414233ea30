/*
 * Keeps a linked target parameter in step with its source data. The parameter's allowed value
 * range is rebuilt from source blocks, and its stored value is reset or re-indexed when source
 * tables and rows are added, deleted, moved or edited. InitData wraps target instances in
 * SourceParam and builds the first ranges. ApplyLink then runs a trigger-based filter pass and the
 * event handler chosen by LinkHander, and returns the change args of both. Handlers pick the
 * affected target instances, set each range via UpdataTargetParamRange, and let
 * AysnTargetParamValue decide whether to fall back to a default; state between calls lives on the
 * SourceParam wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using DBService.DBData;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// Apart from ParamId, the class keeps no changing fields. Everything it updates lives in the
    /// template passed to each call, mainly the target parameter instances it replaces with
    /// SourceParam wrappers. Every protected handler is virtual, so a derived class can replace the
    /// handling of one event kind and still use the shared range and value logic.
    /// </summary>
    internal class ParamSourceLinkProcessorBase
    {
        /// <summary>
        /// Raised when a target parameter's stored value is not an integer where a position is
        /// expected, or when a source orientate value is null.
        /// </summary>
        private const int ErrorDataParse = 1179649;
        /// <summary>
        /// Raised when an element the link needs cannot be found, such as a target instance, a
        /// table, a Table2d or a chosen source table. Also raised when a block is not one of the
        /// link's source blocks.
        /// </summary>
        private const int ErrorDataNotFind = 1180161;
        /// <summary>
        /// Raised when the orientate values and the map values read for the same link parameter
        /// differ in count, so they cannot be paired by position.
        /// </summary>
        private const int ErrorIndexOutRange = 1180169;

        public int ParamId { get; protected set; }

        /// <summary>
        /// 应用Link
        /// 注意: Table中有两个区域属性值时需要手动处理
        /// </summary>
        public List<BaseSourceArgs> ApplyLink(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // All three arguments are used without further checks below, so a null stops the call
            // before any template state is touched.
            if (template == null || linkItem == null || args == null)
            {
                throw new ArgumentNullException("ApplyLink Argument null!");
            }

            // Only links of the ParamLink kind are handled by this processor. Other kinds are reported
            // as configuration errors.
            if (InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem) != SourceLinkType.ParamLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "ApplyLink");
            }

            var processResults = new List<BaseSourceArgs>();
            // The filter pass runs first and its results come first in the returned list. It
            // rebuilds every target instance when the event came from a registered trigger, and
            // otherwise returns null.
            var filterResults = DataFilter(template, linkItem, args);
            if (filterResults != null && filterResults.Any())
            {
                processResults.AddRange(filterResults);
            }

            // The event handler runs whether or not the filter pass fired, so one event can yield
            // change args for the same target from both passes.
            var handerResults = LinkHander(template, linkItem, args);
            if (handerResults != null && handerResults.Any())
            {
                processResults.AddRange(handerResults);
            }

            // Never null: an event that concerns neither pass gives an empty list.
            return processResults;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public virtual void InitData(TemplateBase template, SourceLinkItem linkItem)
        {
            // Both arguments are dereferenced below, and linkItem.ParamId must also have a value,
            // since .Value is read on it.
            if (template == null || linkItem == null)
            {
                throw new ArgumentNullException("InitData Argument null!");
            }

            if (InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem) != SourceLinkType.ParamLink)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "InitData");
            }

            // Every stored instance is converted to SourceParam before the range pass, so the pass
            // finds wrappers on which it can record source block ids and the HadInit flag.
            SetAllTargetParamToSourceParam(template, linkItem.ParamId.Value);
            // With no source block and no source table, TargetParamIsOrientateInSource accepts
            // every instance, so each one gets a range. For a wrapper whose HadInit is still
            // false, AysnTargetParamValue only sets the flag and returns null, so this pass builds
            // ranges without reporting value changes. The returned list is discarded here.
            UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, null, null);
        }

        /// <summary>
        /// Link处理
        /// </summary>
        protected virtual List<BaseSourceArgs> LinkHander(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            //datamove 转 AddDataArgs 
            args = InstanceBase<SourceLinkItemHelper>.Instance.ConvertDataMoveArgs(args);
            // Starts empty, so an event kind not listed below returns an empty list instead of
            // null.
            var populatedArgs = new List<BaseSourceArgs>();
            // Single and batch variants of one operation share a handler, which tells them apart
            // again by args.Source. A handler returns null when the event does not touch this
            // link, and ApplyLink accepts that.
            switch (args.Source)
            {
                case UpdateSource.AddTable:
                    populatedArgs = AddTable(template, linkItem, args);
                    break;
                case UpdateSource.AddRow:
                case UpdateSource.BatchAddRow:
                    populatedArgs = AddRows(template, linkItem, args);
                    break;
                case UpdateSource.DeleteRow:
                case UpdateSource.BatchDeleteRow:
                    populatedArgs = DeleteRows(template, linkItem, args);
                    break;
                case UpdateSource.DeleteTable:
                case UpdateSource.BatchDeleteTable:
                    populatedArgs = DeleteTables(template, linkItem, args);
                    break;
                case UpdateSource.MoveTable:
                    populatedArgs = MoveTable(template, linkItem, args);
                    break;
                case UpdateSource.MoveRow:
                    populatedArgs = MoveRows(template, linkItem, args);
                    break;
                case UpdateSource.ValueChanged:
                case UpdateSource.RowValueChanged:
                    populatedArgs = ValueChanged(template, linkItem, args);
                    break;
                case UpdateSource.RowChanged:
                    populatedArgs = ChangeRow(template, linkItem, args);
                    break;

            }

            return populatedArgs;
        }

        /// <summary>
        /// 增加表处理
        /// </summary>
        protected virtual List<BaseSourceArgs> AddTable(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // Each handler rechecks the event kind, so a call with another kind, made through an
            // override or directly, returns null instead of casting the args to the wrong type.
            if (UpdateSource.AddTable != args.Source)
            {
                return null;
            }
            var addTableArgs = args as AddTableArgs;

            // Step one concerns the link's sources. If the table was added to a source block that
            // is oriented by whole tables, the ranges of every target instance fed by that block
            // are rebuilt. updateValue is false, so values stay as they are.
            var addSourceBlockItem = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == addTableArgs.CurrentTable2dParam.BlockID);
            if (addSourceBlockItem != null)
            {
                var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, addSourceBlockItem.BlockId);
                if (SourceOrientateDataType.Table == orientateType && orientateType.HasValue)
                {
                    UpdataAllTargetParamRangeOrientateInSource(template, linkItem, false, addTableArgs.GetBlockId(), null);
                }
            }

            // Step two concerns the target itself: a new table in the target parameter's own block
            // brings new target instances that need a range and a value.
            var linkParamBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
            if (!linkParamBlockId.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "AddTable");
            }

            // When the table was added to another block, no target instance is new, so the handler
            // stops with null after step one.
            if (linkParamBlockId != addTableArgs.CurrentTable2dParam.BlockID)
            {
                return null;
            }

            var populatedArgs = new List<BaseSourceArgs>();
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
            // A table-attached target has one instance per table, so only the new table's instance
            // is updated, and its change is returned as it is.
            if (ParamType.TableAttachParam == paramType)
            {
                var linkItemResult = UpdataTargetParamRange(template, linkItem, true, addTableArgs.AddTable);
                if (linkItemResult != null)
                {
                    populatedArgs.Add(linkItemResult);
                }
            }
            else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
            {
                // Row and virtual targets have one instance per row. Each row of the new table is
                // set up, and its change is wrapped as RowValueChangedArgs so that the row travels
                // with it.
                foreach (var p in addTableArgs.AddTable.RowParams)
                {
                    var linkItemResult = UpdataTargetParamRange(template, linkItem, true, addTableArgs.AddTable, p);
                    if (linkItemResult != null)
                    {
                        populatedArgs.Add(new RowValueChangedArgs(p,linkItemResult.CurrentParamBase.Id,linkItemResult.ChangedValue));
                    }
                }
            }

            return populatedArgs;
        }

        /// <summary>
        /// 增加Row处理
        /// </summary>
        protected virtual List<BaseSourceArgs> AddRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.AddRow != args.Source && UpdateSource.BatchAddRow != args.Source)
            {
                return null;
            }
            var sourceBlockId = args.GetBlockId();
            TableParam targetTable = null;
            var targetRows = new List<RowItemParam>();
            // A single add supplies the row directly; a batch add supplies only the table and a
            // count.
            if (UpdateSource.AddRow == args.Source)
            {
                var addRowArgs = args as AddRowArgs;
                targetTable = addRowArgs.CurrentTable;
                targetRows.Add(addRowArgs.CurrentRow);
            }
            else if (UpdateSource.BatchAddRow == args.Source)
            {
                var batchAddRowArgs = args as BatchAddRowArgs;
                targetTable = batchAddRowArgs.CurrentTable;
                // Batch-added rows are taken to be the last AddCount rows of the table. Example: 7
                // rows with AddCount 3 gives Skip(4), which yields the rows at positions 4, 5 and
                // 6.
                targetRows.AddRange(batchAddRowArgs.CurrentTable.RowParams.Skip(batchAddRowArgs.CurrentTable.RowParams.Count - batchAddRowArgs.AddCount));
            }


            // As in AddTable, a source block that gains rows first has its dependent ranges
            // rebuilt without touching values. Here the block must be oriented by Param, that is
            // by rows, and the rebuild is limited to targets fed by targetTable.
            var addSourceBlockItem = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (addSourceBlockItem != null)
            {
                var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, addSourceBlockItem.BlockId);
                if (SourceOrientateDataType.Param == orientateType && orientateType.HasValue)
                {
                    UpdataAllTargetParamRangeOrientateInSource(template, linkItem, false, sourceBlockId, targetTable);
                }
            }

            //插入Row到目标

            var linkParamBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
            if (!linkParamBlockId.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "AddRows");
            }

            // Only rows added to the target parameter's own block hold new target instances.
            if (linkParamBlockId != sourceBlockId)
            {
                return null;
            }

            var populatedArgs = new List<BaseSourceArgs>();
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
            // Block and table-attached targets have no per-row instance, so there is nothing to
            // set up, and an empty list, not null, is returned.
            if (ParamType.RowParam != paramType && ParamType.VirtualParam != paramType)
            {
                return populatedArgs;
            }

            // Each new row's target instance gets its range and, through AysnTargetParamValue, a
            // value when needed. Results are wrapped with their row.
            foreach (var p in targetRows)
            {
                var linkItemResult = UpdataTargetParamRange(template, linkItem, true, targetTable, p);
                if (linkItemResult != null)
                {
                    populatedArgs.Add(new RowValueChangedArgs(p, linkItemResult.CurrentParamBase.Id, linkItemResult.ChangedValue));
                }
            }

            return populatedArgs;
        }

        /// <summary>
        /// 删除Table处理
        /// </summary>
        protected virtual List<BaseSourceArgs> DeleteTables(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.DeleteTable != args.Source && UpdateSource.BatchDeleteTable != args.Source)
            {
                return null;
            }
            // A deletion only matters when the table came from a source block of this link that is
            // oriented by whole tables. In every other case null is returned.
            var sourceBlockId = args.GetBlockId();
            var sourceBlockItem = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlockItem == null)
            {
                return null;
            }

            //删除Table数据
            var sourceOrientateDataType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!sourceOrientateDataType.HasValue || SourceOrientateDataType.Table != sourceOrientateDataType.Value)
            {
                return null;
            }

            var populatedArgs = new List<BaseSourceArgs>();
            // The table orientate item that lists this block tells how target values refer to
            // source tables. These lookups expect such an item to exist once the block has passed
            // the checks above.
            var tableOrient = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            var blockOrientateItem = tableOrient.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            // With OrientateType.Param, a target value is read as a position: the table's index
            // plus blockOrientateItem.StartIndex. Only in that case do deleted indexes need
            // remapping in stored values.
            if (OrientateType.Param == blockOrientateItem.OrientateType)
            {
                // A single delete gives one index and a batch delete gives the full list. All of
                // them are taken as positions before the delete.
                var deleteIndexs = new List<int>();
                if (UpdateSource.DeleteTable == args.Source)
                {
                    var deleteTableArgs = args as DeleteTableArgs;
                    deleteIndexs.Add(deleteTableArgs.DeletedIndex);
                }
                else if (UpdateSource.BatchDeleteTable == args.Source)
                {
                    var batchDeleteTableArgs = args as BatchDeleteTableArgs;
                    deleteIndexs.AddRange(batchDeleteTableArgs.DeletedIndexs);
                }

                // Indexes are remapped before ranges are rebuilt, so the rebuild checks the
                // remapped values against the new range. The rebuild uses updateValue true and no
                // sourceTable, so it covers every target instance fed by this block. Its change
                // args follow those of the remap.
                populatedArgs.AddRange(DeleteSourceDatas(template, linkItem, sourceBlockId, null, blockOrientateItem.StartIndex, deleteIndexs));
            }

            //计算Link参数位置
            populatedArgs.AddRange(UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, sourceBlockId, null));
            return populatedArgs;
        }

        /// <summary>
        /// 移动Table处理
        /// </summary>
        protected virtual List<BaseSourceArgs> MoveTable(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.MoveTable != args.Source)
            {
                return null;
            }
            // Moving a table only matters for a source block of this link that is oriented by
            // whole tables.
            var sourceBlockId = args.GetBlockId();
            var sourceBlockItem = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlockItem == null)
            {
                return null;
            }

            var sourceOrientateDataType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!sourceOrientateDataType.HasValue || SourceOrientateDataType.Table != sourceOrientateDataType.Value)
            {
                return null;
            }

            //移动Table的数据
            var tableOrient = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            var blockOrientateItem = tableOrient.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);

            // Ranges are rebuilt first with updateValue false, so no value is reset to a default.
            // The position remap below then rewrites values. Only the rebuild's args are returned;
            // the remap reports none.
            var populatedArgs = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, false, sourceBlockId, null);

            var moveTableArgs = args as TableMoveArgs;
            // index is the moved table's position after the move, found in the table list, and
            // PreviousIndex is its position before the move. MoveSourceDatas turns both into
            // stored values by adding StartIndex.
            var index = moveTableArgs.Table2d.TableParams.IndexOf(moveTableArgs.MovedTable);
            var previousIndex = moveTableArgs.PreviousIndex;
            if (OrientateType.Param == blockOrientateItem.OrientateType)
            {
                MoveSourceDatas(template, linkItem, sourceBlockId, null, blockOrientateItem.StartIndex, previousIndex, index);
            }

            return populatedArgs;
        }

        /// <summary>
        /// 删除Row处理
        /// </summary>
        protected virtual List<BaseSourceArgs> DeleteRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.DeleteRow != args.Source && UpdateSource.BatchDeleteRow != args.Source)
            {
                return null;
            }
            // Row deletion mirrors DeleteTables, but for a source block oriented by Param (rows),
            // and it uses the row orientate items.
            var sourceBlockId = args.GetBlockId();
            var sourceBlockItem = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlockItem == null)
            {
                return null;
            }

            //删除Row数据
            var sourceOrientateDataType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!sourceOrientateDataType.HasValue || SourceOrientateDataType.Param != sourceOrientateDataType.Value)
            {
                return null;
            }

            // sourceTable is the table the rows were removed from. Passing it narrows both the
            // remap and the range rebuild to target instances whose source is that table.
            TableParam sourceTable = null;
            var deleteIndexs = new List<int>();
            if (UpdateSource.DeleteRow == args.Source)
            {
                var deleteRowArgs = args as DeleteRowArgs;
                deleteIndexs.Add(deleteRowArgs.DeletedIndex);
                sourceTable = deleteRowArgs.CurrentTable;
            }
            else if (UpdateSource.BatchDeleteRow == args.Source)
            {
                var batchDeleteRowArgs = args as BatchDeleteRowArgs;
                deleteIndexs.AddRange(batchDeleteRowArgs.DeletedIndexs);
                sourceTable = batchDeleteRowArgs.CurrentTable;
            }

            var populatedArgs = new List<BaseSourceArgs>();
            // A row orientate item listing this block is expected to exist once the checks above
            // have passed.
            var rowOrient = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            var blockOrientateItem = rowOrient.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (OrientateType.Param == blockOrientateItem.OrientateType)
            {
                // Targets that point at a deleted row take their default, and those that point
                // past it shift down. The range rebuild then runs with value updates for the same
                // table.
                populatedArgs.AddRange(DeleteSourceDatas(template, linkItem, sourceBlockId, sourceTable, blockOrientateItem.StartIndex, deleteIndexs));
            }

            //计算Link参数位置
            populatedArgs.AddRange(UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, sourceBlockId, sourceTable));
            return populatedArgs;
        }

        /// <summary>
        /// 移动Record处理
        /// </summary>
        protected virtual List<BaseSourceArgs> MoveRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.MoveRow != args.Source)
            {
                return null;
            }
            // Row moves mirror MoveTable, but for blocks oriented by rows.
            var sourceBlockId = args.GetBlockId();
            var sourceBlockItem = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (sourceBlockItem == null)
            {
                return null;
            }

            var sourceOrientateDataType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!sourceOrientateDataType.HasValue || SourceOrientateDataType.Param != sourceOrientateDataType.Value)
            {
                return null;
            }

            //移动Row的数据
            var rowOrient = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            var blockOrientateItem = rowOrient.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);

            var moveRowArgs = args as RowMoveArgs;
            // Ranges for targets fed by the row's table are rebuilt without value updates before
            // positions are remapped. Only the rebuild's args are returned.
            var populatedArgs = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, false, sourceBlockId, moveRowArgs.Table);
            // The new position comes from IndexOf on the table's rows after the move;
            // PreviousIndex is the position before it.
            var index = moveRowArgs.Table.RowParams.IndexOf(moveRowArgs.MovedRow);
            var previousIndex = moveRowArgs.PreviousIndex;
            if (OrientateType.Param == blockOrientateItem.OrientateType)
            {
                MoveSourceDatas(template, linkItem, sourceBlockId, moveRowArgs.Table, blockOrientateItem.StartIndex, previousIndex, index);
            }

            return populatedArgs;
        }

        /// <summary>
        /// 修改Row处理
        /// </summary>
        protected virtual List<BaseSourceArgs> ChangeRow(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.RowChanged != args.Source)
            {
                return null;
            }
            // A row edit only matters for a source block of this link that is oriented by rows.
            var rowChangeArgs = args as RowChangedArgs;
            var sourceBlockId = rowChangeArgs.GetBlockId();
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                return null;
            }

            var sourceOrientateDataType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
            if (!sourceOrientateDataType.HasValue || SourceOrientateDataType.Param != sourceOrientateDataType.Value)
            {
                return null;
            }

            //计算Link参数位置
            var rowOrient = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            var blockOrientateItem = rowOrient.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            // Ranges for targets fed by the edited row's table are rebuilt with value updates
            // before any retargeting below.
            var populatedArgs = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, sourceBlockId, rowChangeArgs.CurrentTable);

            // When target values are not positions (an OrientateType other than Param), the edit
            // only affects ranges.
            if (OrientateType.Param != blockOrientateItem.OrientateType)
            {
                return populatedArgs;
            }


            //修改Param的数据
            var dataChangeTable = new RowCollection(rowChangeArgs.CurrentTable);
            // A two-row collection, with the row before the edit first and the row after it
            // second, lets the orientate item read the link parameter's orientate value from both.
            // The list it returns is indexed in that order.
            dataChangeTable.Rows.Add(rowChangeArgs.SourceRow);
            dataChangeTable.Rows.Add(rowChangeArgs.CurrentRow);
            var linkParams = rowOrient.GetAllOrientateParamValues(dataChangeTable).FirstOrDefault(p => p.Key == linkItem.ParamId).Value;
            // Index 0 holds the orientate value before the edit, and index 1 holds the value after
            // it.
            var previousParamValue = linkParams[0];
            var currentParamValue = linkParams[1];
            var needUpdataParams = GetAllTargetParamsOrientateInSource(template, linkItem, sourceBlockId, rowChangeArgs.CurrentTable);
            // Every target instance whose value equals the old orientate value is moved to the new
            // one. Example: the row's value changes from "3" to "7", so each target holding "3"
            // becomes "7", and one holding "4" is left alone. These writes are not added to the
            // returned args.
            foreach (var p in needUpdataParams)
            {
                var paramValue = 0;
                // The parse only requires each target value to be an integer; the comparison below
                // is done on the strings.
                if (!int.TryParse(p.Value, out paramValue))
                {
                    throw new ErrorCodeException(ErrorDataParse,
                        "ChangeRow ParseDataError! Target Param ID : " + p.Id);
                }
                if (p.Value == previousParamValue)
                {
                    p.SetRamValue(currentParamValue, false);
                }
            }

            return populatedArgs;
        }

        /// <summary>
        /// 修改参数处理
        /// </summary>
        protected virtual List<BaseSourceArgs> ValueChanged(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            if (UpdateSource.ValueChanged != args.Source && UpdateSource.RowValueChanged != args.Source)
            {
                return null;
            }

            // A change to a table-attached parameter inside a source block is handled entirely by
            // SourceTableAttachParamValueChanged and returns here. Any other change falls through.
            if (UpdateSource.ValueChanged == args.Source)
            {
                var valueChangedArgs = args as ValueChangedArgs;
                var sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
                var changedParamType = InstanceBase<ParamHelper>.Instance.GetParamType(valueChangedArgs.CurrentParamBase.Id);
                if (linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
                {
                    //Table区域属性联动
                    if (ParamType.TableAttachParam == changedParamType)
                    {
                        return SourceTableAttachParamValueChanged(template, linkItem, valueChangedArgs);
                    }
                }
            }


            // Both event kinds carry the changed parameter in CurrentParamBase, which is read
            // through the matching concrete type.
            var changeParamId = 0;
            if (UpdateSource.ValueChanged == args.Source)
            {
                changeParamId = (args as ValueChangedArgs).CurrentParamBase.Id;
            }
            else
            {
                changeParamId = (args as RowValueChangedArgs).CurrentParamBase.Id;
            }
            List<BaseSourceArgs> populatedResult = null;
            // Only a parameter used for orientation, by the block orientate or by any table
            // orientate item, can move where targets look. Any other change returns null.
            if ((linkItem.BlockOrientate != null && linkItem.BlockOrientate.GetOrientateParamIds().Contains(changeParamId)) ||
                (linkItem.TableOrientateItems != null &&
                 linkItem.TableOrientateItems.Exists(p => p.GetOrientateParamIds().Contains(changeParamId))))
            {
                // Block-level and table-level changes go to TargetOrientateParamValueChanged, and
                // changes inside a row go to TargetOrientateRowParamValueChanged.
                if (UpdateSource.ValueChanged == args.Source)
                {
                    populatedResult = TargetOrientateParamValueChanged(template, linkItem, args as ValueChangedArgs);
                }
                else
                {
                    populatedResult = TargetOrientateRowParamValueChanged(template, linkItem, args as RowValueChangedArgs);
                }
            }
            return populatedResult;
        }

        /// <summary>
        /// 根据数据范围更新目标参数
        /// </summary>
        protected virtual ValueChangedArgs UpdataTargetParamRange(TemplateBase template, SourceLinkItem linkItem, bool updateValue, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            //获取参数DataRange
            var dataRange = GetTargetParamValueRangeFromSource(template, linkItem, targetTable, targetRow);
            // The instance ParamLinkItemHelper locates depends on which of targetTable and
            // targetRow are given. A block parameter needs neither, an attached one needs the
            // table, and a row or virtual one needs the table and the row.
            var paramTarget = InstanceBase<ParamLinkItemHelper>.Instance.GetTargetParam(template, linkItem, targetTable, targetRow);
            if (paramTarget == null)
            {
                throw new ErrorCodeException(ErrorDataNotFind, "UpdataTargetParamRange NotFindData! target Param ID : " + linkItem.ParamId);
            }
            // The range is written to the instance as found; any conversion to SourceParam happens
            // later, in AysnTargetParamValue.
            paramTarget.SetRange(dataRange, true);

            // With updateValue false, only the range changes and no change args are produced.
            if (!updateValue)
            {
                return null;
            }
            // AysnTargetParamValue returns null when the current value may stay, or returns the
            // args of a reset to the default.
            return AysnTargetParamValue(template, linkItem, paramTarget, targetTable, targetRow);
        }
        #region 过滤

        /// <summary>
        /// 区域过滤
        /// </summary>
        private List<BaseSourceArgs> DataFilter(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // The two checks are alternatives. A match on either a data-extend trigger or a
            // source-filter trigger rebuilds every target instance with value updates.
            if (!IsTriggerExtendFilterWhenDataChanged(linkItem, args))
            {
                if (!IsTriggerSourceFilterWhenDataChanged(linkItem, args))
                {
                    return null;
                }
            }

            return UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, null, null);
        }

        /// <summary>
        /// 判断是否是DataExtend中注册的Trigger产生的Changed
        /// </summary>
        private bool IsTriggerExtendFilterWhenDataChanged(SourceLinkItem linkItem, BaseSourceArgs args)
        {
            // A link without data-extend items has no triggers to match.
            if (linkItem.DataExtendItems == null)
            {
                return false;
            }

            var currentTrigger = InstanceBase<LinkHelper>.Instance.GetTrigger(args);
            if (currentTrigger == null)
            {
                return false;
            }

            // Triggers are matched by GetUniqueId rather than by object, so an equal trigger held
            // elsewhere still counts.
            var dataExtendTriggers = linkItem.DataExtendItems.SelectMany(p => p.GetTriggers()).ToList();
            if (!dataExtendTriggers.Exists(p => p.GetUniqueId() == currentTrigger.GetUniqueId()))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 判断是否是Filter中注册的Trigger产生的Changed
        /// </summary>
        private bool IsTriggerSourceFilterWhenDataChanged(SourceLinkItem linkItem, BaseSourceArgs args)
        {
            var currentTrigger = InstanceBase<LinkHelper>.Instance.GetTrigger(args);
            if (currentTrigger == null)
            {
                return false;
            }

            // Collects the triggers of every filter item of every source block; source blocks
            // without filter items add none.
            var sourceFilterTriggers = new List<TriggerBase>();
            foreach (var sourceBlcok in linkItem.SourceBlocks)
            {
                if (sourceBlcok.FilterItems != null)
                {
                    sourceFilterTriggers.AddRange(sourceBlcok.FilterItems.SelectMany(q => q.GetTriggers()));
                }
            }

            if (sourceFilterTriggers.Exists(p => p.GetUniqueId() == currentTrigger.GetUniqueId()))
            {
                return true;
            }

            //首行属性会更改表的每一行,只监听表格中第一行属性
            if (UpdateSource.RowChanged == args.Source)
            {
                // For a row edit, a table-property trigger also counts when it belongs to a block
                // other than the edited one and its parameter is a row or virtual parameter. The
                // first such trigger returns true. Triggers of other kinds, or on the edited
                // block, are passed over.
                var blockId = args.GetBlockId();
                foreach (var p in sourceFilterTriggers)
                {
                    if (TriggerType.TableParamProperty == p.TriggerType)
                    {
                        var tablePropertyTrigger = p as TableParamPropertyTrigger;
                        if (tablePropertyTrigger.BlockId != blockId)
                        {
                            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(tablePropertyTrigger.ParamId);
                            if (ParamType.RowParam != paramType && ParamType.VirtualParam != paramType)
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
        #endregion

        #region 链接数据源参数

        /// <summary>
        /// 将目标参数设置为数据源ParamBase
        /// </summary>
        private void SetAllTargetParamToSourceParam(TemplateBase template, int paramId)
        {
            if (template == null)
            {
                return;
            }

            // Looks through every product file of every param store and keeps the files that
            // contain the target parameter's block. Each of those files is then converted in full.
            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
            var sourceFiles = template.ParamStores.SelectMany(p => p.ProductFiles);
            sourceFiles = sourceFiles.Where(p => p.GetBlocks().Exists(q => q.Id == blockId));
            foreach (var sourceFile in sourceFiles)
            {
                SetFileParamToSourceParam(sourceFile, paramId);
            }
        }

        /// <summary>
        /// 将Prototype文件内指定参数设置为ParamBase
        /// </summary>
        private void SetFileParamToSourceParam(ProductFile file, int paramId)
        {
            if (file == null)
            {
                return;
            }

            // The parameter's type decides where its instances live. Block parameters are in the
            // file's param list, attached ones in each table's AttachedData, and row ones in the
            // data templates and rows. Other types are left as they are.
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
            if (ParamType.BlockParam == paramType)
            {
                SetCommonParamToSourceParam(file, paramId);
            }
            else if (ParamType.TableAttachParam == paramType)
            {
                SetTableAttachParamToSourceParam(file, paramId);
            }
            else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
            {
                SetRowParamToSourceParam(file, paramId);
            }
        }

        /// <summary>
        /// 将指定参数设置为ParamBase
        /// </summary>
        private void SetCommonParamToSourceParam(ProductFile file, int paramId)
        {
            // Replaces every matching entry in place and skips those already wrapped, so running
            // the conversion twice never wraps a wrapper.
            for (int i = 0; i < file.Params.Count; i++)
            {
                if (file.Params[i].Id == paramId && !(file.Params[i] is SourceParam))
                {
                    file.Params[i] = new SourceParam(file.Params[i]);
                }
            }
        }

        /// <summary>
        /// 将指定参数设置为ParamBase
        /// </summary>
        private void SetTableAttachParamToSourceParam(ProductFile file, int paramId)
        {
            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
            if (!blockId.HasValue)
            {
                return;
            }

            // Gathers every table of the block: the tables of the file's Table2D when it belongs
            // to the block, plus standalone tables of the same block.
            var tables = new List<TableParam>();
            if (file.Table2D != null)
            {
                if (file.Table2D.BlockID == blockId)
                {
                    //Attach
                    var paramBase = file.Table2D.DataTemplate.GetParamByParamId(paramId);
                    // The Table2D's data template also carries the attached parameter, so it is
                    // converted in place at its own position.
                    if (paramBase != null && !(paramBase is SourceParam))
                    {
                        var index = file.Table2D.DataTemplate.GetParamList().IndexOf(paramBase);
                        file.Table2D.DataTemplate.GetParamList()[index] = new SourceParam(paramBase);
                    }

                    if (file.Table2D.TableParams != null)
                    {
                        tables.AddRange(file.Table2D.TableParams);
                    }
                }
            }

            if (file.Tables != null)
            {
                tables.AddRange(file.Tables.Where(p => p.BlockID == blockId));
            }

            foreach (var p1 in tables)
            {
                var attachedData = p1.AttachedData;
                // FindIndex gives -1 when the table has no such attached parameter, and the range
                // check turns that into a skip.
                var index = attachedData.FindIndex(p => p.Id == paramId);
                if (index >= 0 && index < p1.AttachedData.Count)
                {
                    var paramBase = p1.AttachedData[index];
                    if (!(paramBase is SourceParam))
                    {
                        p1.AttachedData[index] = new SourceParam(paramBase);
                    }
                }
            }
        }

        /// <summary>
        /// 将指定参数设置为ParamBase
        /// </summary>
        private void SetRowParamToSourceParam(ProductFile file, int paramId)
        {
            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
            if (!blockId.HasValue)
            {
                return;
            }

            // Gathers the block's tables the same way as for attached parameters.
            var tables = new List<TableParam>();
            if (file.Table2D != null)
            {
                if (file.Table2D.BlockID == blockId)
                {
                    //DataTemplate
                    var paramBase = file.Table2D.DataTemplate.GetParamByParamId(paramId);
                    if (paramBase != null && !(paramBase is SourceParam))
                    {
                        var index = file.Table2D.DataTemplate.GetParamList().IndexOf(paramBase);
                        // A virtual parameter is found in the template's virtual list, not in its
                        // param list, and is left unconverted, as the tables below leave it.
                        if (-1 != index)
                        {
                            file.Table2D.DataTemplate.GetParamList()[index] = new SourceParam(paramBase);
                        }
                    }

                    if (file.Table2D.TableParams != null)
                    {
                        tables.AddRange(file.Table2D.TableParams);
                    }
                }
            }
            if (file.Tables != null)
            {
                tables.AddRange(file.Tables.Where(p => p.BlockID == blockId));
            }

            // Inside each table, only row parameters are converted; a virtual parameter found in a
            // table's data template is left as it is.
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
            foreach (var p1 in tables)
            {
                var paramBase = p1.DataTemplate.GetParamByParamId(paramId);
                if (paramBase != null)
                {
                    if (ParamType.RowParam == paramType)
                    {
                        //DataTemplate
                        var index = p1.DataTemplate.GetParamList().IndexOf(paramBase);
                        // Each data row is converted at the index the parameter has in the data
                        // template. This requires every row's param list to have the same layout
                        // as the template's.
                        if (!(paramBase is SourceParam))
                        {
                            p1.DataTemplate.GetParamList()[index] = new SourceParam(paramBase);
                        }

                        //Datas
                        foreach (var p3 in p1.RowParams)
                        {
                            paramBase = p3.GetParamList()[index];
                            if (!(paramBase is SourceParam))
                            {
                                p3.GetParamList()[index] = new SourceParam(paramBase);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将指定目标参数设置为SourceParam
        /// </summary>
        private SourceParam SetTargetParamToSourceParam(TemplateBase template, ParamBase targetParam, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // Unlike the file-wide conversions above, this wraps a single instance, picked out by
            // both Id and UniqueId. It returns the wrapper so the caller can keep using it.
            if (template == null)
            {
                return null;
            }
            // An instance that is already converted is returned unchanged.
            if (targetParam is SourceParam)
            {
                return targetParam as SourceParam;
            }

            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(targetParam.Id);
            if (ParamType.BlockParam == paramType)
            {
                var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(targetParam.Id);
                var sourceFiles = template.ParamStores.SelectMany(p => p.ProductFiles);
                // Block parameters are looked for only in Common-type files that contain the
                // block. The first file that holds the exact instance wins.
                sourceFiles = sourceFiles.Where(p => p.GetFileType() == ProductFileType.Common && p.GetBlocks().Exists(q => q.Id == blockId));
                foreach (var sourceFile in sourceFiles)
                {
                    var param = SetCommonParamToSourceParam(sourceFile, targetParam);
                    if (param != null)
                    {
                        return param;
                    }
                }
            }
            else if (ParamType.TableAttachParam == paramType)
            {
                // Attached and row instances cannot be found without their table or row, so a
                // missing table or row raises an error.
                if (targetTable == null)
                {
                    throw new ErrorCodeException(ErrorDataNotFind, "SetParamToSourceParam NotFindData!");
                }
                return SetTableAttachParamToSourceParam(targetTable, targetParam);
            }
            else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
            {
                if (targetRow == null)
                {
                    throw new ErrorCodeException(ErrorDataNotFind, "SetParamToSourceParam NotFindData!");
                }
                return SetRowParamToSourceParam(targetRow, targetParam);
            }
            // Any other parameter type is not converted and gives null.
            return null;
        }

        /// <summary>
        /// 将指定参数设置为ParamBase
        /// </summary>
        private SourceParam SetCommonParamToSourceParam(ProductFile file, ParamBase targetParam)
        {
            SourceParam newParam = null;
            for (int i = 0; i < file.Params.Count; i++)
            {
                var param = file.Params[i];
                // Matching the Id alone is not enough, because several files may hold a parameter
                // with the same Id; the UniqueId picks out the exact instance.
                if (file.Params[i].Id == targetParam.Id && param.UniqueId == targetParam.UniqueId)
                {
                    newParam = new SourceParam(file.Params[i]);
                    file.Params[i] = newParam;
                    break;
                }
            }

            return newParam;
        }

        /// <summary>
        /// 将指定参数设置为ParamBase
        /// </summary>
        private SourceParam SetTableAttachParamToSourceParam(TableParam targetTable, ParamBase targetParam)
        {
            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(targetParam.Id);
            if (!blockId.HasValue)
            {
                return null;
            }

            if (targetTable.BlockID != blockId)
            {
                return null;
            }

            var attachedData = targetTable.AttachedData;
            var index = attachedData.FindIndex(p => p.Id == targetParam.Id);
            // A -1 from FindIndex fails the range check, and null is returned.
            if (index < 0 || index >= targetTable.AttachedData.Count)
            {
                return null;
            }

            var paramBase = targetTable.AttachedData[index];
            // Only the first attached entry with this Id is checked. If it is not the exact
            // instance, null is returned.
            if (paramBase.UniqueId != targetParam.UniqueId)
            {
                return null;
            }

            // The caller has already ruled out an existing SourceParam, so the entry is wrapped
            // without a further check.
            var newParam = new SourceParam(paramBase);
            targetTable.AttachedData[index] = newParam;

            return newParam;
        }

        /// <summary>
        /// 将指定参数设置为ParamBase
        /// </summary>
        private SourceParam SetRowParamToSourceParam(RowItemParam targetRow, ParamBase targetParam)
        {
            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(targetParam.Id);
            if (!blockId.HasValue)
            {
                return null;
            }

            if (targetRow.BlockID != blockId)
            {
                return null;
            }

            var paramBase = targetRow.GetParamByParamId(targetParam.Id);
            if (paramBase == null)
            {
                return null;
            }

            if (paramBase.UniqueId != targetParam.UniqueId)
            {
                return null;
            }

            // When the parameter is not in the row's param list, its position is looked up in the
            // virtual param list instead.
            var index = targetRow.GetParamList().IndexOf(paramBase);
            var newParam = new SourceParam(paramBase);

            if (-1 == index)
            {
                index = targetRow.GetVirtualParamList().OfType<ParamBase>().ToList().IndexOf(paramBase);
                targetRow.GetVirtualParamList().OfType<ParamBase>().ToList()[index] = newParam;
            }
            else
            {
                targetRow.GetParamList()[index] = newParam;
            }

            return newParam;
        }

        #endregion

        #region 链接目标参数计算

        /// <summary>
        /// 根据数据源数据范围更新目标针对于数据源的偏移量参数
        /// </summary>
        private List<BaseSourceArgs> UpdataAllTargetParamRangeOrientateInSource(TemplateBase template, SourceLinkItem linkItem, bool updateValue, int? sourceBlockId, TableParam sourceTable)
        {
            // Dispatches on the target parameter's type, because the type decides how many
            // instances exist. A block parameter has one, an attached one has one per table, and a
            // row or virtual one has one per row.
            var populatedArgs = new List<BaseSourceArgs>();

            //取参数DataRange
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
            if (ParamType.BlockParam == paramType)
            {
                // The block-level instance is rebuilt only when it draws on the given source. When
                // neither sourceBlockId nor sourceTable is given, it always is.
                if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable))
                {
                    var populatedArg = UpdataTargetParamRange(template, linkItem, updateValue);
                    if (populatedArg != null)
                    {
                        populatedArgs.Add(populatedArg);
                    }
                }
            }
            else if (ParamType.TableAttachParam == paramType)
            {
                populatedArgs.AddRange(UpdataAttachTargetParamRange(template, linkItem, updateValue, sourceBlockId, sourceTable));
            }
            else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
            {
                populatedArgs.AddRange(UpdataRowTargetParamRange(template, linkItem, updateValue, sourceBlockId, sourceTable));
            }
            return populatedArgs;
        }

        /// <summary>
        /// 更新Table属性参数
        /// </summary>
        /// <param name="sourceTable">表格数据区域属性最终更新的表格</param>
        private List<ValueChangedArgs> UpdataAttachTargetParamRange(TemplateBase template, SourceLinkItem linkItem, bool updateValue, int? sourceBlockId, TableParam sourceTable)
        {
            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
            if (!blockId.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataAttachTargetParamRange");
            }

            // Attached targets live in the tables of their block's Table2d, which must exist.
            var table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
            if (table2d == null)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataAttachTargetParamRange");
            }

            var populatedArgs = new List<ValueChangedArgs>();
            // Each table's instance is checked separately, since each one may draw on a different
            // source table.
            foreach (var p in table2d.TableParams)
            {
                if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable, p))
                {
                    var populatedArg = UpdataTargetParamRange(template, linkItem, updateValue, p);
                    if (populatedArg != null)
                    {
                        populatedArgs.Add(populatedArg);
                    }
                }
            }
            return populatedArgs;
        }

        /// <summary>
        /// 更新Row属性参数
        /// </summary>
        /// <param name="sourceTable">表格数据区域属性最终更新的表格</param>
        private List<BaseSourceArgs> UpdataRowTargetParamRange(TemplateBase template, SourceLinkItem linkItem, bool updateValue, int? sourceBlockId, TableParam sourceTable)
        {
            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
            if (!blockId.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataRowTargetParamRange");
            }

            var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(blockId.Value);
            if (!blockType.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataRowTargetParamRange");
            }

            var tables = new List<TableParam>();
            // A Common block holds one table, and a Param1D block holds a Table2d with many. Any
            // other block type leaves the list empty, and nothing is updated.
            if (blockType == BlockType.Common)
            {
                var table = InstanceBase<TemplateHelper>.Instance.GetTable(template, blockId.Value);
                if (table == null)
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataRowTargetParamRange");
                }
                tables.Add(table);
            }
            else if (blockType == BlockType.Param1D)
            {
                var table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
                if (table2d == null)
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataRowTargetParamRange");
                }
                tables.AddRange(table2d.TableParams);
            }

            var populatedArgs = new List<BaseSourceArgs>();
            foreach (var p in tables)
            {
                // The data template is added after the rows, so its instance of the target also
                // gets a range and, when needed, a value. Its change is reported with the template
                // as the row.
                var allRows = new List<RowItemParam>(p.RowParams);
                allRows.Add(p.DataTemplate);
                foreach (var q in allRows)
                {
                    if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable, p, q))
                    {
                        var valueChangedArgs = UpdataTargetParamRange(template, linkItem, updateValue, p, q);
                        if (valueChangedArgs != null)
                        {
                            // Each change is rewrapped with its row, so the caller knows which row
                            // the value belongs to.
                            populatedArgs.Add(new RowValueChangedArgs(q, valueChangedArgs.CurrentParamBase.Id, valueChangedArgs.ChangedValue));
                        }
                    }
                }
            }
            return populatedArgs;
        }

        /// <summary>
        /// 获取目标参数值范围Dictionary
        /// </summary>
        private Dictionary<string, string> GetTargetParamValueRangeFromSource(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // Collects RAM-to-UI value maps in order: data-extend items first, then one map per
            // source block.
            var extendRamUiValues = new List<Dictionary<string, string>>();
            //扩展出来的选项，优先级最高
            if (linkItem.DataExtendItems != null)
            {
                foreach (var p in linkItem.DataExtendItems)
                {
                    var collection = p.GetExtendDatas(template, true, targetTable, targetRow);
                    // Each extend item must yield a RAM/UI collection; otherwise the link is
                    // reported as misconfigured.
                    if (collection == null || CollectionDataType.RamUiValue != collection.DataType)
                    {
                        InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromSource");
                    }
                    extendRamUiValues.Add((collection as RamUiValueCollection).Values);
                }
            }

            //获取数据来源定位
            var sourceBlockIds = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceBlockIds(template, linkItem, targetTable, targetRow);
            // Without source blocks, only the extend values remain. ToDictionary here needs their
            // keys to be distinct, and a key repeated across extend items throws
            // ArgumentException.
            if (sourceBlockIds == null || !sourceBlockIds.Any())
            {
                return extendRamUiValues.SelectMany(p => p).ToDictionary(p => p.Key, p => p.Value);
            }

            foreach (var p in sourceBlockIds)
            {
                //定位源数据
                var orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, p);
                var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(p);
                // The block type and its orientate type together choose the reader. Common with
                // Param reads the rows of one table, Param1D with Table reads the whole tables of
                // a Table2d, and Param1D with Param reads the rows of the one table the orientate
                // selects. Other combinations add nothing. orientateType.Value throws when a
                // Common or Param1D block has no orientate type.
                if (BlockType.Common == blockType && SourceOrientateDataType.Param == orientateType.Value)
                {
                    //One Dimen Source Row
                    var sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, p);
                    if (sourceTable == null)
                    {
                        throw new ErrorCodeException(ErrorDataNotFind, "GetTargetParamValueRangeFromSource NotFindData! Source Block ID : " + p);
                    }
                    extendRamUiValues.Add(GetTargetParamValueRangeFromOneDimenSourceRow(template, linkItem, sourceTable, targetTable, targetRow));
                }
                else if (BlockType.Param1D == blockType && SourceOrientateDataType.Table == orientateType.Value)
                {
                    //Two Dimen Source Table
                    extendRamUiValues.Add(GetTargetParamValueRangeFromTwoDimenSourceTable(template, linkItem, p, targetTable, targetRow));
                }
                else if (BlockType.Param1D == blockType && SourceOrientateDataType.Param == orientateType.Value)
                {
                    //Two Dimen Source Row
                    extendRamUiValues.Add(GetTargetParamValueRangeFromTwoDimenSourceRow(template, linkItem, p, targetTable, targetRow));
                }

            }
            // For a key that appears more than once, the UI value from the last contributor wins,
            // so source blocks override extend items for the same RAM value. Example: extend
            // {"1":"A"} followed by source {"1":"B","2":"C"} gives "1"→"B" and "2"→"C".
            return extendRamUiValues.SelectMany(p => p).ToLookup(p => p.Key, p => p.Value).ToDictionary(p => p.Key, p => p.Last());
        }

        /// <summary>
        /// 获取参数值范围Dictionary
        /// </summary>
        private Dictionary<string, string> GetTargetParamValueRangeFromOneDimenSourceRow(TemplateBase template, SourceLinkItem linkItem, TableParam sourceTable, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            //Orientate参数配置判定
            var rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));
            // The link must have a row orientate item that covers the source table's block and
            // lists the target parameter; that item supplies the RAM values.
            if (rowOrientate == null || !rowOrientate.GetOrientateParamIds().Contains(linkItem.ParamId.Value))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromOneDimenSourceRow");
            }

            //Map参数配置判定
            var mapItem = linkItem.DataMapItems.FirstOrDefault(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));
            // A matching map item supplies the UI labels. Both items are required before any data
            // is read.
            if (mapItem == null || !mapItem.GetMapParamIds().Contains(linkItem.ParamId.Value))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromOneDimenSourceRow");
            }

            //获取行过滤后的数据
            var filterRows = InstanceBase<SourceLinkItemHelper>.Instance.GetOneDimenSourceRowsAfterFilter(template, linkItem, sourceTable, targetTable, targetRow);
            // No rows left after filtering means an empty range.
            if (filterRows == null || !filterRows.Any())
            {
                return new Dictionary<string, string>();
            }

            // When the target row lives in the source table's own block, that row is removed from
            // the candidates, so the target row's own data is not part of its range.
            if (targetRow != null && sourceTable.BlockID == targetRow.BlockID)
            {
                filterRows.Remove(targetRow);
            }

            // Orientate and map values are both read from the same filtered row collection, so
            // entry i of each comes from the same row.
            var filterTable = new RowCollection(sourceTable, filterRows);
            var allOrientateParams = rowOrientate.GetAllOrientateParamValues(filterTable);
            if (allOrientateParams == null || !allOrientateParams.Any())
            {
                return new Dictionary<string, string>();
            }

            if (!allOrientateParams.ContainsKey(linkItem.ParamId.Value))
            {
                throw new ErrorCodeException(ErrorDataNotFind, "GetTargetParamValueRangeFromOneDimenSourceRow NotFindData(1)! Param ID : " + linkItem.ParamId);
            }

            //DataMap参数
            var allMapParams = mapItem.GetAllMapParamValues(filterTable);
            if (allMapParams == null || !allMapParams.Any())
            {
                return new Dictionary<string, string>();
            }

            if (!allMapParams.ContainsKey(linkItem.ParamId.Value))
            {
                throw new ErrorCodeException(ErrorDataNotFind, "GetTargetParamValueRangeFromOneDimenSourceRow NotFindData(2)! Param ID : " + linkItem.ParamId);
            }

            // The two lists are paired by position, so their counts must be equal.
            if (allOrientateParams[linkItem.ParamId.Value].Count != allMapParams[linkItem.ParamId.Value].Count)
            {
                throw new ErrorCodeException(ErrorIndexOutRange, "GetTargetParamValueRangeFromOneDimenSourceRow IndexOutRange!");
            }

            var paramValues = new List<string>();
            // A null orientate value cannot be a dictionary key, so it is reported as a parse
            // error.
            foreach (var p in allOrientateParams[linkItem.ParamId.Value])
            {
                if (p == null)
                {
                    throw new ErrorCodeException(ErrorDataParse, "GetTargetParamRamUiValuesFromOneDimenSourceRow ParseDataError!");
                }
                paramValues.Add(p);
            }

            var mapValues = allMapParams[linkItem.ParamId.Value];
            var ramUiValues = new Dictionary<string, string>();
            // Pairs RAM value i with UI label i. Example: orientate ["1","2"] and map
            // ["Low","High"] give {"1":"Low","2":"High"}. Dictionary.Add throws ArgumentException
            // if two rows share a RAM value.
            for (int i = 0; i < paramValues.Count; i++)
            {
                ramUiValues.Add(paramValues[i], mapValues[i]);
            }

            return ramUiValues;
        }

        /// <summary>
        /// 获取参数值范围Dictionary
        /// </summary>
        private Dictionary<string, string> GetTargetParamValueRangeFromTwoDimenSourceTable(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // Reads the whole tables of the source block's Table2d, after the link's filters have
            // picked which tables count for this target.
            var sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
            if (sourceTable2d == null)
            {
                throw new ErrorCodeException(ErrorDataNotFind, "GetTargetParamValueRangeFromTwoDimenSourceTable NotFindData(1)! Source Block ID : " + sourceBlockId);
            }
            //Orientate参数配置判定
            var tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (tableOrientate == null || !tableOrientate.GetOrientateParamIds().Contains(linkItem.ParamId.Value))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromTwoDimenSourceTable");
            }

            //Map参数配置判定
            var mapItem = linkItem.DataMapItems.FirstOrDefault(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (mapItem == null || !mapItem.GetMapParamIds().Contains(linkItem.ParamId.Value))
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromTwoDimenSourceTable");
            }

            var filterTables = InstanceBase<SourceLinkItemHelper>.Instance.GetTwoDimenSourceTablesAfterFilter(template, linkItem, sourceTable2d, targetTable);
            // The filtered tables are wrapped so that the orientate and map items read one entry
            // per table from the same set, which keeps positions aligned.
            var filterSourceTable2d = new TableCollection(sourceTable2d, filterTables);

            var allOrientateParams = tableOrientate.GetAllOrientateParamValues(filterSourceTable2d);
            if (allOrientateParams == null || !allOrientateParams.Any())
            {
                return new Dictionary<string, string>();
            }

            if (!allOrientateParams.ContainsKey(linkItem.ParamId.Value))
            {
                throw new ErrorCodeException(ErrorDataNotFind, "GetTargetParamValueRangeFromTwoDimenSourceTable NotFindData(2)! Param ID : " + linkItem.ParamId);
            }

            //DataMap参数
            var allMapParams = mapItem.GetAllMapParamValues(filterSourceTable2d);
            if (!allMapParams.ContainsKey(linkItem.ParamId.Value))
            {
                throw new ErrorCodeException(ErrorDataNotFind, "GetTargetParamValueRangeFromTwoDimenSourceTable NotFindData(3)! Param ID : " + linkItem.ParamId);
            }

            if (allOrientateParams[linkItem.ParamId.Value].Count != allMapParams[linkItem.ParamId.Value].Count)
            {
                throw new ErrorCodeException(ErrorIndexOutRange, "GetTargetParamValueRangeFromTwoDimenSourceTable IndexOutRange!");
            }

            var paramValues = new List<string>();
            foreach (var p in allOrientateParams[linkItem.ParamId.Value])
            {
                if (p == null)
                {
                    throw new ErrorCodeException(ErrorDataParse, "GetTargetParamValueRangeFromTwoDimenSourceTable ParseDataError!");
                }
                paramValues.Add(p);
            }

            var mapValues = allMapParams[linkItem.ParamId.Value];
            var ramUiValues = new Dictionary<string, string>();
            // Unlike the one-table row reader, this skips a repeated RAM value, so the first table
            // with that value supplies the label. Example: ["1","1","2"] with ["A","B","C"] gives
            // {"1":"A","2":"C"}.
            for (int i = 0; i < paramValues.Count; i++)
            {
                if (!ramUiValues.ContainsKey(paramValues[i]))
                {
                    ramUiValues.Add(paramValues[i], mapValues[i]);
                }
            }

            return ramUiValues;
        }

        /// <summary>
        /// 获取参数值范围Dictionary
        /// </summary>
        private Dictionary<string, string> GetTargetParamValueRangeFromTwoDimenSourceRow(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            //Orientate行过滤后对应的单个Table
            if (InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value) == sourceBlockId)
            {
                // When the target parameter sits in the source block itself, its own table is the
                // source. targetTable is then required and must belong to that block, and the rows
                // of that table are read as a one-table source.
                if (targetTable == null || InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value) != targetTable.BlockID)
                {
                    throw new ErrorCodeException(ErrorDataNotFind, "GetTargetParamValueRangeFromTwoDimenSourceRow NotFindData!");
                }
                return GetTargetParamValueRangeFromOneDimenSourceRow(template, linkItem, targetTable, targetTable, targetRow);
            }

            // Otherwise, the table orientate item chooses, for this target, the single table of
            // the source block whose rows supply the range.
            var tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            if (tableOrientate == null)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromTwoDimenSourceRow");
            }
            //Orientate行过滤后对应的单个Table
            var sourceTable = tableOrientate.GetSourceTable(template, sourceBlockId, targetTable, targetRow);
            // When no table is chosen, the range is empty rather than an error.
            if (sourceTable == null)
            {
                return new Dictionary<string, string>();
            }

            return GetTargetParamValueRangeFromOneDimenSourceRow(template, linkItem, sourceTable, targetTable, targetRow);
        }
        #endregion

        #region 链接目标参数赋值

        /// <summary>
        /// 最终更新目标参数
        /// </summary>
        private ValueChangedArgs AysnTargetParamValue(TemplateBase template, SourceLinkItem linkItem, ParamBase targetParam, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // A plain instance is converted here on first use, so the source bookkeeping below has
            // a wrapper to write to.
            SourceParam sourceTargetParam = null;
            if (!(targetParam is SourceParam))
            {
                sourceTargetParam = SetTargetParamToSourceParam(template, targetParam, targetTable, targetRow);
            }
            else
            {
                sourceTargetParam = targetParam as SourceParam;
            }

            var sourceBlockIds = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceBlockIds(template, linkItem, targetTable, targetRow);
            // No source blocks now and none recorded means nothing links this instance, so its
            // value is left alone.
            if (sourceBlockIds == null && sourceTargetParam.SourceBlockIds == null)
            {
                return null;
            }

            var dataChanged = false;
            // Losing all source blocks counts as a data change, which forces a reset to the
            // default further down.
            if (sourceBlockIds == null && sourceTargetParam.SourceBlockIds != null)
            {
                dataChanged = true;
            }
            else if (sourceBlockIds != null && sourceTargetParam.SourceBlockIds != null)
            {
                // When the set of source blocks differs, the value is kept only if the block the
                // target is oriented on is among the blocks shared by the old and new sets.
                // Example: recorded {4,5} and current {5,6} share {5}. If the oriented block
                // resolves to 5, nothing changed; if it resolves to 6 or to nothing, the value is
                // reset. A null record with current ids is not a change.
                if ((sourceBlockIds.Count != sourceTargetParam.SourceBlockIds.Count) ||
                    (sourceBlockIds.Exists(p => !sourceTargetParam.SourceBlockIds.Contains(p))))
                {
                    //检查定位SourceBlock
                    var filterSourceBlockIds = sourceBlockIds.Where(p => sourceTargetParam.SourceBlockIds.Contains(p)).ToList();
                    if (!filterSourceBlockIds.Any())
                    {
                        dataChanged = true;
                    }
                    else
                    {
                        // GetTargetParamOrientateSourceBlockId is called without the target table
                        // and row, so it resolves the block for the link as a whole.
                        var sourceBlockId = GetTargetParamOrientateSourceBlockId(template, linkItem);
                        if (!sourceBlockId.HasValue || !filterSourceBlockIds.Contains(sourceBlockId.Value))
                        {
                            dataChanged = true;
                        }
                    }
                }
            }

            var sourceTableUniqueId = sourceTargetParam.SourceTableUniqueId;
            if (!dataChanged)
            {
                // For row-oriented sources in a Param1D block, the orientate picks one table per
                // target. If that table's UniqueId differs from the recorded one, the source has
                // moved to another table, and the new id is kept.
                foreach (var p in sourceBlockIds)
                {
                    var orientateSourceType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, p);
                    var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(p);
                    if (SourceOrientateDataType.Param == orientateSourceType && BlockType.Param1D == blockType)
                    {
                        var tableOrient = linkItem.TableOrientateItems.FirstOrDefault(q => q.GetOrientateBlockItems().Exists(r => r.BlockId == p));
                        var sourceTable = tableOrient.GetSourceTable(template, p, targetTable, targetRow);
                        if (sourceTable != null && sourceTable.UniqueId != sourceTargetParam.SourceTableUniqueId)
                        {
                            sourceTableUniqueId = sourceTable.UniqueId;
                            dataChanged = true;
                            break;
                        }
                    }
                }
            }

            // The current source state is stored on every call, so the next call compares against
            // it.
            sourceTargetParam.SourceBlockIds = sourceBlockIds;
            if (sourceTargetParam.SourceTableUniqueId != sourceTableUniqueId)
            {
                sourceTargetParam.SourceTableUniqueId = sourceTableUniqueId;
            }

            // The first call on a wrapper only records the source state; it never changes the
            // value or reports anything.
            if (!sourceTargetParam.HadInit)
            {
                sourceTargetParam.HadInit = true;
                return null;
            }

            // With unchanged sources, the value is kept if it is still inside the new range.
            // Otherwise, or after any source change, it falls back to the default.
            if (!dataChanged && targetParam.CollectionRange.ContainsRamValue(targetParam.Value))
            {
                return null;
            }

            sourceTargetParam.SetRamValue(GetDefaultParamValue(template, linkItem, targetParam), false);

            // The args are built from targetParam and its Value as read after the reset.
            var valueChangedArgs = new ValueChangedArgs(targetParam, targetParam.Value);
            return valueChangedArgs;
        }

        /// <summary>
        /// 获取参数定位Block
        /// </summary>
        private int? GetTargetParamOrientateSourceBlockId(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // Walks the target's source blocks in order and returns the first one that actually
            // resolves to data. That is either a table chosen by a table orientate item, or a
            // source row chosen by a row orientate item on a Common block. Returns null when none
            // resolves.
            var sourceBlockIds = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceBlockIds(template, linkItem, targetTable, targetRow);
            if (sourceBlockIds == null || !sourceBlockIds.Any())
            {
                return null;
            }

            var found = false;
            var sourceBlockId = 0;
            foreach (var p in sourceBlockIds)
            {
                // sourceBlockId is updated before the lookups, so after a break it holds the
                // matching block. The found flag stops the last unmatched id from being returned.
                sourceBlockId = p;
                if (linkItem.TableOrientateItems != null)
                {
                    var tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(q => q.GetOrientateBlockItems().Exists(r => r.BlockId == sourceBlockId));
                    if (tableOrientate != null)
                    {
                        var sourceTable = tableOrientate.GetSourceTable(template, sourceBlockId);
                        if (sourceTable != null)
                        {
                            found = true;
                            break;
                        }
                    }
                }

                if (linkItem.RowOrientateItems != null)
                {
                    var rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(q => q.GetOrientateBlockItems().Exists(r => r.BlockId == sourceBlockId));
                    if (rowOrientate != null)
                    {
                        var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId);
                        if (BlockType.Common == blockType)
                        {
                            var table = InstanceBase<TemplateHelper>.Instance.GetTable(template, sourceBlockId);
                            var sourceRow = rowOrientate.GetSourceRow(template, table);
                            if (sourceRow != null)
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (!found)
            {
                return null;
            }

            return sourceBlockId;
        }
        #endregion

        #region 根据SourceLink定位判定是否配置Link

        /// <summary>
        /// 获取所有和指定数据定位交集的目标参数
        /// </summary>
        private List<ParamBase> GetAllTargetParamsOrientateInSource(TemplateBase template, SourceLinkItem linkItem, int? sourceBlockId, TableParam sourceTable)
        {
            // Collects the stored target instances that a source change reaches, without touching
            // ranges. ChangeRow, DeleteSourceDatas, MoveSourceDatas and
            // SourceTableAttachParamValueChanged then rewrite their values. An expected instance
            // that cannot be found raises an error instead of being skipped.
            var populatedParams = new List<ParamBase>();
            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
            if (!blockId.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetAllTargetParamsOrientateInSource");
            }

            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
            if (ParamType.BlockParam == paramType)
            {
                var blockParam = InstanceBase<ParamLinkItemHelper>.Instance.GetTargetParam(template, linkItem);
                if (blockParam == null)
                {
                    throw new ErrorCodeException(ErrorDataNotFind, "GetAllTargetParamsOrientateInSource NotFindData! Target Param ID : " + linkItem.ParamId);
                }

                if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable))
                {
                    populatedParams.Add(blockParam);
                }
            }
            else if (ParamType.TableAttachParam == paramType)
            {
                var table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
                if (table2d == null)
                {
                    throw new ErrorCodeException(ErrorDataNotFind, "GetAllTargetParamsOrientateInSource NotFindData! Target Block ID : " + blockId);
                }

                foreach (var p in table2d.TableParams)
                {
                    var attachParam = InstanceBase<ParamLinkItemHelper>.Instance.GetTargetParam(template, linkItem, p);
                    if (attachParam == null)
                    {
                        throw new ErrorCodeException(ErrorDataNotFind, "GetAllTargetParamsOrientateInSource NotFindData! Target Param ID : " + linkItem.ParamId);
                    }

                    if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable, p))
                    {
                        populatedParams.Add(attachParam);
                    }
                }
            }
            else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
            {
                var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(blockId.Value);
                if (!blockType.HasValue)
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetAllTargetParamsOrientateInSource");
                }

                var tables = new List<TableParam>();
                if (blockType == BlockType.Common)
                {
                    var table = InstanceBase<TemplateHelper>.Instance.GetTable(template, blockId.Value);
                    if (table == null)
                    {
                        throw new ErrorCodeException(ErrorDataNotFind, "GetAllTargetParamsOrientateInSource NotFindData! Target Block ID : " + blockId);
                    }

                    tables.Add(table);
                }
                else if (blockType == BlockType.Param1D)
                {
                    var table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
                    if (table2d == null)
                    {
                        throw new ErrorCodeException(ErrorDataNotFind, "GetAllTargetParamsOrientateInSource NotFindData! Target Block ID : " + blockId);
                    }

                    tables.AddRange(table2d.TableParams);
                }

                // Visits the rows and the data template of each table, the same set that
                // UpdataRowTargetParamRange updates.
                foreach (var p in tables)
                {
                    var allRows = new List<RowItemParam>(p.RowParams);
                    allRows.Add(p.DataTemplate);
                    foreach (var q in allRows)
                    {
                        var rowParam = InstanceBase<ParamLinkItemHelper>.Instance.GetTargetParam(template, linkItem, p, q);
                        if (rowParam == null)
                        {
                            throw new ErrorCodeException(ErrorDataNotFind, "GetAllTargetParamsOrientateInSource NotFindData! Target Param ID : " + linkItem.ParamId);
                        }
                        if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable, p, q))
                        {
                            populatedParams.Add(rowParam);
                        }
                    }
                }
            }

            return populatedParams;
        }

        /// <summary>
        /// 目标参数定位是否在源数据定位中
        /// </summary>
        private bool TargetParamIsOrientateInSource(TemplateBase template, SourceLinkItem linkItem, int? sourceBlockId,
            TableParam sourceTable, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // When no source is given, the change is not tied to one source, so every target
            // instance qualifies.
            if (!sourceBlockId.HasValue && sourceTable == null)
            {
                return true;
            }

            // A given table overrides the block id with the table's own block.
            if (sourceTable != null)
            {
                sourceBlockId = sourceTable.BlockID;
            }

            // The block must be one of the link's source blocks; any other block raises an error
            // rather than counting as a non-match.
            if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
            {
                throw new ErrorCodeException(ErrorDataNotFind, "TargetParamIsOrientateInSource NotFindData!");
            }

            // This target instance must currently draw on the block, as ParamLinkItemHelper
            // decides per table and row.
            var linkItemSourceIds = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceBlockIds(template, linkItem, targetTable, targetRow);
            if (linkItemSourceIds == null || !linkItemSourceIds.Contains(sourceBlockId.Value))
            {
                return false;
            }

            var sourceBlockItemType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
            if (!sourceBlockItemType.HasValue)
            {
                throw new ErrorCodeException(ErrorDataNotFind, "TargetParamIsOrientateInSource NotFindData!");
            }

            // A block oriented by whole tables feeds the target as a whole, so any change in it
            // qualifies.
            if (SourceOrientateDataType.Table == sourceBlockItemType)
            {
                return true;
            }

            // A row-oriented block also qualifies when no specific table is given, or when the
            // block is not Param1D and so has a single table.
            if (sourceTable == null)
            {
                return true;
            }

            var sourceBlockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId.Value);
            if (BlockType.Param1D != sourceBlockType)
            {
                return true;
            }

            // In a Param1D block, the table orientate picks one table per target. The instance
            // qualifies only when that is the same table as the one given.
            var sourceBlockOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            var singleSourceTable = sourceBlockOrientate.GetSourceTable(template, sourceBlockId.Value, targetTable, targetRow);
            if (singleSourceTable == null || sourceTable != singleSourceTable)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取参数默认值
        /// </summary>
        private string GetDefaultParamValue(TemplateBase template, SourceLinkItem linkItem, ParamBase param)
        {
            //LinkItem中提供了默认值
            var paramValue = param.DefaultValue;
            // A default set on the link takes the place of the parameter's own default. Its
            // collection must be a non-empty RAM/UI collection, otherwise the link is reported as
            // misconfigured, and the key of its first entry is used.
            if (linkItem.DefaultData != null)
            {
                var collection = linkItem.DefaultData.GetDefaultData(template);
                if (CollectionDataType.RamUiValue != collection.DataType)
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetDefaultParamValue");
                }

                var ramCollection = collection as RamUiValueCollection;
                if (!ramCollection.Values.Any())
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetDefaultParamValue");
                }
                var valueItem = ramCollection.Values.FirstOrDefault();
                paramValue = valueItem.Key.ToString();
            }
            //如果基础参数值不在值范围内则用值范围中第一个值
            if (!param.CollectionRange.ContainsRamValue(paramValue) && param.CollectionRange.Values.Any())
            {
                // The fallback is the first entry of the range; an empty range keeps the value.
                paramValue = param.CollectionRange.Values.FirstOrDefault().Key.ToString();
            }
            return paramValue;
        }

        #endregion

        #region 数据定位参数

        /// <summary>
        /// Table属性发生变化
        /// </summary>
        private List<BaseSourceArgs> SourceTableAttachParamValueChanged(TemplateBase template, SourceLinkItem linkItem, ValueChangedArgs valueChangedArgs)
        {
            // Runs only for a change in a Param1D source block that involves a parameter the link
            // reads from that block, where the block is oriented by whole tables. Otherwise it
            // returns null.
            var sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
            if (!sourceBlockId.HasValue)
            {
                return null;
            }

            //指定值范围的Table参数
            var blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId.Value);
            if (BlockType.Param1D != blockType)
            {
                return null;
            }

            //发生变化参数属于Source BlockParam
            var sourceBlockParamIds = InstanceBase<SourceLinkItemHelper>.Instance.GetLinkParamIdsInSourceBlock(template, linkItem, sourceBlockId.Value);
            if (!sourceBlockParamIds.Contains(valueChangedArgs.CurrentParamBase.Id))
            {
                return null;
            }

            //Block处在Table方向
            var sourceBlockType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
            if (!sourceBlockType.HasValue || (SourceOrientateDataType.Table != sourceBlockType.Value))
            {
                return null;
            }

            //更新目标参数对应的偏移量
            var populatedArgs = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, sourceBlockId, null);

            //发生变化参数属于Orientate Param
            var tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
            // Values are remapped only when both the target parameter and the changed parameter
            // are orientate parameters of the table orientate item and target values are positions
            // (OrientateType.Param). Otherwise, the range rebuild is all that happens.
            if (!tableOrientate.GetOrientateParamIds().Contains(linkItem.ParamId.Value) ||
                !tableOrientate.GetOrientateParamIds().Contains(valueChangedArgs.CurrentParamBase.Id))
            {
                return populatedArgs;
            }

            var blockOrientateItem = tableOrientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
            if (OrientateType.Param != blockOrientateItem.OrientateType)
            {
                return populatedArgs;
            }

            //修改Param的数据
            var sourceTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId.Value);
            // Finds the table in the Table2d that owns the changed attached parameter; without
            // that table there is nothing to remap.
            var sourceTable = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(sourceTable2d, valueChangedArgs.CurrentParamBase);
            if (sourceTable == null)
            {
                return populatedArgs;
            }
            // A one-table collection lets the orientate item read the link parameter's orientate
            // value from that table alone. Its first entry is the value to look for.
            var dataChangeTable = new TableCollection(sourceTable2d);
            dataChangeTable.Tables.Add(sourceTable);
            var linkParamValue = tableOrientate.GetAllOrientateParamValues(dataChangeTable).FirstOrDefault(p => p.Key == linkItem.ParamId).Value;
            var previousParamValue = linkParamValue.FirstOrDefault();
            var needUpdataParams = GetAllTargetParamsOrientateInSource(template, linkItem, sourceBlockId, null);
            // Each target instance fed by the block whose value equals that value takes the
            // changed parameter's current Value. Example: the table's value reads "2" and the
            // changed parameter's Value is "5", so targets holding "2" become "5". These writes
            // are not reported in the returned args.
            foreach (var p in needUpdataParams)
            {
                int value = 0;
                if (!int.TryParse(p.Value, out value))
                {
                    throw new ErrorCodeException(ErrorDataParse, "SourceTableAttachParamValueChanged ParseDataError! Target Param ID : "+p.Id);
                }
                if (p.Value == previousParamValue)
                {
                    p.SetRamValue(valueChangedArgs.CurrentParamBase.Value, false);
                }
            }

            return populatedArgs;
        }

        /// <summary>
        /// 定位参数数据发生变化
        /// </summary>
        private List<BaseSourceArgs> TargetOrientateParamValueChanged(TemplateBase template, SourceLinkItem linkItem, ValueChangedArgs args)
        {
            // Repeats the orientate check from ValueChanged, so the method also returns null when
            // it is called directly for a parameter that is not an orientate parameter.
            var changeParam = args.CurrentParamBase;
            if ((linkItem.BlockOrientate == null || !linkItem.BlockOrientate.GetOrientateParamIds().Contains(changeParam.Id))
             && (linkItem.TableOrientateItems == null || !linkItem.TableOrientateItems.Exists(p => p.GetOrientateParamIds().Contains(changeParam.Id))))
            {
                return null;
            }

            List<BaseSourceArgs> populatedArgs = null;
            var linkParamType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
            var changedParamType = InstanceBase<ParamHelper>.Instance.GetParamType(changeParam.Id);
            // A changed block parameter can shift every target, so all instances are rebuilt. A
            // changed attached parameter affects only its own table: the table's instance of an
            // attached target, or every row instance of a row or virtual target. Other changed
            // types give null, and an attached change with a block target gives an empty list.
            if (ParamType.BlockParam == changedParamType)
            {
                populatedArgs = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, null, null);
            }
            else if (ParamType.TableAttachParam == changedParamType)
            {
                populatedArgs = new List<BaseSourceArgs>();
                // GetBlockByParamId(...).Value throws when the changed parameter has no block.
                var table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, InstanceBase<ParamHelper>.Instance.GetBlockByParamId(changeParam.Id).Value);
                var changeParamTable = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(table2d, changeParam);
                if (ParamType.TableAttachParam == linkParamType)
                {
                    var valueChangedArgs = UpdataTargetParamRange(template, linkItem, true, changeParamTable);
                    if (valueChangedArgs != null)
                    {
                        populatedArgs.Add(valueChangedArgs);
                    }
                }
                else if (ParamType.RowParam == linkParamType || ParamType.VirtualParam == linkParamType)
                {
                    //全部更新
                    foreach (var p in changeParamTable.RowParams)
                    {
                        // Row changes here are returned as the ValueChangedArgs that
                        // UpdataTargetParamRange produces.
                        var valueChangedArgs = UpdataTargetParamRange(template, linkItem, true, changeParamTable, p);
                        if (valueChangedArgs != null)
                        {
                            populatedArgs.Add(valueChangedArgs);
                        }
                    }
                }
            }
            return populatedArgs;
        }

        /// <summary>
        /// 定位参数数据发生变化
        /// </summary>
        private List<BaseSourceArgs> TargetOrientateRowParamValueChanged(TemplateBase template, SourceLinkItem linkItem, RowValueChangedArgs args)
        {
            var rowValueChangedArgs = args;
            var changeParam = rowValueChangedArgs.CurrentParamBase;
            if ((linkItem.BlockOrientate == null || !linkItem.BlockOrientate.GetOrientateParamIds().Contains(changeParam.Id))
             && (linkItem.TableOrientateItems == null || !linkItem.TableOrientateItems.Exists(p => p.GetOrientateParamIds().Contains(changeParam.Id))))
            {
                return null;
            }

            //定位参数对应BlockID
            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
            if (!blockId.HasValue)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "TargetOrientateRowParamValueChanged");
            }

            //是否和定位的BlockID一致
            var changeBlockId = rowValueChangedArgs.GetBlockId();
            // Only a row in the target parameter's own block holds a target instance that may
            // depend on it.
            if (blockId != changeBlockId)
            {
                return null;
            }

            //目标定位参数不是BlockParam或者TableAttachParam类型
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
            // Block and table-attached targets have no per-row instance to update.
            if (paramType == ParamType.BlockParam || paramType == ParamType.TableAttachParam)
            {
                return null;
            }

            //变化参数类型
            var changedBlockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(changeBlockId);
            if (!changedBlockType.HasValue)
            {
                throw new ErrorCodeException(ErrorDataNotFind, "TargetOrientateRowParamValueChanged NotFindData(1)!");
            }

            var populatedArgs = new List<BaseSourceArgs>();
            // The table that holds the changed row is needed to locate the target instance. For a
            // Common block that is its single table; otherwise it is the table of the Table2d that
            // contains a row with the same UniqueId.
            TableParam changeRowTable = null;

            //Common类型
            if (changedBlockType == BlockType.Common)
            {
                changeRowTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, changeBlockId);
            }
            //Param1D类型
            else
            {
                var table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, changeBlockId);
                changeRowTable = table2d.TableParams.FirstOrDefault(p => p.RowParams.Any(q => q.UniqueId == rowValueChangedArgs.CurrentRow.UniqueId));
                if (changeRowTable == null)
                {
                    throw new ErrorCodeException(ErrorDataNotFind, "TargetOrientateRowParamValueChanged NotFindData(2)!");
                }
            }

            //全部更新
            var updataValue = UpdataTargetParamRange(template, linkItem, true, changeRowTable, rowValueChangedArgs.CurrentRow);
            // Only the changed row's own instance is rebuilt, with a value update.
            if (updataValue != null)
            {
                populatedArgs.Add(updataValue);
            }

            return populatedArgs;
        }
        #endregion

        #region 数据定位变化

        /// <summary>
        /// 删除指定数据指定Link目标参数值
        /// </summary>
        private List<ValueChangedArgs> DeleteSourceDatas(TemplateBase template, SourceLinkItem linkItem, int? sourceBlockId, TableParam sourceTable, int startIndex, List<int> deletedIndexs)
        {
            // Rewrites every target instance whose value is a source position after positions were
            // removed. A value equal to a deleted index plus startIndex falls back to the default.
            // A value above some deleted positions moves down by their count, and other values
            // stay. Example: with startIndex 1 and deleted [2], "3" is reset, "5" becomes "4" and
            // "2" is kept.
            var result = new List<ValueChangedArgs>();
            var allParams = GetAllTargetParamsOrientateInSource(template, linkItem, sourceBlockId, sourceTable);
            foreach (var p in allParams)
            {
                var paramValue = 0;
                if (!int.TryParse(p.Value, out paramValue))
                {
                    throw new ErrorCodeException(ErrorDataParse, "DeleteSourceDatas ParseDataError! Target Param ID : " + p.Id);
                }
                //如果被删除直接设置为默认值
                if (deletedIndexs.Exists(q => q + startIndex == paramValue))
                {
                    // The args are created from the value before it is overwritten, so they carry
                    // the old value.
                    var valueChargedArgs = new ValueChangedArgs(p, p.Value);
                    p.SetRamValue(GetDefaultParamValue(template, linkItem, p), false);
                    result.Add(valueChargedArgs);
                }
                //如果没有被删除 则计算出被删除增加一个变化值
                else
                {
                    // Counts only the deleted positions below the value, since deletions above it
                    // leave it in place. Example: with startIndex 0, deleted [1,4] and value 5,
                    // the offset is 2 and the new value is 3.
                    var offsetCount = deletedIndexs.Count(q => q + startIndex < paramValue);
                    if (offsetCount > 0)
                    {
                        var valueChangedArgs = new ValueChangedArgs(p, p.Value);
                        p.SetRamValue((paramValue - offsetCount).ToString(), false);
                        result.Add(valueChangedArgs);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 移动指定数据Link目标参数值
        /// </summary>
        private void MoveSourceDatas(TemplateBase template, SourceLinkItem linkItem, int? sourceBlockId, TableParam sourceTable, int startIndex, int previousIndex, int currentIndex)
        {
            // Applies one move to every target value that is a source position. Let from be
            // previousIndex + startIndex and to be currentIndex + startIndex. A value equal to
            // from becomes to, values between them shift one step toward from, and other values
            // stay. Example: with startIndex 0, moving 1 to 3 gives 1→3, 2→1 and 3→2, while 0 and
            // 4 are unchanged. Moving 3 to 1 gives 3→1, 1→2 and 2→3.
            var allParams = GetAllTargetParamsOrientateInSource(template, linkItem, sourceBlockId, sourceTable);
            foreach (var p in allParams)
            {
                var paramValue = 0;
                if (!int.TryParse(p.Value, out paramValue))
                {
                    throw new ErrorCodeException(ErrorDataParse,
                        "MoveSourceDatas ParseDataError! Target Param ID : " + p.Id);
                }
                //如果是移动Link目标参数值直接设置为当前值
                if (paramValue == previousIndex + startIndex)
                {
                    paramValue = currentIndex + startIndex;
                }
                //中间变动的加一或者减一
                else if (paramValue > previousIndex + startIndex &&
                         paramValue <= currentIndex + startIndex)
                {
                    paramValue--;
                }
                else if (paramValue < previousIndex + startIndex &&
                         paramValue >= currentIndex + startIndex)
                {
                    paramValue++;
                }
                // Every instance is written back, whether it moved or not, and no change args are
                // produced.
                p.SetRamValue(paramValue.ToString(), false);
            }
        }

        #endregion
    }
}
