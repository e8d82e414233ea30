/*
 * A text box for decimal numbers. On top of the inherited pattern check, it accepts text only if
 * the text equals a fixed entry of MathRanges or lies inside one of its ranges on that range's
 * step grid. RangeBase calls CheckText after each text change. CheckText tries the fixed entries
 * first, then parses the text and walks the real ranges until one accepts it. While the control is
 * loaded, a mouse press on _copy hands Tag and Text to the CopyRxToTxFrequency callback.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELRITO.Controls
{
    public partial class DoubleRangeCtl : RangeBase<double>
    {
        /// <summary>
        /// Optional callback that receives this control's Tag and current Text when _copy is
        /// pressed; a null value means the press does nothing.
        /// </summary>
        public Action<object, string> CopyRxToTxFrequency;
        public DoubleRangeCtl()
        {
            Loaded += DoubleRangeCtl_Loaded;
            Unloaded += DoubleRangeCtl_Unloaded;
        }

        void DoubleRangeCtl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_copy != null)
            {
                _copy.PreviewMouseLeftButtonDown -= btnCopy_PreviewMouseLeftButtonDown;
            }
        }

        void DoubleRangeCtl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_copy != null)
            {
                // Removing before adding keeps exactly one subscription even if Loaded fires more
                // than once, so a single press never calls the callback twice.
                _copy.PreviewMouseLeftButtonDown -= btnCopy_PreviewMouseLeftButtonDown;
                _copy.PreviewMouseLeftButtonDown += btnCopy_PreviewMouseLeftButtonDown;
            }
        }
         
        
        void btnCopy_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CopyRxToTxFrequency != null)
            {
                CopyRxToTxFrequency(this.Tag, this.Text);
            }
        }

        static DoubleRangeCtl()
        {
            // Per-type defaults. The character pattern is an optional minus followed by any digits
            // and dots. The full pattern needs digits with at most six decimals, the same
            // precision CheckStepValue rounds to.
            RegexInputBox.CharPatternProperty.OverrideMetadata(typeof(DoubleRangeCtl), new PropertyMetadata(@"([-]?[0-9\.]*)"));
            RegexInputBox.PatternProperty.OverrideMetadata(typeof(DoubleRangeCtl), new PropertyMetadata(@"([-]?[0-9]+(\.[0-9]{0,6})?)"));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleRangeCtl), new FrameworkPropertyMetadata(typeof(DoubleRangeCtl)));
        }

        protected override bool CheckText()
        {
            var mathRanges = this.MathRanges;

            // With no ranges configured, any text passes.
            if (mathRanges == null || !mathRanges.Any())
                return true;

            var result = CheckFixedValue(mathRanges, this.Text) || CheckRangeValue(mathRanges, this.Text);
            return result;
        }

        private bool CheckFixedValue(System.Collections.Generic.List<MathRange<double>> mathRanges, string text)
        {
            var result = false;

            // Entries with Max equal to Min are fixed values. They are matched by exact string
            // comparison of Value with the text, not numerically.
            var fixeds = mathRanges.Where(x => x.Max == x.Min);

            var range = fixeds.FirstOrDefault(x => x.Value == text);

            result = range != null;

            return result;
        }

        private bool CheckRangeValue(System.Collections.Generic.List<MathRange<double>> mathRanges, string text)
        {
            double value;
            // The invariant culture makes the dot the decimal separator whatever the user's
            // locale; text that does not parse fails every range.
            var tryParseResult = Double.TryParse(this.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

            if (!tryParseResult)
                return false;

            var result = false;
            foreach (var item in mathRanges)
            {
                // Fixed entries were already handled by CheckFixedValue.
                if (item.Max == item.Min)
                    continue;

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

        private bool PositiveStepValueCheck(MathRange<double> mathRange, double value)
        {
            var max = mathRange.Max;
            var min = mathRange.Min;

            if (value < min || value > max)
                return false;
            else
                return true;
        }

        private bool NegativeStepValueCheck(MathRange<double> mathRange, double value)
        {
            // A negative step means the range runs downward from Min to Max, so the bounds are
            // swapped; for example, Min 10 and Max 0 accept values from 0 to 10.
            var max = mathRange.Min;
            var min = mathRange.Max;

            if (value < min || value > max)
                return false;
            else
                return true;
        }

        private bool CheckStepValue(MathRange<double> mathRange, double value)
        {
            if (mathRange.Step == 0)
            {
                // With a zero step, only the two endpoints pass.
                if (value == mathRange.Min || value == mathRange.Max)
                    return true;
                else
                    return false;
            }
            // The test works in integer millionths to avoid binary fraction error. With Min 1.5,
            // Step 0.25 and value 2.0 it computes (2000000 - 1500000) % 250000 = 0, so 2.0 is
            // accepted; 2.1 leaves 100000 and is rejected.
            var data = (Math.Round(value * 1000000) - Math.Round(Math.Round(mathRange.Min, 6) * 1000000)) % Math.Round(Math.Round(mathRange.Step, 6) * 1000000);
            if (data == 0)
                return true;
            else
                return false;
        }
    }
}
