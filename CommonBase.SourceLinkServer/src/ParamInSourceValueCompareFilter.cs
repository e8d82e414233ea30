/*
 * Compares two parameters of the same block inside each table or row of a collection and removes
 * the entries where the comparison fails. ParseData must run first. It rejects list filter types,
 * requires both parameters to sit in one block, rejects common parameters, and needs the source
 * block holding this filter to be a different block. It then records whether tables or rows are
 * filtered and adds a Value trigger for each parameter. FilterData then sends the collection to
 * FilterTables or FilterRows by the type of ParamId1.
 */
using System;
using System.Linq;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    public class ParamInSourceValueCompareFilter : DataFilterBase
    {
        public ParamInSourceValueCompareFilter()
        {

        }
        public int ParamId1 { get; set; }
        public int ParamId2 { get; set; }

        public ValueFilterType FilterType { get; set; }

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
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId1);
            switch (paramType)
            {
                // A common parameter has no per-table or per-row value to compare, so it is
                // refused here as it is in ParseData.
                case ParamType.CommonParam:
                    ThrowFilterDataError();
                    break;
                case ParamType.TableAttachParam:
                    // The collection must match the parameter kind; this check makes the cast
                    // below non-null for a collection whose DataType is set to match its class.
                    if (dataCollection.DataType != CollectionDataType.Table)
                    {
                        ThrowFilterDataError();
                    }
                    FilterTables(dataCollection as TableCollection, ParamId1, ParamId2);
                    break;
                default:
                    if (dataCollection.DataType != CollectionDataType.Row)
                    {
                        ThrowFilterDataError();
                    }
                    FilterRows(dataCollection as RowCollection, ParamId1, ParamId2);
                    break;
            }
        }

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
            // Only single-value comparisons make sense between two parameters, so the collection
            // types are refused.
            if (FilterType == ValueFilterType.InCollection ||ValueFilterType.OutCollection==this.FilterType)
            {
                ThrowParseDataError();
            }
            var blockid1 = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(ParamId1);
            var blockid2 = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(ParamId2);
            // Both parameters must map to the same block, because each pair is read from the same
            // table or row.
            if (!blockid1.HasValue || !blockid2.HasValue || blockid1.Value != blockid2.Value)
            {
                ThrowParseDataError();
            }
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId1);
            switch (paramType)
            {
                case ParamType.CommonParam:
                    ThrowParseDataError();
                    break;
                default:
                    // Finds the source block whose FilterItems include this instance; a source
                    // block with null FilterItems is skipped.
                    var filterVal =
                        sourceLinkItem.SourceBlocks.FirstOrDefault(
                            p =>p.FilterItems!=null&& p.FilterItems.Exists(
                            q => q is ParamInSourceValueCompareFilter && (q as ParamInSourceValueCompareFilter) == this));
                    // The filter must sit on a source block that is not the parameters' own block.
                    if (filterVal == null || filterVal.BlockId == blockid1.Value)
                    {
                        ThrowParseDataError();
                    }
                    if (paramType == ParamType.TableAttachParam)
                    {
                        this.FilterDataType = CollectionDataType.Table;
                    }
                    else
                    {
                        this.FilterDataType = CollectionDataType.Row;
                    }

                    // blockid1 equals blockid2 here, so both triggers use one block id.
                    this.Triggers.Add(new TableParamPropertyTrigger(blockid1.Value, ParamId1, "Value"));
                    this.Triggers.Add(new TableParamPropertyTrigger(blockid1.Value, ParamId2, "Value"));
                    break;
            }
            this.ParseDataRight = true;
        }

        /// <summary>
        /// The index moves on only when a table is kept; after RemoveAt the next table shifts into
        /// slot i. For example, with tables [A,B,C] where B fails: A is kept (i=1), B is removed,
        /// then C, now at index 1, is checked. A table missing either parameter throws partway
        /// through, and tables removed before that stay removed.
        /// </summary>
        public void FilterTables(TableCollection tableCollection,int attachParamId1,int attachParamId2)
        {
            for (int i = 0; i < tableCollection.Tables.Count; )
            {
                var table = tableCollection.Tables[i];
                var tableparam1 = table.AttachedData.FirstOrDefault(p => p.Id == attachParamId1);
                var tableparam2 = table.AttachedData.FirstOrDefault(p => p.Id == attachParamId2);
                if (tableparam1 == null || tableparam2 == null)
                {
                    ThrowFilterDataError();
                }
                if (!InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(tableparam1, tableparam2, FilterType))
                {
                    tableCollection.Tables.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// Walks the rows the same way FilterTables walks tables: i moves on only for kept rows,
        /// and a missing parameter throws with earlier removals already done.
        /// </summary>
        public void FilterRows(RowCollection rowCollection, int rowParamId1, int rowParamId2)
        {
            for (int i = 0; i < rowCollection.Rows.Count; )
            {
                var row = rowCollection.Rows[i];
                var rowparam1 = row.GetParamByParamId(rowParamId1);
                var rowparam2 = row.GetParamByParamId(rowParamId2);
                if (rowparam1 == null || rowparam2 == null)
                {
                    ThrowFilterDataError();
                }
                if (!InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(rowparam1, rowparam2, FilterType))
                {
                    rowCollection.Rows.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "SourceParamValueCompareFilter ParseData error!");
        }

        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.FilterDataError, "SourceParamValueCompareFilter FilterData error!");
        }
    }
}
