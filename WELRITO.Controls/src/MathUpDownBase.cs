using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.Controls
{
    /// <summary>
    /// the number up and down base control
    /// base on T
    /// </summary>
    /// <typeparam name="T">The type class</typeparam>
    [TemplatePart(Name = Part_Upper, Type = typeof(Button))]
    [TemplatePart(Name = Part_Lower, Type = typeof(Button))]
    [TemplatePart(Name = Part_TextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = Part_Copy, Type = typeof(Button))]
    public abstract class MathUpDownBase<T> : ContentControl
        where T : struct,
                IFormattable,
                IComparable<T>
    {
        #region 操作控件名

        /// <summary>
        /// Part_Upper
        /// </summary>
        internal const string Part_Upper = "Part_Upper";

        /// <summary>
        /// Part_Lower
        /// </summary>
        internal const string Part_Lower = "Part_Lower";

        /// <summary>
        /// Part_TextBox
        /// </summary>
        internal const string Part_TextBox = "Part_TextBox";

        /// <summary>
        /// Part_Copy
        /// </summary>
        internal const string Part_Copy = "Part_Copy";
        #endregion

        /// <summary>
        /// _oldText
        /// </summary>
        protected string _oldText;

        #region 抽象接口

        /// <summary>
        /// OnIncrement
        /// </summary>
        /// <param name="currentValue">currVal</param>
        /// <param name="increment">step</param>
        protected abstract void OnIncrement(T currentValue, T increment);

        /// <summary>
        /// OnDecrement
        /// </summary>
        /// <param name="currentValue">currVal</param>
        /// <param name="increment">incremen</param>
        protected abstract void OnDecrement(T currentValue, T increment);

        /// <summary>
        /// When Mouse OnMouseWheel
        /// </summary>
        /// <param name="currentValue">currVal</param>
        /// <param name="increment">increment</param>
        /// <param name="i">mouse wheel</param>
        protected abstract void OnMouseWheel(T currentValue, T increment, int i);

        /// <summary>
        /// OnTextChanged
        /// </summary>
        /// <param name="oldValue">oldVal</param>
        /// <param name="newValue">newVal</param>
        protected abstract void OnTextChanged(string oldValue, string newValue);

        /// <summary>
        /// OnValueChanged
        /// </summary>
        protected abstract void OnValueChanged();

        /// <summary>
        /// ConvertTextToTypeValue
        /// </summary>
        /// <param name="text">text</param>
        /// <returns>val</returns>
        public abstract T ConvertTextToTypeValue(string text);
        #endregion

        /// <summary>
        /// Starts as Succeed, matching the CheckResult default of true.
        /// </summary>
        private ValidationResult _validationResult = ValidationResult.Succeed;

        #region  Constructor

        /// <summary>
        /// Creates any UpDown Base.
        /// </summary>
        public MathUpDownBase()
        {
            // The messenger registration is tied to Loaded and Unloaded, so a control outside the
            // visual tree stops receiving the message.
            Loaded += MathUpDownBase_Loaded;
            Unloaded += MathUpDownBase_Unloaded;
        }

        private void MathUpDownBase_Loaded(object sender, RoutedEventArgs e)
        {
            // When a message with token "WindowNoActivate" arrives, the current text is
            // revalidated.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>
                (this, "WindowNoActivate", WindowNoActivate);
        }

        private void MathUpDownBase_Unloaded(object sender, RoutedEventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<object>
                (this, "WindowNoActivate", WindowNoActivate);
        }

        /// <summary>
        /// WindowNoActivate
        /// </summary>
        /// <param name="obj">object</param>
        protected virtual void WindowNoActivate(object obj = null)
        {
           // Only the focused instance reacts, so a single message does not revalidate every
           // control.
           if(_textBox == null || !_textBox.IsFocused) return;
           // _oldText is passed before it is overwritten, so listeners receive the previous
           // accepted text.
           OnTextChanged(_oldText,_textBox.Text);
           _oldText = _textBox.Text;
        }
        #endregion

        #region Register Events

        /// <summary>
        /// Registers check result changed event.
        /// </summary>
        public event CheckResultChangedEvent OnCheckResultChanged;

        /// <summary>
        /// Gets or sets the validation result.
        /// </summary>
        public ValidationResult ValideResult
        {
            // A plain field with no change notification, unlike CheckResult.
            get { return _validationResult; }
            set { _validationResult = value; }
        }

        /// <summary>
        /// CheckResultChangedEvent
        /// </summary>
        /// <param name="sender">
        /// object
        /// </param>
        /// <param name="e">
        ///  ValueChangedEventArgs
        /// </param>
        public delegate void CheckResultChangedEvent(object sender, ValueChangedEventArgs<bool> e);
        
        /// <summary>
        /// User text changed event.
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">UserTextChangedEventArgs</param>
        public delegate void UITextChangedEvent(object sender, UserTextChangedEventArgs e);
        #endregion

        #region Temple Controls

        /// <summary>
        /// Gets or sets the text box.
        /// </summary>
        /// <value>The text box.</value>
        protected TextBox _textBox { get; private set; }

        /// <summary>
        /// Gets or sets the _upper.
        /// </summary>
        /// <value>The __upper.</value>
        protected Button _upper { get; private set; }

        /// <summary>
        /// Gets or sets the _lower.
        /// </summary>
        /// <value>The __lower.</value>
        protected Button _lower { get; private set; }

        /// <summary>
        /// Gets or sets the _copy.
        /// </summary>
        /// <value>The __copy.</value>
        protected Button _copy { get; private set; }

        /// <summary>
        /// Loads the text box.
        /// </summary>
        private void Load_textBox()
        {
            // Handlers are detached from the previous template's box before rebinding. Otherwise a
            // reapplied template would leave them attached to the old part.
            if (_textBox != null)
            {
                _textBox.TextChanged -= _textBox_TextChanged;
                _textBox.RemoveHandler(Mouse.PreviewMouseWheelEvent, new MouseWheelEventHandler(_textBox_PreviewMouseWheel));
            }

            this._textBox = base.GetTemplateChild(Part_TextBox) as TextBox;

            if (_textBox != null)
            {
                // The text is filled before TextChanged is hooked, so the initial value is neither
                // validated nor reported.
                _textBox.Text = Value.ToString();
                this._textBox.TextChanged += _textBox_TextChanged;
                this._textBox.AddHandler(Mouse.PreviewMouseWheelEvent, new MouseWheelEventHandler(_textBox_PreviewMouseWheel));
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the TextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs" /> instance containing the event data.</param>
        private void _textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only changes made while the box has focus are filtered and validated. Text set while
            // unfocused passes through untouched.
            if (_textBox.IsFocused)
            {
                var value = IsCanChanged(this._textBox.Text, e.Changes);
                if (!value)
                {
                    // Restoring _oldText raises TextChanged again and re-enters this handler with
                    // the restored text.
                    _textBox.Text = _oldText;
                    if (e.Changes != null && e.Changes.Count > 0)
                    {
                        var change = e.Changes.FirstOrDefault();
                        // The caret returns to where the rejected insertion began.
                        _textBox.CaretIndex = change.Offset;
                    }
                }
                else
                {
                    // OnTextChanged must run before _oldText is overwritten, because it receives
                    // the previous text as the old value.
                    OnTextChanged(_oldText, _textBox.Text);
                    _oldText = _textBox.Text;
                }
            }
        }

        /// <summary>
        /// Handles the PreviewMouseWheel event of the _textBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseWheelEventArgs" /> instance containing the event data.</param>
        private void _textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!_textBox.IsFocused || !IsShowUpDown) return;
            // Delta is a multiple of 120 per notch on a standard wheel, so 240 gives 2 ticks.
            // Integer division turns a Delta of 60 into 0 ticks, which means no change.
            var i = e.Delta / 120;
            // The step starts from the typed text rather than Value, so uncommitted input is the
            // starting point.
            OnMouseWheel(ConvertTextToTypeValue(_textBox.Text), this.Increment, i);
        }

        /// <summary>
        /// Loads the upper.
        /// </summary>
        private void Load_upper()
        {
            if (_upper != null)
            {
                // The buttons act on PreviewMouseDown, so the step happens on the press of any
                // mouse button, not on Click.
                _upper.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_upper_MouseDown));
            }

            _upper = base.GetTemplateChild(Part_Upper) as Button;
            if (_upper != null)
            {
                _upper.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_upper_MouseDown));
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the _upper control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void _upper_MouseDown(object sender, RoutedEventArgs e)
        {
            OnIncrement(ConvertTextToTypeValue(_textBox.Text), this.Increment);
            // If the step did not clear the empty-text state, the box falls back to MinValue and
            // is marked valid.
            if (!CheckResult && ValideResult == ValidationResult.CanNotEmpty)
            {
                this._textBox.Text = this.MinValue.ToString();
                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
        }

        /// <summary>
        /// Loads the lower.
        /// </summary>
        private void Load_lower()
        {
            if (_lower != null)
            {
                _lower.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_lower_Click));
            }

            _lower = base.GetTemplateChild(Part_Lower) as Button;
            if (_lower != null)
            {
                _lower.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_lower_Click));
            }
        }

        /// <summary>
        /// Handles the Click event of the _lower control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void _lower_Click(object sender, RoutedEventArgs e)
        {
            OnDecrement(ConvertTextToTypeValue(_textBox.Text), this.Increment);

            // Same empty-text fallback as the up button.
            if (!CheckResult && ValideResult == ValidationResult.CanNotEmpty)
            {
                _textBox.Text = this.MinValue.ToString();
                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
        }

        /// <summary>
        /// Loads the copy.
        /// </summary>
        private void Load_copy()
        {
            _copy = base.GetTemplateChild(Part_Copy) as Button;
        }

        /// <summary>
        /// Loads the controls.
        /// </summary>
        private void LoadControls()
        {
            Load_textBox();
            Load_upper();
            Load_lower();
            Load_copy();

            // The tooltip text reads Increment, MinValue, MaxValue and IsShowUpDown at the moment
            // the template is applied.
            SetErrorMsg();
        }

        /// <summary>
        /// CanChangeInputMethodChanged
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="e">DependencyPropertyChangedEventArgs</param>
        private static void CanChangeInputMethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var upDown = d as MathUpDownBase<T>;
            if (upDown != null && upDown._textBox != null)
            {
                // Changes after the template is applied go straight to the box. Before that,
                // OnApplyTemplate applies the current setting.
                InputMethod.SetIsInputMethodEnabled(upDown._textBox, (bool)e.NewValue);
            }
        }
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Gets or sets the property of IsShowUpDown
        /// </summary>
        public bool IsShowUpDown
        {
            get { return (bool)GetValue(IsShowUpDownProperty); }
            set { SetValue(IsShowUpDownProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property of IsShowCopy
        /// </summary>
        public bool IsShowCopy
        {
            get { return (bool)GetValue(IsShowCopyProperty); }
            set { SetValue(IsShowCopyProperty, value); }
        }

        /// <summary>
        /// The increment property
        /// </summary>
        public static readonly DependencyProperty IncrementProperty =
          DependencyProperty.Register("Increment", typeof(T), typeof(MathUpDownBase<T>),
            new PropertyMetadata(default(T)));

        /// <summary>
        /// Gets or sets the increment.
        /// </summary>
        /// <value>The increment.</value>
        public T Increment
        {
            get { return (T)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// The minimum value property
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
          DependencyProperty.Register("MinValue", typeof(T), typeof(MathUpDownBase<T>),
            new PropertyMetadata(default(T)));

        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        /// <value>The minimum value.</value>
        public T MinValue
        {
            get { return (T)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// The maximum value property
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
          DependencyProperty.Register("MaxValue", typeof(T), typeof(MathUpDownBase<T>),
            new PropertyMetadata(default(T)));

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        /// <value>The maximum value.</value>
        public T MaxValue
        {
            get { return (T)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// The value property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(T), typeof(MathUpDownBase<T>),
            new PropertyMetadata(default(T), ValueChanged));

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// CheckResultProperty
        /// </summary>
        public static readonly DependencyProperty CheckResultProperty =
          DependencyProperty.Register("CheckResult", typeof(bool), typeof(MathUpDownBase<T>),
            new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets the check result.
        /// </summary>
        /// <value>The check result.</value>
        public bool CheckResult
        {
            get { return (bool)GetValue(CheckResultProperty); }
            set
            {
                // The old value is read before SetValue, so the event fires only when the value
                // actually differs.
                var oldVal = CheckResult;
                SetValue(CheckResultProperty, value);
                if (OnCheckResultChanged != null && oldVal != value)
                {
                    OnCheckResultChanged(this, new ValueChangedEventArgs<bool>()
                    {
                        NewValue = value,
                        OldValue = oldVal
                    });
                }
            }
        }

        /// <summary>
        /// The error MSG property
        /// </summary>
        public static readonly DependencyProperty ErrorMsgProperty =
          DependencyProperty.Register("ErrorMsg", typeof(string), typeof(MathUpDownBase<T>),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the error MSG.
        /// </summary>
        /// <value>The error MSG.</value>
        public string ErrorMsg
        {
            get { return (string)GetValue(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }

        /// <summary>
        /// The show tool tip property
        /// </summary>
        public static readonly DependencyProperty IsShowToolTipProperty =
             DependencyProperty.Register("IsShowToolTip", typeof(bool), typeof(MathUpDownBase<T>),
               new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets the show tool tip.
        /// </summary>
        /// <value>The show tool tip.</value>
        public bool IsShowToolTip
        {
            get { return (bool)GetValue(IsShowToolTipProperty); }
            set { SetValue(IsShowToolTipProperty, value); }
        }

        /// <summary>
        /// The can change input property
        /// </summary>
        public static readonly DependencyProperty CanChangeInputMethodProperty =
            DependencyProperty.Register("CanChangeInputMethod", typeof(bool), typeof(MathUpDownBase<T>),
              new PropertyMetadata(false, CanChangeInputMethodChanged));

        /// <summary>
        /// Gets or sets a value indicating whether this instance is input enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is input enabled; otherwise, <c>false</c>.
        /// </value>
        public bool CanChangeInputMethod
        {
            get { return (bool)GetValue(CanChangeInputMethodProperty); }
            set { SetValue(CanChangeInputMethodProperty, value); }
        }

        #region override DependencyProperty

        /// <summary>
        /// Updates the metadata.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="increment">The increment.</param>
        /// <param name="minValue">The minimum value.</param>
        /// <param name="maxValue">The maximum value.</param>
        public static void UpdateMetadata(Type type, T increment, T minValue, T maxValue)
        {
            // Makes WPF look up the default style keyed by the derived type.
            DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            UpdateMetadataCommon(type, increment, minValue, maxValue);
        }

        /// <summary>
        /// Updates the metadata common.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="increment">The increment.</param>
        /// <param name="minValue">The minimum value.</param>
        /// <param name="maxValue">The maximum value.</param>
        private static void UpdateMetadataCommon(Type type, T increment, T minValue, T maxValue)
        {
            // These per-type defaults replace default(T) from the base registrations.
            IncrementProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(increment));
            MinValueProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(minValue));
            MaxValueProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(maxValue));
        }

        /// <summary>
        /// OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            LoadControls();
            // Sets the accepted-text baseline after the parts are loaded.
            _oldText = Value.ToString();

            InputMethod.SetIsInputMethodEnabled(_textBox, CanChangeInputMethod);
        }

        /// <summary>
        /// 值得改变.
        /// </summary>
        /// <param name="sender">The d.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        private static void ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var iud = sender as MathUpDownBase<T>;
            iud.OnValueChanged();
        }
        #endregion
        #endregion

        #region common functiones
        /// <summary>
        /// SetErrorMsg
        /// </summary>
        protected virtual void SetErrorMsg()
        {
            var key1 = DotNet.Language.LanguagePackage.FindKey("MathUpDownTooTip");
            var key2 = DotNet.Language.LanguagePackage.FindKey("MathUpDownTooTipContainStep");
            // The step is shown only when it is not 1 and the up/down buttons are visible. key2
            // receives the minimum, the maximum, a line break and the step, in that order.
            string strErrorMessage = Convert.ToDouble(this.Increment, DoubleExtension.Culture) != 1 && this.IsShowUpDown
                ? string.Format(key2, this.MinValue, this.MaxValue, "\r\n", GetString(this.Increment))
                : string.Format(key1, this.MinValue, this.MaxValue);
            
            ErrorMsg = strErrorMessage;
        }
        #endregion

        #region change events
        /// <summary>
        /// CheckText
        /// </summary>
        /// <param name="text">text</param>
        /// <param name="val">val</param>
        /// <returns>IntErrorType</returns>
        public virtual ValidationResult CheckText(string text, out double val)
        {
            val = 0;
            return ValidationResult.Succeed;
        }

        /// <summary>
        /// GetString
        /// </summary>
        /// <param name="t">t</param>
        /// <returns>StringValue</returns>
        public string GetString(T t)
        {
            // Exponent notation is rewritten as a plain decimal. For example, "1E-05" becomes
            // "0.00001". Text without an exponent is returned as it is.
            var str = t.ToString().ToUpper();
            var dou = (decimal)0.1;
            if (str.Contains("E"))
            {
                dou = Convert.ToDecimal(decimal.Parse(str, System.Globalization.NumberStyles.Float));
                return dou.ToString();
            }
            else return str.ToString();
        }

        #region to Text Box

        /// <summary>
        /// SetTextBoxText
        /// </summary>
        /// <param name="text">text</param>
        protected void SetTextBoxText(string text)
        {

            if (_textBox != null)
            {
                _textBox.Text = text;
            }
        }

        /// <summary>
        /// SetTextBoxText
        /// </summary>
        /// <param name="val">val</param>
        protected void SetTextBoxText(T val)
        {
            // A value outside the range is dropped silently, and the text and validation state
            // stay unchanged.
            var error = CheckValue(val);
            if (error != ValidationResult.Succeed) return;
            // Setting Text raises TextChanged. While the box is focused, that validates the new
            // text and reports it through OnTextChanged.
            _textBox.Text = val.ToString();
            CheckResult = true;
            ValideResult = ValidationResult.Succeed;

            _textBox.CaretIndex = _textBox.Text.Length;
        }
        #endregion

        /// <summary>
        /// Handles the PreviewKeyDown event to provide keyboard support.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            switch (e.Key)
            {
                // Arrow keys step from the committed Value, not from the typed text as the buttons
                // and wheel do. The key is not marked handled, so the box still receives it.
                case Key.Up: OnIncrement(Value, Increment); break;
                case Key.Down: OnDecrement(Value, Increment); break;
                default: break;
            }
        }

        /// <summary>
        /// SetValue
        /// <param name="val">val</param>
        /// <param name="isLastCaret">isLastCaret : 光标的位置</param>
        /// </summary>
        protected virtual void SetValue(T val, bool isLastCaret = false)
        {
            var result = CheckValue(val);
            switch (result)
            {
                case ValidationResult.Succeed:
                    {
                        Value = val;
                        // The caret position is kept across the reformatting unless isLastCaret
                        // asks for the end of the text. Text that already reads as Value, such as
                        // "1." while typing "1.5", is left as typed.
                        var index = isLastCaret ? _textBox.Text.Length : _textBox.CaretIndex;
                        if (ConvertTextToTypeValue(_textBox.Text).CompareTo(Value) != 0)
                            _textBox.Text = Value.ToString();
                        _textBox.CaretIndex = index;
                        CheckResult = true;
                    }
                    break;
                // Out-of-range values are clamped to the nearest bound rather than rejected, and
                // still count as valid.
                case ValidationResult.OverMin:
                    {
                        Value = MinValue;
                        _textBox.Text = Value.ToString();
                        _textBox.CaretIndex = _textBox.Text.Length;
                        CheckResult = true;
                    }
                    break;
                case ValidationResult.OverMax:
                    {
                        Value = MaxValue;
                        _textBox.Text = Value.ToString();
                        _textBox.CaretIndex = _textBox.Text.Length;
                        CheckResult = true;
                    }
                    break;
                case ValidationResult.ErrorFormat: CheckResult = false; break;
                case ValidationResult.CanNotEmpty: CheckResult = false; break;
            }
        }

        /// <summary>
        /// CheckValue
        /// </summary>
        /// <param name="val">val</param>
        /// <returns>result</returns>
        protected virtual ValidationResult CheckValue(T val)
        {
            // Both bounds are inclusive. CompareTo lets one range check serve every T.
            if (val.CompareTo(MaxValue) > 0) return ValidationResult.OverMax;
            if (val.CompareTo(MinValue) < 0) return ValidationResult.OverMin;
            return ValidationResult.Succeed;
        }

        /// <summary>
        /// IsCanChanged
        /// </summary>
        /// <param name="text">text</param>
        /// <param name="textChangedArgs">TextChangedArgs</param>
        /// <returns>value</returns>
        protected virtual bool IsCanChanged(string text, ICollection<TextChange> textChangedArgs)
        {
            // Without change details the edit is accepted.
            if (textChangedArgs == null || !textChangedArgs.Any())
            {
                return true;
            }
            var changeText = textChangedArgs.FirstOrDefault();
            if (changeText!=null)
            {
                // Only the first change is inspected, and only the characters it inserted.
                // Deletions always pass.
                if (changeText.AddedLength > 0)
                {
                    var strVal = text.Substring(changeText.Offset, changeText.AddedLength);

                    var strChars = strVal.ToArray();
                    foreach (var addedChar in strChars)
                    {
                        // A minus sign passes at any position and any number of times. Parsing
                        // later reports a misplaced one as ErrorFormat.
                        if (addedChar.ToString() == "-")
                        {
                            continue;
                        }

                        // Only '0' through '9' pass, so decimal points, spaces and letters are
                        // rejected as typed.
                        if (addedChar < 48 || addedChar > 57)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// IsShowUpDownProperty
        /// </summary>
        public static readonly DependencyProperty IsShowUpDownProperty =
            DependencyProperty.Register("IsShowUpDown", typeof(bool), typeof(MathUpDownBase<T>),
              new PropertyMetadata(true));

        /// <summary>
        /// IsShowCopyProperty
        /// </summary>
        public static readonly DependencyProperty IsShowCopyProperty =
            DependencyProperty.Register("IsShowCopy", typeof(bool), typeof(MathUpDownBase<T>),
              new PropertyMetadata(false));
    }
}
