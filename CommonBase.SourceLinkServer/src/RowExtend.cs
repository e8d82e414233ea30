/*
 * Adds extra rows to a row-linked block. Each RowParamExtendItem gives one parameter's RAM values
 * and, optionally, its UI values, and column i across all items forms new row i. ParseData only
 * validates this configuration and parses the filters. The rows are built lazily on the first
 * GetExtendDatas by InitExtendRows, which copies the block's template row, widens the value ranges
 * of parameters that have UI values, and sets each RAM value. The built rows are cached in _rows
 * and rebuilt when an '@'-prefixed value made them language-dependent and the current language has
 * since changed.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// Row类型扩展
    /// </summary>
    public class RowExtend : DataExtendBase
    {
        /// <summary>
        /// Set by GetRealValue while rows are built, whenever a RAM or UI value starts with '@'.
        /// </summary>
        private bool _affectByLanguageType = false;

        /// <summary>
        /// The language in effect when _rows was last built, which GetExtendDatas compares against
        /// the current one.
        /// </summary>
        private LanguageType _currentLanguageType;

        /// <summary>
        /// Cached extended rows; null means they have not been built yet.
        /// </summary>
        private List<RowItemParam> _rows;

        /// <summary>
        /// 参数扩展信息集合
        /// </summary>
        [XmlArrayItem(ElementName = "RowParamExtendItem", Type = typeof(RowParamExtendItem))]
        public List<RowParamExtendItem> RowParamExtendItems { get; set; }

        /// <summary>
        /// 获取扩展数据
        /// </summary>
        /// <param name="template"></param>
        /// <param name="doFilter"></param>
        /// <param name="targetTable"></param>
        /// <param name="targetRow"></param>
        /// <returns></returns>
        public override CollectionDataBase GetExtendDatas(TemplateBase template, bool doFilter, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetExtendDatas Argument null!");
            }

            if (!ParseDataRight)
            {
                throw new ErrorCodeException(1179667, "GetExtendDatas NotParseData!");
            }

            //受语言化影响和当前语言化已经修改
            if (_affectByLanguageType && InstanceBase<LinkHelper>.Instance.GetCurrentLanguageType() != _currentLanguageType)
            {
                // Clearing both the flag and the cache forces ParseData to validate again and the
                // rows to be rebuilt below with the new language's texts.
                ParseDataRight = false;
                _rows = null;
                ParseData(LinkItem);
            }

            // On the first call, or after a language change, the rows are built and cached.
            if (_rows == null)
            {
                InitExtendRows(template);
            }

            if (!_rows.Any())
            {
                return null;
            }

            // The collection gets its own list, so filters that remove rows leave the cached _rows
            // intact, but the row objects themselves are shared with the cache.
            RowCollection collection = new RowCollection(targetTable);

            collection.Rows.AddRange(_rows);

            if (!doFilter)
            {
                //不用过滤，直接返回
                return collection;
            }

            if (FilterItems == null || !FilterItems.Any())
            {
                //没有过滤条件，直接返回
                return collection;
            }

            //数据过滤
            foreach (var filter in FilterItems)
            {
                // Filters run in order on the same collection, each seeing only the rows earlier
                // filters kept.
                filter.FilterData(template, collection, null, null);
            }

            return collection;
        }

        /// <summary>
        /// 解析数据
        /// <exception cref="G2CPS.ErrorService.ErrorCodeException">异常时抛出</exception> 
        /// </summary>
        /// <param name="linkItem">规则条目</param>
        public override void ParseData(SourceLinkItem linkItem)
        {
            if (ParseDataRight)
            {
                return;
            }

            // A block id is required, because InitExtendRows later fetches that block's template
            // row.
            if (linkItem == null || linkItem.BlockId == null)
            {
                ThrowParseDataError();
            }

            LinkItem = linkItem;

            // Only row-type links are accepted.
            var type = InstanceBase<SourceLinkItemHelper>.Instance.GetSourceLinkType(linkItem);
            if (type == null || SourceLinkType.RowLink != type)
            {
                ThrowParseDataError();
            }

            if (RowParamExtendItems == null || !RowParamExtendItems.Any())
            {
                ThrowParseDataError();
            }

            // The first item's RAM value count fixes how many rows are added.
            if (RowParamExtendItems.FirstOrDefault().RamValues == null || !RowParamExtendItems.FirstOrDefault().RamValues.Any())
            {
                ThrowParseDataError();
            }


            int valuesCount = RowParamExtendItems.FirstOrDefault().RamValues.Count;
            // Every item must list the same number of RAM values.
            if (RowParamExtendItems.Exists(p => p.RamValues.Count != valuesCount))
            {
                ThrowParseDataError();
            }

            foreach (var item in RowParamExtendItems)
            {
                // UI values are optional per item: null or empty is allowed, but otherwise the
                // count must equal the row count, so Ram [a,b] with Ui [x] is rejected.
                if (item.UiValues != null && item.UiValues.Any() && valuesCount != item.UiValues.Count)
                {
                    ThrowParseDataError();
                }
            }

            if (FilterItems != null)
            {
                // Filters are parsed here with the same link item so that they are ready before
                // GetExtendDatas applies them.
                FilterItems.ForEach(p => p.ParseData(linkItem));
            }

            // _affectByLanguageType is only set later, in GetRealValue during InitExtendRows, so
            // the language is also recorded there when the rows are built.
            if (_affectByLanguageType)
            {
                //记录下当前语言化类型
                _currentLanguageType = InstanceBase<LinkHelper>.Instance.GetCurrentLanguageType();
            }

            ParseDataRight = true;
        }

        /// <summary>
        /// 获取真实value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetRealValue(string value)
        {
            //如果值受语言化影响，记录下语言化类型
            if (!value.StartsWith("@"))
            {
                return value;
            }

            // A single '@' value, whether RAM or UI, marks the whole extend as language-dependent.
            _affectByLanguageType = true;
            string realValue = value.Substring(1, value.Length - 1);
            // A failed lookup comes back as null rather than as the bare key, and InitExtendRows
            // rejects a null RAM value.
            realValue = LanguagePackage.FindKey(realValue);

            return realValue;
        }

        /// <summary>
        /// 获取扩展的行集合
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private void InitExtendRows(TemplateBase template)
        {
            //没有获取过数据
            List<RowItemParam> rows = new List<RowItemParam>();
            // Recorded before building, so the cache is tied to the language its texts came from.
            _currentLanguageType = InstanceBase<LinkHelper>.Instance.GetCurrentLanguageType();

            //获取临期表的行模版
            var templateRow = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetTableDataTemplate(template, LinkItem.BlockId.Value);
            // A missing template row for the block is a configuration error.
            if (templateRow == null)
            {
                ThrowParseDataError();
            }

            int valuesCount = RowParamExtendItems.FirstOrDefault().RamValues.Count;

            //构造参数id与集合的对应关系
            Dictionary<int, Dictionary<string, string>> paramRanges = new Dictionary<int, Dictionary<string, string>>();

            foreach (var rowItem in RowParamExtendItems)
            {
                // Only items whose UiValues match the row count get a widened range, while the
                // others just have their RAM values set below.
                if (rowItem.UiValues != null && rowItem.UiValues.Count == valuesCount)
                {
                    // The template row's parameter supplies the existing RAM-to-UI pairs through
                    // CollectionRange.
                    var param = templateRow.GetParamByParamId(rowItem.ParamId);
                    if (param == null)
                    {
                        ThrowParseDataError();
                    }

                    //通过模版的集合进行拷贝
                    Dictionary<string, string> dicRowRamUi = new Dictionary<string, string>(param.CollectionRange.Values);

                    //加入新增的filter
                    for (int i = 0; i < valuesCount; i++)
                    {
                        // RAM values go through the same '@' lookup, and a lookup that returns
                        // null is an error.
                        var ramValue = GetRealValue(rowItem.RamValues[i]);
                        if (ramValue == null)
                        {
                            ThrowParseDataError();
                        }

                        // Dictionary.Add throws on a RAM value already present, so added values
                        // must be new. For example, template range {0:Off,1:On} plus Ram [2] and
                        // Ui [Auto] gives {0:Off,1:On,2:Auto}.
                        dicRowRamUi.Add(ramValue, GetRealValue(rowItem.UiValues[i]));
                    }

                    // A ParamId listed twice among items with UI values would make this Add throw.
                    paramRanges.Add(rowItem.ParamId, dicRowRamUi);
                }
            }

            //新增行
            for (int i = 0; i < valuesCount; i++)
            {
                // Row i takes the i-th RAM value of every item. For example, items P1 [a,b] and P2
                // [x,y] give rows (P1=a, P2=x) and (P1=b, P2=y).
                SourceRowItemParam newRow = new SourceRowItemParam(templateRow as SourceRowItemParam);

                foreach (var rowItem in RowParamExtendItems)
                {
                    var param = newRow.GetParamByParamId(rowItem.ParamId);
                    //更新集合
                    if (paramRanges.ContainsKey(rowItem.ParamId))
                    {
                        //设置单元格为下拉框展示
                        param.UiType = ParamUiType.UiIntRangesComboxType;

                        //是否防止修改集合
                        param.SetRange(paramRanges[rowItem.ParamId], true);
                    }

                    //设置ramvalue
                    param.SetRamValue(GetRealValue(rowItem.RamValues[i]), false);
                }

                //加入扩充的行
                rows.Add(newRow);
            }

            // The cache is set only once every row is built, so a failed build is retried.
            _rows = rows;
        }

        private void ThrowParseDataError()
        {
            throw new ErrorCodeException(1179649, "RowExtend ParseData error!");
        }

        private void ThrowGetExtendDataError()
        {
            throw new ErrorCodeException(1179650, "RowExtend GetExtendData error!");
        }
    }

    /// <summary>
    /// Row类型扩展中，每项扩展行的项
    /// </summary>
    public class RowParamExtendItem
    {
        /// <summary>
        /// 参数id
        /// </summary>
        public int ParamId { get; set; }

        /// <summary>
        /// 需要扩充的值，array
        /// </summary>
        public List<string> RamValues { get; set; }

        /// <summary>
        /// 需要扩充的UI值，array
        /// </summary>
        public List<string> UiValues { get; set; }
    }
}
