/*
 * Removes from a collection of tables or rows every entry that the row link configured for BlockId
 * yields for the collection's own block. ParseData must run first: it accepts param or row links,
 * sets FilterDataType from the block that holds this filter, registers table triggers on BlockId
 * according to its block type and sets ParseDataRight. The template-level FilterData then checks
 * the link type and that the collection's block is a source block of that row link, fetches the
 * oriented data and passes it to the collection-level FilterData, which drops the matching
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 行联动相互排斥筛选器
    /// </summary>
    public class RowSourceLinkMutexFilter : DataFilterBase
    {
        /// <summary>
        /// Block id whose row link supplies the entries to exclude; triggers are registered on this
        /// block as well.
        /// </summary>
        public int BlockId { get; set; }
        /// <summary>
        /// Only template and dataCollection are required; targetTable and targetRow are not read,
        /// since the block comes from dataCollection itself.
        /// </summary>
        public override void FilterData(TemplateBase template, CollectionDataBase dataCollection, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || dataCollection == null)
            {
                throw new ArgumentNullException("FilterData Argument null!");
            }
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "FilterData NotParseData!");
            }
            // Filtering needs a resolved link type other than ParamLink, so a filter parsed from a
            // param link throws error code 1179651 here.
            var sourceType = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(LinkItem);
            if (!sourceType.HasValue || sourceType == SourceLinkType.ParamLink)
            {
                ThrowFilterDataError();
            }

            SourceLinkItem filterItem = CommonBase.CommonLib.InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(this.BlockId);
            if (filterItem == null)
            {
                ThrowFilterDataError();
            }
            // The collection's own block must be a source block of the row link; a collection from
            // block 12 passes only if that link lists a source block with id 12.
            var filterBlockId = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetCollectionDataBlockId(dataCollection);
            if (!filterBlockId.HasValue)
            {
                ThrowFilterDataError();
            }
            if (!filterItem.SourceBlocks.Exists(p => p.BlockId == filterBlockId.Value))
            {
                ThrowFilterDataError();
            }

            // A null result skips filtering and leaves dataCollection unchanged.
            var filteredDatas = CommonBase.CommonLib.InstanceBase<RowLinkItemHelper>.Instance.GetOrientateSourcedData(template, filterItem, filterBlockId.Value);
            if (filteredDatas != null)
            {
                FilterData(dataCollection, filteredDatas);
            }
        }
        /// <summary>
        /// Returns at once once parsed. LinkItem is replaced before validation, so a failure throws
        /// with LinkItem changed and ParseDataRight still false.
        /// </summary>
        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            if (ParseDataRight)
            {
                return;
            }
            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }
            LinkItem = sourceLinkItem;
            var sourceType = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            if (!sourceType.HasValue)
            {
                ThrowParseDataError();
            }
            // A param link goes to ParseParamSourceLinkData; every other type goes to
            // ParseRowSourceLinkData.
            if (SourceLinkType.ParamLink == sourceType)
            {
                ParseParamSourceLinkData(sourceLinkItem);
            }
            else
            {
                ParseRowSourceLinkData(sourceLinkItem);
            }

            ParseDataRight = true;
        }
        /// <summary>
        /// Validates a param link against the row link of BlockId: the incoming link must hold this
        /// filter object in one of its source blocks, and the row link must list a block with the
        /// same id carrying any filter of this class.
        /// </summary>
        private void ParseParamSourceLinkData(SourceLinkItem sourceLinkItem)
        {
            SourceLinkItem filterItem = CommonBase.CommonLib.InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(this.BlockId);
            if (filterItem == null)
            {
                ThrowParseDataError();
            }
            var sourceItem = sourceLinkItem.SourceBlocks.FirstOrDefault(p => p.FilterItems != null && p.FilterItems.Exists(q =>
            {
                if (!(q is RowSourceLinkMutexFilter))
                {
                    return false;
                }
                var item = q as RowSourceLinkMutexFilter;
                if (item != this)
                {
                    return false;
                }
                return true;
            }));
            var filterItems = filterItem.SourceBlocks.Where(p => p.FilterItems != null && p.FilterItems.Exists(q =>
            {
                if (!(q is RowSourceLinkMutexFilter))
                {
                    return false;
                }
                return true;
            })).ToList();
            if (sourceItem == null || filterItems == null || !filterItems.Exists(p => p.BlockId == sourceItem.BlockId))
            {
                ThrowParseDataError();
            }
            // Orientation is read from the incoming param link; Table gives Table collections,
            // anything else Row collections.
            var blockType = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(sourceLinkItem, sourceItem.BlockId);
            if (!blockType.HasValue)
            {
                ThrowParseDataError();
            }
            if (SourceOrientateDataType.Table == blockType && blockType != null)
            {
                FilterDataType = CollectionDataType.Table;
            }
            else
            {
                FilterDataType = CollectionDataType.Row;
            }
            // Triggers follow the block type of BlockId: Table adds one All trigger, Rows adds
            // AddRowItem then All, and any other or unknown type adds none.
            var sourceBlockType = CommonBase.CommonLib.InstanceBase<TemplateHelper>.Instance.GetBlockType(BlockId);
            if (BlockType.Table == sourceBlockType && sourceBlockType != null)
            {
                Triggers.Add(new TableTrigger(TriggerType.All, this.BlockId));
            }
            else if (BlockType.Rows == sourceBlockType && sourceBlockType != null)
            {
                Triggers.Add(new TableTrigger(TriggerType.AddRowItem, this.BlockId));
                Triggers.Add(new TableTrigger(TriggerType.All, this.BlockId));
            }
        }
        /// <summary>
        /// Unlike the param path, the row link need not list a block carrying this filter class;
        /// only the incoming link must hold this filter object.
        /// </summary>
        public void ParseRowSourceLinkData(SourceLinkItem linkItem)
        {
            SourceLinkItem filterItem = CommonBase.CommonLib.InstanceBase<SourceLinkConfigHelper>.Instance.GetRowLinkItem(this.BlockId);
            if (filterItem == null)
            {
                ThrowParseDataError();
            }
            var sourceItem = linkItem.SourceBlocks.FirstOrDefault(p => p.FilterItems != null && p.FilterItems.Exists(q =>
            {
                if (!(q is RowSourceLinkMutexFilter))
                {
                    return false;
                }
                var item = q as RowSourceLinkMutexFilter;
                if (item != this)
                {
                    return false;
                }
                return true;
            }));
            if (sourceItem == null)
            {
                ThrowParseDataError();
            }
            // Orientation is read from the row link of BlockId rather than from the incoming link,
            // at the id of the block that holds this filter.
            var blockType = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(filterItem, sourceItem.BlockId);
            if (!blockType.HasValue)
            {
                ThrowParseDataError();
            }
            if (SourceOrientateDataType.Table == blockType && blockType != null)
            {
                FilterDataType = CollectionDataType.Table;
            }
            else
            {
                FilterDataType = CollectionDataType.Row;
            }

            // Same trigger choice as the param path, except that nothing is added when BlockId
            // equals the incoming link's BlockId; a link on block 5 with BlockId 5 adds no
            // trigger, while BlockId 8 does.
            var sourceBlockType = CommonBase.CommonLib.InstanceBase<TemplateHelper>.Instance.GetBlockType(BlockId);
            if (BlockType.Table == sourceBlockType && sourceBlockType != null)
            {
                if (BlockId != linkItem.BlockId)
                {
                    Triggers.Add(new TableTrigger(TriggerType.All, this.BlockId));
                }
            }
            else if (BlockType.Rows == sourceBlockType && sourceBlockType != null)
            {
                if (BlockId != linkItem.BlockId)
                {
                    Triggers.Add(new TableTrigger(TriggerType.AddRowItem, this.BlockId));
                    Triggers.Add(new TableTrigger(TriggerType.All, this.BlockId));
                }
            }
        }
        /// <summary>
        /// Excludes in place, the opposite of the attached-parameter filters: each collected
        /// collection removes the source entries it contains, so tables A, B, C against {B} leave A
        /// and C. An empty collected collection removes nothing; a null entry or a DataType
        /// mismatch ends the pass.
        /// </summary>
        public void FilterData(CollectionDataBase sourceDataCollection, List<CollectionDataBase> filteredDatas)
        {
            foreach (var filteredData in filteredDatas)
            {
                if (filteredData == null || sourceDataCollection.DataType != filteredData.DataType)
                {
                    return;
                }
                if (CollectionDataType.Table == sourceDataCollection.DataType)
                {
                    var sourceTables = (sourceDataCollection as TableCollection);
                    var filteredTables = (filteredData as TableCollection);
                    // The index advances only when nothing was removed, because RemoveAt shifts
                    // the next entry into position i.
                    for (int i = 0; i < sourceTables.Tables.Count; )
                    {
                        var table = sourceTables.Tables[i];
                        if (filteredTables.Tables.Contains(table))
                        {
                            sourceTables.Tables.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
                else if (CollectionDataType.Row == sourceDataCollection.DataType)
                {
                    var sourceRows = (sourceDataCollection as RowCollection);
                    var filteredRows = (filteredData as RowCollection);
                    for (int i = 0; i < sourceRows.Rows.Count; )
                    {
                        var row = sourceRows.Rows[i];
                        if (filteredRows.Rows.Contains(row))
                        {
                            sourceRows.Rows.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Every parse validation failure in this class raises error code 1179649.
        /// </summary>
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "ParamSpecialValueFilter ParseData error!");
        }
        /// <summary>
        /// Raised for a missing or param-type link, a missing row link, or a collection block
        /// outside that link.
        /// </summary>
        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException(1179651, "ParamSpecialValueFilter FilterData error!");
        }
    }
}
