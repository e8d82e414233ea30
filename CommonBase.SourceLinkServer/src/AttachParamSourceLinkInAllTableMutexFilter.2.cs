/*
 * Narrows a collection of tables or rows to the entries that every table of a linked 2D table
 * block also yields through the attached parameter's link. ParseData must run first: it checks the
 * link and the parameter, stores LinkItem, sets FilterDataType and registers a trigger, and only
 * then sets ParseDataRight, which the template-level FilterData requires. That FilterData picks
 * which link to read, collects oriented source data table by table, and passes the list to the
 * collection-level FilterData, which removes in place every source entry missing from any
 * collected collection.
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
    /// 所有表格附表参数联动相互排斥筛选器
    /// </summary>
    public class AttachParamSourceLinkInAllTableMutexFilter : DataFilterBase
    {
        /// <summary>
        /// 附表参数Id.
        /// </summary>
        public int ParamId { get; set; }
        /// <summary>
        /// Throws ArgumentNullException when template, dataCollection or targetTable is null;
        /// targetRow is never read.
        /// </summary>
        public override void FilterData(TemplateBase template, CollectionDataBase dataCollection, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || dataCollection == null || targetTable == null)
            {
                throw new ArgumentNullException("FilterData Argument null!");
            }
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "FilterData NotParseData!");
            }
            var sourceType = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(LinkItem);
            if (!sourceType.HasValue)
            {
                ThrowFilterDataError();
            }

            // For a row link the entries come from the attached parameter's own param link, looked
            // up by ParamId; for a param link the stored LinkItem is used directly.
            var filterSourceItem = this.LinkItem;
            if (SourceLinkType.RowLink == sourceType && sourceType != null)
            {
                filterSourceItem = CommonBase.CommonLib.InstanceBase<SourceLinkConfigHelper>.Instance.GetParamLinkItem(this.ParamId);
            }

            List<CollectionDataBase> filteredDatas = new List<CollectionDataBase>();
            // The chosen link must resolve to a block id, because Value on an empty result throws
            // InvalidOperationException before any table is visited.
            var filterBlockId = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(filterSourceItem);
            Table2dParam filterTable2dParam = CommonBase.CommonLib.InstanceBase<TemplateHelper>.Instance.GetTable2d(template, filterBlockId.Value);
            // With a param link the targetTable itself is skipped, so for tables T1, T2, T3 and
            // targetTable T2 only T1 and T3 contribute data; with a row link all three do.
            foreach (var filterTable in filterTable2dParam.TableParams)
            {
                //自己的筛选本表格筛选器已处理,无须再次处理,跳过
                if (sourceType == SourceLinkType.ParamLink && sourceType != null && filterTable == targetTable)
                {
                    continue;
                }
                else
                {
                    // The data is requested with filterTable, so each pass asks for the data of
                    // the looped table.
                    var datas = CommonBase.CommonLib.InstanceBase<ParamLinkItemHelper>.Instance.GetOrientateSourcedData(template, filterSourceItem, filterTable);
                    // A table that yields null adds nothing, and if every table does, the list
                    // stays empty and dataCollection is left unchanged.
                    if (datas != null)
                    {
                        filteredDatas.AddRange(datas);
                    }
                }
            }
            FilterData(dataCollection, filteredDatas);
        }
        /// <summary>
        /// Returns at once once parsed, so later calls keep the first configuration. LinkItem is
        /// replaced before any check, so a failure throws with LinkItem already changed and
        /// ParseDataRight still false.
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
            // ParamId must name a parameter of type TableAttachParam; any other or unknown type
            // throws error code 1179649.
            var paramType = CommonBase.CommonLib.InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            if (ParamType.TableAttachParam != paramType || paramType == null)
            {
                ThrowParseDataError();
            }
            var sourceType = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            if (!sourceType.HasValue)
            {
                ThrowParseDataError();
            }
            // Only a param link takes the first path; every other link type, row links included,
            // is validated by ParseRowSourceLinkData.
            if (SourceLinkType.ParamLink == sourceType && sourceType != null)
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
        /// Validates a param link that belongs to this same parameter and derives the collection
        /// type and the trigger from it.
        /// </summary>
        private void ParseParamSourceLinkData(SourceLinkItem linkItem)
        {
            // The link's ParamId must be set and equal to this ParamId.
            if (this.ParamId != linkItem.ParamId || linkItem.ParamId == null)
            {
                ThrowParseDataError();
            }
            var filterBlockId = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(linkItem);
            if (!filterBlockId.HasValue)
            {
                ThrowParseDataError();
            }
            // Finds the first source block whose filter list holds this very filter object;
            // another instance of this class does not match.
            var sourceItem = linkItem.SourceBlocks.FirstOrDefault(p => p.FilterItems != null && p.FilterItems.Exists(q =>
            {
                if (!(q is AttachParamSourceLinkInAllTableMutexFilter))
                {
                    return false;
                }
                var item = q as AttachParamSourceLinkInAllTableMutexFilter;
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
            // Table orientation of that block gives Table collections; any other orientation gives
            // Row collections.
            var filterType = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceItem.BlockId);
            if (!filterType.HasValue)
            {
                ThrowParseDataError();
            }
            if (SourceOrientateDataType.Table == filterType && filterType != null)
            {
                this.FilterDataType = CollectionDataType.Table;
            }
            else
            {
                this.FilterDataType = CollectionDataType.Row;
            }

            // The trigger pairs the link's block id with this ParamId and the "Value" property;
            // the cast relies on the HasValue check above.
            Triggers.Add(new TableParamPropertyTrigger((int)filterBlockId, this.ParamId, "Value"));
        }
        /// <summary>
        /// Used for links that are not param links: the attached parameter's own param link must
        /// exist and must share the source block that holds this filter.
        /// </summary>
        public void ParseRowSourceLinkData(SourceLinkItem linkItem)
        {
            var filterItem = CommonBase.CommonLib.InstanceBase<SourceLinkConfigHelper>.Instance.GetParamLinkItem(this.ParamId);
            if (filterItem == null)
            {
                ThrowParseDataError();
            }
            var filterBlockId = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(linkItem);
            if (!filterBlockId.HasValue)
            {
                ThrowParseDataError();
            }
            var sourceItem = linkItem.SourceBlocks.FirstOrDefault(p => p.FilterItems != null && p.FilterItems.Exists(q =>
            {
                if (!(q is AttachParamSourceLinkInAllTableMutexFilter))
                {
                    return false;
                }
                var item = q as AttachParamSourceLinkInAllTableMutexFilter;
                if (item != this)
                {
                    return false;
                }
                return true;
            }));
            // Unlike the search above, this accepts blocks carrying any filter of this class, not
            // only this instance.
            var filterItems = filterItem.SourceBlocks.Where(p => p.FilterItems != null && p.FilterItems.Exists(q =>
            {
                if (!(q is AttachParamSourceLinkInAllTableMutexFilter))
                {
                    return false;
                }
                return true;
            })).ToList();

            // For example, if this filter sits in source block 7 of linkItem, the parameter's link
            // must list block 7 with such a filter, or parsing fails.
            if (sourceItem == null || filterItems == null || !filterItems.Exists(p => p.BlockId == sourceItem.BlockId))
            {
                ThrowParseDataError();
            }
            // Orientation is read from the incoming linkItem, not from the parameter's link.
            var blockType = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceBlockOrientateType(linkItem, sourceItem.BlockId);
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
            Triggers.Add(new TableParamPropertyTrigger((int)filterBlockId, this.ParamId, "Value"));
        }
        /// <summary>
        /// Intersects in place: each collected collection removes every source entry it lacks, so
        /// source tables A, B, C against {A, B} then {B, C} end as B alone. An empty collected
        /// collection removes everything.
        /// </summary>
        public void FilterData(CollectionDataBase sourceDataCollection, List<CollectionDataBase> filterDatas)
        {
            foreach (var filteredData in filterDatas)
            {
                // A null entry or one of another DataType ends the whole pass; later collections
                // are ignored while removals already made stay.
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
                        if (!filteredTables.Tables.Contains(table))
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
                        if (!filteredRows.Rows.Contains(row))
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
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "ParamSpecialValueFilter ParseData error!");
        }
        /// <summary>
        /// Raised when the link type cannot be resolved during filtering.
        /// </summary>
        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException(1179651, "ParamSpecialValueFilter FilterData error!");
        }
    }
}
