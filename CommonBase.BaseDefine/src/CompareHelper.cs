/*
 * Compares two strings either by a symbol or by a CompareType. The symbol overload maps the text
 * to a type and then delegates. Equal and NotEqual compare case-insensitively, while the ordering
 * types parse both strings as unsigned 64-bit numbers. Contain treats the second string as a
 * '|'-separated list of exact values or '-'-separated bounds, and RangeCompare and
 * MultiRangeCompare test those bounds.
 */
using System;
using System.Linq;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 提供公用的比较方法
    /// </summary>
    public class CompareHelper
    {
        static CompareHelper() { }

        /// <summary>
        /// 通过符号来判断
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <param name="cmpSymble"></param>
        /// <returns></returns>
        public static bool CompareValue(string val1, string val2, string cmpSymble)
        {
            // A null or empty symbol returns false without looking at either value.
            if (!string.IsNullOrEmpty(cmpSymble))
            {
                // Starts at Contain, so a symbol holding both braces keeps this same type.
                CompareType type = CompareType.Contain;
                if (cmpSymble.Equals(">"))
                {
                    type = CompareType.Greater;
                }
                else if (cmpSymble.Equals(">="))
                {
                    type = CompareType.GreaterOrEqual;
                }
                else if (cmpSymble.Equals("<"))
                {
                    type = CompareType.Less;
                }
                else if (cmpSymble.Equals("<="))
                {
                    type = CompareType.LessOrEqual;
                }
                else if (cmpSymble.Equals("="))
                {
                    type = CompareType.Equal;
                }
                else if (cmpSymble.Equals("!="))
                {
                    type = CompareType.NotEqual;
                }
                else if (cmpSymble.Contains("{") && cmpSymble.Contains("}"))
                {
                    type = CompareType.Contain;//不包含的解决方案
                }
                else
                {
                    // For any other symbol, the text is parsed as an enum name such as "Greater".
                    // If TryParse fails, it sets type to the enum's default value, and that value
                    // is used.
                    Enum.TryParse<CompareType>(cmpSymble, out type);
                    return CompareValue(val1, val2, type);
                }
                return CompareValue(val1, val2, type);//默认为字符串包含
            }
            return false;
        }

        /// <summary>
        /// 比较类型
        /// </summary>
        /// <param name="val1"></param>
        /// <param name="val2"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool CompareValue(string val1, string val2, CompareType type)
        {
            // Either value null or empty gives false for every type, including NotEqual.
            if (string.IsNullOrEmpty(val1) || string.IsNullOrEmpty(val2))
            {
                return false;
            }
            // A type not matched by any case below leaves this at true.
            bool ret = true;
            switch (type)
            {
                case CompareType.Equal:
                    // ToLower on both sides makes "ABC" and "abc" equal.
                    ret = val1.ToLower().Equals(val2.ToLower());
                    break;
                case CompareType.NotEqual:
                    ret = !val1.ToLower().Equals(val2.ToLower());
                    break;
                case CompareType.Greater:
                    // Convert.ToUInt64 throws for text that is not an unsigned integer, such as
                    // "-1" or "1.5", and the exception reaches the caller.
                    ret = Convert.ToUInt64(val1) > Convert.ToUInt64(val2);
                    break;
                case CompareType.GreaterOrEqual:
                    ret = Convert.ToUInt64(val1) >= Convert.ToUInt64(val2);
                    break;
                case CompareType.Less:
                    ret = Convert.ToUInt64(val1) < Convert.ToUInt64(val2);
                    break;
                case CompareType.LessOrEqual:
                    ret = Convert.ToUInt64(val1) <= Convert.ToUInt64(val2);
                    break;
                case CompareType.Contain:
                    //1|2|3 1-3 3
                    var conditions = val2.Split('|'); //区间
                    if (conditions.Length == 0)
                    {
                        var rangeBounds = val2.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                        if (rangeBounds.Length == 0)
                        {
                            throw new ArgumentException("无法理解传入的比较内容:" + val2);
                        }
                        ret = MultiRangeCompare(val1, rangeBounds);
                    }
                    else if (conditions.Any(str => str.Contains('-')))
                    {
                        // Entries are tried in order and the loop stops at the first match. With
                        // val1 "2" and val2 "1-3|7", "1-3" becomes ["1","3"], the range passes and
                        // the result is true. With val1 "7", the range fails, then "7" matches
                        // exactly.
                        for (int i = 0; i < conditions.Length; i++)
                        {
                            // Removing empty entries drops a leading or doubled '-', so "-10-3"
                            // yields ["10","3"].
                            var conditionSub = conditions[i].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                            if (conditionSub.Length == 0)
                            {
                                throw new ArgumentException("无法理解传入的比较内容:" + val2);
                            }
                            // A part with no bound pair is compared exactly and case-sensitively,
                            // unlike Equal.
                            ret = conditionSub.Length == 1 ? conditionSub[0].Equals(val1) : MultiRangeCompare(val1, conditionSub);
                            if (ret)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // No entry contains '-', so the result is an ordinal exact match against
                        // any listed value; "2" against "1|2|3" is true.
                        ret = conditions.Any(str => str.Equals(val1));
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 判断值是否在区间内
        /// </summary>
        /// <param name="val"></param>
        /// <param name="rangeMin"></param>
        /// <param name="rangeMax"></param>
        /// <returns></returns>
        public static bool RangeCompare(string val, string rangeMin, string rangeMax)
        {
            ulong min;
            ulong max;
            ulong curVal;
            bool ret;
            // Returns false only when all three strings are null or empty; if any one is present,
            // all three are converted.
            if (!string.IsNullOrEmpty(val) || !string.IsNullOrEmpty(rangeMin) || !string.IsNullOrEmpty(rangeMax))
            {
                try
                {
                    min = Convert.ToUInt64(rangeMin);
                    max = Convert.ToUInt64(rangeMax);
                    curVal = Convert.ToUInt64(val);
                    ret = (curVal >= min) && (curVal <= max);
                }
                catch (Exception)
                {
                    // The catch only rethrows, so conversion errors propagate unchanged.
                    throw;
                }
            }
            else
            {
                return false;
            }
            return ret;
        }

        /// <summary>
        /// 获得如：-10-3-4-5-...的比较结果
        /// </summary>
        /// <param name="val"></param>
        /// <param name="ranges"></param>
        /// <returns></returns>
        public static bool MultiRangeCompare(string val, string[] ranges)
        {
            // Every consecutive pair must contain val: ["3","5"] with "4" is true, while
            // ["1","5","9"] needs 1..5 and 5..9, so only "5" passes. A single element leaves ret
            // false.
            bool ret = false;
            for (int i = 0; i < ranges.Length; i++)
            {
                // The last element only closes the previous pair, so ret keeps the result of the
                // pair before it.
                if (i < ranges.Length - 1)
                {
                    ret = RangeCompare(val, ranges[i], ranges[i + 1]);
                }
                if (!ret)
                {
                    break;
                }
            }
            return ret;
        }
    }
}
