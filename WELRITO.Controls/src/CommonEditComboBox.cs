/*
 * Wraps an editable ComboBox so that text typed into the template's PART_EditableTextBox is
 * checked against a byte-length limit and an empty-text rule. The result is exposed as IsCorrect
 * and ErrorText, and accepted text is copied, trimmed, to PreText. Each text change starts a
 * System.Timers.Timer of DelayTime milliseconds, whose Elapsed handler marshals TextChangedHandle
 * back to the UI thread through the Dispatcher; losing keyboard focus runs the same check at once.
 * EncodeModel picks the encoding used to count bytes: GBK is looked up by name, and the other
 * values are mapped to EncodingModel through SetEM.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Timers;

namespace WELRITO.Controls
{
    /// <summary>
    /// 通用编辑框控件
    /// </summary>
    public class CommonEditComboBox : ComboBox
    {
        #region private param
        /// <summary>
        /// 编辑框
        /// </summary>
        private TextBox editBox;
        
        /// <summary>
        /// 延时定时器
        /// </summary>
        private System.Timers.Timer _delayTimer;

        /// <summary>
        /// 延时时长（毫秒）
        /// </summary>
        private int _delayTime = 100;
        #endregion

        #region (Dependency)Property
        /// <summary>
        /// 编码类型
        /// </summary>
        private System.Text.Encoding EncodingModel
        {
            get { return (System.Text.Encoding)GetValue(EncodingModelProperty); }
            set { SetValue(EncodingModelProperty, value); }
        }
        /// <summary>
        /// Private store for the Encoding object; it defaults to UTF-8 and only SetEM changes it.
        /// </summary>
        private static readonly DependencyProperty EncodingModelProperty = DependencyProperty.RegisterAttached("EncodingModel", typeof(System.Text.Encoding), typeof(CommonEditComboBox), new PropertyMetadata(Encoding.UTF8));

        /// <summary>
        /// 文本
        /// </summary>
        public string PreText
        {
            get { return (string)GetValue(PreTextProperty); }
            set { SetValue(PreTextProperty, value); }
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty PreTextProperty =
            DependencyProperty.Register("PreText", typeof(string), typeof(CommonEditComboBox), new PropertyMetadata(string.Empty, OnTextChanged));

        /// <summary>
        /// 编码类型
        /// </summary>
        public Encode EncodeModel
        {
            get { return (Encode)GetValue(EncodeModelProperty); }
            set { SetValue(EncodeModelProperty, value); }
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty EncodeModelProperty =
            DependencyProperty.RegisterAttached("EncodeModel", typeof(Encode), typeof(CommonEditComboBox), new PropertyMetadata(Encode.GBK, OnEncodeModelChanged));

        /// <summary>
        /// 允许空值
        /// </summary>
        public bool IsAllowEmpty
        {
            get { return (bool)GetValue(IsAllowEmptyProperty); }
            set { SetValue(IsAllowEmptyProperty, value); }
        }
        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty IsAllowEmptyProperty =
            DependencyProperty.Register("IsAllowEmpty", typeof(bool), typeof(CommonEditComboBox), new PropertyMetadata(false));

        /// <summary>
        /// 输入文本最大长度
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }
        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty =
            DependencyProperty.Register("MaxLength", typeof(int), typeof(CommonEditComboBox), new PropertyMetadata(64));


        /// <summary>
        /// 是否是有效值
        /// </summary>
        public bool IsCorrect
        {
            get { return (bool)GetValue(IsCorrectProperty); }
            set { SetValue(IsCorrectProperty, value); }
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty IsCorrectProperty =
            DependencyProperty.Register("IsCorrect", typeof(bool), typeof(CommonEditComboBox), new PropertyMetadata(true));

        /// <summary>
        /// 错误提示
        /// </summary>
        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        /// <summary>
        /// 依赖属性
        /// </summary>
        public static readonly DependencyProperty ErrorTextProperty =
            DependencyProperty.Register("ErrorText", typeof(string), typeof(CommonEditComboBox), new PropertyMetadata(null));



        /// <summary>
        /// 属性值改变后反向影响EncodeModel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnEncodeModelChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            CommonEditComboBox box = sender as CommonEditComboBox;

            // Reads the new value through the property getter, and SetEM maps it to an Encoding
            // instance.
            box.SetEM(box.EncodeModel);
        }

        private static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 设置编码模式
        /// </summary>
        /// <param name="e"></param>
        private void SetEM(Encode e)
        {
            // Encode.GBK has no case here, so choosing it leaves EncodingModel at its previous
            // value; TextChangedHandle does not read EncodingModel for GBK.
            switch (e)
            {
                case Encode.Default:
                    EncodingModel = System.Text.Encoding.Default;
                    break;
                case Encode.ASCII:
                    EncodingModel = System.Text.Encoding.ASCII;
                    break;
                case Encode.UTF8:
                    EncodingModel = System.Text.Encoding.UTF8;
                    break;
                case Encode.UTF32:
                    EncodingModel = System.Text.Encoding.UTF32;
                    break;
                case Encode.UTF7:
                    EncodingModel = System.Text.Encoding.UTF7;
                    break;
                case Encode.BigEndianUnicode:
                    EncodingModel = System.Text.Encoding.BigEndianUnicode;
                    break;
                case Encode.Unicode:
                    EncodingModel = System.Text.Encoding.Unicode;
                    break;

            }
        }
        #endregion 

        public CommonEditComboBox()
        {
            // Subscribing in the constructor lets the control detach its handlers on unload and
            // attach them again when it is loaded again.
            this.Unloaded += new RoutedEventHandler(CommonEditComboBox_Unloaded);
            this.Loaded += new RoutedEventHandler(CommonEditComboBox_Loaded);
        }

        private void CommonEditComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Rebuilds only when an earlier Unloaded has cleared the timer while the edit box is
            // still known, so a reload restores delayed validation. When OnApplyTemplate has
            // already created the timer, this branch is skipped.
            if (editBox != null && _delayTimer == null)
            {
                _delayTimer = new System.Timers.Timer(this._delayTime);
                _delayTimer.Elapsed += new ElapsedEventHandler(DelayTimer_Elapsed);
                editBox.TextChanged += new TextChangedEventHandler(EditBox_TextChanged);
                editBox.Loaded += new RoutedEventHandler(EditBox_Loaded);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ControlTemplate dataTemp = Template;

            editBox = new TextBox();
            //从模板中获取编辑框
            editBox = dataTemp.FindName("PART_EditableTextBox", this) as TextBox;

            // PART_EditableTextBox is ComboBox's standard name for its editing box; when the
            // template has none, no validation is wired.
            if (editBox != null)
            {
                editBox.Loaded += new RoutedEventHandler(EditBox_Loaded);
                editBox.TextChanged += new TextChangedEventHandler(EditBox_TextChanged);
                _delayTimer = new System.Timers.Timer(this._delayTime);
                _delayTimer.Elapsed += new ElapsedEventHandler(DelayTimer_Elapsed);
                // Seeds the box with PreText; if that changes the text, TextChanged starts the
                // delay timer.
                editBox.Text = PreText;
            }

        }

        #region 组件控制
        private void CommonEditComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_delayTimer != null)
            {
                // Stopping and dropping the timer keeps it from firing into the dispatcher after
                // unload, and setting it to null lets Loaded recreate it.
                _delayTimer.Stop();
                _delayTimer.Elapsed -= new ElapsedEventHandler(DelayTimer_Elapsed);
                _delayTimer = null;
            }

            if (editBox != null)
            {
                editBox.TextChanged -= new TextChangedEventHandler(EditBox_TextChanged);
                editBox.Loaded -= new RoutedEventHandler(EditBox_Loaded);
            }
        }

        private void EditBox_Loaded(object sender, RoutedEventArgs e)
        {
            // An UndoLimit of 0 turns off the edit box's undo history.
            editBox.UndoLimit = 0;
        }

        private void EditBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            //延时判定
            if (_delayTimer == null)
                _delayTimer = new System.Timers.Timer(this._delayTime);
            // Validation is deferred until the timer elapses instead of running inside the
            // TextChanged event.
            _delayTimer.Start();
        }
        /// <summary>
        /// On focus loss, validation runs at once. PreText is then set only if the text passed, so
        /// rejected input stays in the box but is not published.
        /// </summary>
        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (editBox != null)
                TextChangedHandle();
            if (!IsCorrect)//验证没通过，丢失焦点时不更新文本
                return;

            PreText = editBox.Text.Trim();

        }

        /// <summary>
        /// 自定义定时器进入内部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs on a thread-pool thread, so Enabled is cleared first to make the timer
            // fire once. The check is marshalled through Dispatcher.Invoke because it touches WPF
            // properties, and Invoke blocks until the UI thread has run it.
            _delayTimer.Enabled = false;//只执行一次
            this.Dispatcher.Invoke(new DelayOverHandler(() =>
            {
                TextChangedHandle();
            }), null);

            _delayTimer.Stop();
        }

        public delegate void DelayOverHandler();
        #endregion

        #region Public Methods

        /// <summary>
        /// 延时时长
        /// </summary>
        public int DelayTime
        {
            get { return this._delayTime; }
            set { this._delayTime = value; }
        }

        #endregion


        /// <summary>
        /// 字符串变更操作
        /// </summary>
        private void TextChangedHandle()
        {
            // Skips validation while the control is not loaded, so IsCorrect and ErrorText keep
            // their last values.
            if (!this.IsLoaded)
                return;

            int length = 0;

            // The byte count depends on the encoding: "abc" counts 3 in GBK or UTF-8 but 12 in
            // UTF-32.
            if (EncodeModel == Encode.GBK)
                length = System.Text.Encoding.GetEncoding("GBK").GetBytes(editBox.Text).Length;
            else
                length = EncodingModel.GetBytes(editBox.Text).Length;

            // The first rule that fails sets IsCorrect to false and ErrorText to the message that
            // LanguagePackage.FindKey returns for its key, then stops.
            if (length > MaxLength)
            {
                IsCorrect = false;
                ErrorText = DotNet.Language.LanguagePackage.FindKey("OverLength");
                return;
            }

            // Whitespace-only text counts as empty here, while the length check above measured the
            // untrimmed text.
            if (string.IsNullOrEmpty(editBox.Text.Trim()) && !IsAllowEmpty)
            {
                IsCorrect = false;
                ErrorText = DotNet.Language.LanguagePackage.FindKey("CannotEmpty");
                return;
            }


            //符合输入要求
            IsCorrect = true;
            if (IsCorrect)
            {
                // On success, the trimmed text becomes PreText, and ErrorText is left as it was.
                PreText = editBox.Text.Trim();
            }
        }
    }
}
