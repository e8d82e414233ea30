using System;
using System.Windows;

namespace WELRITO.Controls
{
    /// <summary>
    /// Math IntgerUpDown Control
    /// </summary>
    public class MathIntgerUpDown : MathUpDownBase<int>
    {
        /// <summary>
        /// The is auto return property
        /// </summary>
        public static readonly DependencyProperty IsAutoReturnProperty = DependencyProperty.Register("IsAutoReturn", typeof(bool), typeof(MathIntgerUpDown), new PropertyMetadata(false));

        /// <summary>
        /// Registers UI text changed event.
        /// </summary>
        public event UITextChangedEvent OnUITextChanged;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is auto return.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is auto return; otherwise, <c>false</c>.
        /// </value>
        public bool IsAutoReturn
        {
            get { return (bool)GetValue(IsAutoReturnProperty); }
            set { SetValue(IsAutoReturnProperty, value); }
        }


        /// <summary>
        /// Runs once per type, before the first instance is created. It sets the default style key
        /// and the per-type defaults: a step of 1 and the full int range.
        /// </summary>
        static MathIntgerUpDown()
        {
            // Without this override, Increment, MinValue and MaxValue would start at the base
            // registration default of default(int).
            UpdateMetadata(typeof(MathIntgerUpDown), 1, int.MinValue, int.MaxValue);
        }
        #region override
        /// <summary>
        /// Called when [decrement].
        /// </summary>
        /// <param name="currentValue">The current value.</param>
        /// <param name="increment">The increment.</param>
        protected override void OnDecrement(int currentValue, int increment)
        {
            // SetTextBoxText drops the result when CheckValue rejects it, so at a bound the text
            // stays as it was.
            var val = currentValue - increment;
            SetTextBoxText(val);
        }

        /// <summary>
        /// Called when [increment].
        /// </summary>
        /// <param name="currentValue">The current value.</param>
        /// <param name="increment">The increment.</param>
        protected override void OnIncrement(int currentValue, int increment)
        {
            var val = currentValue + increment;
            SetTextBoxText(val);
        }

        /// <summary>
        /// Called when the mouse wheel is used
        /// </summary>
        /// <param name="currentValue">The current value.</param>
        /// <param name="increment">The increment.</param>
        /// <param name="i">
        /// The number of ticks the mouse wheel was turned.
        /// positive for clockwise, negative for counter clockwise
        /// </param>
        protected override void OnMouseWheel(int currentValue, int increment, int i)
        {
            // The step is scaled by wheel ticks. For example, current 10, increment 5 and i = -2
            // give 0.
            var val = currentValue + (increment * i);
            SetTextBoxText(val);
        }

