/*
 * Numeric up/down editor for double values built on MathUpDownBase. Buttons and the mouse wheel
 * compute a new number and write it as text; every text change is validated by CheckText, which on
 * success stores the number and sets CheckResult and ValideResult. A Value change goes the other
 * way and overwrites the box text. IsCanChanged filters typed characters before validation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    public class MathDoubleUpDown : MathUpDownBase<double>
    {
        public event UITextChangedEvent OnUITextChanged;

        static MathDoubleUpDown()
        {
            // Passes 1 and the full double range to the base's UpdateMetadata for this type.
            UpdateMetadata(typeof(MathDoubleUpDown), 1, double.MinValue, double.MaxValue);
        }

        protected override void OnDecrement(double currentValue, double increment)
        {
            double val = currentValue - increment;
            SetTextBoxText(val);
        }

        protected override void OnIncrement(double currentValue, double increment)
        {
            double val = currentValue + increment;
            SetTextBoxText(val);
        }

        protected override void OnMouseWheel(double currentValue, double increment, int i)
        {
            // i scales the step: value 2, increment 0.5 and i of -3 give 0.5.
            var val = currentValue + increment * i;
            SetTextBoxText(val);
        }

        protected override void OnTextChanged(string oldValue, string newValue)
        {
            double val = 0;
            ValidationResult result = CheckText(newValue, out val);

            if (result == ValidationResult.Succeed)
            {
                SetValue(val, false);
                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
            else if (result == ValidationResult.CanNotEmpty)
            {
                CheckResult = false;
                ValideResult = ValidationResult.CanNotEmpty;
            }
            else
            {
                CheckResult = false;
                ValideResult = result;
            }

            // Fires for every text change, valid or not, with the raw old and new text.
            if (OnUITextChanged != null)
            {
                OnUITextChanged(this, new UserTextChangedEventArgs
                {
                    OldText = oldValue,
                    NewText = newValue,
                });
            }
        }

        public override ValidationResult CheckText(string text, out double val)
        {
            val = 0;
            // Whitespace alone or a lone minus sign counts as empty rather than as a format error.
            if (string.IsNullOrEmpty(text.Trim()) || text.Trim() == "-")
                return ValidationResult.CanNotEmpty;

            double doubleValue = 0.0;
            // 判断输入值为小数时，小数位数是否超过13位
            int index = text.IndexOf(".");
            // Rejects more than 13 characters after the dot: "0." followed by 13 digits passes, 14
            // digits fail. Text with the dot at position 0 skips this check.
            if (index > 0 && text.Length - index > 14)
                return ValidationResult.ErrorFormat;

            bool success = double.TryParse(text, out doubleValue);
            if (!success)
                return ValidationResult.ErrorFormat;

            else if (doubleValue > MaxValue)
                return ValidationResult.OverMax;

            else if (doubleValue < MinValue)
                return ValidationResult.OverMin;

            // Counts steps from StepBase: with MinValue 0 and Increment 0.5, "1.5" gives 3 and
            // passes, while "1.3" gives 2.6 and returns ErrorStep.
            decimal decimalValue = ((decimal.Parse(text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands) - StepBase()) / Convert.ToDecimal(Increment));
            if (decimalValue % 1 > 0)
            {
                return ValidationResult.ErrorStep;
            }

            val = doubleValue;

            return ValidationResult.Succeed;
        }

        protected override void OnValueChanged()
        {
            if (_textBox != null)
            {
                // Text set from Value is marked valid without running CheckText.
                _textBox.Text = Value.ToString();
                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
        }

        public override double ConvertTextToTypeValue(string text)
        {
            // Empty or whitespace text maps to MinValue.
            if (string.IsNullOrEmpty(text.Trim()))
                return MinValue;

            if (!CheckResult)
            {
                // Text is snapped to the nearest step above MinValue, and Math.Round sends halves
                // to even. With MinValue 0 and Increment 0.5, "1.3" gives 1.5 and "1.25" gives
                // 1.0. Text that is not a number, such as "-", counts as MinValue.
                double parsed;
                if (!double.TryParse(text, out parsed)) return MinValue;
                double v = Math.Round((parsed - MinValue) / Increment);
                return v * Increment + MinValue;
            }
            else
                return double.Parse(text);
        }

        protected override ValidationResult CheckValue(double val)
        {
            var result = base.CheckValue(val);
            if (result == ValidationResult.Succeed)
            {
                // 检查是否符合步长
                decimal decimalValue = (Convert.ToDecimal(val) - StepBase()) / Convert.ToDecimal(Increment);
                // 为了避免精度误差，检查步长是否为合法值时，以6位小数位数值比较进行
                if (Math.Round(decimalValue, 6) != Math.Round(decimalValue))
                {
                    // An off-step value is reported as OverMax.
                    result = ValidationResult.OverMax;
                }
            }

            return result;
        }

        private decimal StepBase()
        {
            // Convert.ToDecimal overflows for magnitudes beyond decimal's range, so a MinValue
            // such as the default double.MinValue makes steps count from 0 instead.
            if (Math.Abs(MinValue) >= (double)decimal.MaxValue)
                return 0m;
            return Convert.ToDecimal(MinValue);
        }

        protected override bool IsCanChanged(string text, ICollection<TextChange> textChangedArgs)
        {
            // Without change details every edit is allowed.
            if (textChangedArgs == null || !textChangedArgs.Any())
            {
                return true;
            }
            else
            {
                // Only the first change is inspected; its added characters must be digits, "." or
                // "-", so pasting "1e5" is refused because of "e". Where a dot or minus lands is
                // left to CheckText.
                TextChange t = textChangedArgs.FirstOrDefault();
                if (t != null)
                {
                    if (t.AddedLength > 0)
                    {
                        string s = text.Substring(t.Offset, t.AddedLength);
                        char[] cArry = s.ToArray();
                        foreach (char item in cArry)
                        {
                            if (item.ToString() == "." || item.ToString() == "-")
                            {
                                continue;
                            }
                            if (item < '0' || item > '9')
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }
    }
}
