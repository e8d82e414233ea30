/*
 * Filter that keeps or empties a whole data collection depending on whether one parameter's value
 * meets a condition. ParseData runs first: it checks the configuration against the source link
 * item and splits collection-type filter values. It then registers a property trigger on the
 * parameter's Value and sets ParseDataRight. FilterData finds the parameter in the template, in
 * the target table's attached data or in the target row, depending on its parameter type, and
 * clears the collection when the condition fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonBase.CommonLib;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    public class ExtendParamValueFilter : DataFilterBase
    {
        public int ParamId { get; set; }
        public string FilterValue { get; set; }
        public ValueFilterType FilterType { get; set; }

        /// <summary>
        /// Null until ParseData runs with an InCollection or OutCollection filter type, and stays
        /// null for every other type.
        /// </summary>
        private List<string> _rangeValues = null;

        public override void FilterData(TemplateBase template, CollectionDataBase dataCollection, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null || dataCollection == null)
            {
                throw new ArgumentNullException("FilterData Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)ErrorCode.Not_Parse_Data, "FilterData NotParseData!");
            }

            ParamBase targetParam = null;
          

            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            if (paramType == ParamType.NormalParam)
            {
                targetParam = template.GetParamBase(ParamId, false);
            }
            else if (paramType == ParamType.TableAttachParam)
            {
                // A table-attached parameter can only be found through targetTable; when
                // targetTable is null, targetParam stays null and the error below is thrown.
                if (targetTable != null)
                {
                    targetParam = targetTable.AttachedData.FirstOrDefault(p => p.Id == ParamId);
                }
            }
            else
            {
                // Any other parameter type is looked up in the target row, which likewise has to
                // be supplied.
                if (targetRow != null)
                {
                    targetParam = targetRow.GetParamByParamId(ParamId);
                }
            }

            if (targetParam == null)
            {
                ThrowFilterDataError();
            }

            var filterResult = InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(targetParam, FilterType,
                FilterValue, _rangeValues);
            // All or nothing: a failed match empties the entire collection rather than removing
            // single items.
            if (!filterResult)
            {
                ClearCollectionData(dataCollection);
            }
        }

        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            // Returns early once an earlier call has succeeded, so triggers are not registered
            // twice.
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

            if (FilterType == ValueFilterType.InCollection || FilterType == ValueFilterType.OutCollection)
            {
                // For example "1|2|3" gives the list "1", "2", "3"; doubled separators produce
                // empty strings, which are kept.
                _rangeValues = FilterValue.Split('|').ToList();
            }

            var blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(ParamId);
            if (!blockId.HasValue)
            {
                ThrowParseDataError();
            }

            // Finds the data extension whose filter list holds this exact instance; the != test
            // compares references, so a separate filter with equal settings does not count.
            var filters = sourceLinkItem.DataExtendItems.FirstOrDefault(p => p.GetFilters().Exists(q =>
            {
                if (!(q is ExtendParamValueFilter))
                {
                    return false;
                }

                var param = q as ExtendParamValueFilter;
                if (param != this)
                {
                    return false;
                }
                return true;
            }));
            if (filters == null)
            {
                ThrowParseDataError();
            }


            var paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            var linkType = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(sourceLinkItem);
            // For a row link, only normal and table-attached parameters register a trigger; other
            // types pass with an empty trigger list.
            if (linkType == SourceLinkType.RowLink)
            {
                if (paramType == ParamType.NormalParam)
                {
                    Triggers.Add(new CommonParamPropertyTrigger(ParamId, "Value", false));
                }
                else if (paramType == ParamType.TableAttachParam)
                {
                    Triggers.Add(new TableParamPropertyTrigger(blockId.Value, ParamId, "Value", false));
                }
            }
            else
            {
                if (paramType == ParamType.NormalParam)
                {
                    Triggers.Add(new CommonParamPropertyTrigger(ParamId, "Value", false));
                }
                else
                {
                    var sourceBlockId = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkBlockId(sourceLinkItem);
                    if (!sourceBlockId.HasValue)
                    {
                        ThrowParseDataError();
                    }

                    var sourceBlockType = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetBlockType(sourceBlockId.Value);

                    // Outside a row link, a non-normal parameter must belong to the link's own
                    // source block, and that block's type must be known and must not be
                    // NormalBlock.
                    if (!sourceBlockType.HasValue || sourceBlockType.Value == BlockType.NormalBlock || sourceBlockId != blockId)
                    {
                        ThrowParseDataError();
                    }

                    Triggers.Add(new TableParamPropertyTrigger(blockId.Value, ParamId, "Value", false));
                }
            }

            // Reached only after every check has passed; in each branch the triggers are added
            // after the last throw, so a failed call leaves Triggers unchanged.
            ParseDataRight = true;
        }

        public void ClearCollectionData(CollectionDataBase dataCollection)
        {
            // Collections of any other type are left as they are.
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
      

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)ErrorCode.Filter_Code_Not_Match, "ParamSpecialValueFilter ParseData error!");
        }

        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException((int)ErrorCode.Call_Code_MethodError, "ParamSpecialValueFilter FilterData error!");
        }
    }
}