        /// <summary>
        /// Handles the TextChanged event of the TextBox control.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnTextChanged(string oldValue, string newValue)
        {
            var val = 0;
            // val holds the parsed number only when the result is Succeed.
            ValidationResult result = CheckText(newValue, out val);
            if (result == ValidationResult.Succeed)
            {
                // Succeed commits the number to Value through SetValue. Value's change callback
                // then rewrites the box and _oldText.
                SetValue(val);
                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
            else
            {
                if (result == ValidationResult.CanNotEmpty)
                {
                    // With IsAutoReturn, an emptied box is refilled with the last committed Value
                    // and the caret is put at the end. Setting Text raises TextChanged again, so
                    // while focused this method re-runs on the restored text.
                    if (IsAutoReturn)
                    {
                        this._textBox.Text = Value.ToString();
                        this._textBox.CaretIndex = Value.ToString().Length;
                    }
                    else
                    {
                        // Without IsAutoReturn the empty text stays in the box. The failure is
                        // exposed through CheckResult (false) and ValideResult.
                        CheckResult = false;
                        ValideResult = ValidationResult.CanNotEmpty;
                    }
                }
                else
                {
                    // Format, range and step failures follow the same IsAutoReturn rule as empty
                    // text.
                    if (IsAutoReturn)
                    {
                        this._textBox.Text = Value.ToString();
                        this._textBox.CaretIndex = Value.ToString().Length;
                    }
                    else
                    {
                        CheckResult = false;
                        ValideResult = result;
                    }
                }
            }
            // Raised on every pass, valid or not, after CheckResult and ValideResult are updated.
            if (OnUITextChanged != null)
            {
                OnUITextChanged(this, new UserTextChangedEventArgs()
                {
                    OldText = oldValue,
                    NewText = newValue
                });
            }
        }


        /// <summary>
        /// CheckText
        /// </summary>
        /// <param name="text">text</param>
        /// <param name="val">output</param>
        /// <returns>ValidationResult</returns>
        protected virtual ValidationResult CheckText(string text, out int val)
        {
            val = 0;
            // Whitespace-only text counts as empty. text must not be null because Trim is called
            // on it.
            if (string.IsNullOrEmpty(text.Trim())) return ValidationResult.CanNotEmpty;

            int intVal = 0;
            // int.TryParse also returns false for numbers beyond the int range. So "99999999999"
            // yields ErrorFormat, not OverMax.
            bool success = int.TryParse(text, out intVal);
            if (!success) return ValidationResult.ErrorFormat;

            if (intVal > MaxValue) return ValidationResult.OverMax;
            if (intVal < MinValue) return ValidationResult.OverMin;

            // Steps are counted from MinValue, not from zero. With MinValue 3 and Increment 5, the
            // values 3, 8 and 13 pass, while 10 leaves remainder 2 and gives ErrorStep.
            int steps = (intVal - MinValue) % Increment;
            if (steps != 0)
            {
                return ValidationResult.ErrorStep;
            }
            else
            {
                val = intVal;
                return ValidationResult.Succeed;
            }
        }

        /// <summary>
        /// OnValueChanged
        /// </summary>
        protected override void OnValueChanged()
        {
            // Before the template is applied there is no box. Load_textBox fills it from Value
            // later.
            if (this._textBox != null)
            {
                _textBox.Text = Value.ToString();

                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
                // Keeps _oldText equal to the committed text, so a rejected keystroke restores
                // this value.
                _oldText = Value.ToString();
            }
        }

        /// <summary>
        /// ConvertTextToTypeValue
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public override int ConvertTextToTypeValue(string text)
        {
            // Blank text counts as MinValue, so a button or wheel step on an empty box starts from
            // the minimum.
            if (string.IsNullOrEmpty(text.Trim())) return MinValue;

            // After a failed check, the text is snapped toward MinValue onto the step grid. With
            // MinValue 0, Increment 5 and text "13": 13 / 5 = 2, which gives 10. Text that is not
            // a valid int falls back to the committed Value.
            if (!CheckResult)
            {
                int parsed;
                if (!int.TryParse(text, out parsed)) return Value;
                int steps = (parsed - this.MinValue) / this.Increment;
                return steps * this.Increment + this.MinValue;
            }
            else return int.Parse(text);
        }

        /// <summary>
        /// CheckValue
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        protected override ValidationResult CheckValue(int val)
        {
            var result = base.CheckValue(val);
            if (result == ValidationResult.Succeed)
            {
                int step = (val - MinValue) % Increment;
                if (step != 0) { result = ValidationResult.OverMax; }
            }
            return result;
        }
        #endregion
    }


    /// <summary>
    /// Long UpDown Control
    /// </summary>
    public class MathLongUpDown : MathUpDownBase<long>
    {

        /// <summary>
        /// Registers UI text changed event.
        /// </summary>
        public event UITextChangedEvent OnUITextChanged;
        /// <summary>
        /// Same per-type defaults as the int control: a step of 1 and the full long range.
        /// </summary>
        static MathLongUpDown()
        {
            UpdateMetadata(typeof(MathLongUpDown), 1, long.MinValue, long.MaxValue);
        }

        #region override

        /// <summary>
        /// Decrement to TextBox
        /// </summary>
        /// <param name="currentValue">currentValue</param>
        /// <param name="increment">incremen</param>
        protected override void OnDecrement(long currentValue, long increment)
        {
            var val = currentValue - increment;
            SetTextBoxText(val);
        }

