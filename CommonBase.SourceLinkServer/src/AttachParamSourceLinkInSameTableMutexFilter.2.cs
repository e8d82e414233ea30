/*
 * Narrows a collection of tables or rows to the entries that this ParamId's own link yields for
 * the target table alone. ParseData checks that the incoming link belongs to a different attached
 * parameter in the same block as this ParamId's link, sets FilterDataType, registers one trigger
 * and sets ParseDataRight; the template-level FilterData refuses to run before that. It then
 * confirms targetTable belongs to that block's 2D table, reads that table's oriented data and
 * passes it to the collection-level FilterData, which keeps only entries present in the returned
 * data.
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
    /// 同一表格附表参数联动相互排斥筛选器
    /// </summary>
    public class AttachParamSourceLinkInSameTableMutexFilter : DataFilterBase
    {
        /// <summary>
        /// 附表参数Id.
        /// </summary>
        public int ParamId { get; set; }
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
            // The entries come from this ParamId's own param link, not from the stored LinkItem.
            var filterSourceItem = CommonBase.CommonLib.InstanceBase<SourceLinkConfigHelper>.Instance.GetParamLinkItem(ParamId);
            List<CollectionDataBase> filteredDatas = new List<CollectionDataBase>();
            var filterBlockId = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(filterSourceItem);
            Table2dParam filterTable2dParam = CommonBase.CommonLib.InstanceBase<TemplateHelper>.Instance.GetTable2d(template, filterBlockId.Value);
            // targetTable must be one of the tables of that link's 2D table block, otherwise error
            // code 1179651.
            if (!filterTable2dParam.TableParams.Any(p => p == targetTable))
            {
                ThrowFilterDataError();
            }

            // Only targetTable is queried, so the other tables of the block play no part.
            var datas = CommonBase.CommonLib.InstanceBase<ParamLinkItemHelper>.Instance.GetOrientateSourcedData(template, filterSourceItem, targetTable);
            if (datas != null)
            {
                filteredDatas.AddRange(datas);
            }
            // If nothing was returned the list is empty and dataCollection is left as it is.
            FilterData(dataCollection, filteredDatas);
        }
        /// <summary>
        /// Returns at once once parsed. LinkItem is replaced before any check, so a failure throws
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
            // The incoming link must belong to a different parameter; a link of this same ParamId
            // throws.
            if (this.ParamId == sourceLinkItem.ParamId)
            {
                ThrowParseDataError();
            }
            var sourceType = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            if (!sourceType.HasValue || sourceType != SourceLinkType.ParamLink)
            {
                ThrowParseDataError();
            }
            // The incoming link's ParamId is read with Value, so it must be set; both parameters
            // must then be of type TableAttachParam.
            var sourceParamType = CommonBase.CommonLib.InstanceBase<ParamHelper>.Instance.GetParamType(sourceLinkItem.ParamId.Value);
            var destinateParamType = CommonBase.CommonLib.InstanceBase<ParamHelper>.Instance.GetParamType(this.ParamId);

            if (sourceParamType != ParamType.TableAttachParam
                || destinateParamType != ParamType.TableAttachParam)
            {
                ThrowParseDataError();
            }

            var filterItem = CommonBase.CommonLib.InstanceBase<SourceLinkConfigHelper>.Instance.GetParamLinkItem(this.ParamId);
            if (filterItem == null)
            {
                ThrowParseDataError();
            }

            // Both links must resolve to block ids and the ids must be equal, which keeps the two
            // parameters in the same table block.
            var filterBlockId = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(sourceLinkItem);
            var sourceBlockId = CommonBase.CommonLib.InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(filterItem);
            if (!filterBlockId.HasValue || !sourceBlockId.HasValue || filterBlockId != sourceBlockId)
            {
                ThrowParseDataError();
            }
            // The incoming link must have a source block holding this filter object, and this
            // ParamId's link must list a block with the same id carrying any filter of this class.
            var sourceItem = sourceLinkItem.SourceBlocks.FirstOrDefault(p => p.FilterItems != null && p.FilterItems.Exists(q =>
            {
                if (!(q is AttachParamSourceLinkInSameTableMutexFilter))
                {
                    return false;
                }
                var item = q as AttachParamSourceLinkInSameTableMutexFilter;
                if (item != this)
                {
                    return false;
                }
                return true;
            }));
            var filterItems = filterItem.SourceBlocks.Where(p => p.FilterItems != null && p.FilterItems.Exists(q =>
            {
                if (!(q is AttachParamSourceLinkInSameTableMutexFilter))
                {
                    return false;
                }
                return true;
            })).ToList();
            if (sourceItem == null || filterItems == null || !filterItems.Exists(p => p.BlockId == sourceItem.BlockId))
            {
                ThrowParseDataError();
            }
            // Table orientation on the incoming link's block gives Table collections; any other
            // gives Row collections.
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
            // sourceBlockId equals filterBlockId here, as checked above; the trigger pairs it with
            // this ParamId and the "Value" property.
            Triggers.Add(new TableParamPropertyTrigger((int)sourceBlockId, this.ParamId, "Value"));
            ParseDataRight = true;
        }
        /// <summary>
        /// Keeps in place only entries found in each collected collection: rows R1, R2, R3 against
        /// {R2} leave R2 alone. A null entry or a DataType mismatch ends the pass early.
        /// </summary>
        public void FilterData(CollectionDataBase sourceDataCollection, List<CollectionDataBase> filterDatas)
        {
            foreach (var filteredData in filterDatas)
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
        /// <summary>
        /// Every parse validation failure in this class raises error code 1179649.
        /// </summary>
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "ParamSpecialValueFilter ParseData error!");
        }
        /// <summary>
        /// Raised when targetTable is not part of the linked block.
        /// </summary>
        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException(1179651, "ParamSpecialValueFilter FilterData error!");
        }
    }
}
