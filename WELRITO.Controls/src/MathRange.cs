/*
 * One allowed-value rule for a range control, plus its tooltip line. The rule is either a fixed
 * text in Value or a Min..Max span with a Step.
 */
using System;
using DotNet.Language;

namespace WELRITO.Controls
{
    public class MathRange<T> where T : System.IComparable
    {
        public T Max { get; set; }
        public T Min { get; set; }
        public string Value { get; set; }
        public T Step { get; set; }

        public override string ToString()
        {
            // A non-empty Value marks a fixed entry; it is shown with a leading asterisk and the
            // numeric fields are ignored.
            if (!String.IsNullOrEmpty(this.Value))
                return "* " + Value;

            T zero = default(T);
            if (Step.CompareTo(zero) == 0)
            {
                string res = LanguagePackage.FindKey("MathUpDownTooTip");
                return string.Format(res, Min, Max);
            }
            else
            {

                string res = "{0}~{1} {2} ";
                var str = Step.ToString();
                if (typeof(T) == typeof(double))//Convert 0.03333
                {
                    // Whole-number double steps keep their default text, while fractional ones are
                    // printed with six decimals, so one third becomes 0.333333.
                    if (Convert.ToDouble(Step)%1 != 0)
                    {
                        str = Convert.ToDouble(Step).ToString("0.000000");
                    }
                }
                str = string.Format(LanguagePackage.FindKey("MathUpDownStepTooTip"), str);
                return string.Format(res, Min, Max, str);
            }
        }
    }
}
