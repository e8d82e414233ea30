/*
 * Filters a collection in place by the value of one parameter. ParseData must succeed first. It
 * checks the configuration, splits FilterValue into a range list for the collection-style filter
 * types, picks Table or Row as the filtered data type, and registers a trigger on the parameter's
 * Value property. FilterData then routes by the parameter's ParamType. Table-attached parameters
 * are looked up in each table's AttachedData of a TableCollection, and other parameters in each
 * row of a RowCollection. An item whose value fails ParamValueHelper.IsMatchCondition is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.CommonLib;
using CommonBase.LinkBase;

using WELRITO.ErrorService;
using CommonBase.BaseDefine;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 原始数据中的参数数据过滤
    /// </summary>
    public class ParamInSourceValueFilter : DataFilterBase
    {
        #region 运行时数据
        /// <summary>
        /// 范围数据
        /// </summary>
        private List<string> _rangeValues;
        #endregion

        #region 用于序列化的属性数据
        /// <summary>
        /// 参数id
        /// </summary>
        public int ParamId { get; set; }

        /// <summary>
        /// 过滤值
        /// </summary>
        public string FilterValue { get; set; }

        /// <summary>
        /// 过滤类型，只能为=,>,<,<=,>=
        /// </summary>
        public ValueFilterType FilterType { get; set; }
        #endregion

        #region 接口实现 数据过滤
        /// <summary>
        /// 是数据过滤
        /// <exception cref="ArgumentException">template或dataCollection为null时抛出</exception>
        /// <exception cref="ErrorCodeException">异常时抛出</exception>
        /// </summary>
        /// <param name="template">模板实例</param>
        /// <param name="dataCollection">数据集合</param>
        /// <param name="targetTable">目标表</param>
        /// <param name="targetRow">目标行</param>
        public override void FilterData(TemplateBase template, CollectionDataBase dataCollection, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            // Both arguments are required; targetTable and targetRow play no part in this filter.
            if (template == null || dataCollection == null)
            {
                throw new ArgumentNullException("FilterData Argument null!");
            }

            // ParseData must have completed first, since it sets ParseDataRight and, for
            // list-style filter types, _rangeValues.
            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "FilterData NotParseData!");
            }

            // The type is looked up on every call, and a null type is not rejected, so it falls
            // through to the row branch below.
            ParamType? type = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);
            if (ParamType.NormalParam == type)
            {
                // Normal parameters are refused here just as in ParseData.
                ThrowFilterDataError();
            }

            // The accepted collection kind follows the parameter type, matching the FilterDataType
            // chosen in ParseData.
            if (ParamType.TableAttachParam == type)
            {
                //附加参数过滤
                if (dataCollection.DataType != CollectionDataType.Table)
                {
                    ThrowFilterDataError();
                }

                FilterTables(dataCollection as TableCollection, ParamId);
            }
            else
            {
                if (dataCollection.DataType != CollectionDataType.Row)
                {
                    ThrowFilterDataError();
                }

                FilterRows(dataCollection as RowCollection, ParamId);
            }
        }

        /// <summary>
        /// ParamSpecialValueFilter特有，表过滤
        /// <exception cref="ErrorCodeException">异常时抛出</exception>
        /// </summary>
        /// <param name="tableCollection">表集合</param>
        /// <param name="attachParamId">需要过滤的参数id</param>
        public void FilterTables(TableCollection tableCollection, int attachParamId)
        {
            // The index only advances when the current table is kept, because after RemoveAt the
            // next table slides into slot i. For example, with tables [A,B,C] where B fails: i=0
            // keeps A (i becomes 1), B is removed leaving [A,C], and i=1 then checks C.
            for (int i = 0; i < tableCollection.Tables.Count; )
            {
                var table = tableCollection.Tables[i];
                var atthDatas = table.AttachedData;

                // The attached parameter is matched by Id. A table without it raises the filter
                // error, and tables removed before that point stay removed.
                var param = atthDatas.FirstOrDefault(p => p.Id == attachParamId);
                if (param == null)
                {
                    ThrowFilterDataError();
                }

                // IsMatchCondition receives both FilterValue and the parsed range list, which is
                // null for filter types that ParseData does not split.
                if (!InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(param,
                    FilterType, FilterValue, _rangeValues))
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
        /// ParamSpecialValueFilter特有，行过滤
        /// <exception cref="ErrorCodeException">异常时抛出</exception>
        /// </summary>
        /// <param name="rowCollection">行集合</param>
        /// <param name="rowParamId">需要过滤的参数编号</param>
        public void FilterRows(RowCollection rowCollection, int rowParamId)
        {
            // This is the same in-place removal loop as FilterTables, applied to rows.
            for (int i = 0; i < rowCollection.Rows.Count; )
            {
                var row = rowCollection.Rows[i];
                // A row missing the parameter raises the filter error instead of being dropped.
                var param = row.GetParamByParamId(rowParamId);
                if (param == null)
                {
                    ThrowFilterDataError();
                }

                if (!InstanceBase<ParamValueHelper>.Instance.IsMatchCondition(param,
                    FilterType, FilterValue, _rangeValues))
                {
                    rowCollection.Rows.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }
        #endregion

        #region 接口实现 IParseData
        /// <summary>
        /// 解析数据
        /// <exception cref="ErrorCodeException">异常时抛出</exception>
        /// </summary>
        /// <param name="sourceLinkItem">规则条目</param>
        public override void ParseData(SourceLinkItem sourceLinkItem)
        {
            // Parsing runs only once, so changing FilterValue or ParamId afterwards has no effect
            // while ParseDataRight stays true.
            if (ParseDataRight)
            {
                return;
            }

            if (sourceLinkItem == null)
            {
                ThrowParseDataError();
            }

            // An empty or null FilterValue is rejected for every filter type, including those that
            // are not split.
            if (string.IsNullOrEmpty(FilterValue))
            {
                ThrowParseDataError();
            }

            // For these filter types, FilterValue is a "|"-separated list of values.
            if (ValueFilterType.NormalMatch == FilterType || ValueFilterType.InCollection == FilterType ||
                ValueFilterType.OutCollection == FilterType)
            {
                //解析范围数据
                _rangeValues = FilterValue.Split('|').ToList();
            }

            //检查系统配置
            int? blockId = InstanceBase<ParamHelper>.Instance.GetBlockByParamId(ParamId);
            // ParamId must belong to a configured block, whose id is compared below with the block
            // that owns this filter.
            if (blockId == null)
            {
                ThrowParseDataError();
            }

            //这里判断类型条件哪些参数能够传递进来
            ParamType? type = InstanceBase<ParamHelper>.Instance.GetParamType(ParamId);

            // Any type other than NormalParam gets past this check, including a null type.
            if (ParamType.NormalParam == type)
            {
                ThrowParseDataError();
            }

            // Finds the source block whose FilterItems hold this filter object, so the filter
            // learns which block it was configured under.
            var block = sourceLinkItem.SourceBlocks.FirstOrDefault(p => (p.FilterItems != null &&
                p.FilterItems.Exists(q => q is ParamInSourceValueFilter && q as ParamInSourceValueFilter == this)));
            //检查blockid
            if (block == null)
            {
                //当前特殊值无与之对应的规则
                ThrowParseDataError();
            }

            // The parameter's configured block must be the block that owns this filter.
            if (block.BlockId != blockId.Value)
            {
                //特殊值对应的规则不一致
                ThrowParseDataError();
            }

            //设置过滤类型
            if (ParamType.TableAttachParam == type)
            {
                FilterDataType = CollectionDataType.Table;
            }
            else
            {
                FilterDataType = CollectionDataType.Row;
            }

            //添加trigger
            Triggers.Add(new TableParamPropertyTrigger(
                  blockId.Value,
                  ParamId,
                  "Value", false));

            // This flag is set last, so a failed check above leaves the filter unparsed and a
            // later call parses it again.
            ParseDataRight = true;

        }
        #endregion

        /// <summary>
        /// All ParseData failures share one error code, and FilterData failures share another.
        /// </summary>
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
