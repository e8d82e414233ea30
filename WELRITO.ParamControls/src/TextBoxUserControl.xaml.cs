/*
 * Validates the text of the inner textBox after a short pause in typing. Each text change calls
 * Start on a System.Timers timer, and its Elapsed handler runs TextChangedHandle back on the UI
 * thread. That check counts the text's bytes in the chosen encoding, compares the count with
 * MaxLength, applies the IsAllowEmpty rule, and writes the outcome into CheckResult.ErrorType. It
 * copies the trimmed text into the Text dependency property only when the result is correct.
 * Setting Text pushes the value back into textBox, and assigning CheckResult binds the border,
 * popup and error text to it. Losing keyboard focus forces an immediate check.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Controls;
using WELRITO.Link;
using System.Text;
using System.Windows.Input;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// TextBoxUserControl
    /// </summary>
    public partial class TextBoxUserControl : UserControl
    {
        #region Fields

        /// <summary>
        /// 是否校验标志
        /// </summary>
        public Func<ValidateResult> ValidationFunction;

        /// <summary>
        /// 延时计时器
        /// </summary>
        private Timer _delayTimer;

        #endregion

        #region Constructors

        public TextBoxUserControl()
        {
            this.InitializeComponent();

            // Inner handlers are attached on Loaded and detached on Unloaded, so reloading the
            // control does not stack duplicate handlers.
            this.Loaded += new RoutedEventHandler(TextBoxUserControl_Loaded);
            this.Unloaded += new RoutedEventHandler(TextBoxUserControl_Unloaded);
        }

        void TextBoxUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            textBox.Loaded += new RoutedEventHandler(TextBox_Loaded);
            textBox.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);
            // The interval is read from _delayTime here, so changing DelayTime after the control
            // has loaded does not affect the current timer.
            _delayTimer = new Timer(_delayTime);
            _delayTimer.Elapsed += new ElapsedEventHandler(DelayTimer_Elapsed);
        }

        void TextBoxUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (null != _delayTimer)
            {
                _delayTimer.Stop();
                // Removing a newly created delegate works because delegates compare equal when
                // their target and method match.
                _delayTimer.Elapsed -= new ElapsedEventHandler(DelayTimer_Elapsed);
                _delayTimer = null;
            }

            textBox.TextChanged -= new TextChangedEventHandler(TextBox_TextChanged);
            textBox.Loaded -= new RoutedEventHandler(TextBox_Loaded);
        }
        #endregion


        #region Private Functions

        /// <summary>
        /// TextBox 加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // An UndoLimit of 0 keeps no undo history for the inner box.
            textBox.UndoLimit = 0;
        }

        /// <summary>
        /// TextBox的内容改变后的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // _delayTimer is null after Unloaded has cleared it, so a new one is created before
            // Start is called.
            if (null == _delayTimer)
            {
                _delayTimer = new Timer(_delayTime);
            }
            _delayTimer.Start();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // The delayed check may not have run yet, so the current text is validated immediately
            // on losing focus.
            base.OnLostKeyboardFocus(e);

            // The pending delayed check may not have run yet, so the current text is checked now.
            TextChangedHandle();

            // When validation fails, Text keeps its last valid value and the invalid text stays
            // only in textBox.
            if (CheckResult.ErrorType != ErrorTypeEnum.Correct)
            {
                return;
            }

            // Because the trimmed inner text now equals Text, OnTextChanged leaves textBox alone.
            // For example, typing "  ab " stores "ab" in Text while the box still shows the
            // spaces.
            Text = textBox.Text.Trim();
        }

        /// <summary>
        /// 延时处理器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // AutoReset defaults to true, so the timer is disabled first to stop further ticks
            // while the check runs.
            _delayTimer.Enabled = false;
            // Elapsed fires on a thread-pool thread, but TextChangedHandle reads textBox and
            // dependency properties that belong to the UI thread. Invoke runs it there and waits
            // for it to finish.
            Dispatcher.Invoke(new DelayOverHandler(TextChangedHandle));
            _delayTimer.Stop();
        }
        #endregion



        #region Listed Attribute

        /// <summary>
        /// DelayTime is in milliseconds, because it becomes the System.Timers interval; the default
        /// is 100.
        /// </summary>
        public int DelayTime { get { return _delayTime; } set { _delayTime = value; } }

        public string ValueChanged { get { return _valueChanged; } set { _valueChanged = value; } }

        #endregion


        #region Unlisted Attribute




        #endregion


        #region 编码类型
        /// <summary>
        /// 编码类型
        /// </summary>
        private static readonly DependencyProperty EncodingModelProperty = DependencyProperty.RegisterAttached("EncodingModel"
                                                                                                   , typeof(Encoding)
                                                                                                   , typeof(TextBoxUserControl)
                                                                                                   , new PropertyMetadata(Encoding.UTF8));
        /// <summary>
        /// 编码类型
        /// </summary>
        private Encoding EncodingModel
        {
            // EncodingModel is private and is set only by SetEM. It is used for byte counting in
            // every encoding except GBK.
            get { return (Encoding)GetValue(EncodingModelProperty); }
            set { SetValue(EncodingModelProperty, value); }
        }
        #endregion

        #region 文本属性,默认不允许为空
        /// <summary>
        /// The default is an empty string. The callback mirrors outside changes into the inner
        /// textBox.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text"
                                                                                             , typeof(String)
                                                                                             , typeof(TextBoxUserControl)
                                                                                             , new PropertyMetadata(string.Empty, new PropertyChangedCallback(TextBoxUserControl.OnTextChanged)));

        public string Text
        {
            get { return (String)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        #region 编码类型
        /// <summary>
        /// The default is GBK, and the change callback does not fire for a default value.
        /// EncodingModel therefore stays at its UTF8 default until EncodeModel is set to another
        /// value.
        /// </summary>
        public static readonly DependencyProperty EncodeModelProperty = DependencyProperty.RegisterAttached("EncodeModel"
                                                                                             , typeof(Encode)
                                                                                             , typeof(TextBoxUserControl)
                                                                                             , new PropertyMetadata(Encode.GBK, new PropertyChangedCallback(TextBoxUserControl.OnEncodeModelChanged)));
        /// <summary>
        /// 编码类型
        /// </summary>
        public Encode EncodeModel
        {
            get { return (Encode)GetValue(EncodeModelProperty); }
            set { SetValue(EncodeModelProperty, value); }
        }
        #endregion

        #region 标识是否校验正确
        /// <summary>
        /// The default is null, but TextChangedHandle and OnLostKeyboardFocus read and write
        /// CheckResult.ErrorType. A ValidateResult must be supplied before the control is loaded
        /// and text is entered.
        /// </summary>
        public static readonly DependencyProperty CheckResultProperty = DependencyProperty.Register("CheckResult"
                                                                                             , typeof(ValidateResult)
                                                                                             , typeof(TextBoxUserControl)
                                                                                             , new PropertyMetadata(null, new PropertyChangedCallback(TextBoxUserControl.CheckResultChanged)));
        /// <summary>
        /// This delegate type carries TextChangedHandle to Dispatcher.Invoke.
        /// </summary>
        public delegate void DelayOverHandler();//延时处理完成事件
        /// <summary>
        /// 标识是否校验正确
        /// </summary>
        public ValidateResult CheckResult
        {
            get { return (ValidateResult)GetValue(CheckResultProperty); }
            set { SetValue(CheckResultProperty, value); }
        }
        #endregion

        #region 是否允许为空
        /// <summary>
        /// With the default of false, empty or whitespace-only text is reported as
        /// ErrorTypeEnum.Null.
        /// </summary>
        public static readonly DependencyProperty IsAllowEmptyProperty = DependencyProperty.Register("IsAllowEmpty"
                                                                                             , typeof(Boolean)
                                                                                             , typeof(TextBoxUserControl)
                                                                                             , new PropertyMetadata(false));
        /// <summary>
        /// 是否允许为空
        /// </summary>
        public bool IsAllowEmpty
        {
            get { return (Boolean)GetValue(IsAllowEmptyProperty); }
            set { SetValue(IsAllowEmptyProperty, value); }
        }
        #endregion

        #region 允许输入的最大长度
        /// <summary>
        /// MaxLength is measured in encoded bytes, not characters. In GBK each Chinese character
        /// takes 2 bytes, so the default of 64 allows 32 of them, while ASCII letters count 1 byte
        /// each.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength"
                                                                                             , typeof(Int32)
                                                                                             , typeof(TextBoxUserControl)
                                                                                             , new PropertyMetadata(64));

        private int _delayTime = 100;//延时时间
        private string _valueChanged = string.Empty;//是否校验标志

        /// <summary>
        /// 允许输入的最大长度
        /// </summary>
        public int MaxLength
        {
            get { return (Int32)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }




        /// <summary>
        /// This forwards the new enum value to SetEM, which picks the matching Encoding instance.
        /// </summary>
        private static void OnEncodeModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as TextBoxUserControl).SetEM((sender as TextBoxUserControl).EncodeModel);
        }

        private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var self = sender as TextBoxUserControl;

            // The trimmed inner text is compared with Text so a value that came from the box does
            // not overwrite what the user typed. This keeps surrounding spaces and the caret
            // position.
            if (self.textBox.Text.Trim() != self.Text)
            {
                self.textBox.Text = self.Text;
            }
        }

        /// <summary>
        /// The bindings are rebuilt each time CheckResult is replaced, so they always point at the
        /// current ValidateResult instance.
        /// </summary>
        private static void CheckResultChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var self = sender as TextBoxUserControl;
            if (null == self)
            {
                return;
            }

            // The border brush is derived from IsCorrect through BorderBrushConverter.
            var binding = new Binding();
            binding.Source = self.CheckResult;
            binding.Path = new PropertyPath("IsCorrect");
            binding.Mode = BindingMode.OneWay;
            binding.Converter = new BorderBrushConverter();
            self.border.SetBinding(Border.BorderBrushProperty, binding);

            // The popup's IsOpen is driven by the same IsCorrect value through
            // BoolReverseConverter.
            Binding b = new Binding();
            b.Source = self.CheckResult;
            b.Path = new PropertyPath("IsCorrect");
            b.Mode = BindingMode.OneWay;
            b.Converter = new BoolReverseConverter();
            self.popup.SetBinding(Popup.IsOpenProperty, b);

            // errorText shows the ErrorTypeString of the current result.
            Binding b2 = new Binding();
            b2.Source = self.CheckResult;
            b2.Path = new PropertyPath("ErrorTypeString");
            b2.Mode = BindingMode.OneWay;
            self.errorText.SetBinding(TextBlock.TextProperty, b2);
        }

        /// <summary>
        /// 文本改变处理
        /// </summary>
        private void TextChangedHandle()
        {
            // The check can be triggered by the timer or by focus loss when the control is not
            // loaded, and in that case it does nothing.
            if (!this.IsLoaded)
            {
                return;
            }

            // n is the byte length of the untrimmed text. For example, "ab中" is 4 bytes in GBK
            // (1+1+2) and 5 bytes in UTF8 (1+1+3).
            int n = 0;
            if (this.EncodeModel != Encode.GBK)
            {
                n = this.EncodingModel.GetBytes(this.textBox.Text).Length;
            }
            else
            {
                n = Encoding.GetEncoding("GBK").GetBytes(this.textBox.Text).Length;
            }

            // Too-long text sets ErrorValue and returns early. The empty check and the Text update
            // are skipped, so Text keeps its previous value.
            if (n > MaxLength)
            {
                this.CheckResult.ErrorType = ErrorTypeEnum.ErrorValue;
                return;
            }

            // ErrorType is reset to Correct first so that an earlier ErrorValue or Null does not
            // persist once the length fits.
            this.CheckResult.ErrorType = ErrorTypeEnum.Correct;

            // v is true for empty or whitespace-only text, and such text is rejected unless
            // IsAllowEmpty is set.
            var v = string.IsNullOrEmpty(this.textBox.Text.Trim());
            if (v && !this.IsAllowEmpty)
            {
                this.CheckResult.ErrorType = ErrorTypeEnum.Null;
            }
            else
            {
                if (this.CheckResult.ErrorType == ErrorTypeEnum.Null)
                {
                    if (this.IsAllowEmpty || !v)
                    {
                        this.CheckResult.ErrorType = ErrorTypeEnum.Correct;
                    }
                }
            }

            if (this.CheckResult.ErrorType == ErrorTypeEnum.Correct)
            {
                // Only a correct result reaches Text, and the value is trimmed. OnTextChanged then
                // finds the values equal and leaves the inner box unchanged.
                Text = this.textBox.Text.Trim();
            }
        }

        /// <summary>
        /// This maps the Encode enum to an Encoding instance. GBK and any value not listed leave
        /// EncodingModel unchanged, because TextChangedHandle looks up GBK by name instead.
        /// </summary>
        private void SetEM(Encode e)
        {
            switch (e)
            {
                case Encode.Default:
                    // Encoding.Default depends on the runtime. On .NET Framework it is the system
                    // ANSI code page, and on .NET Core and later it is UTF-8.
                    EncodingModel = Encoding.Default;
                    break;
                case Encode.ASCII:
                    EncodingModel = Encoding.ASCII;
                    break;
                case Encode.UTF8:
                    EncodingModel = Encoding.UTF8;
                    break;
                case Encode.UTF32:
                    EncodingModel = Encoding.UTF32;
                    break;
                case Encode.UTF7:
                    EncodingModel = Encoding.UTF7;
                    break;
                case Encode.BigEndianUnicode:
                    EncodingModel = Encoding.BigEndianUnicode;
                    break;
                case Encode.Unicode:
                    EncodingModel = Encoding.Unicode;
                    break;
            }
        }
        #endregion
    }
}
