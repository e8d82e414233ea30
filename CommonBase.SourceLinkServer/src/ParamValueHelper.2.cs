/*
 * Decides whether a parameter's value satisfies a filter, either against a literal value or a
 * value list (first overload) or against a second parameter's value (second overload). Both
 * overloads branch on the parameter's ParamDataUnitType. DataUnitType_07 and DataUnitType_08
 * values are compared as raw strings and allow only equality and collection tests. Every other
 * type is parsed with double.TryParse and compared numerically. Input that cannot be handled
 * raises ErrorCodeException carrying ParseDataErrorCode, while a condition that does not hold, or
 * a filter type no branch handles, yields false.
 */
namespace CommonBase.SourceLinkServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CommonBase.CommonLib;

    using WELRITO.Data.BusinessData;
    using WELRITO.ErrorService;

    using CommonBase.BaseDefine;
    using DBService.Common;


    /// <summary>
    /// 参数值辅助器类
    /// </summary>
    class ParamValueHelper : InstanceBase<ParamValueHelper>
    {
        /// <summary>
        /// 参数值解析错误码
        /// </summary>
        private const int ParseDataErrorCode = 1179649;

        /// <summary>
        /// 判断参数是否满足条件
        /// </summary>
        /// <param name="param">参数</param>
        /// <param name="filterType">过滤类型</param>
        /// <param name="filterValue">过滤值</param>
        /// <param name="rangeValues">范围值</param>
        /// <returns>是否满足条件</returns>
        public bool IsMatchCondition(ParamBase param, ValueFilterType filterType, string filterValue, List<string> rangeValues)
        {
            // Only one of filterValue and rangeValues needs to be supplied, because collection
            // filters read rangeValues and the other filters read filterValue; the guard rejects
            // the call only when both are null.
            if (param == null || (filterValue == null && rangeValues == null))
            {
                throw new ArgumentNullException("IsMatchCondition Argument null!");
            }

            // For these two unit types the value stays text, so "1.0" and "1" are unequal here,
            // though they would match in the numeric branch below.
            if (EnumsDefine.DataUnitType.DataUnitType_07 == param.ParamDataUnitType || EnumsDefine.DataUnitType.DataUnitType_08 == param.ParamDataUnitType)
            {
                // String values get no ordering test: any greater or less filter throws instead of
                // returning false.
                if (ValueFilterType.MoreThan == filterType || ValueFilterType.MoreThanAndEqual == filterType ||
                    ValueFilterType.LessThan == filterType || ValueFilterType.LessThanAndEqual == filterType)
                {
                    throw new ErrorCodeException(ParseDataErrorCode, "IsMatchCondition1 ParseDataError error(1)!");
                }

                // 在范围集合中
                if (ValueFilterType.InCollection == filterType && rangeValues.Contains(param.Value))
                {
                    return true;
                }

                // 不在范围集合中
                if (ValueFilterType.OutCollection == filterType && !rangeValues.Contains(param.Value))
                {
                    return true;
                }

                // 等于某值
                if (ValueFilterType.Equal == filterType && filterValue == param.Value)
                {
                    // Reached only on an exact text match; string == is ordinal and
                    // case-sensitive, so "ABC" does not equal "abc".
                    return true;
                }

                // 不等于某值
                if (ValueFilterType.NotEqual == filterType && filterValue != param.Value)
                {
                    return true;
                }
            }
            else
            {
                double value = 0;
                // double.TryParse uses the current culture, so whether a text such as "1,5"
                // parses, and to what number, depends on the machine's settings; a value that
                // fails to parse throws rather than counting as a mismatch.
                if (!double.TryParse(param.Value, out value))
                {
                    throw new ErrorCodeException(ParseDataErrorCode, "IsMatchCondition1 ParseDataError error(2)!");
                }

                // Collection filters read only rangeValues, and every entry is converted before
                // any test, so one unparsable entry throws even when another entry would have
                // matched.
                if (ValueFilterType.InCollection == filterType || ValueFilterType.OutCollection == filterType)
                {
                    List<double> rangeValue = new List<double>();
                    foreach (var item in rangeValues)
                    {
                        double tmpValue = 0;
                        if (!double.TryParse(item, out tmpValue))
                        {
                            throw new ErrorCodeException(ParseDataErrorCode, "IsMatchCondition1 ParseDataError error(3)!");
                        }

                        rangeValue.Add(tmpValue);
                    }

                    // 在范围集合中
                    if (ValueFilterType.InCollection == filterType && rangeValue.Contains(value))
                    {
                        // Both sides are doubles here, so a value "2" is found in a range
                        // containing "2.00".
                        return true;
                    }

                    // 不在范围集合中
                    if (ValueFilterType.OutCollection == filterType && !rangeValue.Contains(value))
                    {
                        return true;
                    }
                }
                else
                {
                    double tmpValue2 = 0;
                    // Every non-collection filter needs filterValue as a number; if it is null or
                    // not numeric this throws, even when rangeValues was supplied.
                    if (!double.TryParse(filterValue, out tmpValue2))
                    {
                        throw new ErrorCodeException(ParseDataErrorCode, "IsMatchCondition1 ParseDataError error(4)!");
                    }

                    // 等于某值
                    if (ValueFilterType.Equal == filterType && tmpValue2 == value)
                    {
                        return true;
                    }

                    // 不等于某值
                    if (ValueFilterType.NotEqual == filterType && tmpValue2 != value)
                    {
                        return true;
                    }

                    // 大于
                    if (ValueFilterType.MoreThan == filterType && value > tmpValue2)
                    {
                        // The parameter is the left operand: with param.Value "5" and filterValue
                        // "3", MoreThan holds (5 > 3) while LessThan does not.
                        return true;
                    }

                    // 大于等于
                    if (ValueFilterType.MoreThanAndEqual == filterType && value >= tmpValue2)
                    {
                        return true;
                    }

                    // 小于
                    if (ValueFilterType.LessThan == filterType && value < tmpValue2)
                    {
                        return true;
                    }

                    // 小于等于
                    if (ValueFilterType.LessThanAndEqual == filterType && value <= tmpValue2)
                    {
                        return true;
                    }
                }
            }

            // Reached when the tested condition is false or when filterType is none of the cases
            // handled above.
            return false;
        }
                
        /// <summary>
        /// 判断参数是否满足条件
        /// </summary>
        /// <param name="param1">参数1</param>
        /// <param name="param2">参数2</param>
        /// <param name="filterType">过滤类型</param>
        /// <returns>是否满足条件</returns>
        public bool IsMatchCondition(ParamBase param1, ParamBase param2, ValueFilterType filterType)
        {
            if (param1 == null || param2 == null)
            {
                throw new ArgumentNullException("IsMatchCondition Argument null!");
            }

            // Comparing two parameters supports no collection test, and both parameters must share
            // one unit type so they land in the same string or numeric branch; for example, a
            // DataUnitType_07 parameter against a numeric-type one throws here.
            if (filterType == ValueFilterType.InCollection || filterType == ValueFilterType.OutCollection || param1.ParamDataUnitType != param2.ParamDataUnitType)
            {
                throw new ErrorCodeException(ParseDataErrorCode, "IsMatchCondition2 ParseDataError error(1)!");
            }

            // The branch is chosen from param1 alone, which the check above makes equal to
            // param2's type.
            if (EnumsDefine.DataUnitType.DataUnitType_07 == param1.ParamDataUnitType || EnumsDefine.DataUnitType.DataUnitType_08 == param1.ParamDataUnitType)
            {
                if (ValueFilterType.MoreThan == filterType || ValueFilterType.MoreThanAndEqual == filterType ||
                    ValueFilterType.LessThan == filterType || ValueFilterType.LessThanAndEqual == filterType)
                {
                    throw new ErrorCodeException(ParseDataErrorCode, "IsMatchCondition2 ParseDataError error(2)!");
                }

                // 等于某值
                if (ValueFilterType.Equal == filterType && param1.Value == param2.Value)
                {
                    return true;
                }

                // 不等于某值
                if (ValueFilterType.NotEqual == filterType && param1.Value != param2.Value)
                {
                    return true;
                }
            }
            else
            {
                double value1 = 0;
                double value2 = 0;
                // Both values are parsed before the check, and a failure on either side raises the
                // same error(3), which does not say which parameter was bad.
                bool isParse1 = double.TryParse(param1.Value, out value1);
                bool isParse2 = double.TryParse(param2.Value, out value2);
                if (!isParse1 || !isParse2)
                {
                    throw new ErrorCodeException(ParseDataErrorCode, "IsMatchCondition2 ParseDataError error(3)!");
                }

                // 等于某值
                if (ValueFilterType.Equal == filterType && value1 == value2)
                {
                    return true;
                }

                // 不等于某值
                if (ValueFilterType.NotEqual == filterType && value1 != value2)
                {
                    return true;
                }

                // 大于
                if (ValueFilterType.MoreThan == filterType && value1 > value2)
                {
                    // param1 is the left operand, so param1 "10" and param2 "4" satisfy MoreThan
                    // and MoreThanAndEqual but not LessThan.
                    return true;
                }

                // 大于等于
                if (ValueFilterType.MoreThanAndEqual == filterType && value1 >= value2)
                {
                    return true;
                }

                // 小于
                if (ValueFilterType.LessThan == filterType && value1 < value2)
                {
                    return true;
                }

                // 小于等于
                if (ValueFilterType.LessThanAndEqual == filterType && value1 <= value2)
                {
                    return true;
                }
            }

            // Returned when the condition fails or when filterType matches none of the handled
            // cases.
            return false;
        }
    }
}
