/*
 * Evaluates value filters on parameters. One overload tests a parameter against a filter value or
 * a list of range values, and the other compares two parameters with each other. Both split on the
 * data unit type: AsciiString and Int values are compared as raw strings and allow only equality
 * and collection filters, while every other type is parsed as double and also allows ordering
 * filters. Parse failures and unsupported filter types throw ErrorCodeException with
 * ParseDataErrorCode, and a filter whose comparison fails returns false.
 */
#region

using System;
using System.Collections.Generic;
using WELRITO.Data.BusinessData;
using WELRITO.ErrorService;
using static DBService.Common.EnumsDefine;

#endregion

namespace CommonBase.SourceLinkServer
{
    internal class ParamValueHelper : CommonBase.CommonLib.InstanceBase<ParamValueHelper>
    {
        /// <summary>
        /// Shared by every ErrorCodeException thrown in this class; the numbered suffix in each
        /// message tells the throw sites apart.
        /// </summary>
        private const int ParseDataErrorCode = 1179649;

        /// <summary>
        /// 根据筛选类型判断此参数值是否满足条件
        /// </summary>
        public bool IsMatchCondition(ParamBase param,
            ValueFilterType filterType, string filterValue, List<string> rangeValues)
        {
            // Only one of filterValue and rangeValues needs to be supplied: collection filters
            // read rangeValues, and the other filters read filterValue.
            if (param == null || (filterValue == null && rangeValues == null))
            {
                throw new ArgumentNullException("IsMatchCondition Argument null!");
            }
            // Int values are compared as strings here, so "05" and "5" are unequal, whereas
            // numeric types are parsed and "05" equals "5".
            if (DataUnitType.AsciiString == param.ParamDataUnitType
                || DataUnitType.Int == param.ParamDataUnitType)
            {
                // Ordering filters throw for string-compared types instead of returning false.
                if (ValueFilterType.MoreThan == filterType
                    || ValueFilterType.MoreThanAndEqual == filterType
                    || ValueFilterType.LessThan == filterType
                    || ValueFilterType.LessThanAndEqual == filterType)
                {
                    throw new ErrorCodeException(ParseDataErrorCode,
                        "IsMatchCondition1 ParseDataError error(1)!");
                }
                // Membership uses List.Contains with ordinary string equality, so the match is
                // exact and case-sensitive.
                if (ValueFilterType.InCollection == filterType
                    && rangeValues.Contains(param.Value))
                {
                    return true;
                }
                if (ValueFilterType.OutCollection == filterType
                    && !rangeValues.Contains(param.Value))
                {
                    return true;
                }
                if (ValueFilterType.Equal == filterType && filterValue == param.Value)
                {
                    return true;
                }
                if (ValueFilterType.NotEqual == filterType && filterValue != param.Value)
                {
                    return true;
                }
            }
            else
            {
                double dValue = 0;
                // double.TryParse without a culture argument uses the current culture, so the
                // decimal separator follows the running thread's settings.
                if (!double.TryParse(param.Value, out dValue))
                {
                    throw new ErrorCodeException(ParseDataErrorCode,
                        "IsMatchCondition1 ParseDataError error(2)!");
                }
                if (ValueFilterType.InCollection == filterType
                    || ValueFilterType.OutCollection == filterType)
                {
                    // Every range entry is parsed before membership is tested, so one unparsable
                    // entry throws even if the value matches another; ranges ["1", "x"] with value
                    // 1 throw.
                    var dRanges = new List<double>();
                    foreach (var range in rangeValues)
                    {
                        double dRange = 0;
                        if (!double.TryParse(range, out dRange))
                        {
                            throw new ErrorCodeException(ParseDataErrorCode,
                                "IsMatchCondition1 ParseDataError error(3)!");
                        }
                        dRanges.Add(dRange);
                    }
                    // Membership uses exact double equality after parsing, so "1.0" in the ranges
                    // matches a value of "1".
                    if (ValueFilterType.InCollection == filterType && dRanges.Contains(dValue))
                    {
                        return true;
                    }
                    if (ValueFilterType.OutCollection == filterType && !dRanges.Contains(dValue))
                    {
                        return true;
                    }
                }
                else
                {
                    double dFilter = 0;
                    // Equality and ordering filters need filterValue to parse as a number; a null
                    // or non-numeric filter throws.
                    if (!double.TryParse(filterValue, out dFilter))
                    {
                        throw new ErrorCodeException(ParseDataErrorCode,
                            "IsMatchCondition1 ParseDataError error(4)!");
                    }
                    if (ValueFilterType.Equal == filterType && dFilter == dValue)
                    {
                        return true;
                    }
                    if (ValueFilterType.NotEqual == filterType && dFilter != dValue)
                    {
                        return true;
                    }
                    // The parameter value is the left operand, as in the two-parameter overload:
                    // MoreThan holds when the value exceeds the filter. Example: filter "10",
                    // value "15" gives true.
                    if (ValueFilterType.MoreThan == filterType && dValue > dFilter)
                    {
                        return true;
                    }
                    if (ValueFilterType.MoreThanAndEqual == filterType && dValue >= dFilter)
                    {
                        return true;
                    }
                    if (ValueFilterType.LessThan == filterType && dValue < dFilter)
                    {
                        return true;
                    }
                    if (ValueFilterType.LessThanAndEqual == filterType && dValue <= dFilter)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 根据筛选类型比较2个参数数值大小
        /// </summary>
        public bool IsMatchCondition(ParamBase param1, ParamBase param2,
            ValueFilterType filterType)
        {
            if (param1 == null || param2 == null)
            {
                throw new ArgumentNullException("IsMatchCondition Argument null!");
            }
            // Collection filters are rejected for two single values, and both params must share a
            // data unit type; either case throws before any comparison.
            if (ValueFilterType.InCollection == filterType
                || ValueFilterType.OutCollection == filterType
                || param1.ParamDataUnitType != param2.ParamDataUnitType)
            {
                throw new ErrorCodeException(ParseDataErrorCode,
                    "IsMatchCondition2 ParseDataError error(1)!");
            }
            // Only param1's type is checked because the previous step already made both types
            // equal.
            if (DataUnitType.AsciiString == param1.ParamDataUnitType
              || DataUnitType.Int == param1.ParamDataUnitType)
            {
                if (ValueFilterType.MoreThan == filterType
                    || ValueFilterType.MoreThanAndEqual == filterType
                    || ValueFilterType.LessThan == filterType
                    || ValueFilterType.LessThanAndEqual == filterType)
                {
                    throw new ErrorCodeException(ParseDataErrorCode,
                        "IsMatchCondition2 ParseDataError error(2)!");
                }
                if (ValueFilterType.Equal == filterType && param1.Value == param2.Value)
                {
                    return true;
                }
                if (ValueFilterType.NotEqual == filterType && param1.Value != param2.Value)
                {
                    return true;
                }
            }
            else
            {
                double dValue1 = 0;
                double dValue2 = 0;
                // Both values are parsed before either result is checked, so a failure in either
                // one throws the same error.
                var parse1 = double.TryParse(param1.Value, out dValue1);
                var parse2 = double.TryParse(param2.Value, out dValue2);
                if (!parse1 || !parse2)
                {
                    throw new ErrorCodeException(ParseDataErrorCode,
                        "IsMatchCondition2 ParseDataError error(3)!");
                }
                if (ValueFilterType.Equal == filterType && dValue1 == dValue2)
                {
                    return true;
                }
                if (ValueFilterType.NotEqual == filterType && dValue1 != dValue2)
                {
                    return true;
                }
                // param1 is the left operand: MoreThan holds when param1 exceeds param2, so values
                // 3 and 2 give true.
                if (ValueFilterType.MoreThan == filterType && dValue1 > dValue2)
                {
                    return true;
                }
                if (ValueFilterType.MoreThanAndEqual == filterType && dValue1 >= dValue2)
                {
                    return true;
                }
                if (ValueFilterType.LessThan == filterType && dValue1 < dValue2)
                {
                    return true;
                }
                if (ValueFilterType.LessThanAndEqual == filterType && dValue1 <= dValue2)
                {
                    return true;
                }
            }
            // Reached when the filter type is handled but its comparison fails, such as Equal with
            // 2 and 3, or when no branch handles the filter type.
            return false;
        }
    }
}
