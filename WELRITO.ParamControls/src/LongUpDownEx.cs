/*
 * Extends MathLongUpDown so that a typed long value is validated, written back to the control and
 * reported to a ParamBase taken from the constructor or from Tag. Saving goes through SaveValue,
 * which is reached from focus loss, a window mouse-down while the inner text box has focus, a
 * Messenger message with the "SaveValue" token while the control is loaded, or each valid text
 * change when IsFlashGenenal is set. Spinner steps do not go through SaveValue: they raise
 * IncrementValueChanged, check the stepped value and assign Value directly. The base class
 * validation state (CheckResult, ValideResult) is copied into the parameter's UIValidateResult at
 * the start of each save that has a text box and a parameter.
 */
using WELRITO.Controls;
using WELRITO.Controls.Helpers;
using WELRITO.Data.BusinessData;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Input;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 长整型参数输入控件,校验输入值并保存到当前参数
    /// </summary>
    public class LongUpDownEx : MathLongUpDown
    {
        #region FileSaveProperty

        /// <summary>
        /// When true, OnTextChanged saves on every text change that passes validation, instead of
        /// waiting for focus loss or a save message.
        /// </summary>
        public static readonly DependencyProperty IsFlashGenenalProperty = DependencyProperty.Register("IsFlashGenenal", typeof(bool), typeof(LongUpDownEx), new PropertyMetadata(false));

        public bool IsFlashGenenal
        {
            get { return (bool)GetValue(IsFlashGenenalProperty); }
            set { SetValue(IsFlashGenenalProperty, value); }
        }

        #endregion FileSaveProperty

        /// <summary>
        /// Raised before each spinner step, carrying the value before the step and the step's
        /// direction.
        /// </summary>
        public event EventHandler<UpDownEventArgs<long>> IncrementValueChanged;

        #region Fields

        private ParamBase _currentParam;

        /// <summary>
        /// Read lazily from Tag the first time it is needed while unset and Tag holds a ParamBase.
        /// Once set, it stays cached, so a later change to Tag is not picked up.
        /// </summary>
        private ParamBase CurrentParam
        {
            get
            {
                if (this._currentParam == null && this.Tag != null && this.Tag is ParamBase)
                    this._currentParam = this.Tag as ParamBase;
                return this._currentParam;
            }
            set { _currentParam = value; }
        }
        #endregion Fields

        #region Constructors

        public LongUpDownEx()
        {
            this.SetResourceReference(StyleProperty, "MathLongUpDownEx");
            this.Loaded += LongUpDownEx_Loaded;
            this.Unloaded += LongUpDownEx_Unloaded;
        }

        private void LongUpDownEx_Loaded(object sender, RoutedEventArgs e)
        {
            // The subscription exists only while the control is loaded, and any Messenger send of
            // an object with the "SaveValue" token triggers SaveValue. The matching Unregister in
            // Unloaded stops messages from reaching a removed control.
            Messenger.Default.Register<object>(this, "SaveValue", SaveValue);
        }

        private void LongUpDownEx_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<object>(this, "SaveValue", SaveValue);
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Handles the KeyboardFocusChangedEvent occur outside this control
        /// 失去键盘焦点时保存值
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Saves when the event args are null, or when HasControl does not report the newly
            // focused element as part of this control. Moving focus between this control's own
            // parts therefore does not save.
            if (e == null || !DependencyObjectHelper.HasControl((DependencyObject)this, e.NewFocus as FrameworkElement))
            {
                SaveValue(null);
            }
        }

        /// <summary>
        /// 当ControlManager.Window_PreMouseDown触发时
        /// </summary>
        /// <param name="obj">Object.</param>
        protected override void WindowNoActivate(object obj = null)
        {
            // Acts only when the inner text box holds focus, so a mouse-down elsewhere in the
            // window saves a value that is still being typed.
            if (this._textBox == null || !this._textBox.IsFocused) return;
            SaveValue(null);
        }

        /// <summary>
        /// 不执行基类的设置值逻辑
        /// </summary>
        /// <param name="val">Value.</param>
        /// <param name="isLastCaret">Is last caret.</param>
        protected override void SetValue(long val, bool isLastCaret = false)
        {
        }

        /// <summary>
        /// Called whenever the text of the <see cref="T:System.Windows.Controls.TextBox" /> changes.
        /// </summary>
        /// <param name="oldValue">The old text value.</param>
        /// <param name="newValue">The new text value.</param>
        protected override void OnTextChanged(string oldValue, string newValue)
        {
            base.OnTextChanged(oldValue, newValue);
            // CheckResult comes from the base class validation of the new text, so invalid text is
            // not saved here.
            if (IsFlashGenenal && CheckResult)
            {
                SaveValue();
            }
        }

        /// <summary>
        /// 获取错误类型
        /// </summary>
        /// <returns></returns>
        private ErrorTypeEnum GetErrorType()
        {
            ErrorTypeEnum errType = ErrorTypeEnum.Normal;
            // Results not listed below leave the error type at Normal.
            switch (this.ValideResult)
            {
                case ValidationResult.Correct:
                    errType = ErrorTypeEnum.Normal;
                    break;

                case ValidationResult.SmallerThanMinValue:
                    errType = ErrorTypeEnum.SettingValueLower;
                    break;

                case ValidationResult.BiggerThanMaxValue:
                    errType = ErrorTypeEnum.SettingValueLower;
                    break;

                case ValidationResult.SumBiggerThanMaxValue:
                    errType = ErrorTypeEnum.CountSumHigher;
                    break;

                case ValidationResult.NotInteger:
                    errType = ErrorTypeEnum.ValueTypeError;
                    break;
            }
            return errType;
        }

        #endregion Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="LongUpDownEx" /> class.初始化使用当期参数初始化
        /// </summary>
        /// <param name="param">The param.</param>
        public LongUpDownEx(ParamBase param)
            : this()
        {
            CurrentParam = param;
        }

        /// <summary>
        /// 重写递增方法,校验通过后直接设置递增后的值
        /// </summary>
        protected override void OnIncrement(long value, long increment)
        {
            // The event carries the value before the step. It fires even when the stepped value
            // then fails the check.
            var argsEx = new UpDownEventArgs<long>(value,true);
            OnIncrementValueChanged(this, argsEx);
            base.OnIncrement(value, increment);
            // Example: value 5 and increment 2 check 7. If CheckValue reports anything but
            // Correct, this method assigns nothing and leaves the validation flags unchanged.
            ValidationResult errorStatus = CheckValue(value + increment);
            if (errorStatus != ValidationResult.Correct)
            {
                return;
            }
            CheckResult = true;
            ValideResult = ValidationResult.Correct;
            this.Value = value + increment;
        }
        /// <summary>
        /// 重写递减方法,校验通过后直接设置递减后的值
        /// </summary>
        protected override void OnDecrement(long value, long increment)
        {
            var argsEx = new UpDownEventArgs<long>(value,false);
            OnIncrementValueChanged(this, argsEx);
            base.OnDecrement(value, increment);
            // Same flow as OnIncrement with the step subtracted: value 5 and increment 2 check 3,
            // and assign 3 if the check passes.
            ValidationResult errorStatus = CheckValue(value - increment);
            if (errorStatus != ValidationResult.Correct)
            {
                return;
            }
            CheckResult = true;
            ValideResult = ValidationResult.Correct;
            this.Value = value - increment;
        }
        /// <summary>
        /// Raises the <see cref="E:IncrementValueChanged" /> event.
        /// </summary>
        /// <param name="s">The source of the event.</param>
        /// <param name="e">The <see cref="UpDownEventArgs{long}"/> instance containing the event data.</param>
        private void OnIncrementValueChanged(object s,UpDownEventArgs<long> e)
        {
            if (IncrementValueChanged != null)
            {
                IncrementValueChanged(s, e);
            }
        }

        /// <summary>
        /// Saves the value.
        /// </summary>
        private void SaveValue(object obj = null)
        {
            // Nothing is saved without a text box and a parameter, or when CheckAndSetError
            // reports the input as invalid. In that last case the error details have still been
            // written to the parameter.
            if (this._textBox == null || CurrentParam == null || !this.CheckAndSetError())
            {
                return;
            }
            long val = this.MinValue - 1;
            string input = _textBox.Text;
            // Text that is not a long becomes MinValue - 1; for example, MinValue 0 and text "abc"
            // give -1.
            if (long.TryParse(input, out val) == false)
            {
                val = this.MinValue - 1;
            }
            //判断和当前值是否相同
            var lastValue = val.ToString();
            // Rewrites the text in its parsed form, so "007" becomes "7" and "+5" becomes "5".
            if (!this._textBox.Text.Equals(lastValue))
            {
                this._textBox.Text = lastValue;
            }

            long oldValue = 0;
            // oldValue is the parameter's UiValue and is used below only if it parses.
            bool parseOk = long.TryParse(CurrentParam.UiValue, out oldValue);
            //比较输入的值
            var tempValue = this.Value;
            // An input that differs from Value is assigned and the method stops. The restore check
            // below runs only when the input already equals Value.
            if (tempValue != val)
            {
                this.Value = val;
                return;
            }
            // With the input equal to Value, a parameter value that parses, is valid and differs
            // replaces Value; for example, Value 10 and UiValue "12" give Value 12.
            if (parseOk && CurrentParam.ValidationResult.IsCorrect && tempValue != oldValue)
            {
                this.Value = oldValue;
            }
        }

        private bool CheckAndSetError()
        {
            // With no parameter there is nowhere to record errors, so the input counts as valid.
            if (CurrentParam == null) return true;
            CurrentParam.UIValidateResult.ErrorType = GetErrorType();
            CurrentParam.UIValidateResult.ErrorTypeString = ValidationResultHelper.GetValidationString(ValideResult);
            // The error fields are written before this test, so an invalid input still updates the
            // parameter's UIValidateResult.
            if (!CheckResult) return false;
            return true;
        }

        /// <summary>
        /// Raises the <see cref="E:ValueChanged" /> event.
        /// </summary>
        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            // Every value change resets the parameter's error type to Normal, whatever the last
            // validation reported.
            if (CurrentParam != null)
                CurrentParam.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
        }
    }
}
