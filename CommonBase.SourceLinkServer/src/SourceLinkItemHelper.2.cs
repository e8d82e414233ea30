/*
 * Works out how a source link item is wired and what it reacts to. It classifies the link as a
 * param link or a row link, and decides whether each of its source blocks is read by row or by
 * table. It also filters or merges source data and turns row and table update arguments into index
 * lists. From the link's source blocks, orientations, maps and extends it collects the triggers
 * and affects. Orientation results are cached in two dictionaries that are never cleared. Each
 * (link BlockId, link ParamId, source block) key maps to a sequential code, and each code maps to
 * a cached orientation. GetSourceItemTriggers calls GetSourceBlockOrientateType, so collecting
 * triggers also fills that cache.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CommonBase.SourceLinkServer
{
	/// <summary>
	/// Callers in this file reach it both through this and through InstanceBase's Instance, so the
	/// two caches below live as long as the instance does.
	/// </summary>
	internal class SourceLinkItemHelper : InstanceBase<SourceLinkItemHelper>
	{
		/// <summary>
		/// Cached orientation per code from GetSourceBlockOrientateTypeCode. A null value means the
		/// key was already evaluated and gave no orientation, so later calls return null at once.
		/// </summary>
		private Dictionary<long, SourceOrientateDataType?> _sourceOrientateTypeItems = new Dictionary<long, SourceOrientateDataType?>();
		/// <summary>
		/// Returns Row or Table when blockId is one of the link's source blocks and an orientation
		/// covers it. Row orientations are checked before table orientations. Any rule that fails
		/// gives null, and the answer is cached per (link BlockId, ParamId, blockId).
		/// </summary>
		public SourceOrientateDataType? GetSourceBlockOrientateType(SourceLinkItem linkItem, int blockId)
		{
			if (linkItem == null)
			{
				throw new ArgumentNullException("GetSourceBlockOrientateType Argument null!");
			}
			// Null here means blockId is not positive or is not among linkItem.SourceBlocks;
			// nothing is cached then.
			long? sourceBlockOrientateTypeCode = this.GetSourceBlockOrientateTypeCode(linkItem, blockId);
			if (!sourceBlockOrientateTypeCode.HasValue)
			{
				return null;
			}
			// Cache hit: returns the stored value, which can be a cached null.
			if (this._sourceOrientateTypeItems.ContainsKey(sourceBlockOrientateTypeCode.Value))
			{
				return this._sourceOrientateTypeItems[sourceBlockOrientateTypeCode.Value];
			}
			// Null is stored before any check, so every early return below leaves null cached.
			// Only the Row and Table results further down overwrite it.
			this._sourceOrientateTypeItems.Add(sourceBlockOrientateTypeCode.Value, null);
			BlockType? blockType = TemplateHelper.Instance.GetBlockType(blockId);
			// Unknown block types and RAM blocks never get an orientation.
			if (!blockType.HasValue || blockType.Value == BlockType.RAM)
			{
				return null;
			}
			SourceLinkType? sourceLinkType = this.GetSourceLinkType(linkItem);
			if (!sourceLinkType.HasValue)
			{
				return null;
			}
			SourceLinkType? sourceLinkType2 = sourceLinkType;
			// Here & binds tighter than &&, so this reads (ParamLink and has a value) && (no data
			// map lists blockId). A param link is oriented on a block only when some data map
			// covers that block.
			if (sourceLinkType2.GetValueOrDefault() == SourceLinkType.ParamLink & sourceLinkType2.HasValue && (linkItem.DataMapItems == null || !linkItem.DataMapItems.Exists((IDataMap p) => p.GetMapBlockItems().Exists((MapBlockItem q) => q.BlockId == blockId))))
			{
				return null;
			}
			if (linkItem.RowOrientateItems != null && linkItem.RowOrientateItems.Any<IRowOrientate>())
			{
				// Only the first row orientation that lists blockId is used; if that one fails its
				// checks, the table orientations are not tried.
				IRowOrientate rowOrientate = linkItem.RowOrientateItems.FirstOrDefault((IRowOrientate p) => p.GetOrientateBlockItems().Exists((OrientateBlockItem q) => q.BlockId == blockId));
				if (rowOrientate != null)
				{
					BlockType? blockType3 = blockType;
					// For a Row-type block, a row orientation counts only if a table orientation
					// also lists the same block.
					if (BlockType.Row == blockType3.GetValueOrDefault() && blockType3.HasValue && (linkItem.TableOrientateItems == null || !linkItem.TableOrientateItems.Exists((ITableOrientate p) => p.GetOrientateBlockItems().Exists((OrientateBlockItem q) => q.BlockId == blockId))))
					{
						return null;
					}
					SourceLinkType? sourceLinkType3 = sourceLinkType;
					// ParamId.Value cannot fail here, because ParamLink is only returned when
					// ParamId has a value. The link's own param must be one of the orientation's
					// params.
					if (sourceLinkType3.GetValueOrDefault() == SourceLinkType.ParamLink & sourceLinkType3.HasValue && !rowOrientate.GetOrientateParamIds().Contains(linkItem.ParamId.Value))
					{
						return null;
					}
					// Overwrites the provisional null stored above.
					this._sourceOrientateTypeItems[sourceBlockOrientateTypeCode.Value] = new SourceOrientateDataType?(SourceOrientateDataType.Row);
					return new SourceOrientateDataType?(SourceOrientateDataType.Row);
				}
			}
			if (linkItem.TableOrientateItems != null && linkItem.TableOrientateItems.Any<ITableOrientate>())
			{
				ITableOrientate tableOrientate = linkItem.TableOrientateItems.FirstOrDefault((ITableOrientate p) => p.GetOrientateBlockItems().Exists((OrientateBlockItem q) => q.BlockId == blockId));
				if (tableOrientate != null)
				{
					BlockType? blockType4 = blockType;
					// A table orientation is accepted only for Row-type blocks; any other block
					// type falls through to null, which stays cached.
					if (BlockType.Row == blockType4.GetValueOrDefault() && blockType4.HasValue)
					{
						SourceLinkType? sourceLinkType4 = sourceLinkType;
						if (sourceLinkType4.GetValueOrDefault() == SourceLinkType.ParamLink & sourceLinkType4.HasValue && !tableOrientate.GetOrientateParamIds().Contains(linkItem.ParamId.Value))
						{
							return null;
						}
						this._sourceOrientateTypeItems[sourceBlockOrientateTypeCode.Value] = new SourceOrientateDataType?(SourceOrientateDataType.Table);
						return new SourceOrientateDataType?(SourceOrientateDataType.Table);
					}
				}
			}
			return null;
		}
		/// <summary>
		/// ParamId wins over BlockId. Example: ParamId 5 with BlockId 9 gives ParamLink without
		/// looking at block 9. With no ParamId, BlockId 9 of a non-RAM type gives RowLink. Missing
		/// ids, an unknown block type or a RAM block give null.
		/// </summary>
		public SourceLinkType? GetSourceLinkType(SourceLinkItem linkItem)
		{
			if (linkItem == null)
			{
				throw new ArgumentNullException("GetSourceLinkType Argument null!");
			}
			if (linkItem.ParamId.HasValue)
			{
				return new SourceLinkType?(SourceLinkType.ParamLink);
			}
			if (!linkItem.BlockId.HasValue)
			{
				return null;
			}
			BlockType? blockType = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);
			if (!blockType.HasValue)
			{
				return null;
			}
			BlockType? blockType2 = blockType;
			// The & is the non-short-circuit bool and, so both operands are evaluated; the result
			// matches &&.
			if (blockType2.GetValueOrDefault() == BlockType.RAM & blockType2.HasValue)
			{
				return null;
			}
			return new SourceLinkType?(SourceLinkType.RowLink);
		}
		/// <summary>
		/// Prefers the link's own BlockId; otherwise asks ParamHelper for the block that owns
		/// ParamId. Null when neither id is set.
		/// </summary>
		public int? GetSourceLinkBlockId(SourceLinkItem linkItem)
		{
			if (linkItem == null)
			{
				throw new ArgumentNullException("GetSourceLinkBlockId Argument null!");
			}
			int? result = null;
			if (linkItem.BlockId.HasValue)
			{
				result = new int?(linkItem.BlockId.Value);
			}
			else if (linkItem.ParamId.HasValue)
			{
				result = ParamHelper.Instance.GetBlockByParamId(linkItem.ParamId.Value);
			}
			return result;
		}
		/// <summary>
		/// Reads the block id from the first item of the collection, then from the container it
		/// wraps. Example: a Table collection with an empty Tables list but a Table2d returns
		/// Table2d.BlockID.
		/// </summary>
		public int? GetCollectionDataBlockId(CollectionDataBase dataCollection)
		{
			if (dataCollection == null)
			{
				throw new ArgumentNullException("GetBlockId Argument null!");
			}
			// The cast target follows DataType; collection kinds other than Table and Row return
			// null.
			if (CollectionDataType.Table == dataCollection.DataType)
			{
				TableCollection tableCollection = dataCollection as TableCollection;
				if (tableCollection.Tables != null && tableCollection.Tables.Any<TableParam>())
				{
					return new int?(tableCollection.Tables.FirstOrDefault<TableParam>().BlockID);
				}
				if (tableCollection.Table2d != null)
				{
					return new int?(tableCollection.Table2d.BlockID);
				}
			}
			else if (CollectionDataType.Row == dataCollection.DataType)
			{
				RowCollection rowCollection = dataCollection as RowCollection;
				if (rowCollection.Rows != null && rowCollection.Rows.Any<RowItemParam>())
				{
					return new int?(rowCollection.Rows.FirstOrDefault<RowItemParam>().BlockID);
				}
				if (rowCollection.Table != null)
				{
					return new int?(rowCollection.Table.BlockID);
				}
			}
			return null;
		}
		/// <summary>
		/// Returns the source table's rows after every row filter of the link's matching source
		/// block is applied. targetTable and targetRow are passed to each filter unchanged.
		/// </summary>
		public List<RowItemParam> GetOneDimenSourceRowsAfterFilter(TemplateBase template, SourceLinkItem linkItem, TableParam sourceTable, TableParam targetTable = null, RowItemParam targetRow = null)
		{
			if (template == null || linkItem == null || sourceTable == null)
			{
				throw new ArgumentNullException("GetOneDimenSourceRowsAfterFilter Argument null!");
			}
			// The source table must be one of the link's source blocks; otherwise
			// ErrorCodeException 1180161 is thrown.
			SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault((SourceBlock p) => p.BlockId == sourceTable.BlockID);
			if (sourceBlock == null)
			{
				throw new ErrorCodeException(1180161, "GetOneDimenSourceRowsAfterFilter NotFindData! Source Block ID : " + sourceTable.BlockID);
			}
			// ToList copies the rows, so sourceTable.RowParams itself is not reordered or shrunk
			// by the filters.
			List<RowItemParam> list = sourceTable.RowParams.ToList<RowItemParam>();
			// When no filter is of Row type, the copied rows are returned untouched.
			if (sourceBlock.FilterItems != null && sourceBlock.FilterItems.Exists((IDataFilter p) => p.GetFilterDataType() == CollectionDataType.Row))
			{
				RowCollection rowCollection = new RowCollection(sourceTable, list);
				foreach (IDataFilter current in sourceBlock.FilterItems)
				{
					if (CollectionDataType.Row == current.GetFilterDataType())
					{
						// Row filters run in FilterItems order on the shared collection, so each
						// filter sees what the previous ones left.
						current.FilterData(template, rowCollection, targetTable, targetRow);
					}
				}
			}
			// The result is the list handed to the RowCollection, so filtering shows here only as
			// far as the filters change that list.
			return list;
		}
		/// <summary>
		/// Table counterpart of GetOneDimenSourceRowsAfterFilter: it copies Table2d's tables and
		/// runs the matching source block's Table filters in order on a TableCollection built over
		/// that copy.
		/// </summary>
		public List<TableParam> GetTwoDimenSourceTablesAfterFilter(TemplateBase template, SourceLinkItem linkItem, Table2dParam sourceTable2d, TableParam targetTable = null, RowItemParam targetRow = null)
		{
			if (template == null || linkItem == null || sourceTable2d == null)
			{
				throw new ArgumentNullException("GetTwoDimenSourceTablesAfterFilter Argument null!");
			}
			SourceBlock sourceBlock = linkItem.SourceBlocks.FirstOrDefault((SourceBlock p) => p.BlockId == sourceTable2d.BlockID);
			if (sourceBlock == null)
			{
				throw new ErrorCodeException(1180161, "GetTwoDimenSourceTablesAfterFilter NotFindData! Source Block ID : " + sourceTable2d.BlockID);
			}
			// The copy protects sourceTable2d.TableParams, and the returned list reflects the
			// filters only through changes they make to it.
			List<TableParam> list = sourceTable2d.TableParams.ToList<TableParam>();
			if (sourceBlock.FilterItems != null && sourceBlock.FilterItems.Exists((IDataFilter p) => p.GetFilterDataType() == CollectionDataType.Table))
			{
				TableCollection tableCollection = new TableCollection(sourceTable2d, list);
				foreach (IDataFilter current in sourceBlock.FilterItems)
				{
					if (CollectionDataType.Table == current.GetFilterDataType())
					{
						current.FilterData(template, tableCollection, targetTable, targetRow);
					}
				}
			}
			return list;
		}
		/// <summary>
		/// Merges the output of every data extend into one collection whose kind follows the link
		/// type. A param link gives key/value pairs, a row link gives rows, and a link of neither
		/// type gives null.
		/// </summary>
		public CollectionDataBase GetExtendDataCollection(TemplateBase template, SourceLinkItem linkItem, bool doFilter, TableParam targetTable = null, RowItemParam targetRow = null)
		{
			CollectionDataBase result = null;
			// A null linkItem makes GetSourceLinkType throw ArgumentNullException.
			SourceLinkType? sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
			SourceLinkType? sourceLinkType2 = sourceLinkType;
			if (sourceLinkType2.GetValueOrDefault() == SourceLinkType.ParamLink & sourceLinkType2.HasValue)
			{
				RamUiValueCollection ramUiValueCollection = new RamUiValueCollection(null);
				// No extends: an empty collection of the matching kind is returned instead of
				// null.
				if (linkItem.DataExtendItems == null || !linkItem.DataExtendItems.Any<IDataExtend>())
				{
					return ramUiValueCollection;
				}
				using (List<IDataExtend>.Enumerator enumerator = linkItem.DataExtendItems.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						IDataExtend current = enumerator.Current;
						CollectionDataBase extendDatas = current.GetExtendDatas(template, doFilter, targetTable, targetRow);
						// Every extend of a param link must yield RamUiValue data; a different
						// kind stops the merge with ErrorCodeException 1179650.
						if (CollectionDataType.RamUiValue != extendDatas.DataType)
						{
							throw new ErrorCodeException(1179650, "GetOriginalExtendDataCollection GetExtendDataError! Block ID : " + linkItem.BlockId + " Param ID : " + linkItem.ParamId);
						}
						RamUiValueCollection ramUiValueCollection2 = extendDatas as RamUiValueCollection;
						// The first extend to supply a key wins. Example: {a:1} then {a:2, b:3}
						// merges to {a:1, b:3}.
						foreach (KeyValuePair<string, string> current2 in ramUiValueCollection2.Values)
						{
							if (!ramUiValueCollection.Values.ContainsKey(current2.Key))
							{
								ramUiValueCollection.Values.Add(current2.Key, current2.Value);
							}
						}
					}
				}
				result = ramUiValueCollection;
			}
			else
			{
				SourceLinkType? sourceLinkType3 = sourceLinkType;
				if (SourceLinkType.RowLink == sourceLinkType3.GetValueOrDefault() && sourceLinkType3.HasValue)
				{
					RowCollection rowCollection = new RowCollection(null, null);
					if (linkItem.DataExtendItems == null || !linkItem.DataExtendItems.Any<IDataExtend>())
					{
						return rowCollection;
					}
					using (List<IDataExtend>.Enumerator enumerator2 = linkItem.DataExtendItems.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							IDataExtend current3 = enumerator2.Current;
							CollectionDataBase extendDatas2 = current3.GetExtendDatas(template, doFilter, targetTable, targetRow);
							// Row links require Row data from every extend, with the same error
							// code as above.
							if (CollectionDataType.Row != extendDatas2.DataType)
							{
								throw new ErrorCodeException(1179650, "GetOriginalExtendDataCollection GetExtendDataError! Block ID : " + linkItem.BlockId + " Param ID : " + linkItem.ParamId);
							}
							RowCollection rowCollection2 = extendDatas2 as RowCollection;
							// Rows are concatenated in extend order and duplicates are kept.
							rowCollection.Rows.AddRange(rowCollection2.Rows);
						}
					}
					result = rowCollection;
				}
			}
			return result;
		}
		/// <summary>
		/// Fills the current and previous index for a single row or table move and returns true.
		/// Other sources return false and leave both ref values as passed in.
		/// </summary>
		public bool GetMoveInformation(BaseSourceArgs args, ref int currentIndex, ref int previousIndex)
		{
			if (UpdateSource.RowMove == args.Source)
			{
				RowMoveArgs rowMoveArgs = args as RowMoveArgs;
				// IndexOf gives the moved row's position after the move, or -1 if the row is not
				// in the table.
				currentIndex = rowMoveArgs.Table.RowParams.IndexOf(rowMoveArgs.MovedRow);
				previousIndex = rowMoveArgs.PreviousIndex;
			}
			else
			{
				if (UpdateSource.TableMove != args.Source)
				{
					return false;
				}
				TableMoveArgs tableMoveArgs = args as TableMoveArgs;
				currentIndex = tableMoveArgs.Table2d.TableParams.IndexOf(tableMoveArgs.MovedTable);
				previousIndex = tableMoveArgs.PreviousIndex;
			}
			return true;
		}
		/// <summary>
		/// Gathers deleted positions from single and batch row or table deletions, in the order the
		/// args give them. Other sources give an empty list.
		/// </summary>
		public List<int> GetDeleteIndexs(BaseSourceArgs args)
		{
			List<int> list = new List<int>();
			if (UpdateSource.DeleteRow == args.Source)
			{
				DeleteRowArgs deleteRowArgs = args as DeleteRowArgs;
				list.Add(deleteRowArgs.DeletedIndex);
			}
			else if (UpdateSource.BatchDeleteRow == args.Source)
			{
				BatchDeleteRowArgs batchDeleteRowArgs = args as BatchDeleteRowArgs;
				list.AddRange(batchDeleteRowArgs.DeletedIndexs);
			}
			else if (UpdateSource.DeleteTable == args.Source)
			{
				DeleteTableArgs deleteTableArgs = args as DeleteTableArgs;
				list.Add(deleteTableArgs.DeletedIndex);
			}
			else if (UpdateSource.BatchDeleteTable == args.Source)
			{
				BatchDeleteTableArgs batchDeleteTableArgs = args as BatchDeleteTableArgs;
				list.AddRange(batchDeleteTableArgs.DeletedIndexs);
			}
			return list;
		}
		/// <summary>
		/// Additions are taken to sit at the end of the list, so indexes are counted back from the
		/// current count. Other sources, including batch table adds, give an empty list.
		/// </summary>
		public List<int> GetInsertIndexs(BaseSourceArgs args)
		{
			List<int> list = new List<int>();
			if (UpdateSource.AddRow == args.Source)
			{
				AddRowArgs addRowArgs = args as AddRowArgs;
				int item = addRowArgs.CurrentTable.RowParams.Count - 1;
				list.Add(item);
			}
			else if (UpdateSource.BatchAddRow == args.Source)
			{
				BatchAddRowArgs batchAddRowArgs = args as BatchAddRowArgs;
				// Example: 10 rows after adding 3 gives 7, 8, 9 in ascending order.
				for (int i = batchAddRowArgs.AddCount; i > 0; i--)
				{
					list.Add(batchAddRowArgs.CurrentTable.RowParams.Count - i);
				}
			}
			else if (UpdateSource.AddTable == args.Source)
			{
				AddTableArgs addTableArgs = args as AddTableArgs;
				int item = addTableArgs.CurrentTable2dParam.TableParams.Count - 1;
				list.Add(item);
			}
			return list;
		}
		/// <summary>
		/// Collects everything that should re-run this link, with duplicates kept. It takes the
		/// link's own block for row links, then each source block, the orientation params, the
		/// mapped params and the extends' triggers. A null linkItem throws ArgumentNullException.
		/// </summary>
		public TriggerInformation GetTriggerInformation(SourceLinkItem linkItem)
		{
			TriggerInformation triggerInformation = new TriggerInformation();
			SourceLinkType? sourceLinkType = this.GetSourceLinkType(linkItem);
			SourceLinkType? sourceLinkType2 = sourceLinkType;
			if (sourceLinkType2.GetValueOrDefault() == SourceLinkType.RowLink & sourceLinkType2.HasValue)
			{
				// BlockId.Value is safe: RowLink is only returned when ParamId is empty and
				// BlockId is set.
				BlockType? blockType = TemplateHelper.Instance.GetBlockType(linkItem.BlockId.Value);
				if (blockType.HasValue)
				{
					triggerInformation.Triggers.Add(new TableTrigger(TriggerType.ChildRowDelete, linkItem.BlockId.Value, false));
					triggerInformation.Triggers.Add(new TableTrigger(TriggerType.RowChange, linkItem.BlockId.Value, false));
				}
			}
			// Each source block call may fill the orientation cache through
			// GetSourceBlockOrientateType.
			foreach (SourceBlock current in linkItem.SourceBlocks)
			{
				triggerInformation.Triggers.AddRange(this.GetSourceItemTriggers(linkItem, current));
			}
			triggerInformation.Triggers.AddRange(this.GetOrientateTriggers(linkItem));
			// DataMapItems may be null, in which case no map triggers are added.
			if (linkItem.DataMapItems != null)
			using (List<IDataMap>.Enumerator enumerator2 = linkItem.DataMapItems.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					IDataMap current2 = enumerator2.Current;
					using (List<MapBlockItem>.Enumerator enumerator3 = current2.GetMapBlockItems().GetEnumerator())
					{
						while (enumerator3.MoveNext())
						{
							MapBlockItem blockItem = enumerator3.Current;
							// One Value-property trigger per mapped param on that map block;
							// ForEach runs the delegate at once, so blockItem is the current item.
							blockItem.ParamIds.ForEach(delegate(int p)
							{
								triggerInformation.Triggers.Add(new TableParamPropertyTrigger(blockItem.BlockId, p, "Value", false));
							});
						}
					}
				}
			}
			if (linkItem.DataExtendItems != null)
			{
				foreach (IDataExtend current3 in linkItem.DataExtendItems)
				{
					triggerInformation.Triggers.AddRange(current3.GetTriggers());
				}
			}
			return triggerInformation;
		}
		/// <summary>
		/// Describes what applying the link changes. A common param changes its Value property, a
		/// table-owned param changes its Value in the owning block, and a row link changes its
		/// whole block. An unknown link or param type gives an empty result.
		/// </summary>
		public AffectInformation GetInitAffectInformation(SourceLinkItem linkItem)
		{
			AffectInformation affectInformation = new AffectInformation();
			SourceLinkType? sourceLinkType = this.GetSourceLinkType(linkItem);
			if (!sourceLinkType.HasValue)
			{
				return affectInformation;
			}
			if (sourceLinkType.Value == SourceLinkType.ParamLink)
			{
				ParamType? paramType = ParamHelper.Instance.GetParamType(linkItem.ParamId.Value);
				if (!paramType.HasValue)
				{
					return affectInformation;
				}
				ParamType? paramType2 = paramType;
				if (paramType2.GetValueOrDefault() == ParamType.CommonParam & paramType2.HasValue)
				{
					affectInformation.Affects.Add(new CommonParamPropertyAffect(linkItem.ParamId.Value, "Value"));
				}
				else
				{
					// For params other than common params, the owning block must resolve; .Value
					// on an empty result would throw InvalidOperationException.
					int? blockByParamId = ParamHelper.Instance.GetBlockByParamId(linkItem.ParamId.Value);
					affectInformation.Affects.Add(new TableParamPropertyAffect(blockByParamId.Value, linkItem.ParamId.Value, "Value"));
				}
			}
			else
			{
				affectInformation.Affects.Add(new TableAffect(AffectType.BlockChange, linkItem.BlockId.Value));
			}
			return affectInformation;
		}
		/// <summary>
		/// Lists the params of sourceBlockId that the link's table orientations, row orientations
		/// and data maps refer to. Only the first matching block item in each group counts, so ids
		/// can repeat across groups.
		/// </summary>
		public List<int> GetLinkParamIdsInSourceBlock(TemplateBase template, SourceLinkItem linkItem, int sourceBlockId)
		{
			if (template == null || linkItem == null)
			{
				throw new ArgumentNullException("ApplyLink Argument null!");
			}
			List<int> list = new List<int>();
			// A block that is not one of the link's source blocks yields an empty list.
			if (!linkItem.SourceBlocks.Exists((SourceBlock p) => p.BlockId == sourceBlockId))
			{
				return list;
			}
			if (linkItem.TableOrientateItems != null && linkItem.TableOrientateItems.Any<ITableOrientate>())
			{
				// SelectMany flattens all table orientations; the item is used only when it
				// orients by Param.
				OrientateBlockItem orientateBlockItem = linkItem.TableOrientateItems.SelectMany((ITableOrientate p) => p.GetOrientateBlockItems()).FirstOrDefault((OrientateBlockItem q) => q.BlockId == sourceBlockId);
				if (orientateBlockItem != null && OrientateType.Param == orientateBlockItem.OrientateType)
				{
					list.AddRange(orientateBlockItem.ParamIds);
				}
			}
			if (linkItem.RowOrientateItems != null && linkItem.RowOrientateItems.Any<IRowOrientate>())
			{
				OrientateBlockItem orientateBlockItem2 = linkItem.RowOrientateItems.SelectMany((IRowOrientate p) => p.GetOrientateBlockItems()).FirstOrDefault((OrientateBlockItem q) => q.BlockId == sourceBlockId);
				if (orientateBlockItem2 != null && OrientateType.Param == orientateBlockItem2.OrientateType)
				{
					list.AddRange(orientateBlockItem2.ParamIds);
				}
			}
			if (linkItem.DataMapItems != null && linkItem.DataMapItems.Any<IDataMap>())
			{
				// Map items contribute only when they map table param values.
				MapBlockItem mapBlockItem = linkItem.DataMapItems.SelectMany((IDataMap p) => p.GetMapBlockItems()).FirstOrDefault((MapBlockItem q) => q.BlockId == sourceBlockId);
				if (mapBlockItem != null && MapSourceDataType.TableParamValue == mapBlockItem.MapDataType)
				{
					list.AddRange(mapBlockItem.ParamIds);
				}
			}
			return list;
		}
		/// <summary>
		/// Normalises move events so GetMoveInformation only has to handle RowMove and TableMove;
		/// other args are returned as they are.
		/// </summary>
		public BaseSourceArgs ConvertDataMoveArgs(BaseSourceArgs args)
		{
			if (UpdateSource.Table2DMove == args.Source)
			{
				Table2DMoveArgs table2DMoveArgs = args as Table2DMoveArgs;
				return new TableMoveArgs(table2DMoveArgs.CurrentTable2dParam, table2DMoveArgs.CurrentTable, table2DMoveArgs.PreviousPos);
			}
			if (UpdateSource.DownRowMove == args.Source)
			{
				TableMoveDownArgs tableMoveDownArgs = args as TableMoveDownArgs;
				// The row has already moved one step down, so it came from one index lower.
				// Example: now at 4, previous index 3.
				int previousIndex = tableMoveDownArgs.CurrentTable.RowParams.IndexOf(tableMoveDownArgs.CurrentRow);
				return new RowMoveArgs(tableMoveDownArgs.CurrentTable, tableMoveDownArgs.CurrentRow, previousIndex - 1);
			}
			if (UpdateSource.UpRowMove == args.Source)
			{
				TableMoveUpArgs tableMoveUpArgs = args as TableMoveUpArgs;
				int previousIndex2 = tableMoveUpArgs.CurrentTable.RowParams.IndexOf(tableMoveUpArgs.CurrentRow);
				// Moving up means it came from one index higher. Example: now at 4, previous index
				// 5.
				return new RowMoveArgs(tableMoveUpArgs.CurrentTable, tableMoveUpArgs.CurrentRow, previousIndex2 + 1);
			}
			return args;
		}
		/// <summary>
		/// Triggers contributed by one source block. Unknown or RAM blocks and blocks without an
		/// orientation give none.
		/// </summary>
		private IList<TriggerBase> GetSourceItemTriggers(SourceLinkItem linkItem, SourceBlock sourceItem)
		{
			List<TriggerBase> list = new List<TriggerBase>();
			if (sourceItem == null)
			{
				return list;
			}
			BlockType? blockType = TemplateHelper.Instance.GetBlockType(sourceItem.BlockId);
			if (!blockType.HasValue || blockType.Value == BlockType.RAM)
			{
				return list;
			}
			SourceOrientateDataType? sourceBlockOrientateType = this.GetSourceBlockOrientateType(linkItem, sourceItem.BlockId);
			if (!sourceBlockOrientateType.HasValue)
			{
				return list;
			}
			if (BlockType.Row == blockType.Value)
			{
				SourceLinkType? sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
				// An orientation only exists when the link type is known, so this skips row-level
				// triggers only for a param link whose block is row-oriented.
				if (sourceLinkType.GetValueOrDefault() != SourceLinkType.ParamLink || !sourceLinkType.HasValue || SourceOrientateDataType.Table == sourceBlockOrientateType.Value)
				{
					list.Add(new TableTrigger(TriggerType.ChildRowDelete, sourceItem.BlockId, false));
					list.Add(new TableTrigger(TriggerType.RowChange, sourceItem.BlockId, false));
				}
			}
			// Row orientation also has to react to added, removed and reordered rows.
			if (SourceOrientateDataType.Row == sourceBlockOrientateType.Value)
			{
				list.Add(new TableTrigger(TriggerType.RowAdd, sourceItem.BlockId, false));
				list.Add(new TableTrigger(TriggerType.RowDelete, sourceItem.BlockId, false));
				list.Add(new TableTrigger(TriggerType.IndexChange, sourceItem.BlockId, false));
			}
			// The filters' own triggers are appended last.
			if (sourceItem.FilterItems != null)
			{
				foreach (IDataFilter current in sourceItem.FilterItems)
				{
					list.AddRange(current.GetTriggers());
				}
			}
			return list;
		}
		/// <summary>
		/// Turns every orientation param into a Value-property trigger on its param or owning
		/// block. The type of each param decides the trigger kind.
		/// </summary>
		private IList<TriggerBase> GetOrientateTriggers(SourceLinkItem linkItem)
		{
			List<TriggerBase> list = new List<TriggerBase>();
			if (linkItem == null)
			{
				return list;
			}
			SourceLinkType? sourceLinkType = this.GetSourceLinkType(linkItem);
			if (!sourceLinkType.HasValue)
			{
				return list;
			}
			List<int> list2 = new List<int>();
			// Ids from the block, table and row orientations are pooled, and repeats produce
			// repeated triggers.
			if (linkItem.BlockOrientate != null)
			{
				list2.AddRange(linkItem.BlockOrientate.GetOrientateParamIds());
			}
			if (linkItem.TableOrientateItems != null)
			{
				foreach (ITableOrientate current in linkItem.TableOrientateItems)
				{
					list2.AddRange(current.GetOrientateParamIds());
				}
			}
			if (linkItem.RowOrientateItems != null)
			{
				foreach (IRowOrientate current2 in linkItem.RowOrientateItems)
				{
					list2.AddRange(current2.GetOrientateParamIds());
				}
			}
			SourceLinkType? sourceLinkType2 = this.GetSourceLinkType(linkItem);
			if (sourceLinkType2.GetValueOrDefault() == SourceLinkType.ParamLink & sourceLinkType2.HasValue)
			{
				// A param link does not trigger on its own param; every occurrence is removed.
				list2.RemoveAll((int p) => p == linkItem.ParamId.Value);
			}
			foreach (int current3 in list2)
			{
				ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(current3);
				ParamType? paramType2 = paramType;
				// Unknown param types fail each comparison and end at the continue below.
				if (paramType2.GetValueOrDefault() == ParamType.CommonParam & paramType2.HasValue)
				{
					list.Add(new CommonParamPropertyTrigger(current3, "Value", false));
				}
				else
				{
					ParamType? paramType3 = paramType;
					// Table attach params are watched in their owning block.
					if (ParamType.TableAttachParam == paramType3.GetValueOrDefault() & paramType3.HasValue)
					{
						list.Add(new TableParamPropertyTrigger(InstanceBase<ParamHelper>.Instance.GetBlockByParamId(current3).Value, current3, "Value", false));
					}
					else
					{
						ParamType? paramType4 = paramType;
						ParamType? paramType5;
						if (!(ParamType.RowParam == paramType4.GetValueOrDefault() & paramType4.HasValue))
						{
							paramType5 = paramType;
							if (!(ParamType.VirtualParam == paramType5.GetValueOrDefault() & paramType5.HasValue))
							{
								// Params of other types get no trigger.
								continue;
							}
						}
						int value = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(current3).Value;
						SourceLinkType? sourceLinkType3 = sourceLinkType;
						// For a row link, params of its own block are skipped, since
						// GetTriggerInformation already adds RowChange and ChildRowDelete triggers
						// for that block.
						if (!(SourceLinkType.RowLink == sourceLinkType3.GetValueOrDefault() & sourceLinkType3.HasValue) || value != linkItem.BlockId.Value)
						{
							list.Add(new TableParamPropertyTrigger(value, current3, "Value", false));
						}
					}
				}
			}
			return list;
		}
		/// <summary>
		/// Key-to-code table for the orientation cache; codes are handed out in insertion order and
		/// never reused.
		/// </summary>
		private Dictionary<Tuple<int?, int?, int>, long> _sourceOrientateTypeCodes = new Dictionary<Tuple<int?, int?, int>, long>();
		/// <summary>
		/// Builds the cache key for GetSourceBlockOrientateType. Each distinct combination of the
		/// link's BlockId, its ParamId and the source block id gets its own sequential code. It
		/// returns null when the block is not one of the link's source blocks or blockId is not
		/// positive.
		/// </summary>
		private long? GetSourceBlockOrientateTypeCode(SourceLinkItem linkItem, int blockId)
		{
			// Zero and negative block ids have no code, so GetSourceBlockOrientateType returns
			// null without caching.
			if (linkItem == null || blockId <= 0)
			{
				return null;
			}
			if (!linkItem.SourceBlocks.Exists((SourceBlock p) => p.BlockId == blockId))
			{
				return null;
			}
			// The key uses the link's BlockId and ParamId, not the link object, so links with
			// equal ids share one cached orientation per source block.
			Tuple<int?, int?, int> key = Tuple.Create(linkItem.BlockId, linkItem.ParamId, blockId);
			long num;
			if (!this._sourceOrientateTypeCodes.TryGetValue(key, out num))
			{
				// The code is the count before insertion: the first key gets 0, the next new key
				// 1, and so on.
				num = (long)this._sourceOrientateTypeCodes.Count;
				this._sourceOrientateTypeCodes.Add(key, num);
			}
			return new long?(num);
		}
	}
}
