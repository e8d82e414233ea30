/*
 * Keeps the value range and value of a "param link" target parameter in step with the source
 * blocks it is linked to. ApplyLink is the entry point for each data change. DataFilter first
 * refreshes every target's range when the change's trigger belongs to a data-extend or
 * source-block filter. LinkHander then dispatches on args.Source to a handler for the specific
 * operation: add, delete or move of tables and rows, or a value or row change. Handlers rebuild a
 * target's range with UpdataTargetParamRange, which merges extend data with ram/UI pairs read from
 * each source block, and AysnTargetParamValue then wraps the target in a SourceParam, records its
 * source blocks and table, and resets its value when the source changed or the value fell out of
 * range. Under index orientation a target's value is a source position, so deletes and moves
 * renumber it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using DBService.DBData;
using CommonBase.LinkBase;
using CommonBase.BaseDefine;
using WELRITO.Data.ProductDataService;
using CommonBase.CommonLib;

namespace CommonBase.SourceLinkServer
{
	/// <summary>
	/// The link-type check, the operation dispatch and every per-operation handler are virtual, so
	/// a subclass can replace one step and keep the rest. The range, value and renumbering helpers
	/// are private and shared by all handlers.
	/// </summary>
	internal class ParamSourceLinkProcessorBase
	{
		/// <summary>
		/// ParamId
		/// </summary>
		public int ParamId { get; protected set; }

		/// <summary>
		/// Validates its inputs and checks that the link is a ParamLink, then runs the filter pass
		/// and the operation pass in that order and concatenates their results. Either pass may
		/// return null or an empty list and is then skipped, so the caller always gets a list,
		/// possibly empty. The list holds ValueChangedArgs or RowValueChangedArgs for targets whose
		/// value was changed.
		/// </summary>
		public List<BaseSourceArgs> ApplyLink(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
            if (null == template || null == linkItem || null == args)
            {
                throw new ArgumentNullException("ApplyLink Argument null!");
            }

			// A missing link type and any type other than ParamLink both go to LinkHelper's
			// config-error report, using the method name as context.
			SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
			if (linkType == null || linkType.Value != SourceLinkType.ParamLink)
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "ApplyLink");
			}

			List<BaseSourceArgs> argList = new List<BaseSourceArgs>();

			// The filter pass rebuilds ranges for every target, with no restriction to one source
			// block, before the operation handler runs on the same args.
			List<BaseSourceArgs> filterArgsList = DataFilter(template, linkItem, args);
			if (null != filterArgsList && filterArgsList.Any())
			{
				argList.AddRange(filterArgsList);
			}
			List<BaseSourceArgs> driveArgsList = LinkHander(template, linkItem, args);
			if (null != driveArgsList && driveArgsList.Any())
			{
				argList.AddRange(driveArgsList);
			}

			return argList;
		}

		/// <summary>
		/// Prepares a link before it processes changes. Every instance of the target parameter in
		/// every product file that holds its block is replaced by a SourceParam, and then the range
		/// of every target is built with no source restriction. On this first pass each new
		/// SourceParam has HadInit false, so AysnTargetParamValue only records its source blocks
		/// and marks it initialised, and existing values are left as they are.
		/// </summary>
		public virtual void InitData(TemplateBase template, SourceLinkItem linkItem)
		{
            if (null == template || null == linkItem)
            {
                throw new ArgumentNullException("InitData Argument null!");
            }

			SourceLinkType? linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
			if (linkType == null || linkType.Value != SourceLinkType.ParamLink)
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "InitData");
			}

			// linkItem.ParamId is nullable, and .Value throws InvalidOperationException when it
			// has no value. The same holds wherever ParamId.Value is read below.
			this.SetAllTargetParamToSourceParam(template, linkItem.ParamId.Value);
            // Null source block and null source table make TargetParamIsOrientateInSource return
            // true, so every target instance is refreshed.
            this.UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, null, null);
		}

		/// <summary>
		/// Normalises the args through ConvertDataMoveArgs and then picks one handler by
		/// args.Source. Single and batch forms of an operation share a handler. Any other source
		/// leaves the empty list. A handler may return null when the change does not concern this
		/// link, and ApplyLink tolerates that.
		/// </summary>
		protected virtual List<BaseSourceArgs> LinkHander(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
			args = InstanceBase<SourceLinkItemHelper>.Instance.ConvertDataMoveArgs(args);

			List<BaseSourceArgs> argList = new List<BaseSourceArgs>();

			switch (args.Source)
			{
				case UpdateSource.AddTable:
				{
					argList = AddTable(template, linkItem, args);
					break;
				}
				case UpdateSource.RowAdd:
				case UpdateSource.BatchAddRow:
				{
					argList = AddRows(template, linkItem, args);
					break;
				}
				case UpdateSource.RowDelete:
				case UpdateSource.BatchDeleteRow:
				{
					argList = DeleteRows(template, linkItem, args);
					break;
				}
				case UpdateSource.DeleteTable:
				case UpdateSource.BatchDeleteTable:
				{
					argList = DeleteTables(template, linkItem, args);
					break;
				}
				case UpdateSource.TableMove:
				{
					argList = MoveTable(template, linkItem, args);
					break;
				}
				case UpdateSource.RowMove:
				{
					argList = MoveRows(template, linkItem, args);
					break;
				}
				case UpdateSource.ValueChanged:
				case UpdateSource.RowValueChanged:
				{
					argList = ValueChanged(template, linkItem, args);
					break;
				}
				case UpdateSource.RowChanged:
				{
					argList = ChangeRow(template, linkItem, args);
					break;
				}
			}

			return argList;
		}

		/// <summary>
		/// Handles a new table in a two-dimension block in two steps. If the new table's block is a
		/// table-orientated source of this link, the ranges of targets orientated in that block are
		/// refreshed without touching their values. Then, if the target parameter itself lives in
		/// that block, the new table's own target instances get a range and an initial value.
		/// </summary>
		protected virtual List<BaseSourceArgs> AddTable(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
			if (UpdateSource.AddTable != args.Source )
			{
				return null;
			}

			AddTableArgs addTableArgs = args as AddTableArgs;
			// CurrentTable2dParam.BlockID identifies the block that received the table; a block
			// absent from SourceBlocks skips the source step.
			SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == addTableArgs.CurrentTable2dParam.BlockID);
			if (null != sourceBlock)
			{
				SourceOrientateDataType? sourceType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlock.BlockId);
				if (SourceOrientateDataType.Table == sourceType)
				{
					// updateValue is false here, so existing target values are not checked against
					// the new range or reset for this source change.
					UpdataAllTargetParamRangeOrientateInSource(template, linkItem, false, addTableArgs.GetBlockId());
				}
			}

			int? sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
			if (null == sourceBlockId)
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "AddTable");
			}

			// When the target parameter belongs to another block, the new table holds no target
			// instance, and null is returned even if the source step above refreshed ranges.
			if (sourceBlockId.Value != addTableArgs.CurrentTable2dParam.BlockID)
			{
				return null;
			}

			List<BaseSourceArgs> resultList = new List<BaseSourceArgs>();
		
			ParamType? targetParamType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);

			// A TableAttachParam target has one instance per table, so the new table gives exactly
			// one range and at most one value change.
			if (ParamType.TableAttachParam == targetParamType)
			{
				ValueChangedArgs valueChangedArgs = UpdataTargetParamRange(template, linkItem, true, addTableArgs.AddTable);
				if (null != valueChangedArgs)
				{
					resultList.Add(valueChangedArgs);
				}
			}
			else if (ParamType.RowParam == targetParamType || ParamType.VirtualParam == targetParamType)
			{
				// A row or virtual target has one instance per row, so each row of the new table
				// is handled separately. Each result is rewrapped as RowValueChangedArgs so the
				// caller knows which row changed.
				foreach (RowItemParam tempRow in addTableArgs.AddTable.RowParams)
				{
					ValueChangedArgs valueChangedArgs = UpdataTargetParamRange(template, linkItem, true, addTableArgs.AddTable, tempRow);
					if (null != valueChangedArgs)
					{
						resultList.Add(new RowValueChangedArgs(tempRow, valueChangedArgs.CurrentParamBase.Id, valueChangedArgs.ChangedValue));
					}
				}
			}

			return resultList;
		}

		/// <summary>
		/// Handles removal of one or more tables from a source block. Only table-orientated sources
		/// are handled; row-orientated or unorientated ones return null. Under index orientation,
		/// target values are renumbered or reset by DeleteSourceDatas. Then all targets orientated
		/// in this block get fresh ranges, and any value outside its new range is reset.
		/// </summary>
		protected virtual List<BaseSourceArgs> DeleteTables(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
			if (UpdateSource.DeleteTable != args.Source && UpdateSource.BatchDeleteTable != args.Source)
			{
				return null;
			}

			int sourceBlockId = args.GetBlockId();
			SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
			if (null == sourceBlock)
			{
				return null;
			}

			SourceOrientateDataType? sourceType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
			if (null == sourceType || SourceOrientateDataType.Row == sourceType.Value)
			{
				return null;
			}

			List<BaseSourceArgs> resultList = new List<BaseSourceArgs>();

			// Finds the orientation entry that names this block. Only an OrientateType.Index
			// orientation stores positions, so only then are target indices renumbered. They are
			// renumbered before the range refresh, so the value check in the refresh sees the
			// shifted indices.
			OrientateBlockItem orientateBlock = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId)).GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
			if(orientateBlock.OrientateType == OrientateType.Index)
			{
				// Table positions from the args are relative to the block. StartIndex is added to
				// them inside DeleteSourceDatas before they are compared with stored target
				// values.
				List<int> deletedTableIndexs = new List<int>();
				if (UpdateSource.DeleteTable == args.Source)
				{
					DeleteTableArgs delArgs = args as DeleteTableArgs;
					deletedTableIndexs.Add(delArgs.DeletedIndex);
				}
				else if (UpdateSource.BatchDeleteTable == args.Source)
				{
					BatchDeleteTableArgs delArgs = args as BatchDeleteTableArgs;
					deletedTableIndexs.AddRange(delArgs.DeletedIndexs);
				}

				resultList.AddRange(DeleteSourceDatas(template, linkItem, sourceBlockId, null, orientateBlock.StartIndex, deletedTableIndexs));
			}

			// Passing only the block id, with no table, makes every target that uses this block as
			// a source a candidate.
			resultList.AddRange(UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, sourceBlockId));

			return resultList;
		}

		/// <summary>
		/// Handles a table moved within a table-orientated source block. Ranges are refreshed first
		/// without touching values, and then index-orientated targets are renumbered. The
		/// renumbering writes target values directly and is not reported in the returned list,
		/// which holds only results from the range refresh.
		/// </summary>
		protected virtual List<BaseSourceArgs> MoveTable(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
			if (UpdateSource.TableMove != args.Source)
			{
				return null;
			}

			int sourceBlockId = args.GetBlockId();
			SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
			if (null == sourceBlock)
			{
				return null;
			}

			SourceOrientateDataType? sourceType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
			if (null == sourceType || SourceOrientateDataType.Row == sourceType.Value)
			{
				return null;
			}

			OrientateBlockItem orientateBlock = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId)).GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
			List<BaseSourceArgs> resultList = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, false, sourceBlockId);

			TableMoveArgs moveArgs = args as TableMoveArgs;
			// The current position is read from the table list after the move, so the args need
			// only carry the old position.
			int currentIndex = moveArgs.Table2d.TableParams.IndexOf(moveArgs.MovedTable);
			int previousIndex = moveArgs.PreviousIndex;

			if (orientateBlock.OrientateType == OrientateType.Index)
			{
				MoveSourceDatas(template, linkItem, sourceBlockId, null, orientateBlock.StartIndex, previousIndex, currentIndex);
			}

			return resultList;
		}

		/// <summary>
		/// Handles one or more rows added to a table. The same two steps as AddTable apply: refresh
		/// ranges of targets orientated in a row-orientated source block without touching their
		/// values, and then, if the target parameter lives in this block, give each new row's
		/// target instance a range and value.
		/// </summary>
		protected virtual List<BaseSourceArgs> AddRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
			if (UpdateSource.RowAdd != args.Source && UpdateSource.BatchAddRow != args.Source)
			{
				return null;
			}

			int sourceBlockId = args.GetBlockId();

			TableParam addTable = null;
			List<RowItemParam> addRows = new List<RowItemParam>();
			if (UpdateSource.RowAdd == args.Source)
			{
				AddRowArgs rowArgs = args as AddRowArgs;
				addTable = rowArgs.CurrentTable;
				addRows.Add(rowArgs.CurrentRow);
			}
			else if (UpdateSource.BatchAddRow == args.Source)
			{
				BatchAddRowArgs rowArgs = args as BatchAddRowArgs;
				addTable = rowArgs.CurrentTable;
				// Batch additions are taken to be the last AddCount rows of the table. For
				// example, with 10 rows and AddCount 3, Skip(7) yields the rows at positions 7, 8
				// and 9.
				addRows.AddRange(rowArgs.CurrentTable.RowParams.Skip(rowArgs.CurrentTable.RowParams.Count - rowArgs.AddCount));
			}

			SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
			if (null != sourceBlock)
			{
				SourceOrientateDataType? sourceType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlock.BlockId);
				if (SourceOrientateDataType.Row == sourceType)
				{
					UpdataAllTargetParamRangeOrientateInSource(template, linkItem, false, sourceBlockId, addTable);
				}
			}

			// The target's own block is looked up separately from the source block. A link can
			// take values from a block other than the one whose rows are being added.
			int? paramBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
			if (null == paramBlockId)
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "AddRows");
			}

			if (paramBlockId.Value != sourceBlockId)
			{
				return null;
			}

			List<BaseSourceArgs> resultList = new List<BaseSourceArgs>();

			ParamType? targetParamType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);

			// Only row and virtual targets have per-row instances. A common or table-attached
			// target gets nothing from this step.
			if (ParamType.RowParam == targetParamType || ParamType.VirtualParam == targetParamType)
			{
				foreach (RowItemParam tempRow in addRows)
				{
					ValueChangedArgs valueChangedArgs = UpdataTargetParamRange(template, linkItem, true, addTable, tempRow);
					if (null != valueChangedArgs)
					{
						resultList.Add(new RowValueChangedArgs(tempRow, valueChangedArgs.CurrentParamBase.Id, valueChangedArgs.ChangedValue));
					}
				}
			}

			return resultList;
		}

		/// <summary>
		/// Handles one or more rows deleted from a table in a row-orientated source block;
		/// table-orientated sources return null. The table whose rows were deleted is passed on so
		/// that only targets orientated in that table are renumbered and refreshed. The order of
		/// steps matches DeleteTables.
		/// </summary>
		protected virtual List<BaseSourceArgs> DeleteRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
			if (UpdateSource.RowDelete != args.Source && UpdateSource.BatchDeleteRow != args.Source)
			{
				return null;
			}

			int sourceBlockId = args.GetBlockId();
			SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
			if (null == sourceBlock)
			{
				return null;
			}

			SourceOrientateDataType? sourceType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
			if (null == sourceType || SourceOrientateDataType.Table == sourceType.Value)
			{
				return null;
			}

			TableParam sourceTable = null;
			List<int> deletedRowIndexs = new List<int>();
			if (UpdateSource.RowDelete == args.Source)
			{
				DeleteRowArgs delArgs = args as DeleteRowArgs;
				deletedRowIndexs.Add(delArgs.DeletedIndex);
				sourceTable = delArgs.CurrentTable;
			}
			else if (UpdateSource.BatchDeleteRow == args.Source)
			{
				BatchDeleteRowArgs delArgs = args as BatchDeleteRowArgs;
				deletedRowIndexs.AddRange(delArgs.DeletedIndexs);
				sourceTable = delArgs.CurrentTable;
			}

			List<BaseSourceArgs> resultList = new List<BaseSourceArgs>();

			// Row orientations are searched here, not table orientations, because the source is
			// orientated by row.
			OrientateBlockItem orientateBlock = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists( q=> q.BlockId == sourceBlockId)).GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);
			if(orientateBlock.OrientateType == OrientateType.Index)
			{
				resultList.AddRange(DeleteSourceDatas(template, linkItem, sourceBlockId, sourceTable, orientateBlock.StartIndex, deletedRowIndexs));
			}

			// Passing sourceTable limits the refresh to targets whose orientation points at this
			// table. TargetParamIsOrientateInSource makes that check for two-dimension blocks.
			resultList.AddRange(UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, sourceBlockId, sourceTable));

			return resultList;
		}

		/// <summary>
		/// Handles a row moved within a table of a row-orientated source block. Ranges for targets
		/// orientated in that table are refreshed without touching their values, and then
		/// index-orientated targets are renumbered in place. As in MoveTable, the renumbering is
		/// not reported in the returned list.
		/// </summary>
		protected virtual List<BaseSourceArgs> MoveRows(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
			if (UpdateSource.RowMove != args.Source)
			{
				return null;
			}

			int sourceBlockId = args.GetBlockId();
			SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault(p => p.BlockId == sourceBlockId);
			if (null == sourceBlock)
			{
				return null;
			}

			SourceOrientateDataType? sourceType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
			if (null == sourceType || SourceOrientateDataType.Row != sourceType.Value)
			{
				return null;
			}

			OrientateBlockItem orientateBlock = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId)).GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);

			RowMoveArgs moveArgs = args as RowMoveArgs;
			List<BaseSourceArgs> resultList = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, false, sourceBlockId, moveArgs.Table);

			// The moved row's position after the move is read from the table, and the old position
			// comes from the args.
			int currentIndex = moveArgs.Table.RowParams.IndexOf(moveArgs.MovedRow);
			int previousIndex = moveArgs.PreviousIndex;

			if (orientateBlock.OrientateType == OrientateType.Index)
			{
				MoveSourceDatas(template, linkItem, sourceBlockId, moveArgs.Table, orientateBlock.StartIndex, previousIndex, currentIndex);
			}

			return resultList;
		}

		/// <summary>
		/// Handles a row replaced in a row-orientated source block. SourceRow is the row before the
		/// change and CurrentRow the row after it. Ranges are refreshed with value reset first.
		/// Under Param orientation, targets that pointed at the old row's orientation value are
		/// then repointed at the new row's value.
		/// </summary>
		protected virtual List<BaseSourceArgs> ChangeRow(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
			if (UpdateSource.RowChanged != args.Source)
			{
				return null;
			}

			RowChangedArgs changedArgs = args as RowChangedArgs;
			int sourceBlockId = changedArgs.GetBlockId();

			if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId))
			{
				return null;
			}

			SourceOrientateDataType? sourceType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId);
			if (null == sourceType || SourceOrientateDataType.Row != sourceType.Value)
			{
				return null;
			}

			IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
			OrientateBlockItem orientateBlock = rowOrientate.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId);

			List<BaseSourceArgs> resultList = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, sourceBlockId, changedArgs.CurrentTable);
			if (OrientateType.Param != orientateBlock.OrientateType)
			{
				return resultList;
			}

            // The collection holds the old row first and the new row second, so entry 0 of the
            // returned list is the old orientation value and entry 1 the new one. For example, if
            // the key changes from "5" to "7", every target holding "5" is set to "7".
            RowCollection changeRowsCollection = new RowCollection(changedArgs.CurrentTable, null);
            changeRowsCollection.Rows.Add(changedArgs.SourceRow);
            changeRowsCollection.Rows.Add(changedArgs.CurrentRow);
			List<string> orientateChangedValues = rowOrientate.GetAllOrientateParamValues(changeRowsCollection).FirstOrDefault(p => p.Key == linkItem.ParamId).Value;
			string sourceOrientateValue = orientateChangedValues[0];
			string currentOrientateValue = orientateChangedValues[1];

			List<ParamBase> targetAllParams = GetAllTargetParamsOrientateInSource(template, linkItem, sourceBlockId, changedArgs.CurrentTable);
			foreach (ParamBase tempTarget in targetAllParams)
			{
				int sourceDataIndex = 0;
				// Target values must parse as integers. Any target holding non-numeric text aborts
				// the loop with ParseDataError, even if it would not have matched.
				if (!int.TryParse(tempTarget.Value, out sourceDataIndex))
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "ChangeRow ParseDataError! Target Param ID : " + tempTarget.Id);
				}

				if (tempTarget.Value == sourceOrientateValue)
				{
					// SetRamValue is called with false, the same flag used for every value write
					// in this processor.
					tempTarget.SetRamValue(currentOrientateValue, false);
				}
			}

			return resultList;
		}

		/// <summary>
		/// Handles a changed parameter value, either a single value or a value inside a row. A
		/// table-attached parameter of a source block goes to SourceTableAttachParamValueChanged
		/// and nothing else runs. Otherwise a change to a parameter that steers the block
		/// orientation or any table orientation rebuilds the affected target ranges. Any other
		/// change returns null.
		/// </summary>
		protected virtual List<BaseSourceArgs> ValueChanged(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
			if (UpdateSource.ValueChanged != args.Source && UpdateSource.RowValueChanged != args.Source)
			{
				return null;
			}

			List<BaseSourceArgs> resultList;
			if (UpdateSource.ValueChanged == args.Source)
			{
				ValueChangedArgs changedArgs = args as ValueChangedArgs;
				int? sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(changedArgs.CurrentParamBase.Id);
				ParamType? changeParamType = InstanceBase<ParamHelper>.Instance.GetParamType(changedArgs.CurrentParamBase.Id);
				// The param's block is nullable; a null block matches no SourceBlocks entry, so
				// the change falls through to the orientation checks.
				if (linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId) && ParamType.TableAttachParam == changeParamType)
				{
					return SourceTableAttachParamValueChanged(template, linkItem, changedArgs);
				}
			}

			int changeParamId = 0;
			resultList = null;

			if (UpdateSource.ValueChanged == args.Source)
			{
				changeParamId = (args as ValueChangedArgs).CurrentParamBase.Id;
			}
			else
			{
				changeParamId = (args as RowValueChangedArgs).CurrentParamBase.Id;
			}

			// Both orientation collections are null-checked because a link may configure neither.
			// The called methods repeat this test, so calling them directly is harmless.
			if ((linkItem.BlockOrientate != null && linkItem.BlockOrientate.GetOrientateParamIds().Contains(changeParamId)) ||
				(linkItem.TableOrientateItems != null && linkItem.TableOrientateItems.Exists(p => p.GetOrientateParamIds().Contains(changeParamId))))
			{
                if (UpdateSource.ValueChanged == args.Source)
                {
                    resultList = TargetOrientateParamValueChanged(template, linkItem, args as ValueChangedArgs);
                }
                else
                {
                    resultList = TargetOrientateRowParamValueChanged(template, linkItem, args as RowValueChangedArgs);
                }
			}

			return resultList;
		}
		#region UpdataTargetParamRange

		/// <summary>
		/// Builds the target's range as a ram-to-UI dictionary from every source, finds the one
		/// target instance selected by targetTable and targetRow, and installs the range. With
		/// updateValue false it stops there and returns null. Otherwise AysnTargetParamValue
		/// decides whether the value must be reset, and its result is returned. A missing target
		/// instance throws NotFindData.
		/// </summary>
		protected virtual ValueChangedArgs UpdataTargetParamRange(TemplateBase template, SourceLinkItem linkItem, bool updateValue,TableParam targetTable = null, RowItemParam targetRow = null)
		{
			Dictionary<string, string> datas = GetTargetParamValueRangeFromSource(template, linkItem, targetTable, targetRow);

			ParamBase source = InstanceBase<ParamLinkItemHelper>.Instance.GetTargetParam(template, linkItem, targetTable, targetRow);
			if (null == source)
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "UpdataTargetParamRange NotFindData! target Param ID : " + linkItem.ParamId);
			}

			source.SetRange(datas, true);
			if (!updateValue)
			{
				return null;
			}

			return AysnTargetParamValue(template, linkItem, source, targetTable, targetRow);
		}
		/// <summary>
		/// Returns null unless the change's trigger is listed by a data-extend item or by a source
		/// block filter. In that case every target's range is rebuilt with value reset, because a
		/// filter change can alter which source data is visible anywhere.
		/// </summary>
		private List<BaseSourceArgs> DataFilter(TemplateBase template, SourceLinkItem linkItem, BaseSourceArgs args)
		{
            if (!IsTriggerExtendFilterWhenDataChanged(linkItem, args)
                && !IsTriggerSourceFilterWhenDataChanged(linkItem, args))
            {
                return null;
            }
			return UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true);
		}

		/// <summary>
		/// Matches the trigger derived from the args against the triggers of all data-extend items
		/// by GetUniqueId. A link without extend items, or a change with no trigger, never matches.
		/// </summary>
		private bool IsTriggerExtendFilterWhenDataChanged(SourceLinkItem linkItem, BaseSourceArgs args)
		{
			if (null == linkItem.DataExtendItems)
			{
				return false;
			}

			TriggerBase trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(args);
			if (null == trigger)
			{
				return false;
			}

			// Triggers are compared by unique id, not by reference, so equal triggers built in
			// different places still match.
			if (!linkItem.DataExtendItems.SelectMany(p => p.GetTriggers()).ToList().Exists(p => p.GetUniqueId() == trigger.GetUniqueId()))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A change triggers source filtering when its trigger is listed by any source block's
		/// filter items. A RowChanged in one block also counts when any filter trigger watches a
		/// row or virtual param property in a different block, because a replaced row can alter
		/// what that filter sees.
		/// </summary>
		private bool IsTriggerSourceFilterWhenDataChanged(SourceLinkItem linkItem, BaseSourceArgs args)
		{
			TriggerBase trigger = InstanceBase<LinkHelper>.Instance.GetTrigger(args);
			if (null == trigger)
			{
				return false;
			}

			List<TriggerBase> filterTriggers = new List<TriggerBase>();
			foreach (SourceBlock tempBlock in linkItem.SourceBlocks)
			{
				if (null != tempBlock.FilterItems)
				{
					filterTriggers.AddRange(tempBlock.FilterItems.SelectMany(q => q.GetTriggers()));
				}
			}

			if (filterTriggers.Exists(p => p.GetUniqueId() == trigger.GetUniqueId()))
			{
				return true;
			}

			if (UpdateSource.RowChanged == args.Source)
			{
				int sourceBlockId = args.GetBlockId();

				foreach (TriggerBase tempTrigger in filterTriggers)
				{
					if (TriggerType.TableParamPropertyChange == tempTrigger.TriggerType)
					{
						TableParamPropertyTrigger proTrigger = tempTrigger as TableParamPropertyTrigger;
						// The different-block test means a filter watching the changed row's own
						// block is not matched by this rule and relies only on the unique-id match
						// above.
						if (proTrigger.BlockId != sourceBlockId )
						{
							ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(proTrigger.ParamId);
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
		/// Walks every product file of every param store whose blocks include the target's block,
		/// and converts the target there according to its param type.
		/// </summary>
		private void SetAllTargetParamToSourceParam(TemplateBase template, int paramId)
		{
			if (null == template)
			{
				return;
			}

			int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);

			foreach (var tempFile in template.ParamStores.SelectMany(p => p.ProductFiles).Where(p=>p.GetBlocks().Exists(q=>q.Id == blockId)))
			{
				SetFileParamToSourceParam(tempFile, paramId);
			}
		}

		private void SetFileParamToSourceParam(ProductFile file, int paramId)
		{
			if (null == file)
			{
				return;
			}

			// Param types other than common, table-attached, row and virtual are left unconverted.
			ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);
			if (ParamType.CommonParam == paramType)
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
        /// Replaces each entry with the target's Id by a SourceParam built from it, in place by
        /// list index, so the file keeps its order. Entries that are already SourceParam are
        /// skipped, so running this twice is harmless.
        /// </summary>
        private void SetCommonParamToSourceParam(ProductFile file, int paramId)
        {
            for (int i = 0; i < file.Params.Count; i++)
            {
                if (file.Params[i].Id == paramId && !( file.Params[i] is SourceParam))
                {
                    file.Params[i] = new SourceParam(file.Params[i]);
                }
            }
        }

        /// <summary>
        /// For a table-attached target, converts the two-dimension data template's copy and then
        /// the copy in every table of that block. The tables come from both Table2D.TableParams and
        /// the file's one-dimension Tables list. Each table is searched by Id in its AttachedData,
        /// and a table without the param is skipped.
        /// </summary>
        private void SetTableAttachParamToSourceParam(ProductFile file, int paramId)
        {
            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
            if (null == blockId)
            {
                return;
            }

            List<TableParam> needCheckTables = new List<TableParam>();
            if (null != file.Table2D)
            {
                if (file.Table2D.BlockID == blockId)
                {
                    ParamBase tempParam = file.Table2D.DataTemplate.GetParamByParamId(paramId);
                    if (null != tempParam && !(tempParam is SourceParam))
                    {
                        int index = file.Table2D.DataTemplate.GetParamList().IndexOf(tempParam);
                        file.Table2D.DataTemplate.GetParamList()[index] = new SourceParam(tempParam);
                    }

                    if (null != file.Table2D.TableParams)
                    {
                        needCheckTables.AddRange(file.Table2D.TableParams);
                    }
                }
            }

            if (null != file.Tables)
            {
                needCheckTables.AddRange(file.Tables.Where(p => p.BlockID == blockId));
            }

            foreach (TableParam table in needCheckTables)
            {
                int index = table.AttachedData.FindIndex(p => p.Id == paramId);
                if (-1 != index)
                {
                    ParamBase param = table.AttachedData[index];
                    if (!(param is SourceParam))
                    {
                        table.AttachedData[index] = new SourceParam(param);
                    }
                }
            }
        }

        /// <summary>
        /// The two-dimension data template is converted for both row types where its param list
        /// holds the parameter. Table templates and row instances are converted only for a RowParam,
        /// so a virtual parameter's rows keep their current type here.
        /// </summary>
        private void SetRowParamToSourceParam(ProductFile file, int paramId)
        {
            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(paramId);
            if (null == blockId)
            {
                return;
            }

            List<TableParam> needCheckTables = new List<TableParam>();
            if (null != file.Table2D)
            {
                if (file.Table2D.BlockID == blockId)
                {
                    ParamBase tempParam = file.Table2D.DataTemplate.GetParamByParamId(paramId);
                    if (null != tempParam && !(tempParam is SourceParam))
                    {
                        int index = file.Table2D.DataTemplate.GetParamList().IndexOf(tempParam);
                        // A virtual parameter is found in the template's virtual list, not in its
                        // param list, and is left unconverted, as the tables below leave it.
                        if (-1 != index)
                        {
                            file.Table2D.DataTemplate.GetParamList()[index] = new SourceParam(tempParam);
                        }
                    }

                    if (null != file.Table2D.TableParams)
                    {
                        needCheckTables.AddRange(file.Table2D.TableParams);
                    }
                }
            }

            if (null != file.Tables)
            {
                needCheckTables.AddRange(file.Tables.Where(p => p.BlockID == blockId));
            }

            // The param type is read once here because each table below converts rows only for
            // RowParam.
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(paramId);

            foreach (TableParam table in needCheckTables)
            {
                ParamBase tableTemplate = table.DataTemplate.GetParamByParamId(paramId);
                if (null != tableTemplate)
                {
                    if (ParamType.RowParam == paramType)
                    {
                        int index = table.DataTemplate.GetParamList().IndexOf(tableTemplate);
                        if (!(tableTemplate is SourceParam))
                        {
                            table.DataTemplate.GetParamList()[index] = new SourceParam(tableTemplate);
                        }

                        foreach (RowItemParam tempRow in table.RowParams)
                        {
                            // Rows are assumed to share the template's param list layout, so the
                            // template's index is reused to address the parameter in every row.
                            tableTemplate = tempRow.GetParamList()[index];
                            if (!(tableTemplate is SourceParam))
                            {
                                tempRow.GetParamList()[index] = new SourceParam(tableTemplate);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a single target instance to SourceParam, identified by both Id and UniqueId,
        /// and returns it; a target that is already SourceParam is returned as is. A common target
        /// is looked up only in BasicFile product files of its block. Table-attached and row
        /// targets need their table or row, and a missing one throws NotFindData. Otherwise null is
        /// returned when nothing matches.
        /// </summary>
        private SourceParam SetTargetParamToSourceParam(TemplateBase template, ParamBase targetParam,TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if(null == template)
            {
                return null;
            }

            if(targetParam is SourceParam)
            {
                return targetParam as SourceParam;
            }

            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(targetParam.Id);
            if (ParamType.CommonParam == paramType)
            {
                int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(targetParam.Id);
                foreach (var tempFile in template.ParamStores.SelectMany(p => p.ProductFiles).Where(p => p.GetFileType() == ProductFileType.BasicFile && p.GetBlocks().Exists(q => q.Id == blockId)))
                {
                    SourceParam result = SetCommonParamToSourceParam(tempFile, targetParam);
                    if (null != result)
                    {
                        return result;
                    }
                }
            }
            else if (ParamType.TableAttachParam == paramType)
            {
                if (null == targetTable)
                {
                    throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "SetParamToSourceParam NotFindData!");
                }

                return SetTableAttachParamToSourceParam(targetTable, targetParam);
            }
            else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
            {
                if (null == targetRow)
                {
                    throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "SetParamToSourceParam NotFindData!");
                }

                return SetRowParamToSourceParam(targetRow, targetParam);
            }

            return null;
        }

        /// <summary>
        /// Converts the first entry whose Id and UniqueId both match and stops. Other copies with
        /// the same Id are left alone. Returns null when the file holds no such instance.
        /// </summary>
        private SourceParam SetCommonParamToSourceParam(ProductFile file, ParamBase targetParam)
        {
            SourceParam result = null;
            for (int i = 0; i < file.Params.Count; i++)
            {
                ParamBase tempParam = file.Params[i];
                if (file.Params[i].Id == targetParam.Id && tempParam.UniqueId == targetParam.UniqueId)
                {
                    result = new SourceParam(file.Params[i]);
                    file.Params[i] = result;

                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when the param's block is unknown, when the table belongs to another block,
        /// when the table has no attached param with that Id, or when the one found is a different
        /// instance by UniqueId. Otherwise the attached entry is replaced in place and returned.
        /// </summary>
        private SourceParam SetTableAttachParamToSourceParam(TableParam targetTable, ParamBase targetParam)
        {
            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(targetParam.Id);
            if (null == blockId)
            {
                return null;
            }

            if (targetTable.BlockID != blockId)
            {
                return null;
            }

            int index = targetTable.AttachedData.FindIndex(p => p.Id == targetParam.Id);
            if (-1 == index)
            {
                return null;
            }

            ParamBase param = targetTable.AttachedData[index];
            if (param.UniqueId != targetParam.UniqueId)
            {
                return null;
            }

            SourceParam newSource = new SourceParam(param);
            targetTable.AttachedData[index] = newSource;

            return newSource;
        }

        /// <summary>
        /// Applies the same checks as the table-attached version, against a row and its BlockID.
        /// </summary>
        private SourceParam SetRowParamToSourceParam(RowItemParam targetRow, ParamBase targetParam)
        {
            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(targetParam.Id);
            if (null == blockId)
            {
                return null;
            }

            if (targetRow.BlockID != blockId)
            {
                return null;
            }

            ParamBase param = targetRow.GetParamByParamId(targetParam.Id);
            if (null == param)
            {
                return null;
            }

            if (param.UniqueId != targetParam.UniqueId)
            {
                return null;
            }

            // A param that the row returns but that is absent from its param list is looked up in
            // the row's virtual param list.
            int index = targetRow.GetParamList().IndexOf(param);
            SourceParam newSource = new SourceParam(param);
            if (-1 == index)
            {
                index = targetRow.GetVirtualParamList().OfType<ParamBase>().ToList().IndexOf(param);
                targetRow.GetVirtualParamList().OfType<ParamBase>().ToList()[index] = newSource;
            }
            else
            {
                targetRow.GetParamList()[index] = newSource;
            }

            return newSource;
        }

		/// <summary>
		/// Rebuilds the ranges of all target instances that take their data from the given source,
		/// dispatched by the target's param type. With both sourceBlockId and sourceTable null,
		/// every instance qualifies. With updateValue true, values may also be reset. Returns the
		/// value changes, possibly empty.
		/// </summary>
		private List<BaseSourceArgs> UpdataAllTargetParamRangeOrientateInSource(TemplateBase template, SourceLinkItem linkItem, bool updateValue, int? sourceBlockId = null, TableParam sourceTable = null)
		{
			List<BaseSourceArgs> resultList = new List<BaseSourceArgs>();

			ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
			if (ParamType.CommonParam == paramType)
			{
				if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable))
				{
					ValueChangedArgs valueChangedArgs = UpdataTargetParamRange(template, linkItem, updateValue);
					if (null != valueChangedArgs)
					{
						resultList.Add(valueChangedArgs);
					}
				}
			}
			else if (ParamType.TableAttachParam == paramType)
			{
				resultList.AddRange(UpdataAttachTargetParamRange(template, linkItem, updateValue, sourceBlockId, sourceTable));
			}
			else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
			{
				resultList.AddRange(UpdataRowTargetParamRange(template, linkItem, updateValue, sourceBlockId,sourceTable));
			}

			return resultList;
		}

		/// <summary>
		/// A table-attached target is refreshed once per table of its own two-dimension block.
		/// Tables whose orientation does not point at the given source are skipped.
		/// </summary>
		private List<ValueChangedArgs> UpdataAttachTargetParamRange(TemplateBase template, SourceLinkItem linkItem, bool updateValue, int? sourceBlockId, TableParam sourceTable)
		{
			int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
			if (null == blockId)
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataAttachTargetParamRange");
			}

			Table2dParam block = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
			if (null == block)
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataAttachTargetParamRange");
			}

			List<ValueChangedArgs> valueChangedArgsList = new List<ValueChangedArgs>();
			foreach (TableParam table in block.TableParams)
			{
				if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable, table))
				{
					ValueChangedArgs valueChangedArgs = UpdataTargetParamRange(template, linkItem, updateValue, table);
					if (null != valueChangedArgs)
					{
						valueChangedArgsList.Add(valueChangedArgs);
					}
				}
			}

			return valueChangedArgsList;
		}

        /// <summary>
        /// Collects every table that can hold the row target: the single table of a one-dimension
        /// block, or every table of a two-dimension block. Each row's instance is then refreshed,
        /// followed by the table's DataTemplate. Block types other than these two give no tables
        /// and an empty result.
        /// </summary>
        private List<BaseSourceArgs> UpdataRowTargetParamRange(TemplateBase template, SourceLinkItem linkItem, bool updateValue, int? sourceBlockId, TableParam sourceTable)
        {
            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
            if (null == blockId)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataRowTargetParamRange");
            }

            BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(blockId.Value);
            if (null == blockType)
            {
                InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataRowTargetParamRange");
            }

            List<TableParam> needCheckTables = new List<TableParam>();
            if (BlockType.OneDimen == blockType)
            {
                TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, blockId.Value);
                if (null == table)
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataRowTargetParamRange");
                }

                needCheckTables.Add(table);
            }
            else if (BlockType.TwoDimen == blockType)
            {
                Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
                if (null == table2d)
                {
                    InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "UpdataRowTargetParamRange");
                }

                needCheckTables.AddRange(table2d.TableParams);
            }

            List<BaseSourceArgs> valueChangedArgsList = new List<BaseSourceArgs>();
            foreach (TableParam table in needCheckTables)
            {
                List<RowItemParam> allRows = new List<RowItemParam>(table.RowParams);
                // The template row is appended after the data rows, so its range is also rebuilt
                // and its value may be reset like any data row.
                allRows.Add(table.DataTemplate);
                foreach (RowItemParam row in allRows)
                {
                    if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable, table, row))
                    {
                        ValueChangedArgs valueChangedArgs = UpdataTargetParamRange(template, linkItem, updateValue, table, row);
                        if (null != valueChangedArgs)
                        {
                            valueChangedArgsList.Add(new RowValueChangedArgs(row, valueChangedArgs.CurrentParamBase.Id, valueChangedArgs.ChangedValue));
                        }
                    }
                }
            }

            return valueChangedArgsList;
        }

		/// <summary>
		/// Merges range entries from all extend items and then from each source block of this
		/// target, in that order. When a key repeats, the last source wins. For example, an extend
		/// entry {"1":"A"} with a source {"1":"B","2":"C"} gives {"1":"B","2":"C"}. Only
		/// combinations of one-dimension row, two-dimension table and two-dimension row contribute;
		/// other pairings add nothing.
		/// </summary>
		private Dictionary<string, string> GetTargetParamValueRangeFromSource(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable = null, RowItemParam targetRow = null)
		{
			List<Dictionary<string, string>> sourceKeyValues = new List<Dictionary<string, string>>();

			if (null != linkItem.DataExtendItems)
			{
				foreach (IDataExtend tempExtend in linkItem.DataExtendItems)
				{
					var extendCollection = tempExtend.GetExtendDatas(template, true, targetTable, targetRow);
					// Extend data must come back as a RamUiValueCollection; any other collection
					// type, or none, is reported as a link configuration error.
					if (null == extendCollection || CollectionDataType.RamUiValue != extendCollection.DataType)
					{
						InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromSource");
					}

					sourceKeyValues.Add((extendCollection as RamUiValueCollection).Values);
				}
			}

			List<int> sourceBlockIds = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceBlockIds(template, linkItem, targetTable, targetRow);
			if (null == sourceBlockIds || !sourceBlockIds.Any())
			{
				// With no source blocks the result is the extend data alone. ToDictionary throws
				// ArgumentException if two extend items share a key, unlike the last-wins merge at
				// the end.
				return sourceKeyValues.SelectMany(p => p).ToDictionary(p => p.Key, p => p.Value);
			}

			foreach (int tempBlockId in sourceBlockIds)
			{
				SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, tempBlockId);
				BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(tempBlockId);
				if (BlockType.OneDimen == blockType && SourceOrientateDataType.Row == orientateType.Value)
				{
					TableParam sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, tempBlockId);
					if (null == sourceTable)
					{
						throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetTargetParamValueRangeFromSource NotFindData! Source Block ID : " + tempBlockId);
					}

					sourceKeyValues.Add(GetTargetParamValueRangeFromOneDimenSourceRow(template, linkItem, sourceTable, targetTable, targetRow));
				}
				else if (BlockType.TwoDimen == blockType && SourceOrientateDataType.Table == orientateType.Value)
				{
					sourceKeyValues.Add(GetTargetParamValueRangeFromTwoDimenSourceTable(template, linkItem, tempBlockId, targetTable, targetRow));
				}
				else if (BlockType.TwoDimen == blockType && SourceOrientateDataType.Row == orientateType.Value)
				{
					sourceKeyValues.Add(GetTargetParamValueRangeFromTwoDimenSourceRow(template, linkItem, tempBlockId, targetTable, targetRow));
				}
			}

            // ToLookup groups all values per key in source order, and Last picks the latest one.
            return sourceKeyValues.SelectMany(p => p).ToLookup(p => p.Key, p => p.Value).ToDictionary(p=>p.Key, p=>p.Last());
		}

		/// <summary>
		/// Builds ram-to-UI pairs from the rows of a source table. The row orientation supplies the
		/// ram keys and the data map supplies the UI text, and both must be configured for the
		/// target param. Rows are first narrowed by the source filter. For example, orientation
		/// values ["0","1","2"] with map values ["Low","Mid","High"] give
		/// {"0":"Low","1":"Mid","2":"High"}.
		/// </summary>
		private Dictionary<string, string> GetTargetParamValueRangeFromOneDimenSourceRow(TemplateBase template, SourceLinkItem linkItem, TableParam sourceTable, TableParam targetTable = null, RowItemParam targetRow = null)
		{
			IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));
			if (null == rowOrientate || !rowOrientate.GetOrientateParamIds().Contains(linkItem.ParamId.Value))
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromOneDimenSourceRow");
			}

			IDataMap dataMap = linkItem.DataMapItems.FirstOrDefault(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceTable.BlockID));
			if (null == dataMap || !dataMap.GetMapParamIds().Contains(linkItem.ParamId.Value))
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromOneDimenSourceRow");
			}

			List<RowItemParam> filterRows = InstanceBase<SourceLinkItemHelper>.Instance.GetOneDimenSourceRowsAfterFilter(template, linkItem, sourceTable, targetTable, targetRow);
			if (null == filterRows || !filterRows.Any())
			{
				return new Dictionary<string, string>();
			}

			// When the target row sits in the source table itself, it is removed, so a row never
			// appears in its own range.
			if (null != targetRow && sourceTable.BlockID == targetRow.BlockID )
			{
				filterRows.Remove(targetRow);
			}

            RowCollection rowsCollection = new RowCollection(sourceTable, filterRows);
			// Orientation values are keyed by param id; only the list under the target's id is
			// used.
			Dictionary<int, List<string>> orientateDatas = rowOrientate.GetAllOrientateParamValues(rowsCollection);
			if (null == orientateDatas || !orientateDatas.Any())
			{
				return new Dictionary<string, string>();
			}

			if (!orientateDatas.ContainsKey(linkItem.ParamId.Value))
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetTargetParamValueRangeFromOneDimenSourceRow NotFindData(1)! Param ID : " + linkItem.ParamId);
			}

			Dictionary<int, List<string>> keyValueCollection = dataMap.GetAllMapParamValues(rowsCollection);
			if (null == keyValueCollection || !keyValueCollection.Any())
			{
				return new Dictionary<string, string>();
			}

			if (!keyValueCollection.ContainsKey(linkItem.ParamId.Value))
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetTargetParamValueRangeFromOneDimenSourceRow NotFindData(2)! Param ID : " + linkItem.ParamId);
			}

			// Keys and UI text are paired by position, so both lists must have the same length or
			// IndexOutRange is thrown.
			if (orientateDatas[linkItem.ParamId.Value].Count != keyValueCollection[linkItem.ParamId.Value].Count)
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.IndexOutRange, "GetTargetParamValueRangeFromOneDimenSourceRow IndexOutRange!");
			}

			List<string> ramValues = new List<string>();
			foreach (string tempValue in orientateDatas[linkItem.ParamId.Value])
			{
				if (null == tempValue)
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "GetTargetParamRamUiValuesFromOneDimenSourceRow ParseDataError!");
				}

				ramValues.Add(tempValue);
			}
			List<string> uiValues = keyValueCollection[linkItem.ParamId.Value];

			Dictionary<string, string> valueRange = new Dictionary<string, string>();
			// Dictionary.Add throws ArgumentException if two filtered rows yield the same
			// orientation value.
			for (int i = 0; i < ramValues.Count; i++)
			{
				valueRange.Add(ramValues[i], uiValues[i]);
			}

			return valueRange;
		}

		/// <summary>
		/// Builds ram-to-UI pairs with one entry per table of a two-dimension source block, after
		/// narrowing by the source filter for the given target table. The table orientation
		/// supplies keys, the data map supplies UI text, and both must cover the target param. An
		/// empty orientation result gives an empty range.
		/// </summary>
		private Dictionary<string, string> GetTargetParamValueRangeFromTwoDimenSourceTable(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId, TableParam targetTable = null, RowItemParam targetRow = null)
		{
			Table2dParam sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
			if (null == sourceTable)
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetTargetParamValueRangeFromTwoDimenSourceTable NotFindData(1)! Source Block ID : " + sourceBlockId);
			}

			ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
			if (null == tableOrientate || !tableOrientate.GetOrientateParamIds().Contains((linkItem.ParamId.Value)))
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromTwoDimenSourceTable");
			}

			IDataMap dataMap = linkItem.DataMapItems.FirstOrDefault(p => p.GetMapBlockItems().Exists(q => q.BlockId == sourceBlockId));
			if (null == dataMap || !dataMap.GetMapParamIds().Contains(linkItem.ParamId.Value))
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromTwoDimenSourceTable");
			}

			List<TableParam> filterTable = InstanceBase<SourceLinkItemHelper>.Instance.GetTwoDimenSourceTablesAfterFilter(template, linkItem, sourceTable, targetTable);

            TableCollection tableCollection = new TableCollection(sourceTable, filterTable);
			Dictionary<int, List<string>> orientateDatas = tableOrientate.GetAllOrientateParamValues(tableCollection);
			if (null == orientateDatas || !orientateDatas.Any())
			{
				return new Dictionary<string, string>();
			}

			if (!orientateDatas.ContainsKey(linkItem.ParamId.Value))
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetTargetParamValueRangeFromTwoDimenSourceTable NotFindData(2)! Param ID : " + linkItem.ParamId);
			}

			Dictionary<int, List<string>> keyValueCollection = dataMap.GetAllMapParamValues(tableCollection);
			if (!keyValueCollection.ContainsKey(linkItem.ParamId.Value))
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetTargetParamValueRangeFromTwoDimenSourceTable NotFindData(3)! Param ID : " + linkItem.ParamId);
			}

			if (orientateDatas[linkItem.ParamId.Value].Count != keyValueCollection[linkItem.ParamId.Value].Count)
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.IndexOutRange, "GetTargetParamValueRangeFromTwoDimenSourceTable IndexOutRange!");
			}

			List<string> ramValues = new List<string>();
			foreach (string tempValue in orientateDatas[linkItem.ParamId.Value])
			{
				if (null == tempValue)
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "GetTargetParamValueRangeFromTwoDimenSourceTable ParseDataError!");
				}

				ramValues.Add(tempValue);
			}
			List<string> uiValues = keyValueCollection[linkItem.ParamId.Value];

			Dictionary<string, string> valueRange = new Dictionary<string, string>();
			// Unlike the row version, a duplicate orientation value keeps its first UI text and
			// later ones are dropped, so no exception is thrown.
			for (int i = 0; i < ramValues.Count; i++)
			{
				if (!valueRange.ContainsKey(ramValues[i]))
				{
					valueRange.Add(ramValues[i], uiValues[i]);
				}
			}

			return valueRange;
		}

		/// <summary>
		/// Handles a row-orientated two-dimension source. If the source block is the target's own
		/// block, the target's own table serves as the source rows and must be given, or
		/// NotFindData is thrown. Otherwise the block's table orientation picks which of its tables
		/// serves this target, and that table's rows are read. When no table is picked, the range
		/// is empty.
		/// </summary>
		private Dictionary<string, string> GetTargetParamValueRangeFromTwoDimenSourceRow(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId, TableParam targetTable = null, RowItemParam targetRow = null)
		{
			int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
			if (blockId == sourceBlockId)
			{
				if ((null == targetTable || blockId != targetTable.BlockID))
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetTargetParamValueRangeFromTwoDimenSourceRow NotFindData!");
				}

				return GetTargetParamValueRangeFromOneDimenSourceRow(template, linkItem, targetTable, targetTable, targetRow);
			}

			ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId));
			if (null == tableOrientate)
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetTargetParamValueRangeFromTwoDimenSourceRow");
			}

			TableParam sourceTable = tableOrientate.GetSourceTable(template, sourceBlockId, targetTable, targetRow);
			if (null == sourceTable)
			{
				return new Dictionary<string, string>();
			}

			return GetTargetParamValueRangeFromOneDimenSourceRow(template, linkItem, sourceTable, targetTable, targetRow);
		}
		#endregion

		#region AysnTargetParamValue

		/// <summary>
		/// Brings a target's value in line with its new range and its current sources. The target
		/// is converted to SourceParam, and its stored source block ids and table id are compared
		/// with the current ones to detect a source switch. The new ones are then stored. On the
		/// first call only HadInit is set. Later, the value is reset to the default when the source
		/// switched or the value is not in the range. Returns null when nothing was reset.
		/// </summary>
		private ValueChangedArgs AysnTargetParamValue(TemplateBase template, SourceLinkItem linkItem, ParamBase targetParam, TableParam targetTable = null, RowItemParam targetRow = null)
		{
            SourceParam sourceTargetParam = null;
            if (!(targetParam is SourceParam))
            {
                sourceTargetParam = SetTargetParamToSourceParam(template, targetParam, targetTable, targetRow);
            }
            else
            {
                sourceTargetParam = targetParam as SourceParam;
            }

			List<int> blockIds = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceBlockIds(template, linkItem, targetTable, targetRow);

			// With no source blocks either now or before, there is nothing to compare or store.
			if (null == blockIds && null == sourceTargetParam.SourceBlockIds)
			{
				return null;
			}

			bool  isParamChanged = false;
			// The sources went from present to none, so the current value no longer refers to
			// anything.
			if (null == blockIds && null != sourceTargetParam.SourceBlockIds)
			{
				isParamChanged = true;
			}
			else if (null != blockIds && null != sourceTargetParam.SourceBlockIds)
			{
				// The block sets are compared by count and membership, not order. If they differ
				// and share nothing, or the block currently orientating the target is not among
				// the shared ones, the value counts as stale.
				if (blockIds.Count != sourceTargetParam.SourceBlockIds.Count || blockIds.Exists(p => !sourceTargetParam.SourceBlockIds.Contains(p)))
				{
					List<int> newBlockIds = blockIds.Where(p => sourceTargetParam.SourceBlockIds.Contains(p)).ToList();
					if (!newBlockIds.Any())
					{
						isParamChanged = true;
					}
					else
					{
						// Called without table or row, so the orientating block is chosen from the
						// link's general source blocks.
						int? currentIndexId = GetTargetParamOrientateSourceBlockId(template, linkItem);
						if (null == currentIndexId || !newBlockIds.Contains(currentIndexId.Value))
						{
							isParamChanged = true;
						}
					}
				}
			}

			uint? newSourceTableId = sourceTargetParam.SourceTableUniqueId;
			// Reaching this loop with isParamChanged false implies blockIds is not null, because
			// the only other case returned earlier. The loop detects a switch of the source table
			// within a row-orientated two-dimension block, and the first differing table found is
			// recorded.
			if (!isParamChanged)
			{
				foreach (int tempBlockId in blockIds)
				{
					SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, tempBlockId);
					BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(tempBlockId);
					if (SourceOrientateDataType.Row == orientateType && BlockType.TwoDimen == blockType)
					{
						TableParam sourceTable = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == tempBlockId)).GetSourceTable(template, tempBlockId, targetTable, targetRow);

						if (null != sourceTable && sourceTable.UniqueId != sourceTargetParam.SourceTableUniqueId)
						{
							newSourceTableId = sourceTable.UniqueId;
							isParamChanged = true;
							break;
						}
					}
				}
			}

			sourceTargetParam.SourceBlockIds = blockIds;
			if (sourceTargetParam.SourceTableUniqueId != newSourceTableId)
			{
				sourceTargetParam.SourceTableUniqueId = newSourceTableId;
			}

            // On the first sync after conversion, sources are recorded but the value is kept. This
            // is what makes InitData leave existing values in place.
            if (!sourceTargetParam.HadInit)
            {
                sourceTargetParam.HadInit = true;
                return null;
            }

			if (!isParamChanged && targetParam.CollectionRange.ContainsRamValue(targetParam.Value))
			{
				return null;
			}

            // The default depends on the range just installed by UpdataTargetParamRange, which is
            // why this step comes after SetRange.
            sourceTargetParam.SetRamValue(GetDefaultParamValue(template, linkItem, targetParam), false);

			return new ValueChangedArgs(targetParam, targetParam.Value);
		}

		/// <summary>
		/// Returns the first source block that currently resolves to data. That is a block whose
		/// table orientation finds a source table or, for a one-dimension block, whose row
		/// orientation finds a source row. For each block the table orientation is tried before the
		/// row orientation. Returns null when no block resolves.
		/// </summary>
		private int? GetTargetParamOrientateSourceBlockId(TemplateBase template, SourceLinkItem linkItem, TableParam targetTable = null, RowItemParam targetRow = null)
		{
			List<int> blockIds = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceBlockIds(template, linkItem, targetTable,targetRow);
			
			if (null == blockIds || !blockIds.Any())
			{
				return null;
			}

			bool hasOrientate = false;
			int orientateBlockId = 0;
			foreach (int tempBlockId in blockIds)
			{
				orientateBlockId = tempBlockId;

				if (null != linkItem.TableOrientateItems)
				{
					ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == tempBlockId));
					if (null != tableOrientate)
					{
						TableParam sourceOrientateTable = tableOrientate.GetSourceTable(template, tempBlockId);
						if (null != sourceOrientateTable)
						{
							hasOrientate = true;

							break;
						}
					}
				}

				if (null != linkItem.RowOrientateItems)
				{
					IRowOrientate tableOrientate = linkItem.RowOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == tempBlockId));
					if (null != tableOrientate)
					{
						BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(tempBlockId);
						if (BlockType.OneDimen == blockType)
						{
							TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, tempBlockId);
							RowItemParam sourceRow = tableOrientate.GetSourceRow(template, table);
							if (null != sourceRow)
							{
								hasOrientate = true;

								break;
							}
						}
					}
				}
			}

			if(!hasOrientate)
			{
				return null;
			}

			return orientateBlockId;
		}

		/// <summary>
		/// Collects every target instance whose data comes from the given source block or table.
		/// That is the common param itself, one attached param per table of the target block, or
		/// the param in every row plus the DataTemplate of each table. An instance that cannot be
		/// found throws NotFindData instead of being skipped.
		/// </summary>
		private List<ParamBase> GetAllTargetParamsOrientateInSource(TemplateBase template, SourceLinkItem linkItem, int? sourceBlockId, TableParam sourceTable)
		{
			List<ParamBase> resultParams = new List<ParamBase>();
			int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
			if (null == blockId)
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetAllTargetParamsOrientateInSource");
			}

			ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
			if (ParamType.CommonParam == paramType)
			{
				ParamBase param = InstanceBase<ParamLinkItemHelper>.Instance.GetTargetParam(template, linkItem);
				if (null == param)
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetAllTargetParamsOrientateInSource NotFindData! Target Param ID : " + linkItem.ParamId);
				}

				if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable, null))
				{
					resultParams.Add(param);
				}
			}
			else if (ParamType.TableAttachParam == paramType)
			{
				Table2dParam targetTable2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
				if (null == targetTable2d)
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetAllTargetParamsOrientateInSource NotFindData! Target Block ID : " + blockId);
				}

				foreach (TableParam table in targetTable2d.TableParams)
				{
					ParamBase param = InstanceBase<ParamLinkItemHelper>.Instance.GetTargetParam(template, linkItem, table);
					if (null == param)
					{
						throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetAllTargetParamsOrientateInSource NotFindData! Target Param ID : " + linkItem.ParamId);
					}

					if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable, table))
					{
						resultParams.Add(param);
					}
				}
			}
			else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
			{
				BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(blockId.Value);
				if (null == blockType)
				{
					InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetAllTargetParamsOrientateInSource");
				}

				List<TableParam> needCheckTables = new List<TableParam>();
				if (BlockType.OneDimen == blockType)
				{
					TableParam table = InstanceBase<TemplateHelper>.Instance.GetTable(template, blockId.Value);
					if (null == table)
					{
						throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetAllTargetParamsOrientateInSource NotFindData! Target Block ID : " + blockId);
					}

					needCheckTables.Add(table);
				}
				else if(BlockType.TwoDimen == blockType)
				{
					Table2dParam table2d = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, blockId.Value);
					if (null == table2d)
					{
						throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetAllTargetParamsOrientateInSource NotFindData! Target Block ID : " + blockId);
					}

					needCheckTables.AddRange(table2d.TableParams);
				}

				foreach (TableParam table in needCheckTables)
				{
					List<RowItemParam> allRows = new List<RowItemParam>(table.RowParams);
					allRows.Add(table.DataTemplate);
					foreach (RowItemParam row in allRows)
					{
						ParamBase param = InstanceBase<ParamLinkItemHelper>.Instance.GetTargetParam(template, linkItem, table, row);
						if (null == param)
						{
							throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "GetAllTargetParamsOrientateInSource NotFindData! Target Param ID : " + linkItem.ParamId);
						}

						if (TargetParamIsOrientateInSource(template, linkItem, sourceBlockId, sourceTable, table, row))
						{
							resultParams.Add(param);
						}
					}
				}
			}

			return resultParams;
		}

		/// <summary>
		/// Decides whether one target instance takes its data from the given source. With no source
		/// given, every target qualifies. A source table overrides sourceBlockId with its own
		/// block. Table-orientated blocks, calls with no table and one-dimension blocks all qualify
		/// once the block is among the target's source blocks. Only a row-orientated two-dimension
		/// block also requires the orientation to pick this same table for the target.
		/// </summary>
		private bool TargetParamIsOrientateInSource(TemplateBase template, SourceLinkItem linkItem, int? sourceBlockId, TableParam sourceTable, TableParam targetTable = null, RowItemParam targetRow = null)
		{
			if (null == sourceBlockId && null == sourceTable)
			{
				return true;
			}

			if (null != sourceTable)
			{
				sourceBlockId = sourceTable.BlockID;
			}

			// A source block outside the link's SourceBlocks is treated as inconsistent data and
			// throws; it does not return false.
			if (!linkItem.SourceBlocks.Exists(p => p.BlockId == sourceBlockId ))
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "TargetParamIsOrientateInSource NotFindData!");
			}

			List<int> sourceBlockIds = InstanceBase<ParamLinkItemHelper>.Instance.GetSourceBlockIds(template, linkItem, targetTable, targetRow);
			if (null == sourceBlockIds || !sourceBlockIds.Contains(sourceBlockId.Value))
			{
				return false;
			}

			SourceOrientateDataType? sourceType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
			if (null == sourceType)
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "TargetParamIsOrientateInSource NotFindData!");
			}

			if (SourceOrientateDataType.Table == sourceType.Value)
			{
				return true;
			}

			if (null == sourceTable)
			{
				return true;
			}

			BlockType? blockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId.Value);
			if (BlockType.TwoDimen != blockType)
			{
				return true;
			}

			// Reference comparison: the table the orientation picks for this target must be the
			// same object as sourceTable. For example, a target orientated at table B returns
			// false when rows of table A change.
			TableParam sourceOrientateTable = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId.Value)).GetSourceTable(template, sourceBlockId.Value, targetTable, targetRow);
			if (null == sourceOrientateTable || sourceTable != sourceOrientateTable)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Value given to a reset target. The link's default data, if configured, supplies its
		/// first key, and otherwise the parameter's own default is used. Either falls back to the
		/// first entry of the current range when it is not allowed and the range is not empty. The
		/// range must already be rebuilt, so call this after SetRange.
		/// </summary>
		private string GetDefaultParamValue(TemplateBase template, SourceLinkItem linkItem, ParamBase param)
		{
            string result = param.DefaultValue;
			if (null != linkItem.DefaultData)
			{
				// The default data must be a non-empty RamUiValueCollection. Its first key becomes
				// the candidate value, and the param's own DefaultValue is ignored.
				var defaultCollection = linkItem.DefaultData.GetDefaultData(template);
				if (CollectionDataType.RamUiValue != defaultCollection.DataType)
				{
					InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetDefaultParamValue");
				}

                RamUiValueCollection ramCollection = defaultCollection as RamUiValueCollection;
                if (!(defaultCollection as RamUiValueCollection).Values.Any())
				{
					InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "GetDefaultParamValue");
				}
                result = ramCollection.Values.FirstOrDefault().Key.ToString();
			}

            // If the range is empty the candidate is kept even though it is not in the range.
            if (!param.CollectionRange.ContainsRamValue(result))
            {
                if (param.CollectionRange.Values.Any())
                {
                    result = param.CollectionRange.Values.FirstOrDefault().Key.ToString();
                }
            }

			return result;
		}
		#endregion

		#region ValueChanged
		/// <summary>
		/// Handles a change to a table-attached param inside a table-orientated two-dimension
		/// source block that the link reads. Target ranges for that block are rebuilt with value
		/// reset. Then, when the block uses Param orientation and both the target and the changed
		/// param are orientation params, targets whose value matches the changed table's
		/// orientation value for the target key are set to the changed param's value.
		/// </summary>
		private List<BaseSourceArgs> SourceTableAttachParamValueChanged(TemplateBase template, SourceLinkItem linkItem, ValueChangedArgs valueChangedArgs)
		{
			int? sourceBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(valueChangedArgs.CurrentParamBase.Id);
			if (null == sourceBlockId)
			{
				return null;
			}

			BlockType? sourceBlockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(sourceBlockId.Value);
			if (BlockType.TwoDimen != sourceBlockType)
			{
				return null;
			}

			// Changes to attached params that this link does not read from the block are ignored.
			if (!InstanceBase<SourceLinkItemHelper>.Instance.GetLinkParamIdsInSourceBlock(template, linkItem, sourceBlockId.Value).Contains(valueChangedArgs.CurrentParamBase.Id))
			{
				return null;
			}

			SourceOrientateDataType? orientateType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceBlockId.Value);
			if (null == orientateType || SourceOrientateDataType.Table != orientateType)
			{
				return null;
			}

			List<BaseSourceArgs> resultList = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true, sourceBlockId);

			ITableOrientate orientateItem = linkItem.TableOrientateItems.FirstOrDefault(p => p.GetOrientateBlockItems().Exists(q => q.BlockId == sourceBlockId.Value));
			if (!orientateItem.GetOrientateParamIds().Contains(linkItem.ParamId.Value) || !orientateItem.GetOrientateParamIds().Contains(valueChangedArgs.CurrentParamBase.Id))
			{
				return resultList;
			}

			OrientateBlockItem orientateBlockIem = orientateItem.GetOrientateBlockItems().FirstOrDefault(p => p.BlockId == sourceBlockId.Value);
			if (OrientateType.Param != orientateBlockIem.OrientateType)
			{
				return resultList;
			}

			Table2dParam sourceTable = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, sourceBlockId.Value);
			TableParam changeTable = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(sourceTable, valueChangedArgs.CurrentParamBase);
			if (null == changeTable)
			{
				return resultList;
			}

            // The collection holds only the changed table, so the orientation yields that table's
            // single value for the target key.
            TableCollection tablesCollection = new TableCollection(sourceTable, null);
            tablesCollection.Tables.Add(changeTable);
			string sourceOrientateValue = orientateItem.GetAllOrientateParamValues(tablesCollection).FirstOrDefault(p => p.Key == linkItem.ParamId).Value.FirstOrDefault();

			List<ParamBase> targetAllParams = GetAllTargetParamsOrientateInSource(template, linkItem, sourceBlockId, null);
			foreach (ParamBase tempTarget in targetAllParams)
			{
				int sourceDataIndex = 0;
				// As in ChangeRow, every collected target must hold an integer or ParseDataError
				// is thrown before any match test.
				if (!int.TryParse(tempTarget.Value, out sourceDataIndex))
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "SourceTableAttachParamValueChanged ParseDataError! Target Param ID : " + tempTarget.Id);
				}

				if (tempTarget.Value == sourceOrientateValue)
				{
					tempTarget.SetRamValue(valueChangedArgs.CurrentParamBase.Value, false);
				}
			}

			return resultList;
		}

        /// <summary>
        /// Handles a change to a param that steers the link's block or table orientation. A common
        /// param change rebuilds every target range with value reset. A table-attached change
        /// rebuilds only the target instances in the table holding the changed param: the attached
        /// target there, or one per row for a row target. These row results are reported as plain
        /// ValueChangedArgs. Other changed param types return null.
        /// </summary>
        private List<BaseSourceArgs> TargetOrientateParamValueChanged(TemplateBase template, SourceLinkItem linkItem, ValueChangedArgs args)
        {
            ParamBase changeParam = args.CurrentParamBase;
            if (null == linkItem.BlockOrientate || !linkItem.BlockOrientate.GetOrientateParamIds().Contains(changeParam.Id))
            {
                if (null == linkItem.TableOrientateItems || !linkItem.TableOrientateItems.Exists(p=> p.GetOrientateParamIds().Contains(changeParam.Id)))
                {
                    return null;
                }
            }
            
            List<BaseSourceArgs> resultList = null;

            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
            ParamType? changedParamType = InstanceBase<ParamHelper>.Instance.GetParamType(changeParam.Id);
            if (ParamType.CommonParam == changedParamType)
            {
                resultList = UpdataAllTargetParamRangeOrientateInSource(template, linkItem, true);
            }
            else if (ParamType.TableAttachParam == changedParamType)
            {
                resultList = new List<BaseSourceArgs>();

                // The changed param's block id is read with .Value, so the changed param must
                // belong to a known block.
                Table2dParam changedBlock = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, InstanceBase<ParamHelper>.Instance.GetBlockByParamId(changeParam.Id).Value);
                TableParam changedTable = InstanceBase<ParamHelper>.Instance.GetTableInTable2d(changedBlock, changeParam);

                if (ParamType.TableAttachParam == paramType)
                {
                    ValueChangedArgs valueChangedArgs = UpdataTargetParamRange(template, linkItem, true, changedTable);
                    if (null != valueChangedArgs)
                    {
                        resultList.Add(valueChangedArgs);
                    }
                }
                else if (ParamType.RowParam == paramType || ParamType.VirtualParam == paramType)
                {
                    foreach (RowItemParam tempRow in changedTable.RowParams)
                    {
                        ValueChangedArgs valueChangedArgs = UpdataTargetParamRange(template, linkItem, true, changedTable, tempRow);
                        if (null != valueChangedArgs)
                        {
                            resultList.Add(valueChangedArgs);
                        }
                    }
                }
            }
            
            return resultList;
        }

        /// <summary>
        /// Handles a change to an orientation param inside a row of the target's own block, so the
        /// orientation can differ per row. Only row and virtual targets are refreshed, and only in
        /// the changed row. Changes in other blocks, or to common or table-attached targets, return
        /// null.
        /// </summary>
        private List<BaseSourceArgs> TargetOrientateRowParamValueChanged(TemplateBase template, SourceLinkItem linkItem, RowValueChangedArgs args)
        {
            RowValueChangedArgs rowValueChangedArgs = args as RowValueChangedArgs;
            ParamBase changeParam = rowValueChangedArgs.CurrentParamBase;
            if (null == linkItem.BlockOrientate || !linkItem.BlockOrientate.GetOrientateParamIds().Contains(changeParam.Id))
            {
                if (null == linkItem.TableOrientateItems || !linkItem.TableOrientateItems.Exists(p => p.GetOrientateParamIds().Contains(changeParam.Id)))
                {
                    return null;
                }
            }
            
            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(linkItem.ParamId.Value);
			if (null == blockId)
			{
				InstanceBase<LinkHelper>.Instance.ThrowLinkConfigError(linkItem, "TargetOrientateRowParamValueChanged");
			}

			int changedBlockId = rowValueChangedArgs.GetBlockId();
			if (blockId != changedBlockId)
			{
				return null;
			}

            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(linkItem.ParamId.Value);
            
			if (ParamType.CommonParam == paramType || ParamType.TableAttachParam == paramType)
			{
                 return null;
			}

			BlockType? changedBlockType = InstanceBase<TemplateHelper>.Instance.GetBlockType(changedBlockId);
			if (null == changedBlockType)
			{
				throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "TargetOrientateRowParamValueChanged NotFindData(1)!");
			}

			List<BaseSourceArgs> resultList = new List<BaseSourceArgs>();

			TableParam changedTable = null;
			if (BlockType.OneDimen == changedBlockType)
			{
				changedTable = InstanceBase<TemplateHelper>.Instance.GetTable(template, changedBlockId);
			}
			else
			{
				// In a two-dimension block the changed row's table is found by matching the row's
				// UniqueId across all tables. A row found in none of them throws NotFindData.
				changedTable = InstanceBase<TemplateHelper>.Instance.GetTable2d(template, changedBlockId).TableParams.FirstOrDefault(p => p.RowParams.Any(q => q.UniqueId == rowValueChangedArgs.CurrentRow.UniqueId));
				if (null == changedTable)
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.NotFindData, "TargetOrientateRowParamValueChanged NotFindData(2)!");
				}
			}

			ValueChangedArgs valueChangedArgs = UpdataTargetParamRange(template, linkItem, true, changedTable, rowValueChangedArgs.CurrentRow);
            if (null != valueChangedArgs)
            {
				resultList.Add(valueChangedArgs);
            }

			return resultList;
		}
		#endregion

		/// <summary>
		/// Renumbers target values after deletions under index orientation, where a value is
		/// position plus startIndex. For example, with startIndex 1 and positions [2,4] deleted,
		/// values "3" and "5" are reset to the default, "4" becomes "3", "6" becomes "4" and "2"
		/// stays. Each args object is built before the write, so it carries the value the target
		/// held before the change.
		/// </summary>
		private List<ValueChangedArgs> DeleteSourceDatas(TemplateBase template, SourceLinkItem linkItem, int? sourceBlockId, TableParam sourceTable, int startIndex, List<int> deletedIndexs)
		{
			List<ValueChangedArgs> valueChangeArgsList = new List<ValueChangedArgs>();

			List<ParamBase> targetAllParams = GetAllTargetParamsOrientateInSource(template, linkItem, sourceBlockId, sourceTable);
			foreach (ParamBase tempTarget in targetAllParams)
			{
				int sourceDataIndex = 0;
				if (!int.TryParse(tempTarget.Value, out sourceDataIndex))
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "DeleteSourceDatas ParseDataError! Target Param ID : " + tempTarget.Id);
				}

				if (deletedIndexs.Exists(p => p + startIndex == sourceDataIndex))
				{
					ValueChangedArgs valueChangedArgs = new ValueChangedArgs(tempTarget, tempTarget.Value);

					tempTarget.SetRamValue(GetDefaultParamValue(template, linkItem, tempTarget), false);
					valueChangeArgsList.Add(valueChangedArgs);
				}
				else
				{
					// Counts the deleted positions below this value. The value drops by that
					// count, so it keeps pointing at the same data.
					int removeCount = deletedIndexs.Count(p => p + startIndex < sourceDataIndex);
					if(removeCount > 0)
					{
						ValueChangedArgs valueChangedArgs = new ValueChangedArgs(tempTarget, tempTarget.Value);

						tempTarget.SetRamValue((sourceDataIndex - removeCount).ToString(), false);
						valueChangeArgsList.Add(valueChangedArgs);
					}
				}
			}

			return valueChangeArgsList;
		}

		/// <summary>
		/// Renumbers target values after one item moved from previousIndex to currentIndex, both
		/// offset by startIndex. Moving from 1 to 3 with startIndex 0 turns 1 into 3, shifts 2 and
		/// 3 down to 1 and 2, and leaves 0 and 4 alone. Moving from 3 to 1 turns 3 into 1 and
		/// shifts 1 and 2 up to 2 and 3.
		/// </summary>
		private void MoveSourceDatas(TemplateBase template, SourceLinkItem linkItem, int? sourceBlockId, TableParam sourceTable, int startIndex, int previousIndex, int currentIndex)
		{
			List<ParamBase> targetAllParams = GetAllTargetParamsOrientateInSource(template, linkItem, sourceBlockId, sourceTable);
			foreach (ParamBase tempTarget in targetAllParams)
			{
				int sourceDataIndex = 0;
				if (!int.TryParse(tempTarget.Value, out sourceDataIndex))
				{
					throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "MoveSourceDatas ParseDataError! Target Param ID : " + tempTarget.Id);
				}

				if (sourceDataIndex == previousIndex + startIndex)
				{
					sourceDataIndex = currentIndex + startIndex;
				}
				else if (sourceDataIndex > (previousIndex + startIndex) && sourceDataIndex <= currentIndex + startIndex)
				{
					sourceDataIndex = sourceDataIndex - 1;
				}
				else if(sourceDataIndex < (previousIndex + startIndex) && sourceDataIndex >= currentIndex + startIndex)
				{
					sourceDataIndex = sourceDataIndex + 1;
				}

				// Every collected target is written, including those whose value did not change,
				// and no change args are produced.
				tempTarget.SetRamValue(sourceDataIndex.ToString(), false);
			}
		}
	}
}
