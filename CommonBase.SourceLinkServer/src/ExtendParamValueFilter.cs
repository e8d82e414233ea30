/*
 * Tests one parameter's value against FilterValue and empties the whole data collection when the
 * value does not match. ParseData must succeed before FilterData is called. It checks the
 * configuration, splits list values, confirms that this filter belongs to one of the source link
 * item's extend items, registers triggers for the parameter's Value, and then sets ParseDataRight.
 * FilterData finds the parameter in one of three places, chosen by its parameter type.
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
    public class ExtendParamValueFilter : DataFilterBase
    {
        /// <summary>
        /// Filled only by ParseData, and only for the Equal, InCollection and OutCollection types;
        /// for every other type it stays null and is passed to IsMatchCondition as null.
        /// </summary>
        private List<string> _rangeValues;

        public ExtendParamValueFilter()
        {

        }
        public int ParamId { get; set; }
        public string FilterValue { get; set; }
        
        public ValueFilterType FilterType { get; set; }

        public override void FilterData(WELRITO.Data.BusinessData.TemplateBase template, CollectionDataBase dataCollection, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || dataCollection == null)
            {
                throw new ArgumentNullException("FilterData Argument null!");
            }
            // Needs a successful ParseData first, because _rangeValues and the triggers are
            // prepared there.
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "FilterData NotParseData!");
            }
            ParamBase paramBase = null;
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            // Common parameters come from the template and table-attached ones from targetTable's
            // AttachedData; any other type is looked up in targetRow. If the needed target is
            // null, paramBase stays null and the check below throws.
            switch (paramType)
            {
                case ParamType.CommonParam:
                    paramBase = template.GetParamBase(ParamId);
                    break;
                case ParamType.TableAttachParam:
                    if (targetTable != null)
                    {
                        paramBase =
                            targetTable.AttachedData.FirstOrDefault(p => p.Id == ParamId);
                    }
                    break;
                default:
                    if (targetRow != null)
                    {
                        paramBase = targetRow.GetParamByParamId(ParamId);
                    }
                    break;
            }
            if (paramBase == null)
            {
                ThrowFilterDataError();
            }
            // The filter is all or nothing: a mismatch clears every item in the collection instead
            // of removing single entries.
            if (!InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(paramBase,FilterType,FilterValue,_rangeValues))
            {
                ClearCollectionData(dataCollection);
            }
        }

        /// <summary>
        /// Returns at once after a successful parse. Every failure throws before ParseDataRight is
        /// set, so a failed parse can be run again.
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
            // FilterValue is required for every filter type, not only for the list types.
            if (string.IsNullOrEmpty(FilterValue))
            {
                ThrowParseDataError();
            }
            // Equal, InCollection and OutCollection take a '|' list, e.g. "1|3|5" gives ["1","3","5"]. Other
            // types pass no list.
            if (FilterType == ValueFilterType.Equal || ValueFilterType.InCollection == this.FilterType || ValueFilterType.OutCollection == this.FilterType)
            {
                _rangeValues = FilterValue.Split('|').ToList();
            }

            var blockid = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(ParamId);
            // The parameter must belong to a known block; that block id is used for table triggers
            // and for the block check below.
            if (!blockid.HasValue)
            {
                ThrowParseDataError();
            }
            // Finds the extend item of the source link item whose filters contain this instance;
            // the parse fails if no such item exists.
            var extDataItem =
                sourceLinkItem.DataExtendItems.FirstOrDefault(
                    p =>
                        p.GetFilters()
                            .Exists(q => q is ExtendParamValueFilter && (q as ExtendParamValueFilter) == this));
            if (extDataItem == null)
            {
                ThrowParseDataError();
            }
            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            var sourceLinkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            switch (sourceLinkType)
            {
                // For a ParamLink source, a common parameter gets a common trigger and a
                // table-attached one gets a table trigger. Any other parameter type adds no
                // trigger, but parsing still succeeds.
                case SourceLinkType.ParamLink:
                    switch (paramType)
                    {
                        case ParamType.CommonParam:
                            this.Triggers.Add(new CommonParamPropertyTrigger(ParamId, "Value"));
                            break;
                        case ParamType.TableAttachParam:
                            this.Triggers.Add(new TableParamPropertyTrigger(blockid.Value, ParamId, "Value"));
                            break;
                    }
                    break;
                default:
                    switch (paramType)
                    {
                        case ParamType.CommonParam:
                            this.Triggers.Add(new CommonParamPropertyTrigger(ParamId, "Value"));
                            break;
                        // For other link types, a non-common parameter needs the source link's
                        // block to be known, to be a non-Common block, and to equal the
                        // parameter's own block.
                        default:
                            var sourceBlockId = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(sourceLinkItem);
                            if (!sourceBlockId.HasValue)
                            {
                                ThrowParseDataError();
                            }
                            var block = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetBlockType(sourceBlockId.Value);
                            if (!block.HasValue || block.Value == CommonBase.LinkBase.BlockType.Common || sourceBlockId.Value != blockid.Value)
                            {
                                ThrowParseDataError();
                            }
                            this.Triggers.Add(new TableParamPropertyTrigger(blockid.Value, ParamId, "Value"));
                            break;
                    }
                    break;
            }
            this.ParseDataRight = true;
        }

        /// <summary>
        /// Empties the collection in place; a collection of any type not listed here is left as it
        /// is.
        /// </summary>
        public void ClearCollectionData(CollectionDataBase dataCollection)
        {
            if (dataCollection is RamUiValueCollection)
            {
                (dataCollection as RamUiValueCollection).Values.Clear();
            }
            else if (dataCollection is RowCollection)
            {
                (dataCollection as RowCollection).Rows.Clear();
            }
            else if (dataCollection is TableCollection)
            {
                (dataCollection as TableCollection).Tables.Clear();
            }
        }

        /// <summary>
        /// Each failure uses the same error code and message, so the message does not say which
        /// check failed.
        /// </summary>
        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "ParamSpecialValueFilter ParseData error!");
        }

        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.FilterDataError, "ParamSpecialValueFilter FilterData error!");
        }
    }
}
