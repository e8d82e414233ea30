/*
 * Edits a double parameter. The ParamBase comes from the constructor or is taken from Tag on first
 * use, and the typed text is validated by CheckText against the control's bounds, the parameter's
 * increase ranges and the step. SaveValue commits the text into Value in four cases: focus leaves
 * the control, the window is deactivated while the text box has focus, a "SaveValue" broadcast
 * arrives through the MvvmLight messenger, or a valid text change happens while IsFlashGenenal is
 * true. The messenger registration and the copy-button handler are attached in Loaded and detached
 * in Unloaded. Validation outcomes are written into the parameter's UIValidateResult before each
 * commit.
 */
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.ParamControls;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using DotNet.Language;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Controls.Helpers;

namespace WELRITO.ParamControls
{
    public class DoubleUpDownEx : MathDoubleUpDown
    {
        /// <summary>
        /// Cached parameter; once it is set, a later change of Tag no longer replaces it.
        /// </summary>
        private WELRITO.Data.BusinessData.ParamBase _currentParam;

        /// <summary>
        /// Invoked with the current parameter and the raw, uncommitted text of the box when the
        /// copy button is pressed; if left null, the button does nothing.
        /// </summary>
        public Action<WELRITO.Data.BusinessData.ParamBase, string> CopyRxToTxFrequency;

        private WELRITO.Data.BusinessData.ParamBase CurrentParam
        {
            get
            {
                // Tag is read only while nothing is cached, so a parameter passed to the
                // constructor takes precedence over Tag.
                if (_currentParam == null &&
                    Tag != null && Tag is WELRITO.Data.BusinessData.ParamBase)
                {
                    _currentParam = (WELRITO.Data.BusinessData.ParamBase)Tag;
                }
                return _currentParam;
            }
            set
            {
                _currentParam = value;
            }
        }

        /// <summary>
        /// Raised by OnIncrement and OnDecrement before the base step, carrying the value before
        /// the step and a flag that is true for up and false for down.
        /// </summary>
        public event EventHandler<UpDownEventArgs<double>> IncrementValueChanged;

        public bool IsFlashGenenal
        {
            get { return (bool)GetValue(IsFlashGenenalProperty); }
            set { SetValue(IsFlashGenenalProperty, value); }
        }

        /// <summary>
        /// Defaults to false, in which case text changes are validated but not committed until
        /// focus leaves or a save is requested.
        /// </summary>
        public static readonly DependencyProperty IsFlashGenenalProperty =
            DependencyProperty.Register("IsFlashGenenal", typeof(bool), typeof(DoubleUpDownEx), new PropertyMetadata(false));

        public DoubleUpDownEx()
        {
            //D3252754 使用MathDoubleUpDown中存在的样式，否者在OnLazyGeneratePopup方法中MathControl设计器模式下无法生成popup窗体
            this.SetResourceReference(StyleProperty, "MathDoubleUpDownEx");

            this.Loaded += DoubleUpDownEx_Loaded;
            this.Unloaded += DoubleUpDownEx_Unloaded;
        }

        private void btnCopy_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (this.CopyRxToTxFrequency != null)
            {
                CopyRxToTxFrequency(CurrentParam, this._textBox.Text);
            }
        }

