/*
 * Edits an integer parameter in the same way as the double editor. The ParamBase comes from the
 * constructor or, on first use, from Tag, and CheckText adds the parameter's own CheckUiValue test
 * to the base check. SaveValue commits the text into Value on each text change that passes the
 * check, when focus moves with valid text to an element outside the control, when the window is
 * deactivated while the text box has focus, and on a "SaveValue" message registered while the
 * control is loaded. Button steps re-validate the text and apply the step themselves, but only
 * within MinValue and MaxValue.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WELRITO.Controls;
using WELRITO.Controls.Helpers;
using WELRITO.Data.BusinessData;
using WELRITO.ParamControls;
using DotNet.Language;
using GalaSoft.MvvmLight.Messaging;

namespace WELRITO.ParamControls
{
    public class IntegerUpDownEx : MathIntgerUpDown
    {
        #region Field

        /// <summary>
        /// Cached parameter; once it is set, a later change of Tag no longer replaces it.
        /// </summary>
        private ParamBase _currentParam;

        #endregion Field

        #region Property

        public bool IsFlashGenenal
        {
            get { return (bool)GetValue(IsFlashGenenalProperty); }
            set { SetValue(IsFlashGenenalProperty, value); }
        }

        #endregion Property

        #region Dependency Property

        /// <summary>
        /// Defaults to false; in this class, text changes are committed whenever the check passes,
        /// whatever this property holds.
        /// </summary>
        public static readonly DependencyProperty IsFlashGenenalProperty =
            DependencyProperty.Register("IsFlashGenenal", typeof(bool), typeof(IntegerUpDownEx), new PropertyMetadata(false));

        #endregion Dependency Property

        private ParamBase CurrentParam
        {
            get
            {
                if (_currentParam == null && Tag != null && Tag is ParamBase)
                {
                    _currentParam = (ParamBase)Tag;
                }
                return _currentParam;
            }
            set
            {
                _currentParam = value;
            }
        }

        /// <summary>
        /// Raised before each up or down step with the value before the step and a flag that is
        /// true for up and false for down.
        /// </summary>
        public event EventHandler<UpDownEventArgs<Int32>> IncrementValueChanged;

        public IntegerUpDownEx()
        {
            //D3252754 使用MathIntgerUpDown中存在的样式，否者在OnLazyGeneratePopup方法中MathControl设计器模式下无法生成popup窗体
            this.SetResourceReference(StyleProperty, "MathIntUpDownEx");
            this.Loaded += IntegerUpDownEx_Loaded;
            this.Unloaded += IntegerUpDownEx_Unloaded;
        }

        void IntegerUpDownEx_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<object>(this, "SaveValue", SaveValue);
        }

        void IntegerUpDownEx_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<object>(this, "SaveValue", SaveValue);
        }

        #region ValueChanged

        /// <summary>
        /// 丢失焦点时候才设定值
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Unlike the double editor, focus lost to nothing does not commit, and the text must
            // pass CheckText before SaveValue runs.
            if (e != null && e.NewFocus != null && !DependencyObjectHelper.HasControl(this, e.NewFocus as FrameworkElement))
            {
                int tempValue = 0;
                if (CheckText(_textBox.Text, out tempValue) == ValidationResult.Succeed)
                {
                    SaveValue();
                }
            }
        }

        protected override void WindowNoActivate(object obj = null)
        {
            // Commits only when the text box itself holds focus.
            if (_textBox == null || !_textBox.IsFocused)//D3285983 修改，父类窗体失去焦点的时候也会进入方法
            {
                return;
            }
            this.SaveValue();
        }

        /// <summary>
        /// The empty override makes SetValue(int, bool) do nothing, so stepping and saving write
        /// the Value property directly.
        /// </summary>
        protected override void SetValue(int val, bool isLastCaret = false)
        {
        }

        protected override void OnTextChanged(string oldValue, string newValue)
        {
            base.OnTextChanged(oldValue, newValue);
            if (this.CheckResult)
            {
                this.SaveValue();
            }
        }
        #endregion ValueChanged

        #region Private Method

        /// <summary>
        /// Small and Big map to ErrorRange; results not listed, including Succeed, give None.
        /// </summary>
        private ErrorTypeEnum GetErrorType()
        {
            ErrorTypeEnum errorType = ErrorTypeEnum.None;
            switch (ValideResult)
            {
                case ValidationResult.Succeed:
                    break;
                case ValidationResult.Small:
                    errorType = ErrorTypeEnum.ErrorRange;
                    break;
                case ValidationResult.Big:
                    errorType = ErrorTypeEnum.ErrorRange;
                    break;
                case ValidationResult.Invalid:
                    errorType = ErrorTypeEnum.FormatError;
                    break;
                case ValidationResult.Empty:
                    errorType = ErrorTypeEnum.Empty;
                    break;
            }
            return errorType;
        }

        public IntegerUpDownEx(ParamBase param)
            : this()
        {
            this.CurrentParam = param;
        }
        #endregion Private Method

        #region Implement

        /// <summary>
        /// After the base step, the current text is re-validated and CheckResult and ValideResult
        /// are updated to match it.
        /// </summary>
        protected override void OnIncrement(int value, int increment)
        {
            UpDownEventArgs<int> e = new UpDownEventArgs<int>(value, true);
            OnIncrementValueChanged(this, e);
            base.OnIncrement(value, increment);
            int text = 0;
            var result = CheckText(_textBox.Text, out text);
            if (result != ValidationResult.Succeed)
            {
                this.CheckResult = false;
                ValideResult = result;
            }
            else
            {
                this.CheckResult = true;
                ValideResult = ValidationResult.Succeed;
                // The step is applied only if the result stays within MaxValue. Example: with
                // value 9, increment 2 and MaxValue 10, the result 11 is too big, so Value is left
                // unchanged here.
                if (value + increment <= MaxValue)
                    Value = value + increment;
            }
        }

        protected override void OnDecrement(int value, int increment)
        {
            UpDownEventArgs<int> e = new UpDownEventArgs<int>(value, false);
            OnIncrementValueChanged(this, e);
            base.OnDecrement(value, increment);
            int text = 0;
            var result = CheckText(_textBox.Text, out text);
            if (result != ValidationResult.Succeed)
            {
                this.CheckResult = false;
                ValideResult = result;
            }
            else
            {
                this.CheckResult = true;
                ValideResult = ValidationResult.Succeed;
                // Likewise, the step down is applied only if the result is not below MinValue.
                if (value - increment >= MinValue)
                    Value = value - increment;
            }
        }
        /// <summary>
        /// Wheel stepping is left to the base; only the validation state is refreshed from the
        /// text.
        /// </summary>
        protected override void OnMouseWheel(int currentValue, int increment, int i)
        {
            base.OnMouseWheel(currentValue, increment, i);
            int text = 0;
            var result = CheckText(_textBox.Text, out text);
            if (result != ValidationResult.Succeed)
            {
                this.CheckResult = false;
                ValideResult = result;
            }
            else
            {
                this.CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
        }

        private void OnIncrementValueChanged(object s, UpDownEventArgs<int> e)
        {
            if (IncrementValueChanged != null)
            {
                IncrementValueChanged(s, e);
            }
        }

        /// <summary>
        /// 修改参数
        /// </summary>
        private void SaveValue(object obj = null)
        {
            // Without a parameter, CheckAndSetError always passes, so the text is committed even
            // after a failed check; with a parameter, a failed check stops the save.
            if (_textBox == null || !CheckAndSetError())
            {
                return;
            }
         
            if (CurrentParam == null)
            {
                int tempValue = MinValue - 1;
                // int.TryParse sets its out value to 0 on failure, which discards the initial
                // MinValue - 1, so the explicit fallback to MinValue is what applies. The text is
                // then rewritten in canonical form, for example "007" becomes "7".
                if (!int.TryParse(this._textBox.Text,out tempValue))
                {
                    tempValue = MinValue;
                }
                string text = tempValue.ToString();
                if (!_textBox.Text.Equals(text))
                {
                    _textBox.Text = text;
                }
                this.Value = tempValue;
                return;
            }
            else
            {
                int tempValue = MinValue - 1;
                if (!int.TryParse(this._textBox.Text, out tempValue))
                {
                    // With a parameter, unparsable text falls back to one below MinValue, for
                    // example -1 when MinValue is 0.
                    tempValue = MinValue - 1;
                }
                string text = tempValue.ToString();
                if (!_textBox.Text.Equals(text))
                {
                    _textBox.Text = text;
                }

                //D3205814 TX Special Frequency Grid 界面不存在.需要程序判断无效值. 在Modify Value处理
                int tempCurrentValue = 0;
                bool bConvert = int.TryParse(CurrentParam.UiValue, out tempCurrentValue);

                int tempSelfValue = this.Value;
                // Text that differs from Value is committed. When they match, a parameter UiValue
                // that parses, is marked correct and differs is pushed into Value instead.
                if (tempSelfValue != tempValue)
                {
                    Value = tempValue;
                }
                else if (bConvert && CurrentParam.ValidationResult.IsCorrect && tempSelfValue != tempCurrentValue)
                {
                    //D3252754 目前无法更改，因为无法继续操纵Value属性的置
                    this.Value = tempCurrentValue;
                }
            }
        }

        /// <summary>
        /// 修改控件的参数，并设定控件样式
        /// </summary>
        private bool CheckAndSetError()
        {
            if (CurrentParam == null)
            {
                return true;
            }
            // Writes the current error type and its text into the parameter before reporting
            // CheckResult.
            CurrentParam.UIValidateResult.ErrorType = GetErrorType();
            CurrentParam.UIValidateResult.ErrorTypeString = ValidationResultHelper.GetValidationString(ValideResult);
            if (CheckResult)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 值更改
        /// </summary>
        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            if (CurrentParam != null)
            {
                CurrentParam.UIValidateResult.ErrorType = ErrorTypeEnum.None;
            }
        }

        /// <summary>
        /// The parameter's CheckUiValue runs only after the base check succeeds, and any rejection
        /// from it is reported as Big, whatever the reason.
        /// </summary>
        protected override ValidationResult CheckText(string text, out int val)
        {
            var baseResult = base.CheckText(text, out val);
            if (baseResult != ValidationResult.Succeed)
            {
                return baseResult;
            }
            //D3343654 3 10a-87500 支持10A路数System Fan rpm，且控件中的值可随意更改
            if (CurrentParam != null && !CurrentParam.CheckUiValue(text))
            {
                return ValidationResult.Big;
            }
            return ValidationResult.Succeed;
        }

        #endregion ChooseRange
        #region error
        protected override void SetErrorMsg()
        {
            // The base message is kept when there is no parameter, no range collection or exactly
            // one range; otherwise a header is followed by one line per UI range.
            if (CurrentParam == null || CurrentParam.IncreaseRangeDatas == null || 1 == CurrentParam.IncreaseRangeDatas.Count)
            {
                base.SetErrorMsg();
            }
            else
            {
                string parmaSize = LanguagePackage.FindKey("ParmaSize");
                string increase = LanguagePackage.FindKey("MathUpDownStepTooTip");
                bool isInstep = false;
                double tempIncrease = 0;
                var uiRanges = CurrentParam.IncreaseRangeDatas.GetUIRanges();
                // If any range has a step other than 1, every line shows its own step. Example:
                // ranges 0~10 with step 1 and 20~100 with step 5 both get step text after "0~10"
                // and "20~100".
                foreach (var range in uiRanges)
                {
                    if (double.TryParse(range.Increase.Value.ToString(), out tempIncrease) && tempIncrease != 1)
                    {
                        isInstep = true;
                        break;
                    }
                }
                var message = parmaSize + ":" + Environment.NewLine;
                for (int i = 0; i < uiRanges.Count; i++)
                {
                    var range = uiRanges[i];
                    message += range.Min.Value + "~" + range.Max.Value;
                    if (isInstep)
                    {
                        message += "  " + string.Format(increase, range.Increase.Value);
                    }
                    // Lines are joined with Environment.NewLine, and no break follows the last
                    // one.
                    if (i != uiRanges.Count - 1)
                        message += Environment.NewLine;
                }
                this.ErrorMsg = message;
            }
        }
        #endregion error
    }
}
