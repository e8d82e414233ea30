/*
 * Filters source rows by testing a configured parameter's value against FilterValue using
 * FilterType. ParseData validates the configuration and splits FilterValue on '|' for collection
 * filters. It confirms that this very instance is listed among some source block's filter items,
 * switches FilterDataType to rows for table-attached and common parameters, and registers a
 * trigger on the parameter's Value. FilterData runs only after that; for table-attached parameters
 * it hands the row collection to FilterTables. FilterTables evaluates the target table's attached
 * parameter and removes rows from the collection in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 目标值或寄存器值满足条件过滤器
    /// </summary>
    public class ParamInTargetOrCommonValueFilter : DataFilterBase
    {
        #region 属性

        /// <summary>
        /// 参数编号
        /// </summary>
        public int ParamId { get; set; }

        /// <summary>
        /// 过滤值
        /// </summary>
        public string FilterValue { get; set; }

        /// <summary>
        /// 过滤表类型（包含，不包含，范围，超出范围）
        /// </summary>
        public ValueFilterType FilterType { get; set; }

        #endregion

        #region 变量

        /// <summary>
        /// 拆分后的过滤值集合
        /// </summary>
        private List<string> _rangeValues;

        #endregion

        #region 公共方法

        /// <summary>
        /// 数据过滤
        /// </summary>
        /// <param name="template">作业模板</param>
        /// <param name="dataCollection">数据集合</param>
        /// <param name="targetTable">目标表格参数</param>
        /// <param name="targetRow">目标行参数</param>
        public override void FilterData(TemplateBase template,
            CollectionDataBase dataCollection,
            TableParam targetTable = null,
            RowItemParam targetRow = null)
        {
            if (template == null || dataCollection == null)
            {
                throw new ArgumentNullException("FilterData Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.NotParseData, "FilterData NotParseData!");
            }

            // Common parameters are rejected here; any other type, including null, matches no case
            // and leaves the collection unchanged.
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            switch (paramType)
            {
                case ParamType.CommonParam:
                    ThrowFilterDataError();
                    break;
                case ParamType.TableAttachParam:
                    // The as-cast in the next call relies on this check to receive a
                    // RowCollection.
                    if (dataCollection.DataType != CollectionDataType.Row)
                    {
                        ThrowFilterDataError();
                    }

                    FilterTables(dataCollection as RowCollection, targetTable, ParamId);
                    break;
            }
        }

        /// <summary>
        /// 解析配置信息
        /// </summary>
        /// <param name="sourceLinkItem">联动信息</param>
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

            // An empty filter value is a configuration error for every filter type.
            if (string.IsNullOrEmpty(FilterValue))
            {
                ThrowParseDataError();
            }

            // 备注: 如果是集合过滤，则需要拆分过滤值
            if (FilterType == ValueFilterType.InCollection
                || FilterType == ValueFilterType.OutCollection)
            {
                // Example: a FilterValue of "A|B|C" gives ["A", "B", "C"]. For other filter types
                // _rangeValues stays null and is passed as null to the match check.
                _rangeValues = FilterValue.Split('|').ToList();
            }

            // 获取参数所在区块编号。查看是否需要选择此过滤器
            int? paramBlockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(ParamId);
            if (paramBlockId == null)
            {
                ThrowParseDataError();
            }

            // 获取区块编号对应的联动项
            ParamType? paramType = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            // The lookup matches by reference, so another filter object with identical settings
            // does not count; this instance itself must be one of the objects in some source
            // block's FilterItems.
            SourceBlock sourceBlock = sourceLinkItem.SourceBlocks.FirstOrDefault(
                 p => p.FilterItems != null && p.FilterItems.Exists(
                     q =>
                     {
                         if (!(q is ParamInTargetOrCommonValueFilter) ||
                           !ReferenceEquals(q as ParamInTargetOrCommonValueFilter, this))
                         {                           
                             return false;
                         }
                         
                         return true;
                     }));
            if (sourceBlock == null)
            {
                ThrowParseDataError();
            }
            
            // 如果当前联动区块是寄存器模板, 则将需要过滤的数据类型修改成行
            if (paramType == ParamType.TableAttachParam || paramType == ParamType.CommonParam)
            {
                FilterDataType = CollectionDataType.Row;
            }
            
            // paramBlockId.Value cannot fail here because a null block id already threw above, and
            // ParseDataRight is set only after the trigger has been added.
            Triggers.Add(new TableParamPropertyTrigger(paramBlockId.Value, ParamId, "Value", false));
            ParseDataRight = true;
        }

        /// <summary>
        /// 过滤数据中的表格
        /// </summary>
        /// <param name="rowCollection">数据集合</param>
        /// <param name="targetTable">目标表格参数</param>
        /// <param name="attachParamId">附属数据参数编号</param>
        public void FilterTables(RowCollection rowCollection, TableParam targetTable, int attachParamId)
        {
            // Without a target table there is nothing to test, and the row collection is left as
            // it is.
            if (targetTable == null)
            {
                return;
            }

            // The parameter is looked up among the target table's attached data, not in the rows;
            // a missing one is a filter error.
            ParamBase filterParamBase = targetTable.AttachedData.FirstOrDefault(p => p.Id == attachParamId);
            if (filterParamBase == null)
            {
                ThrowFilterDataError();
            }

            // The index advances only when a row is kept; after RemoveAt the next row moves into
            // the same index, so no row is skipped.
            for (int index = 0; index < rowCollection.Rows.Count;)
            {
                if (!InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(filterParamBase,
                    FilterType,
                    FilterValue,
                    _rangeValues))
                {
                    rowCollection.Rows.RemoveAt(index);
                }
                else
                {
                    index++;
                }
            }
        }

        #endregion

        #region 私有方法

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError,
                "ParamSpecialValueFilter ParseData error!");
        }

        private void ThrowFilterDataError()
        {
            throw new ErrorCodeException((int)SourceLinkErrorType.FilterDataError,
                "ParamSpecialValueFilter FilterData error!");
        }

        #endregion
    }
}