        /// <summary>
        /// Increment to TextBox
        /// </summary>
        /// <param name="currentValue">current</param>
        /// <param name="increment">increment</param>
        protected override void OnIncrement(long currentValue, long increment)
        {
            var val = currentValue + increment;
            SetTextBoxText(val);
        }

        /// <summary>
        /// Calc and set to TextBox
        /// </summary>
        /// <param name="currentValue">val</param>
        /// <param name="increment">step</param>
        /// <param name="i">
        /// The number of ticks the mouse wheel was turned.
        /// positive for clockwise, negative for counter clockwise
        /// </param>
        protected override void OnMouseWheel(long currentValue, long increment, int i)
        {
            // Wheel ticks are an int, promoted to long before the multiplication.
            var val = currentValue + (increment * i);
            SetTextBoxText(val);
        }

        /// <summary>
        /// When TextBox Changed
        /// </summary>
        /// <param name="oldValue">old</param>
        /// <param name="newValue">new</param>
        protected override void OnTextChanged(string oldValue, string newValue)
        {
            // This control has no IsAutoReturn. Every failure leaves the typed text in place and
            // sets CheckResult to false.
            var val = 0L;
            ValidationResult result = CheckText(newValue, out val);
            if (result == ValidationResult.Succeed)
            {
                SetValue(val);
                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
            else
            {
                if (result == ValidationResult.CanNotEmpty)
                {
                    CheckResult = false;
                    ValideResult = ValidationResult.CanNotEmpty;
                }
                else
                {
                    CheckResult = false;
                    ValideResult = result;
                }
            }
            if (OnUITextChanged != null)
            {
                OnUITextChanged(this, new UserTextChangedEventArgs()
                {
                    OldText = oldValue,
                    NewText = newValue
                });
            }
        }


        private ValidationResult CheckText(string text, out long val)
        {
            val = 0;
            if (string.IsNullOrEmpty(text.Trim())) return ValidationResult.CanNotEmpty;

            long intVal = 0;
            // long.TryParse also fails for out-of-range numbers, which then report ErrorFormat.
            bool success = long.TryParse(text, out intVal);
            if (!success) return ValidationResult.ErrorFormat;

            if (intVal > MaxValue) return ValidationResult.OverMax;
            if (intVal < MinValue) return ValidationResult.OverMin;

            // Steps are counted from MinValue, as in the int control. With MinValue 3 and
            // Increment 5, 8 passes and 10 gives ErrorStep.
            long steps = (intVal - MinValue) % Increment;
            if (steps != 0)
            {
                return ValidationResult.ErrorStep;
            }
            else
            {
                val = intVal;
                return ValidationResult.Succeed;
            }
        }

        /// <summary>
        /// When the Property(ValueProperty) Changed
        /// </summary>
        protected override void OnValueChanged()
        {
            if (this._textBox != null)
            {
                _textBox.Text = Value.ToString();

                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
        }


        /// <summary>
        /// Convert TextBox's Text To Value
        /// </summary>
        /// <param name="text">text</param>
        /// <returns>value</returns>
        public override long ConvertTextToTypeValue(string text)
        {
            // Blank text counts as MinValue. After a failed check, the text is snapped toward
            // MinValue onto the step grid, as in the int control; text that is not a valid long
            // falls back to the committed Value.
            if (string.IsNullOrEmpty(text.Trim())) return MinValue;

            if (!CheckResult)
            {
                long parsed;
                if (!long.TryParse(text, out parsed)) return Value;
                long steps = (parsed - this.MinValue) / this.Increment;
                return steps * this.Increment + this.MinValue;
            }
            else return long.Parse(text);
        }

        /// <summary>
        /// Check Value is Can Cnaged
        /// </summary>
        /// <param name="val">Value</param>
        /// <returns>ErrorType</returns>
        protected override ValidationResult CheckValue(long val)
        {
            var result = base.CheckValue(val);
            if (result == ValidationResult.Succeed)
            {
                long step = (val - MinValue) % Increment;
                if (step != 0) { result = ValidationResult.OverMax; }
            }
            return result;
        }
        #endregion
    }
}
