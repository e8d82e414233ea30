/*
 * Integer counterpart of DoubleRangeCtl. It runs the same fixed-value and stepped-range checks on
 * long values, uses exact integer arithmetic for the step test, and has no copy callback.
 */
using System.Linq;
using System.Windows;

namespace WELRITO.Controls
{
    public class IntRangeCtl : RangeBase<long>
    {
        public IntRangeCtl()
        {

        }

        static IntRangeCtl()
        {
            // The character pattern also matches a lone minus sign, while the full pattern needs
            // at least one digit after the optional sign.
            RegexInputBox.CharPatternProperty.OverrideMetadata(typeof(IntRangeCtl), new PropertyMetadata(@"(([-]?[\d]+)|[-]?)"));
            RegexInputBox.PatternProperty.OverrideMetadata(typeof(IntRangeCtl), new PropertyMetadata(@"([-]?[\d]+)"));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IntRangeCtl), new FrameworkPropertyMetadata(typeof(IntRangeCtl)));

        }

        protected override bool CheckText()
        {
            var mathRanges = this.MathRanges;

            if (mathRanges == null || !mathRanges.Any())
                return true;

            var result = CheckFixedValue(mathRanges, this.Text) || CheckRangeValue(mathRanges, this.Text);
            return result;
        }

        private bool CheckFixedValue(System.Collections.Generic.List<MathRange<long>> mathRanges, string text)
        {
            var result = false;

            var fixeds = mathRanges.Where(x => x.Max == x.Min);

            var range = fixeds.FirstOrDefault(x => x.Value == text);

            result = range != null;

            return result;
        }

        private bool CheckRangeValue(System.Collections.Generic.List<MathRange<long>> mathRanges, string text)
        {
            long value;
            // Parsed with the current culture's default integer rules; text that is not an integer
            // or lies outside the long range fails to parse and is rejected.
            var tryParseResult = long.TryParse(this.Text, out value);

            if (!tryParseResult)
                return false;

            var result = false;
            foreach (var item in mathRanges)
            {
                if (item.Max == item.Min)
                    continue;

                // A step of zero or more checks Min..Max as written; a negative step checks
                // Max..Min, because NegativeStepValueCheck swaps the bounds.
                if (item.Step >= 0)
                {
                    result = PositiveStepValueCheck(item, value) && CheckStepValue(item, value);
                }
                else
                {
                    result = NegativeStepValueCheck(item, value) && CheckStepValue(item, value);
                }

                if (result)
                {
                    break;
                }
            }

            return result;
        }

        private bool PositiveStepValueCheck(MathRange<long> mathRange, long value)
        {
            var max = mathRange.Max;
            var min = mathRange.Min;

            if (value < min || value > max)
                return false;
            else
                return true;
        }

        private bool NegativeStepValueCheck(MathRange<long> mathRange, long value)
        {
            var max = mathRange.Min;
            var min = mathRange.Max;

            if (value < min || value > max)
                return false;
            else
                return true;
        }

        private bool CheckStepValue(MathRange<long> mathRange, long value)
        {
            if (mathRange.Step == 0)
            {
                // With a zero step, only Min and Max themselves pass.
                if (value == mathRange.Min || value == mathRange.Max)
                    return true;
                else
                    return false;
            }
            // The step grid is anchored at Min. With Min 3 and Step 5, value 13 gives 10 % 5 = 0
            // and passes, while 14 gives 1 and fails. With a negative step, grid points still
            // leave remainder 0, for example (4 - 10) % -2 = 0.
            var data = (value - mathRange.Min) % (mathRange.Step);
            if (data == 0)
                return true;
            else
                return false;
        }
    }
}
