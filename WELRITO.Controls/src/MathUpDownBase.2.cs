/*
 * A numeric up-down control: an abstract base over a templated TextBox with up, down and copy
 * buttons, and MathDoubleUpDown for double values. Typed characters are filtered by IsCanChanged,
 * accepted text goes to OnTextChanged, which validates it with CheckText and stores the number in
 * Value through SetValue. The buttons, arrow keys and mouse wheel compute a new number and write
 * it into the text through SetTextBoxText instead; that raises TextChanged, which is processed
 * only while the text box has focus. The validation state lives both in the CheckResult dependency
 * property, which raises OnCheckResultChanged, and in the ValideResult field. Template parts are
 * bound in OnApplyTemplate, and the "WindowNoActivate" messenger registration lasts from Loaded to
 * Unloaded.
 */
using DotNet.Utilities;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.Controls
{
    /// <summary>
    /// The parts are looked up by these names in OnApplyTemplate; when a part is absent or has
    /// another type, the matching field is left null.
    /// </summary>
    [TemplatePart(Name = Part_Lower, Type = typeof(Button))]
    [TemplatePart(Name = Part_TextBox, Type = typeof(TextBox))]
    [TemplatePart(Name = Part_Copy, Type = typeof(Button))]
    [TemplatePart(Name = Part_Upper, Type = typeof(Button))]
    /// <summary>
    /// MathUpDown base class. Shared prototype for all concrete MathUpDown class
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class MathUpDownBase<T> : ContentControl where T : struct, IFormattable, IComparable<T>
    {
        #region template part,state and converter
        #region Part handle

        internal const string Part_Upper = "Part_Upper";

        internal const string Part_Lower = "Part_Lower";

        internal const string Part_TextBox = "Part_TextBox";

        internal const string Part_Copy = "Part_Copy";

        public delegate void CheckResultChangedEvent(object sender, ValueChangedEventArgs<bool> e);
        public delegate void UITextChangedEvent(object sender, UserTextChangedEventArgs e);
        /// <summary>
        /// Backing field for OnCheckResultChanged; the event is raised only from the CheckResult
        /// setter.
        /// </summary>
        private CheckResultChangedEvent _handler;

        public event CheckResultChangedEvent OnCheckResultChanged
        {
            // Lock-free add: combines the handler with a snapshot of the field and swaps the
            // result in only if the field still holds that snapshot, retrying with the newer value
            // otherwise, so concurrent subscriptions are not lost.
            add
            {
                CheckResultChangedEvent onCheckResultChangedHandler;
                CheckResultChangedEvent value2 = this._handler;
                do
                {
                    onCheckResultChangedHandler = value2;
                    CheckResultChangedEvent value3 = (CheckResultChangedEvent)Delegate.Combine(onCheckResultChangedHandler, value);
                    value2 = System.Threading.Interlocked.CompareExchange<CheckResultChangedEvent>(ref this._handler, value3, onCheckResultChangedHandler);
                }
                while (value2 != onCheckResultChangedHandler);
            }
            // Same loop as add; removing a handler that is not subscribed leaves the list
            // unchanged, because Delegate.Remove then returns the source.
            remove
            {
                CheckResultChangedEvent onCheckResultChangedHandler;
                CheckResultChangedEvent value2 = this._handler;
                do
                {
                    onCheckResultChangedHandler = value2;
                    CheckResultChangedEvent value3 = (CheckResultChangedEvent)Delegate.Remove(onCheckResultChangedHandler, value);
                    value2 = System.Threading.Interlocked.CompareExchange<CheckResultChangedEvent>(ref this._handler, value3, onCheckResultChangedHandler);
                }
                while (value2 != onCheckResultChangedHandler);
            }
        }


        #endregion

        #endregion

        #region core

        #region Fields && Member
        /// <summary>
        /// Starts as Succeed, which matches the default of true for CheckResult.
        /// </summary>
        private ValidationResult _validationResult = ValidationResult.Succeed;

        public ValidationResult ValideResult
        {
            get { return _validationResult; }
            set { _validationResult = value; }
        }

        /// <summary>
        /// 输入框
        /// </summary>
        protected TextBox _textBox { get; private set; }
        /// <summary>
        /// 上调按钮
        /// </summary>
        protected Button _upper { get; private set; }
        /// <summary>
        /// 下调按钮
        /// </summary>
        protected Button _lower { get; private set; }

        /// <summary>
        /// 拷贝按钮
        /// </summary>
        protected Button _copy { get; private set; }

        /// <summary>
        /// The last text that was accepted. It is restored when a typed insert is rejected and
        /// passed as the old value to OnTextChanged; OnApplyTemplate seeds it from Value.
        /// </summary>
        protected string _oldText;


        /// <summary>
        /// 是否焦点在性能参数输入框上
        /// </summary>
        private bool _isTextBoxFocus = false;

        #endregion
        public MathUpDownBase()
        {
            // Loaded and Unloaded can fire more than once, so the messenger registration is paired
            // with these events.
            this.Loaded += new RoutedEventHandler(MathUpDownBase_Loaded);
            this.Unloaded += new RoutedEventHandler(MathUpDownBase_Unloaded);


        }

        void MathUpDownBase_Loaded(object sender, RoutedEventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<object>(this, "WindowNoActivate", WindowNoActivate);
        }

        void MathUpDownBase_Unloaded(object sender, RoutedEventArgs e)
        {
            //当控件释放时，注销“WindowNoActivate”消息的监听
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister<object>(this, "WindowNoActivate", WindowNoActivate);

        }

        /// <summary>
        /// When the message arrives while the text box has focus, the current text is committed
        /// through OnTextChanged as if it had just been typed, then recorded as _oldText. Nothing
        /// happens without a text box or focus.
        /// </summary>
        protected virtual void WindowNoActivate(object obj = null)
        {
            if (_textBox == null || !_textBox.IsFocused)
                return;

            OnTextChanged(_oldText, _textBox.Text);
            _oldText = _textBox.Text;
        }

        /// <summary>
        /// The handlers are detached from the previous text box first, so that applying a new
        /// template does not leave them attached to the old part.
        /// </summary>
        private void Load_textBox()
        {
            if (_textBox != null)
            {
                _textBox.TextChanged -= _textBox_TextChanged;
                _textBox.RemoveHandler(Mouse.PreviewMouseWheelEvent, new MouseWheelEventHandler(_textBox_PreviewMouseWheel));
            }

            _textBox = this.GetTemplateChild(Part_TextBox) as TextBox;

            if (_textBox != null)
            {
                // The text is filled before TextChanged is subscribed, so this initial value does
                // not go through validation.
                _textBox.Text = this.Value.ToString();
                _textBox.TextChanged += _textBox_TextChanged;
                _textBox.AddHandler(Mouse.PreviewMouseWheelEvent, new MouseWheelEventHandler(_textBox_PreviewMouseWheel));
            }
        }

        void _textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only edits made while the box has focus are checked; changes set in code while it is
            // unfocused pass through unchecked.
            if (_textBox.IsFocused)
            {
                var result = IsCanChanged(_textBox.Text, e.Changes);

                if (!result)
                {
                    // Restoring _oldText raises TextChanged again, so the restored text passes
                    // through this handler once more. The caret then goes back to where the
                    // rejected insert began; for example, typing 'a' at offset 2 of "12" leaves
                    // "12" with the caret at 2.
                    _textBox.Text = _oldText;
                    if (e.Changes != null && e.Changes.Count > 0)
                    {
                        var textChanged = e.Changes.FirstOrDefault();
                        _textBox.CaretIndex = textChanged.Offset;
                    }
                }
                else
                {
                    OnTextChanged(_oldText, _textBox.Text);
                    _oldText = _textBox.Text;
                }
            }
        }

        void _textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!_textBox.IsFocused || !IsShowUpDown)
                return;
            // A standard notch reports 120, and the integer division gives whole notches, e.g. a
            // Delta of -240 gives i = -2. A smaller delta such as 60 gives 0, so the value is
            // stepped by nothing.
            var i = e.Delta / 120;
            // The wheel steps from the current text, not from Value.
            OnMouseWheel((T)ConvertTextToTypeValue(_textBox.Text), Increment, i);
        }


        public abstract T ConvertTextToTypeValue(string text);

        #region up lower btn
        private void Load_upper()
        {
            if (_upper != null)
            {
                // A new delegate instance still removes the handler, because delegates compare
                // equal by target and method.
                _upper.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_upper_MouseDown));
            }

            _upper = this.GetTemplateChild(Part_Upper) as Button;

            if (_upper != null)
            {
                // PreviewMouseDown reacts as soon as any mouse button is pressed, not on Click.
                _upper.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_upper_MouseDown));
            }
        }

        void _upper_MouseDown(object sender, RoutedEventArgs e)
        {
            OnIncrement((T)ConvertTextToTypeValue(_textBox.Text), Increment);
            // When OnTextChanged has recorded an empty field (CanNotEmpty), the stepped result is
            // replaced with MinValue and both validation flags are reset.
            if (!CheckResult && ValideResult == ValidationResult.CanNotEmpty)
            {
                _textBox.Text = MinValue.ToString();
                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
        }


        private void Load_lower()
        {
            if (_lower != null)
            {
                _lower.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_lower_Click));
            }

            _lower = this.GetTemplateChild(Part_Lower) as Button;

            if (_lower != null)
            {
                _lower.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(_lower_Click));
            }
        }

        void _lower_Click(object sender, RoutedEventArgs e)
        {
            OnDecrement((T)ConvertTextToTypeValue(_textBox.Text), Increment);
            if (!CheckResult && ValideResult == ValidationResult.CanNotEmpty)
            {
                _textBox.Text = MinValue.ToString();
                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
        }

        private void Load_copy()
        {
            // Only the reference is kept; no handler is attached to the copy button here.
            _copy = this.GetTemplateChild(Part_Copy) as Button;
        }

        #endregion


        private void LoadControls()
        {
            Load_textBox();
            Load_upper();
            Load_lower();
            Load_copy();
            // The error message is built from Increment, IsShowUpDown and the range as they stand
            // when the template is applied; later changes to them do not rebuild it.
            SetErrorMsg();
        }
        #endregion


        public bool IsShowUpDown
        {
            get { return (bool)GetValue(IsShowUpDownProperty); }
            set { SetValue(IsShowUpDownProperty, value); }
        }
        public bool IsShowCopy
        {
            get { return (bool)GetValue(IsShowCopyProperty); }
            set { SetValue(IsShowCopyProperty, value); }
        }
        public T Increment
        {
            get { return (T)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public T MinValue
        {
            get { return (T)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public T MaxValue
        {
            get { return (T)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public T Value
        {
            get { return (T)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public bool CheckResult
        {
            get { return (bool)GetValue(CheckResultProperty); }
            // The event fires only when the value really changes, and only through this CLR
            // setter; bindings and direct SetValue calls on the property skip it.
            set
            {
                bool old = CheckResult;
                SetValue(CheckResultProperty, value);
                if (_handler != null && old != value)
                {
                    _handler(this, new ValueChangedEventArgs<bool> { NewValue = value, OldValue = old });
                }
            }
        }


        public string ErrorMsg
        {
            get { return (string)GetValue(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }

        public bool IsShowToolTip
        {
            get { return (bool)GetValue(IsShowToolTipProperty); }
            set { SetValue(IsShowToolTipProperty, value); }
        }
        #region Static method

        /// <summary>
        /// Increment, MinValue and MaxValue default to default(T) here and get their real defaults
        /// per concrete type from UpdateMetadata.
        /// </summary>
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register("Increment", typeof(T), typeof(MathUpDownBase<T>), new PropertyMetadata(default(T)));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(T), typeof(MathUpDownBase<T>), new PropertyMetadata(default(T)));

        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(T), typeof(MathUpDownBase<T>), new PropertyMetadata(default(T)));



        /// <summary>
        /// Every change to Value, whether local or from a binding, runs the concrete
        /// OnValueChanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(T), typeof(MathUpDownBase<T>), new PropertyMetadata(default(T), new PropertyChangedCallback(MathUpDownBase<T>.ValueChanged)));

        public static readonly DependencyProperty CheckResultProperty = DependencyProperty.Register("CheckResult", typeof(bool), typeof(MathUpDownBase<T>), new PropertyMetadata(true));

        public static readonly DependencyProperty ErrorMsgProperty = DependencyProperty.Register("ErrorMsg", typeof(string), typeof(MathUpDownBase<T>), new PropertyMetadata(null));

        public static readonly DependencyProperty IsShowToolTipProperty = DependencyProperty.Register("IsShowToolTip", typeof(bool), typeof(MathUpDownBase<T>), new PropertyMetadata(true));

        public static readonly DependencyProperty IsShowUpDownProperty = DependencyProperty.Register("IsShowUpDown", typeof(bool), typeof(MathUpDownBase<T>), new PropertyMetadata(true, null));

        public static readonly DependencyProperty IsShowCopyProperty = DependencyProperty.Register("IsShowCopy", typeof(bool), typeof(MathUpDownBase<T>), new PropertyMetadata(false, null));


        /// <summary>
        /// Meant to be called from the static constructor of each concrete type, as
        /// MathDoubleUpDown does. It keys the default style to that type and overrides the defaults
        /// for the step and range; OverrideMetadata throws if the same type is overridden twice.
        /// </summary>
        public static void UpdateMetadata(Type type, T increment, T minValue, T maxValue)
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(type));
            UpdateMetadataCommon(type, increment, minValue, maxValue);
        }



        private static void UpdateMetadataCommon(Type type, T increment, T minValue, T maxValue)
        {
            IncrementProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(increment));
            MinValueProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(minValue));
            MaxValueProperty.OverrideMetadata(type, new FrameworkPropertyMetadata(maxValue));
        }
        #endregion

        #region Method

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            LoadControls();
            // Set after LoadControls so that it equals the text that Load_textBox just wrote from
            // Value.
            _oldText = Value.ToString();

        }

        private static void ValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as MathUpDownBase<T>;
            control.OnValueChanged();
        }
        #region virtual

        protected abstract void OnIncrement(T currentValue, T increment);

        protected abstract void OnDecrement(T currentValue, T increment);

        protected abstract void OnMouseWheel(T currentValue, T increment, int i);

        protected abstract void OnTextChanged(string oldValue, string newValue);

        protected abstract void OnValueChanged();

        /// <summary>
        /// Chooses between two language-package formats: the plain range when the step is 1 or the
        /// up/down buttons are hidden, and otherwise the range plus a line break and the step. For
        /// example, MinValue 0, MaxValue 10 and Increment 0.5 with buttons shown use the step
        /// format with 0, 10, "\r\n" and "0.5".
        /// </summary>
        protected virtual void SetErrorMsg()
        {
            string defaultTooTip = DotNet.Language.LanguagePackage.FindKey("MathUpDownTooTip");
            string defaultTooTipContainStart = DotNet.Language.LanguagePackage.FindKey("MathUpDownTooTipContainStep");
            var msg = !(Convert.ToDouble(Increment, DoubleExtension.Culture) != 1 && IsShowUpDown) ? string.Format(defaultTooTip, MinValue, MaxValue) :
                string.Format(defaultTooTipContainStart, MinValue, MaxValue,"\r\n",GetString(Increment));

            ErrorMsg = msg;
        }
        /// <summary>
        /// The base check accepts any text and yields 0; concrete types override it with real
        /// parsing.
        /// </summary>
        public virtual ValidationResult CheckText(string text, out double val)
        {
            long value = 0;
            val = value;
            return ValidationResult.Succeed;
        }

        /// <summary>
        /// Rewrites exponent notation as a plain decimal for display, e.g. a step of 0.00001, which
        /// ToString gives as "1E-05", comes back as "0.00001".
        /// </summary>
        public string GetString(T t)
        {
            string s = t.ToString().ToUpper();
            decimal d = new decimal(0, 0, 0, false, 1);
            if (s.Contains("E"))
            {
                d = Convert.ToDecimal(decimal.Parse(s, System.Globalization.NumberStyles.Float));
                return d.ToString();
            }
            else
                return s.ToString();
        }

        /// <summary>
        /// Raw overload: writes the text without any validation.
        /// </summary>
        protected void SetTextBoxText(string text)
        {
            if (_textBox != null)
            {
                _textBox.Text = text;
            }
        }

        protected void SetTextBoxText(T val)
        {
            // A value that CheckValue rejects leaves the text as it was, so stepping past a bound
            // does nothing instead of clamping; e.g. MaxValue 10, text 9.5 and step 1 give 10.5,
            // which is dropped.
            var result = CheckValue(val);
            if (result != ValidationResult.Succeed)
                return;
            _textBox.Text = val.ToString();
            CheckResult = true;
            ValideResult = ValidationResult.Succeed;
            _textBox.CaretIndex = _textBox.Text.Length;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Arrow keys step from the stored Value rather than from the text, ignore IsShowUpDown
            // and leave the event unhandled, so the text box still receives the key.
            switch (e.Key)
            {
                case System.Windows.Input.Key.Up:
                    OnIncrement(Value, Increment);
                    break;
                case System.Windows.Input.Key.Down:
                    OnDecrement(Value, Increment);
                    break;
                default:
                    break;
            }


        }
        /// <summary>
        /// On Succeed, Value is stored and the text is rewritten only if it parses to a different
        /// number, with the caret kept in place or moved to the end. Out-of-range values clamp
        /// Value to the bound without writing the text here, and format or empty results only clear
        /// CheckResult.
        /// </summary>
        protected virtual void SetValue(T val, bool isLastCaret = false)
        {
            switch (CheckValue(val))
            {
                case ValidationResult.Succeed:
                    Value = val;
                    // The caret is read after Value is assigned, because that assignment can
                    // already rewrite the text through OnValueChanged.
                    int index = isLastCaret ? _textBox.Text.Length : _textBox.CaretIndex;
                    if (ConvertTextToTypeValue(_textBox.Text).CompareTo(Value) != 0)
                        _textBox.Text = Value.ToString();
                    _textBox.CaretIndex = index;
                    CheckResult = true;
                    break;
                case ValidationResult.OverMin:
                    Value = MinValue;
                    _textBox.CaretIndex = _textBox.Text.Length;
                    CheckResult = true;
                    break;
                case ValidationResult.OverMax:
                    Value = MaxValue;
                    _textBox.CaretIndex = _textBox.Text.Length;
                    CheckResult = true;
                    break;
                case ValidationResult.ErrorFormat:
                    CheckResult = false;
                    break;
                case ValidationResult.CanNotEmpty:
                    CheckResult = false;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Bounds are inclusive: a value equal to MinValue or MaxValue succeeds.
        /// </summary>
        protected virtual ValidationResult CheckValue(T val)
        {
            if (val.CompareTo(MaxValue) > 0)
                return ValidationResult.OverMax;
            else if (val.CompareTo(MinValue) < 0)
                return ValidationResult.OverMin;
            else
                return ValidationResult.Succeed;
        }

        /// <summary>
        /// 校验是否字符有变化
        /// </summary>
        /// <param name="text"></param>
        /// <param name="textChangedArgs"></param>
        /// <returns></returns>
        protected virtual bool IsCanChanged(string text, ICollection<TextChange> textChangedArgs)
        {
            // Only the first change is inspected, and deletions are always allowed. Each added
            // character must be a digit or '-', wherever it falls; pasting "12a" is rejected.
            if (textChangedArgs == null || !textChangedArgs.Any())
            {
                return true;
            }
            else
            {
                var textChanged = textChangedArgs.FirstOrDefault();
                if (textChanged != null)
                {
                    if (textChanged.AddedLength > 0)
                    {
                        string addStr = text.Substring(textChanged.Offset, textChanged.AddedLength);
                        foreach (var t in addStr.ToArray())
                        {
                            if (t.ToString() == "-")
                                continue;
                            if (t < '0' || t > '9')
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        #endregion

        #endregion
    }

    public class MathDoubleUpDown : MathUpDownBase<double>
    {
        /// <summary>
        /// Backing field for OnUITextChanged, separate from the base class's private handler for
        /// CheckResult.
        /// </summary>
        private UITextChangedEvent _handler;

        public event UITextChangedEvent OnUITextChanged
        {
            add
            {
                UITextChangedEvent oninputDataChangedHandler;
                UITextChangedEvent value2 = this._handler;
                do
                {
                    oninputDataChangedHandler = value2;
                    UITextChangedEvent value3 = (UITextChangedEvent)Delegate.Combine(oninputDataChangedHandler, value);
                    value2 = System.Threading.Interlocked.CompareExchange<UITextChangedEvent>(ref this._handler, value3, oninputDataChangedHandler);
                }
                while (value2 != oninputDataChangedHandler);
            }
            remove
            {
                UITextChangedEvent oninputDataChangedHandler;
                UITextChangedEvent value2 = this._handler;
                do
                {
                    oninputDataChangedHandler = value2;
                    UITextChangedEvent value3 = (UITextChangedEvent)Delegate.Remove(oninputDataChangedHandler, value);
                    value2 = System.Threading.Interlocked.CompareExchange<UITextChangedEvent>(ref this._handler, value3, oninputDataChangedHandler);
                }
                while (value2 != oninputDataChangedHandler);
            }
        }
        static MathDoubleUpDown()
        {
            // Defaults for this type: step 1 over the full double range.
            UpdateMetadata(typeof(MathDoubleUpDown), 1d, double.MinValue, double.MaxValue);
        }

        #region method
        protected override void OnDecrement(double currentValue, double increment)
        {
            double num = currentValue - increment;
            // The new number is validated and shown through SetTextBoxText; Value follows only if
            // the resulting TextChanged is processed, which needs the text box to have focus.
            SetTextBoxText(num);
        }

        protected override void OnIncrement(double currentValue, double increment)
        {
            double num = currentValue + increment;
            SetTextBoxText(num);
        }

        protected override void OnMouseWheel(double currentValue, double increment, int i)
        {
            // The step is scaled by the number of notches; for example, Increment 0.5 and i = -2
            // lower the value by 1.
            double num = currentValue + (increment * i);
            SetTextBoxText(num);
        }

        /// <summary>
        /// Succeed means in range and on the step grid; every other result clears CheckResult and
        /// stores the reason in ValideResult. OnUITextChanged is raised for every outcome, after
        /// the flags are set.
        /// </summary>
        protected override void OnTextChanged(string oldValue, string newValue)
        {
            double val = 0;
            ValidationResult result = CheckText(newValue, out val);
            if (result == ValidationResult.Succeed)
            {
                SetValue(val);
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
            if (_handler!=null)
            {
                _handler(this, new UserTextChangedEventArgs { OldText = oldValue, NewText = newValue });
            }
        }

        #endregion
        public override ValidationResult CheckText(string text, out double val)
        {
            val = 0;
            // Checks in order: empty or a lone '-', more than 13 digits after a decimal point,
            // parse failure, range, then step. For example, "1.1234567890123" has length 15 with
            // the point at index 1, so 15 - 1 = 14 and it passes, while one more digit gives 15
            // and ErrorFormat. A leading '.' (index 0) skips the length check.
            if (string.IsNullOrEmpty(text.Trim()) || text.Trim() == "-")
                return ValidationResult.CanNotEmpty;
            double num = 0;
            int index = text.IndexOf(".");
            if (index > 0 && (text.Length - index) > 14)
                return ValidationResult.ErrorFormat;

            bool flag = double.TryParse(text, out num);

            if (!flag)
                return ValidationResult.ErrorFormat;
            else if (num > MaxValue)
                return ValidationResult.OverMax;
            else if (num < MinValue)
                return ValidationResult.OverMin;
            else
            {
                // The text must be a whole number of steps from MinValue, for example MinValue 0
                // and step 0.5 accept 1.5 but reject 1.2. A MinValue outside decimal's range, such
                // as the double.MinValue default, counts the steps from 0.
                decimal step = (decimal.Parse(text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands) - ToStepBase(MinValue)) / Convert.ToDecimal(Increment);
                if (step % 1m > 0)
                {
                    return ValidationResult.ErrorStep;
                }

                val = num;
                return ValidationResult.Succeed;
            }
        }
        protected override void OnValueChanged()
        {
            if (_textBox != null)
            {
                // The text is rewritten on every change to Value, bindings included, and both
                // flags are reset. If the text box has focus, this write goes through TextChanged
                // validation again.
                _textBox.Text = Value.ToString();
                CheckResult = true;
                ValideResult = ValidationResult.Succeed;
            }
        }
        public override double ConvertTextToTypeValue(string text)
        {
            double num;
            // Empty or unparseable text counts as MinValue.
            if (string.IsNullOrEmpty(text.Trim()) || !double.TryParse(text, out num))
                return MinValue;
            // While the text is marked invalid, it is snapped to the nearest step. For example,
            // MinValue 0, step 0.5 and "1.2" give Round(2.4) = 2, so 1.0; Math.Round rounds halves
            // to even, so 1.25 gives 2.5, then 2, then 1.0.
            if (!CheckResult)
            {
                var step = Math.Round((num - MinValue) / Increment);
                return step * Increment + MinValue;
            }
            else
                return num;
        }

        protected override ValidationResult CheckValue(double val)
        {
            var result = base.CheckValue(val);
            if (result == ValidationResult.Succeed)
            {
                // Adds a step-grid check within six decimals to the range check. For example,
                // MinValue 0, step 0.5 and 1.2 give 2.4, which rounds to 2.4 at six places but to
                // 2 overall, so the result is OverMax and SetTextBoxText leaves the text
                // unchanged.
                decimal a = (Convert.ToDecimal(val) - ToStepBase(MinValue)) / Convert.ToDecimal(Increment);
                if (Math.Round(a, 6) != Math.Round(a))
                {
                    result = ValidationResult.OverMax;
                }
            }
            return result;
        }

        private static decimal ToStepBase(double v)
        {
            // Values beyond decimal's range become 0, because Convert.ToDecimal throws
            // OverflowException for them; the default double.MinValue therefore counts steps from
            // 0.
            return Math.Abs(v) >= (double)decimal.MaxValue ? 0m : Convert.ToDecimal(v);
        }

        protected override bool IsCanChanged(string text, ICollection<TextChange> textChangedArgs)
        {
            if (textChangedArgs == null || !textChangedArgs.Any())
            {
                return true;
            }
            else
            {
                var textChanged = textChangedArgs.FirstOrDefault();
                if (textChanged != null)
                {
                    if (textChanged.AddedLength > 0)
                    {
                        string addStr = text.Substring(textChanged.Offset, textChanged.AddedLength);
                        foreach (var t in addStr.ToArray())
                        {
                            // Same filter as the base, with '.' also allowed. The number of points
                            // is not checked here, so "1..2" gets through and is then rejected by
                            // CheckText as ErrorFormat.
                            if (t.ToString() == "." || t.ToString() == "-")
                                continue;
                            if (t < '0' || t > '9')
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
    }
}
