/*
 * Decides whether a table row is dropped. It finds the row's cell whose alias matches the current
 * language's alias, then tests that cell's display value against the language's filter value using
 * FilterType. RowBeFiltered returns true (drop) when the row is empty, when no cell matches, or
 * when IsMatchCondition is false. A row is kept only when its cell meets the condition.
 */
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 公共的行数据过滤类
    /// </summary>
    public class CommonRowParamFilter : RowParamFilterBase
    {
        /// <summary>
        /// 过滤的值
        /// </summary>
        /// <remarks>
        /// 被判断的属性值符合这里制定的中文值的过滤类型的行，其行数据被过滤掉
        /// </remarks>
        public string FilterValueCn { get; set; }

        /// <summary>
        /// 过滤的英文值
        /// </summary>
        /// <remarks>
        /// 被判断的属性值符合这里制定的英文值的过滤类型的行，其行数据被过滤掉
        /// </remarks>
        public string FilterValueEn { get; set; }

        /// <summary>
        /// 值对比过滤类型
        /// </summary>
        /// <remarks>
        /// 过滤列被判断数据项与过滤值比较符合类型要求的，则行不显示，数据云算时不包含该行数据
        /// </remarks>
        public ValueFilterType FilterType { get; set; }

        /// <summary>
        /// 行参数数据是否被过滤
        /// </summary>
        /// <param name="fileData">文件数据</param>
        /// <param name="tableData">当前映射的业务表格数据</param>
        /// <param name="rowData">行数据</param>
        /// <returns>行属性是否被过滤，如果是，返回true。否则，返回false。</returns>
        public override bool RowBeFiltered(FileData fileData, TableData tableData, List<ParamData> rowData)
        {
            // An empty or null row is always dropped.
            if (rowData == null || !rowData.Any())
            {
                return true;
            }

            ParamData paramData = null;

            // For each language, the first cell whose alias matches the configured aliases is
            // used. For a language other than Chinese or English, no cell is chosen and the row is
            // dropped.
            if (fileData.LanguageType == LanguageType.Chinese
                && AliasCn != null
                && AliasCn.Any())
            {
                paramData = rowData.FirstOrDefault(p => AliasCn.Contains(p.Alias));
            }
            else if (LanguageType.English == fileData.LanguageType
                && AliasEn != null
                && AliasEn.Any())
            {
                paramData = rowData.FirstOrDefault(p => AliasEn.Contains(p.Alias));
            }

            if (paramData == null)
            {
                return true;
            }

            // A false result drops the row. With Equal and a filter value of "Active", a row whose
            // cell shows "Active" is kept and one showing "Closed" is dropped.
            if (!IsMatchCondition(paramData, fileData.LanguageType))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 是否符合过滤条件
        /// </summary>
        /// <param name="param">属性值</param>
        /// <param name="languageType">语言类型</param>
        /// <returns>匹配结果，符合过滤条件放回true，不符合过滤条件返回false</returns>
        private bool IsMatchCondition(ParamData param, LanguageType languageType)
        {
            if (param == null)
            {
                return false;
            }

            // The English value is the fallback for any language that is neither Chinese nor
            // English.
            string realFilterValue = this.FilterValueEn;
            if (languageType == LanguageType.Chinese)
            {
                realFilterValue = this.FilterValueCn;
            }
            else if (LanguageType.English == languageType)
            {
                realFilterValue = this.FilterValueEn;
            }

            if (ValueFilterType.In == FilterType
                || ValueFilterType.OutCollection == FilterType)
            {
                // The filter value is a '|'-separated list: "A|B" gives ["A", "B"]. Membership
                // uses exact, case-sensitive string equality on the whole value.
                List<string> valueToFilter = realFilterValue.Split('|').ToList();
                if (ValueFilterType.In == FilterType)
                {
                    if (valueToFilter.Contains(param.DisplayValue))
                    {
                        return true;
                    }
                }
                else if (ValueFilterType.OutCollection == FilterType)
                {
                    // OutCollection is met when the cell value is not in the list.
                    if (!valueToFilter.Contains(param.DisplayValue))
                    {
                        return true;
                    }
                }
            }
            else if (ValueFilterType.Equal == FilterType
                || ValueFilterType.NotEqual == FilterType)
            {
                if (ValueFilterType.Equal == FilterType)
                {
                    // This is a plain ordinal string comparison, so a null filter value equals a
                    // null display value.
                    if (realFilterValue == param.DisplayValue)
                    {
                        return true;
                    }
                }
                else if (ValueFilterType.NotEqual == FilterType)
                {
                    if (realFilterValue != param.DisplayValue)
                    {
                        return true;
                    }
                }
            }
            else
            {
                double doubleValue = 0;
                // A cell that is not numeric never meets a numeric condition, so its row is
                // dropped.
                if (!double.TryParse(param.DisplayValue, out doubleValue))
                {
                    return false;
                }

                double doubleComparedValue = 0;
                if (!double.TryParse(realFilterValue, out doubleComparedValue))
                {
                    return false;
                }

                // The cell value is the left operand in each comparison below. For example, with
                // MoreThan, a filter value of 10 and a cell value of 15, the comparison is true.
                if (ValueFilterType.MoreThan == FilterType)
                {
                    if (doubleValue > doubleComparedValue)
                    {
                        return true;
                    }
                }
                else if (ValueFilterType.MoreThanAndEqual == FilterType)
                {
                    if (doubleValue >= doubleComparedValue)
                    {
                        return true;
                    }
                }
                else if (ValueFilterType.LessThan == FilterType)
                {
                    if (doubleValue < doubleComparedValue)
                    {
                        return true;
                    }
                }
                else if (ValueFilterType.LessThanAndEqual == FilterType)
                {
                    if (doubleValue <= doubleComparedValue)
                    {
                        return true;
                    }
                }
            }

            // Also reached for a FilterType that none of the branches handles.
            return false;
        }
    }
}
