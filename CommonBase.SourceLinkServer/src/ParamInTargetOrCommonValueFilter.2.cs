/*
 * Filters a row collection by one parameter's value, and ParseData must run before FilterData.
 * ParseData checks that FilterValue is set, that ParamId belongs to a block and that some source
 * block of the link item lists this exact filter. It then splits collection-style filter values,
 * sets FilterDataType to Row for table-attached or common parameters, and registers a trigger on
 * the parameter's Value. FilterData rejects common parameters and, for table-attached ones,
 * removes rows from the collection in place; for other parameter types it leaves the collection
 * unchanged.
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
    public class ParamInTargetOrCommonValueFilter : DataFilterBase
    {
        
        public int ParamId { get; set; }

        public string FilterValue { get; set; }

        public ValueFilterType FilterType { get; set; }

        /// <summary>
        /// Filled only for MustEqual, InCollection and OutCollection; stays null for other filter types.
        /// </summary>
        private List<string> _rangeValues;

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

            ParamType? type = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            if (type == ParamType.CommonParam)
            {
                ThrowFilterDataError();
            }
            if (type == ParamType.TableAttachParam)
            {
                // Table-attached filtering only works on row data; any other collection type
                // throws code 1179651.
                if (dataCollection.DataType != CollectionDataType.Row)
                {
                    ThrowFilterDataError();
                }
                FilterTables(dataCollection as RowCollection, targetTable, ParamId);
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
            
            
            if (string.IsNullOrEmpty(this.FilterValue))
            {
                ThrowParseDataError();
            }
            if (this.FilterType == ValueFilterType.MustEqual || this.FilterType == ValueFilterType.InCollection
                || this.FilterType == ValueFilterType.OutCollection)
            {
                // For example "A|B|C" yields ["A", "B", "C"]; for other filter types _rangeValues
                // stays null and the matcher gets FilterValue with a null list.
                this._rangeValues = this.FilterValue.Split('|').ToList();
            }
            //ParamId 有效
            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(this.ParamId);
            if (blockId == null)
            {
                ThrowParseDataError();
            }
            
            ParamType? type = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            //存在与ParamId 对应的SourceBlock, 且ParamId参数值过滤通过此Filter
            SourceBlock soureBlock = sourceLinkItem.SourceBlocks.FirstOrDefault(p => p.FilterItems != null && p.FilterItems.Exists(q =>
            {
                if (!(q is ParamInTargetOrCommonValueFilter))
                {
                    return false;
                }
                ParamInTargetOrCommonValueFilter filter = q as ParamInTargetOrCommonValueFilter;
                // Compared with != against this object, so a different filter with equal settings
                // does not count; the source block must hold this very instance.
                if (filter != this)
                {
                    return false;
                }
                
                return true;
            }));
            if (soureBlock == null)
            {
                ThrowParseDataError();
            }

            if (type == ParamType.TableAttachParam || type == ParamType.CommonParam)
            {
                this.FilterDataType = CollectionDataType.Row;
            }
            // Registers the trigger on the parameter's Value property within its own block, only
            // after every check above has passed.
            Triggers.Add(new TableParamPropertyTrigger(blockId.Value, this.ParamId, "Value", false));
            ParseDataRight = true;
        }

        public void FilterTables(RowCollection rowCollection, TableParam targetTable, int attachParamId)
        {
            // Without a target table there is nothing to compare against, so the rows are kept as
            // they are.
            if (targetTable == null)
            {
                return;
            }
            //如果指定表格存在此参数， 则根据此参数的筛选条件和筛选值过滤表格集
            var filterParam = targetTable.AttachedData.FirstOrDefault(p => p.Id == attachParamId);
            if (filterParam == null)
            {
                ThrowFilterDataError();
            }
            // The match test reads the target table's parameter rather than the row at pos, so one
            // call keeps every row or removes all of them. After RemoveAt the next row slides into
            // pos, which is why pos only advances when a row is kept.
            for (int pos = 0; pos < rowCollection.Rows.Count; )
            {
                if (!InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(filterParam, this.FilterType
                    , this.FilterValue, this._rangeValues))
                {
                    //不满足条件， 删除此Row
                    rowCollection.Rows.RemoveAt(pos);
                    continue;//不增加pos
                }
                else
                {
                    pos++;
                }
            }
            return;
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