        private void DoubleUpDownEx_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<Object>(this, "SaveValue", SaveValue);
            if (_copy != null)
            {
                // Removing before adding keeps a single subscription when Loaded fires more than
                // once for the same instance.
                this._copy.PreviewMouseLeftButtonDown -= btnCopy_PreviewMouseLeftButtonDown;//D3457578
                this._copy.PreviewMouseLeftButtonDown += btnCopy_PreviewMouseLeftButtonDown;
            }
        }

        private void DoubleUpDownEx_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<Object>(this, "SaveValue", SaveValue);
            if (_copy != null)
            {
                this._copy.PreviewMouseLeftButtonDown -= btnCopy_PreviewMouseLeftButtonDown;
            }
        }

        protected override void OnTextChanged(string oldValue, string newValue)
        {
            base.OnTextChanged(oldValue, newValue);
            if (IsFlashGenenal && this.CheckResult)
            {
                this.SaveValue();
            }
        }

        /// <summary>
        /// 丢失焦点时候才设定值
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // The text is committed on a null argument or when HasControl reports that the newly
            // focused element is not part of this control; focus that moves within the control
            // does not commit.
            if (e == null || !DependencyObjectHelper.HasControl(this, e.NewFocus as FrameworkElement))
            {                
                SaveValue();
            }
        }
        
        protected override void WindowNoActivate(object obj = null)
        {
            // Commits only when the text box itself holds focus; otherwise the deactivation is
            // ignored.
            if (_textBox == null || !_textBox.IsFocused)//D3261777进行相关修改
            {
                return;
            }
            this.SaveValue();
        }

        /// <summary>
        /// With this empty override, calls to SetValue(double, bool) change nothing on this
        /// control, so Value is written only through the Value property, as SaveValue does.
        /// </summary>
        protected override void SetValue(double val, bool isLastCaret = false)
        {
        }

        /// <summary>
        /// Small and Big both map to ErrorRange, and NotSameIncrese maps to ErrorIncrease; any
        /// result not listed stays None.
        /// </summary>
        private ErrorTypeEnum GetErrorType()
        {
            ErrorTypeEnum validResult = ErrorTypeEnum.None;
            switch (ValideResult)
            {
                case ValidationResult.Succeed:
                    validResult = ErrorTypeEnum.None;
                    break;
                case ValidationResult.Small:
                    validResult = ErrorTypeEnum.ErrorRange;
                    break;
                case ValidationResult.Big:
                    validResult = ErrorTypeEnum.ErrorRange;
                    break;
                case ValidationResult.Invalid:
                    validResult = ErrorTypeEnum.FormatError;
                    break;
                case ValidationResult.Empty:
                    validResult = ErrorTypeEnum.Empty;
                    break;
                case ValidationResult.NotSameIncrese:
                    validResult = ErrorTypeEnum.ErrorIncrease;
                    break;
            }

            return validResult;
        }

        public DoubleUpDownEx(WELRITO.Data.BusinessData.ParamBase param)
            : this()
        {
            this.CurrentParam = param;
        }

        protected override void SetErrorMsg()
        {
            base.SetErrorMsg();
            if (Tag != null && Tag is ParamBase)
            {
                var tagParam = Tag as ParamBase;
                // With more than one increase range, the base message is replaced by one line per
                // range, each ending with "\r\n". Ranges that are null or have null RamData are
                // skipped.
                if (tagParam.IncreaseRangeDatas.Count > 1)
                {
                    //D3238646 更改如补偿频率等出现多个增幅范围的控件在输入框中的提示
                    string tempMsg = String.Empty;
                    foreach (var tipRange in tagParam.IncreaseRangeDatas.Ranges)
                    {
                        if (tipRange != null && tipRange.RamData != null)
                        {
                            string defaultMsg = LanguagePackage.FindKey("MathUpDownTooTip");
                            string containIncrease = LanguagePackage.FindKey("MathUpDownTooTipContainStep");

                            // The plain min-max template is used when the increment is exactly 1
                            // or the spinner is hidden; otherwise the template also shows the step
                            // and receives a line break as its third argument.
                            string format = (Convert.ToDouble(Increment, DoubleExtension.Culture) == 1 || !IsShowUpDown)
                                ? string.Format(defaultMsg, tipRange.UiData.Min.Value, tipRange.UiData.Max.Value)
                                : string.Format(containIncrease, tipRange.UiData.Min.Value, tipRange.UiData.Max.Value, "\r\n", GetString(this.Increment));                            
                            tempMsg += format + "\r\n";
                        }
                    }
                    this.ErrorMsg = tempMsg;
                }
            }
        }

        /// <summary>
        /// The checks run in order and the first failure wins; val stays 0 unless the result is
        /// Succeed.
        /// </summary>
        public override ValidationResult CheckText(string text, out double val)
        {
            //S3322250 验证输入的double值是否超出最大值或小于最小值
            val = 0.0;
            if (string.IsNullOrEmpty(text.Trim()) || text.Trim() == "-")
            {
                return ValidationResult.Empty;
            }
            double value = 0.0;
            int index = text.IndexOf(".");
            // Rejects text with more than 13 digits after the first dot. For example, "1."
            // followed by 14 digits has length 16 and index 1, and 16 - 1 = 15 exceeds 14. A dot
            // at position 0 is not checked here.
            if (index > 0 && (text.Length - index > 14))
            {
                return ValidationResult.Invalid;
            }

            if (!double.TryParse(text, out value))
            {
                return ValidationResult.Invalid;
            }
            if (value > this.MaxValue)
            {
                return ValidationResult.Big;
            }

            if (value < this.MinValue)
            {
                return ValidationResult.Small;
            }
            //S3350217 验证输入的double值是否是在增幅范围内
            if (Tag != null && Tag is ParamBase)
            {
                var tagParam = Tag as ParamBase;
                // With several ranges, the value must lie inside the UI bounds (inclusive) of at
                // least one of them; a value in a gap between ranges is reported as Big.
                if (tagParam.IncreaseRangeDatas.Count > 1)
                {
                    bool tagIsSuit = false;
                    foreach (var increaseRange in tagParam.IncreaseRangeDatas.Ranges)
                    {
                        if (value <= (double)increaseRange.UiData.Max.Value && value >= (double)increaseRange.UiData.Min.Value)
                        {
                            tagIsSuit = true;
                        }
                    }
                    if (!tagIsSuit)
                    {
                        return ValidationResult.Big;
                    }
                }
            }
            // Decimal arithmetic keeps base-ten steps exact. Example: with MinValue 0.5 and
            // Increment 0.25, text "1.1" gives 0.6 / 0.25 = 2.4, remainder 0.4, so the result is
            // NotSameIncrese; "1.0" gives exactly 2 and passes.
            if (((decimal.Parse(text, NumberStyles.Float | NumberStyles.AllowThousands) - Convert.ToDecimal(this.MinValue)) / Convert.ToDecimal(this.Increment)) % 1 > 0)
            {
                return ValidationResult.NotSameIncrese;
            }
            val = value;
            return ValidationResult.Succeed;
        }

        protected override void OnIncrement(double currentValue, double increment)
        {
            UpDownEventArgs<double> e = new UpDownEventArgs<double>(currentValue, true);
            OnIncrementValueChanged(this, e);
            base.OnIncrement(currentValue, increment);
        }

        protected override void OnDecrement(double currentValue, double increment)
        {
            UpDownEventArgs<double> e = new UpDownEventArgs<double>(currentValue, false);
            OnIncrementValueChanged(this, e);
            base.OnDecrement(currentValue, increment);
        }

        private void OnIncrementValueChanged(object s, UpDownEventArgs<double> e)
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
            // Nothing is committed without a text box or a parameter, or when the current check
            // fails; CheckAndSetError also records the error on the parameter.
            if (_textBox == null || CurrentParam == null || !CheckAndSetError())
            {
                return;
            }
            double tempValue = 0.0;
            // TryParse leaves 0 on failure, so unparsable text becomes 0. The text is then
            // rewritten in the default ToString form, for example "1.50" becomes "1.5".
            if (!double.TryParse(_textBox.Text, out tempValue))
            {
                tempValue = 0.0;
            }
            string text = tempValue.ToString();
            if (!_textBox.Text.Equals(text))
            {
                _textBox.Text = text;
            }
            double tempCurrentValue = 0.0;
            bool bConvert = double.TryParse(CurrentParam.UiValue, out tempCurrentValue);

            double tempSelfValue = base.Value;//转换后的double类型
            // Text that differs from Value is committed. When they match, a parameter UiValue that
            // parses, is marked correct and differs is pushed into Value instead. Example: with
            // Value 3, text "3" and UiValue "4", Value becomes 4.
            if (tempSelfValue != tempValue)
            {
                Value = tempValue;
            }
            else if (bConvert && CurrentParam.ValidationResult.IsCorrect && tempSelfValue != tempCurrentValue)
            {
                //D3252754 目前无法更改，因为无法继续操纵Value属性的置
                Value = tempCurrentValue;
            }
        }

        /// <summary>
        /// 修改控件的参数，并设定控件样式
        /// </summary>
        private bool CheckAndSetError()
        {
            // Without a parameter there is nothing to record, so the check is treated as passed.
            if (CurrentParam == null)
            {
                return true;
            }
            CurrentParam.UIValidateResult.ErrorType = GetErrorType();
            CurrentParam.UIValidateResult.ErrorTypeString = ValidationResultHelper.GetValidationString(ValideResult);
            if (CheckResult)
            {
                return true;
            }
            return false;
        }

        protected override void OnValueChanged()
        {
            base.OnValueChanged();
            if (CurrentParam != null)
            {
                // Any new value clears the parameter's UI error type set by CheckAndSetError.
                CurrentParam.UIValidateResult.ErrorType = ErrorTypeEnum.None;
            }
        }
    }
}
