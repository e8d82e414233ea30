/*
 * Checks whether a value is allowed by a set of ControlRange<T> entries, which come either from a
 * dictionary through ParamRangeHelper or straight from the caller. A value passes if its string
 * form matches a fixed entry (one whose Max equals Min). It also passes if it converts to T and
 * lies inside another entry's bounds on that entry's step grid. Comparisons go through dynamic, so
 * T's operators are bound at run time. The grid test counts the decimal places in ToString output
 * to set a tolerance for floating-point remainders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Controls;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 多范围验证
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class MultiRangeValidation<T> where T : struct, IFormattable, IComparable<T>
    {
        //游标参数范围
        private IEnumerable<ControlRange<T>> _controlRanges;
        private bool _isFastProgram;

        /// <summary>
        /// When true, a null or blank value that fails every range is accepted instead of rejected.
        /// </summary>
        public bool IsFastProgram {
            get { return _isFastProgram; }
            set { _isFastProgram = value; }
        }

        public MultiRangeValidation(Dictionary<int, string> pbRanges)
        {
            _controlRanges = ParamRangeHelper.GetControlRanges<T>(pbRanges);
        }

        public MultiRangeValidation(IEnumerable<ControlRange<T>> range)
        {
            _controlRanges = range;
        }

        //可以开放一个验证方法供外部绑定委托方法使用
        public bool Validate(object value)
        {
            return CheckValue(value);
        }

        private bool CheckValue(object value)
        {
            // With no ranges at all, every value, including null, is accepted.
            if (_controlRanges == null || !_controlRanges.Any())
                return true;

            // The non-short-circuit | runs both checks even when the fixed-value check already
            // matched.
            bool isValueLegal = CheckFixedValue(value) | CheckRangeValue(value);
            if (isValueLegal == false && IsFastProgram == true)
            {
                if (value == null || 
                    string.IsNullOrWhiteSpace(Convert.ToString(value)))
                {
                    isValueLegal = true;
                }
            }
            return isValueLegal;
        }

        //是否为固定值
        private bool CheckFixedValue(object value)
        {
            string sValue = Convert.ToString(value);
            //Max值和Min值相等，说明是一个固定值
            return _controlRanges
                    .Where(x => (dynamic)x.Max == x.Min)
                    .FirstOrDefault(x => x.Value == sValue) != null;
        }


        //是否在给定范围之内
        private bool CheckRangeValue(object value)
        {
            var emptyValue = default(T);
            try
            {
                // A null, an unparsable string or an unconvertible type throws here and makes the
                // range check fail.
                emptyValue = (T)Convert.ChangeType(value, typeof(T));
            }
            catch
            {
                return false;
            }
            bool isValueLegal = false;

            foreach (var readItem in _controlRanges)
            {
                // Entries with Max equal to Min are fixed values, which CheckFixedValue handles,
                // so they are skipped here.
                if ((dynamic)readItem.Max == readItem.Min)
                    continue;

                if ((dynamic)readItem.Step >= 0)
                {
                    // The non-short-circuit & means the step grid is checked even when the value
                    // is out of bounds. The loop stops at the first entry that accepts the value.
                    isValueLegal = PositiveStepValueCheck(readItem, emptyValue) & CheckStepValue(readItem, emptyValue);
                }
                else
                {
                    isValueLegal = NegativeStepValueCheck(readItem, emptyValue) & CheckStepValue(readItem, emptyValue);
                }

                if (isValueLegal)
                    break;
            }
            return isValueLegal;
        }

        private bool PositiveStepValueCheck(ControlRange<T> controlRange, T value)
        {
            var max = controlRange.Max;
            var min = controlRange.Min;

            if ((dynamic)value < min || (dynamic)value > max)
                return false;

            return true;
        }

        private bool NegativeStepValueCheck(ControlRange<T> controlRange, T value)
        {
            // A negative step means the range runs downward, so Min is the upper bound and Max the
            // lower. For example, Min 10, Max 0, Step -2 accepts 0 through 10.
            var max = controlRange.Min;
            var min = controlRange.Max;

            if ((dynamic)value < min || (dynamic)value > max)
                return false;

            return true;
        }

        /// <summary>
        /// 参数值必须为最小值加上间隔值的整数倍
        /// </summary>
        /// <param name="controlRange"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool CheckStepValue(ControlRange<T> controlRange, T value)
        {
            // A zero step allows only the two end points. For example, Min 1 and Max 5 accept 1
            // and 5 but reject 3.
            if ((dynamic)controlRange.Step == 0)
            {
                return value == (dynamic)controlRange.Min || value == (dynamic)controlRange.Max;
            }
            int maxNumberOfDecimalDigits = GetMaxDoubleDecimalDigital(controlRange);
            // A value with more decimal places than step, min or max can't be on the grid. For
            // example, with step 0.5 a value of 1.25 has 2 digits against 1 and is rejected.
            if (GetDoubleDecimalDigital(value) > maxNumberOfDecimalDigits)
            {
                return false;
            }
            // The remainder is taken from Min, so the grid is anchored at Min. For example, Min 1,
            // Step 0.5 and value 2.5 give (1.5 % 0.5) = 0.
            dynamic doubleResult = Math.Abs(((dynamic)value - controlRange.Min) % controlRange.Step);
            // Any remainder below 10^-digits is treated as zero. Example: with 2 digits the
            // threshold is 0.01.
            // A remainder just below Step is also on the grid. Step less the remainder is a
            // multiple of the threshold too, so only a float error under half of it counts:
            // with Step 0.03, 0.03 - 0.02 comes out just under 0.01 in double.
            double remainder = Convert.ToDouble((object)doubleResult);
            double threshold = GetDoubleThreshold<double>(maxNumberOfDecimalDigits);
            double absStep = Math.Abs(Convert.ToDouble((object)controlRange.Step));
            var result = remainder == 0 || remainder < threshold || absStep - remainder < threshold / 2;
            return result;
        }

        /// <summary>
        /// 获取double精度的float误差下限。
        /// </summary>
        /// <typeparam name="T0"></typeparam>
        /// <param name="maxNumberOfDecimalDigits">double精度可保持的小数点下所能具有的最大的位数。</param>
        /// <returns></returns>
        private T0 GetDoubleThreshold<T0>(int maxNumberOfDecimalDigits)
        {
            // Builds the decimal string 10^-digits. For 2 digits the loop adds one "0", giving
            // "0.01". For 1 or 0 digits the loop adds nothing, giving "0.1".
            string originalString = "0.";
            while (--maxNumberOfDecimalDigits > 0)
            {
                originalString += "0";
            }
            originalString += "1";
            var result = (T0) Convert.ChangeType(originalString, typeof (T0));
            return result;
        }

        /// <summary>
        /// 获取step、min、max中具有最大的小数点下位数的值；
        /// </summary>
        /// <param name="controlRange"></param>
        /// <returns></returns>
        private int GetMaxDoubleDecimalDigital(ControlRange<T> controlRange)
        {
            // The largest decimal count among step, min and max sets the tolerance. For example,
            // Step 0.25, Min 1 and Max 2.5 give 2.
            var decimalDigital = Math.Max(Math.Max(GetDoubleDecimalDigital(controlRange.Step),
                GetDoubleDecimalDigital(controlRange.Min)),
                GetDoubleDecimalDigital(controlRange.Max));
            return decimalDigital;
        }

        /// <summary>
        /// 获取value中具有最大的小数点下位数的值；
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int GetDoubleDecimalDigital(T value)
        {
            // The count depends on ToString producing a '.' separator. Output without one counts
            // as 0 digits.
            var indexSpliter = value.ToString().IndexOf('.');
            if (indexSpliter < 0)
                return 0;
            var doubleDecimalDigital = value.ToString().Substring(indexSpliter + 1);
            // Trailing zeros are dropped, so "1.250" counts 2 digits, not 3.
            while (doubleDecimalDigital.EndsWith("0"))
            {
                doubleDecimalDigital = doubleDecimalDigital.Remove(doubleDecimalDigital.Length - 1);
            }
            var decimalDigital = doubleDecimalDigital.Length;
            return decimalDigital;
        }

        /// <summary>
        /// 两个浮点数的近似比较。
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private bool EqualCompare(double a, double b)
        {
            // Two doubles count as equal when they match after each is rounded to 6 decimal
            // places. For example, 0.1000004 and 0.1 both round to 0.1.
            return Math.Round(a, 6) == Math.Round(b, 6);
        }
    }
}
