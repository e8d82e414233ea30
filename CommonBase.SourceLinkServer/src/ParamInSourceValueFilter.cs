/*
 * Keeps only the rows or tables whose param ParamId satisfies FilterType against FilterValue.
 * ParseData must succeed first. It checks the configuration, splits FilterValue for collection
 * tests and confirms that this filter sits in the source block that owns the param. It then
 * chooses Table or Row by the param's type and registers a trigger on the param's Value.
 * FilterData dispatches to FilterTables for table attach params and to FilterRows for anything
 * else; both remove non-matching entries from the collection in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// Int the param filter. Filter the tables or rows in the blocks by some param in tables or rows.
    /// </summary>
    public class ParamInSourceValueFilter:DataFilterBase{

        /// <summary>
        /// Set only for InCollection and OutCollection; for other filter types it stays null and is
        /// passed to IsMatchCondition as null.
        /// </summary>
        private List<string> _rangeValues;

        public int ParamId { get; set; }

        public string FilterValue { get; set; }

        public ValueFilterType FilterType { get; set; }

        public override void FilterData(TemplateBase template, CollectionDataBase dataCollection,
            TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || dataCollection == null)
            {
                throw new ArgumentNullException("FilterData Argument null!");
            }

            // ParseDataRight is set only at the very end of ParseData, so a parse that threw
            // earlier leaves this filter unusable.
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "FilterData NotParseData!");
            }

            var paramType = ParamHelper.Instance.GetParamType(ParamId);
            if (paramType == null)
            {
                ThrowFilterDataError();
            }

            // A table attach param needs a Table collection, and every other param type needs a
            // Row collection; a mismatch throws 1179651 instead of skipping the filter.
            if (paramType == ParamType.TableAttachParam)
            {
                if (dataCollection.DataType != CollectionDataType.Table)
                {
                    ThrowFilterDataError();
                }
                FilterTables(dataCollection as TableCollection, ParamId);
                return;
            }

            if (dataCollection.DataType != CollectionDataType.Row)
            {
                ThrowFilterDataError();
            }
            FilterRows(dataCollection as RowCollection, ParamId);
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
            if (string.IsNullOrEmpty(FilterValue))
            {
                ThrowParseDataError();
            }

            if (FilterType == ValueFilterType.InCollection || ValueFilterType.OutCollection == FilterType)
            {
                // Example: "A|B|C" gives ["A","B","C"]; Split keeps empty entries, so "A||B" also
                // yields an empty string between them.
                _rangeValues = FilterValue.Split(new[] { '|' }).ToList();
            }


            var paramBlockId = ParamHelper.Instance.GetBlockByParamId(ParamId);
            if (paramBlockId == null)
            {
                ThrowParseDataError();
            }

            var paramType = ParamHelper.Instance.GetParamType(ParamId);
            if (paramType == null)
            {
                ThrowParseDataError();
            }

            // The class defines no == overload, so this compares references: the block must hold
            // this exact filter instance, not an equal copy.
            var filterBlock = sourceLinkItem.SourceBlocks.FirstOrDefault(
                p =>
                    p.FilterItems != null &&
                    p.FilterItems.Exists(
                        q =>
                            q is ParamInSourceValueFilter && (q as ParamInSourceValueFilter) == this));
            if (filterBlock == null)
            {
                ThrowParseDataError();
            }
            // The filter has to sit in the same block that owns ParamId, otherwise parsing fails.
            if (filterBlock.BlockId != paramBlockId.Value)
            {
                ThrowParseDataError();
            }

            if (paramType == ParamType.TableAttachParam)
            {
                FilterDataType = CollectionDataType.Table;

            }
            else
            {
                FilterDataType = CollectionDataType.Row;
            }

            // Recorded in the base Triggers list, so a change to this param's Value in its block
            // can re-run the link.
            Triggers.Add(new TableParamPropertyTrigger(paramBlockId.Value, ParamId, "Value", false));
            ParseDataRight = true;
        }

        public void FilterTables(TableCollection tableCollection, int attachParamId)
        {
            // i advances only when an item is kept, because RemoveAt shifts the next item into
            // slot i. Example: with [T0,T1,T2] where T1 fails, i=1 removes T1, and T2, now at
            // index 1, is checked next.
            for (var i = 0; i < tableCollection.Tables.Count;)
            {
                var paramSource = tableCollection.Tables[i].AttachedData.FirstOrDefault(p => p.Id == attachParamId);
                if (paramSource == null)
                {
                    // A table without the attach param is an error, not a silent drop.
                    ThrowFilterDataError();
                }
                if (!ParamValueHelper.Instance.IsMatchCondition(paramSource, FilterType, FilterValue, _rangeValues))
                {
                    tableCollection.Tables.RemoveAt(i);
                    continue;
                }

                i++;
            }
        }

        /// <summary>
        /// Same in-place removal pattern as FilterTables, applied to rows; a row lacking the param
        /// throws 1179651.
        /// </summary>
        public void FilterRows(RowCollection rowCollection, int rowParamId)
        {
            for (var i = 0; i < rowCollection.Rows.Count;)
            {
                var paramSource = rowCollection.Rows[i].GetParamByParamId(rowParamId);
                if (paramSource == null)
                {
                    ThrowFilterDataError();
                }
                if (!ParamValueHelper.Instance.IsMatchCondition(paramSource, FilterType, FilterValue, _rangeValues))
                {
                    rowCollection.Rows.RemoveAt(i);
                    continue;
                }

                i++;
            }
        }

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "ParamSpecialValueFilter ParseData error!");
        }

        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException(1179651, "ParamSpecialValueFilter FilterData error!");
        }
    }
}
