/*
 * Keeps the real password in the Text dependency property while the templated inner TextBox
 * (PART_ContentHost) shows only a mask, PwdChar repeated once per character. OnApplyTemplate hooks
 * the inner box's TextChanged to OnTextChanged and hooks mouse press and release on the template's
 * Btn_eye button: holding it shows the plain text and releasing it restores the mask. Each edit on
 * the mask is mapped back onto Text by its offset and lengths, tested against Pattern, and then
 * the mask is rewritten. IsCorrect holds the whole-text check against EndInputPattern, which falls
 * back to Pattern, and changes to it raise ValidChangedEvent for any subscribers.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Threading;

namespace WELRITO.Controls
{
    /// <summary>
    /// 可输入内容为正则表达式的文本框，同时可以检测键盘输入是否为正则表达式要求的字符。【可输入小数】
    /// 正则表达式的特殊用法 http://baike.baidu.com/view/881138.htm
    /// </summary>
    public class PasswordControl : ContentControl
    {
        /// <summary>
        /// Signature of ValidChangedEvent; isCorrect carries the new IsCorrect value.
        /// </summary>
        public delegate void IsCorrectChangeHandler(object sender, bool isCorrect);

        /// <summary>
        /// Raised from IsCorrectChanged, which the IsCorrect property's change callback calls
        /// whenever the value differs from the old one.
        /// </summary>
        public event IsCorrectChangeHandler ValidChangedEvent;

        /// <summary>
        /// Regex that a whole candidate Text must match while typing (see CheckText); an empty
        /// value accepts any text. It is also copied into EndInputPattern when that is empty at
        /// template time.
        /// </summary>
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register("Pattern", typeof(string), typeof(PasswordControl), new PropertyMetadata(""));
        /// <summary>
        /// 密码限制：必须包含字母、数字、半角符号三种中的两种以上
        /// </summary>
        public string Pattern
        {
            get { return (string)GetValue(PatternProperty); }
            set { SetValue(PatternProperty, value); }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(PasswordControl), new PropertyMetadata(""));
        /// <summary>
        /// Bindings and styles set the property through SetValue directly, so the mask refresh
        /// below runs only when this CLR setter is called from code.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                SetValue(TextProperty, value);
                if (textbox == null) return;

                // For example, "abc" with PwdChar "*" gives the mask "***".
                string chars = GetPwdChars(value.Length);
                // The limit compares mask length, which equals Text length only when PwdChar is a
                // single character.
                if (MaxLength > 0 && chars.Count() > MaxLength)
                    return;

                // Skips a redundant write to the inner box, whose TextChanged handler is
                // OnTextChanged.
                if (textbox.Text == chars && textbox.Text.Length == Text.Length)
                    return;
                textbox.Text = chars;
            }
        }

        /// <summary>
        /// 是否允许显示密码
        /// </summary>
        public static readonly DependencyProperty CanShowPwdProperty = DependencyProperty.Register("CanShowPwd", typeof(bool), typeof(PasswordControl), new PropertyMetadata(false));
        public bool CanShowPwd
        {
            get { return (bool)GetValue(CanShowPwdProperty); }
            set { SetValue(CanShowPwdProperty, value); }
        }

        /// <summary>
        /// 密码显示时显示的字符，默认为 * 
        /// </summary>
        public static readonly DependencyProperty PwdCharProperty = DependencyProperty.Register("PwdChar", typeof(string), typeof(PasswordControl), new PropertyMetadata("*"));
        /// <summary>
        /// Appended once per character of Text by GetPwdChars; it may be longer than one character.
        /// </summary>
        public string PwdChar
        {
            get { return (string)GetValue(PwdCharProperty); }
            set { SetValue(PwdCharProperty, value); }
        }

        /// <summary>
        /// 可输入的最大长度
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(PasswordControl), new PropertyMetadata(-1));
        /// <summary>
        /// Zero or less means no limit; a positive value is copied to the inner box in
        /// OnApplyTemplate and also caps the mask length in the Text setter and OnTextChanged.
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// When false, CheckText sets IsCorrect to false for an empty candidate but still returns
        /// true, so OnTextChanged writes the empty value to Text.
        /// </summary>
        public static readonly DependencyProperty IsAllowEmptyProperty = DependencyProperty.Register("IsAllowEmpty", typeof(bool), typeof(PasswordControl), new PropertyMetadata(true));
        public bool IsAllowEmpty
        {
            get { return (bool)GetValue(IsAllowEmptyProperty); }
            set { SetValue(IsAllowEmptyProperty, value); }
        }

        /// <summary>
        /// 输入的值是否符合正则表达式，用于数据绑定
        /// </summary>
        public static readonly DependencyProperty IsCorrectProperty = DependencyProperty.Register("IsCorrect", typeof(bool), typeof(PasswordControl), new PropertyMetadata(true, IsCorrectPropertyChanged));
        /// <summary>
        /// Written by CheckText, OnTextChanged and OnApplyTemplate; as with any dependency
        /// property, the change callback fires only when the new value differs.
        /// </summary>
        public bool IsCorrect
        {
            get { return (bool)GetValue(IsCorrectProperty); }
            set { SetValue(IsCorrectProperty, value); }
        }
        /// <summary>
        /// Static callback registered in the metadata; it forwards to the instance so the event can
        /// be raised with the control as sender.
        /// </summary>
        private static void IsCorrectPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordControl rtb = sender as PasswordControl;
            rtb.IsCorrectChanged();
        }

        private void IsCorrectChanged()
        {
            if (ValidChangedEvent != null)
                ValidChangedEvent(this, IsCorrect);
        }

        /// <summary>
        /// 启用或关闭输入法
        /// </summary>
        public static readonly DependencyProperty CanChangeInputMethodProperty = DependencyProperty.Register("CanChangeInputMethod", typeof(bool), typeof(PasswordControl), new PropertyMetadata(true, CanChangeInputMethodChanged));
        /// <summary>
        /// Turns the inner box's IME on or off; it is applied at template time and again by the
        /// change callback once the box exists.
        /// </summary>
        public bool CanChangeInputMethod
        {
            get { return (bool)GetValue(CanChangeInputMethodProperty); }
            set
            {
                SetValue(CanChangeInputMethodProperty, value);
            }
        }
        /// <summary>
        /// Before the template is applied textbox is null, so the value is applied later in
        /// OnApplyTemplate instead.
        /// </summary>
        private static void CanChangeInputMethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = d as PasswordControl;
            if (x != null && x.textbox != null)
            {
                System.Windows.Input.InputMethod.SetIsInputMethodEnabled(x.textbox, (bool)e.NewValue);
            }
        }

        /// <summary>
        ///  提交时验证密码格式,默认为Pattern
        /// </summary>
        public static readonly DependencyProperty EndInputPatternProperty = DependencyProperty.Register("EndInputPattern", typeof(string), typeof(PasswordControl), new PropertyMetadata(""));
        /// <summary>
        /// Regex for the whole-text check that sets IsCorrect; if it is still empty after the
        /// fallback to Pattern, every text counts as correct.
        /// </summary>
        public string EndInputPattern
        {
            get { return (string)GetValue(EndInputPatternProperty); }
            set { SetValue(EndInputPatternProperty, value); }
        }

        /// <summary>
        /// Template's Btn_eye button, kept so its handlers can be removed when the template is
        /// applied again.
        /// </summary>
        private Button pwdBtn = null;
        /// <summary>
        /// Inner box from PART_ContentHost; it stays null until OnApplyTemplate finds it, which is
        /// why most members check it first.
        /// </summary>
        public TextBox textbox = null;
        /// <summary>
        /// True while the eye button is held down; OnTextChanged leaves edits alone during that
        /// time.
        /// </summary>
        private bool _isShowText = false;
        /// <summary>
        /// Backing value for IsEyeEnable; false switches to a fixed mask and hides the eye button.
        /// </summary>
        private bool _isEyeEnable = true;
        private bool _isMousDownChangedAdd = false;

        public PasswordControl()
        {

        }

        /// <summary>
        /// Copies Pattern into an empty EndInputPattern, moves handlers from any previous template
        /// parts to the new ones, shows the mask for the current Text and computes IsCorrect.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (string.IsNullOrEmpty(EndInputPattern))
            {
                EndInputPattern = Pattern;
            }
            // Delegate equality compares target and method, so these new instances still match the
            // handlers added on an earlier pass and RemoveHandler can find them.
            var pwdBtnDown = new MouseButtonEventHandler(PwdBtn_MouseLeftButtonDown);
            var pwdBtnUp = new MouseButtonEventHandler(PwdBtn_MouseLeftButtonUp);
            if (pwdBtn != null)
            {
                pwdBtn.RemoveHandler(UIElement.MouseLeftButtonDownEvent, pwdBtnDown);
                pwdBtn.RemoveHandler(UIElement.MouseLeftButtonUpEvent, pwdBtnUp);
            }
            pwdBtn = (Button)GetTemplateChild("Btn_eye");
            if (pwdBtn != null)
            {
                // handledEventsToo is true because Button marks left-button events handled for its
                // own click logic, so ordinary handlers would not receive them.
                pwdBtn.AddHandler(UIElement.MouseLeftButtonDownEvent, pwdBtnDown, true);
                pwdBtn.AddHandler(UIElement.MouseLeftButtonUpEvent, pwdBtnUp, true);
                // Applies an IsEyeEnable value that was set before the template existed.
                if (!_isEyeEnable) pwdBtn.Visibility = Visibility.Collapsed;
            }

            if (textbox != null)
                textbox.TextChanged -= new TextChangedEventHandler(OnTextChanged);
            textbox = (TextBox)GetTemplateChild("PART_ContentHost");
            if (textbox != null)
            {
                textbox.TextChanged += new TextChangedEventHandler(OnTextChanged);
                if (MaxLength > 0) textbox.MaxLength = MaxLength;
                // Shows the mask for any Text set before the template, such as a bound initial
                // value.
                textbox.Text = GetPwdChars(Text.Length);
                textbox.SetValue(System.Windows.Input.InputMethod.IsInputMethodEnabledProperty, CanChangeInputMethod);
            }
            IsCorrect = EndInputCheckText(Text);
        }

        /// <summary>
        /// True when exactly one match of EndInputPattern equals the whole text. With pattern \d+,
        /// "123" gives one match "123" and passes, while "12a" gives only "12" and fails. A new
        /// Regex is built on each call.
        /// </summary>
        private bool EndInputCheckText(string text)
        {
            if (string.IsNullOrEmpty(EndInputPattern)) return true;
            Regex regex = new Regex(EndInputPattern);
            MatchCollection mc = regex.Matches(text);
            var ms = mc.Cast<Match>();
            int correctCount = ms.Where(p => p.Value.Equals(text)).Count();
            bool isCorrect = correctCount == 1;
            return isCorrect;
        }

        void PwdBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            IsShowText = false;
        }

        /// <summary>
        /// Press-and-hold reveal: while the left button is down on the eye, the inner box shows the
        /// real Text; releasing it calls the handler above, which masks it again.
        /// </summary>
        void PwdBtn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsShowText = true;
        }


        /// <summary>
        /// Each set rewrites the inner box, even when the value is unchanged.
        /// </summary>
        private bool IsShowText
        {
            get { return _isShowText; }
            set
            {
                _isShowText = value;
                IsShowTextChanged();
            }
        }

        private void IsShowTextChanged()
        {
            if (textbox == null) return;
            // Writing plain text raises TextChanged, and OnTextChanged returns early while
            // _isShowText is true, so the plain text is not read back as an edit.
            if (_isShowText)
                textbox.Text = Text;
            else
                textbox.Text = GetPwdChars(Text.Length);
        }

        /// <summary>
        /// 开启或禁止查看密码
        /// </summary>
        public bool IsEyeEnable
        {
            get { return _isEyeEnable; }
            set
            {
                _isEyeEnable = value;
                // Visibility is updated later on the application dispatcher at ContextIdle
                // priority; if the button is still null at that point, OnApplyTemplate applies the
                // stored value when it finds the button.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (pwdBtn == null) return;
                    if (value) pwdBtn.Visibility = Visibility.Visible;
                    else pwdBtn.Visibility = Visibility.Collapsed;
                }), DispatcherPriority.ContextIdle);
            }
        }

        /// <summary>
        /// 是否更改过点击事件
        /// </summary>
        public bool IsMousDownChangedAdd
        {
            get { return _isMousDownChangedAdd; }
            set { _isMousDownChangedAdd = value; }
        }

        /// <summary>
        /// Maps a user edit on the mask back onto the real Text. The unchanged prefix and suffix
        /// come from Text and the added characters come from the box; Text is updated if CheckText
        /// accepts the result, and then the mask is rewritten.
        /// </summary>
        protected void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // With the eye disabled the mask is a fixed eight characters, unrelated to Text's
            // length. Offsets cannot be mapped back, so edits are not applied to Text; the fixed
            // mask is written back, so typed characters are not left showing.
            if (!IsEyeEnable)
            {
                if (this.textbox.Text != GetPwdChars(0)) this.textbox.Text = GetPwdChars(0);
                return;
            }
            // While the plain text is shown, edits are not mapped back to Text.
            if (IsShowText) return;

            TextBox textbox = sender as TextBox;
            string chars = GetPwdChars(textbox.Text.Length);
            if (MaxLength > 0 && chars.Count() > MaxLength)
                return;

            // After this method writes the mask itself, the box equals chars and matches Text's
            // length, so the nested TextChanged passes straight through instead of looping.
            if (textbox.Text != chars || textbox.Text.Length != Text.Length)
            {
                #region 正常情况只应有一个 Change TFS

                // Only a single change record can be mapped onto Text; any other edit is left
                // unmapped.
                if (e.Changes.Count != 1)
                    return;

                var change = e.Changes.ElementAt(0);
                // Example: Text "abcd" is shown as "****"; the user selects indexes 1 to 2 and
                // types "X", giving the box "*X*" with Offset 1, RemovedLength 2 and AddedLength
                // 1. Then before is "a", after is "d", added is "X" and last is "aXd".
                string before = Text.Substring(0, change.Offset);
                int selectionStart = change.Offset + change.RemovedLength;
                string after = Text.Substring(selectionStart, Text.Length - selectionStart);
                string added = textbox.Text.Substring(change.Offset, change.AddedLength);
                string last = string.Concat(before, added, after);

                bool isTextValid = CheckText(last);
                // Before the control is loaded, Text is not changed and the box is remasked from
                // the old Text.
                if (this.IsLoaded)
                {
                    if (isTextValid)
                    {
                        Text = last;
                    }
                }
                // Recomputed from Text even when the edit was rejected, and this replaces whatever
                // CheckText set.
                IsCorrect = EndInputCheckText(Text);

                // Remasking from Text drops rejected characters. The nested TextChanged this
                // raises finds nothing to do.
                textbox.Text = GetPwdChars(Text.Length);
                // The caret goes after the inserted characters; in the example above it lands at
                // index 2.
                textbox.CaretIndex = change.Offset + change.AddedLength;
                #endregion
            }
        }

        /// <summary>
        /// With the eye disabled the result is always eight asterisks, whatever count is; otherwise
        /// PwdChar is repeated count times, so a count of 0 yields an empty string.
        /// </summary>
        private string GetPwdChars(int count)
        {
            if (!IsEyeEnable)
                return "********";
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < count; i++)
            {
                sb.Append(PwdChar);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Uses the same exactly-one-whole-match rule as EndInputCheckText, but against Pattern. A
        /// passing text also sets IsCorrect to true; a failing one leaves IsCorrect as it was.
        /// </summary>
        private bool CheckText(string text)
        {
            if (!IsAllowEmpty)
            {
                if (string.IsNullOrEmpty(text))
                {
                    IsCorrect = false;
                    return true;
                }
            }
            if (string.IsNullOrEmpty(Pattern)) return true;
            Regex regex = new Regex(Pattern);
            MatchCollection mc = regex.Matches(text);
            var ms = mc.Cast<Match>();
            int correctCount = ms.Where(p => p.Value.Equals(text)).Count();
            bool isCorrect = correctCount == 1;
            if (isCorrect) IsCorrect = isCorrect;
            return isCorrect;
        }
    }
}
