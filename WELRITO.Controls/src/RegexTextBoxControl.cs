/*
 * Wraps a templated TextBox (PART_ContentHost) and keeps only edits that leave the whole text
 * matched by Pattern. OnPreviewKeyDown records the caret position before each key press.
 * OnTextChanged then either copies the box text into Text or writes Text back into the box and
 * returns the caret to the recorded position. Text is pushed into the box when the template is
 * applied, and MaxLength and CanChangeInputMethod configure the inner box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace WELRITO.Controls
{
    /// <summary>
    /// 可输入内容为正则表达式的文本框，同时可以检测键盘输入是否为正则表达式要求的字符。【可输入小数】
    /// 正则表达式的特殊用法 http://baike.baidu.com/view/881138.htm
    /// </summary>
    public class RegexTextBoxControl : ContentControl
    {
        /// <summary>
        /// An empty value accepts every text.
        /// </summary>
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register("Pattern", typeof(string), typeof(RegexTextBoxControl), new PropertyMetadata(""));
        /// <summary>
        /// 正则表达式
        /// </summary>
        public string Pattern
        {
            get { return (string)GetValue(PatternProperty); }
            set { SetValue(PatternProperty, value); }
        }

        /// <summary>
        /// Zero or less means no limit; the value is copied into the box only at template time.
        /// </summary>
        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(RegexTextBoxControl), new PropertyMetadata(-1));
        /// <summary>
        /// 可输入的最大长度
        /// </summary>
        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        /// <summary>
        /// Last accepted content. It has no change callback, so a later assignment to Text alone is
        /// not pushed into the box until the template is applied again.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RegexTextBoxControl), new PropertyMetadata(""));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty CanChangeInputMethodProperty = DependencyProperty.Register("CanChangeInputMethod", typeof(bool), typeof(RegexTextBoxControl), new PropertyMetadata(true, CanChangeInputMethodChanged));
        /// <summary>
        /// Before the template is applied textbox is null; OnApplyTemplate applies the current
        /// value instead.
        /// </summary>
        private static void CanChangeInputMethodChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var x = d as RegexTextBoxControl;
            if (x != null && x.textbox != null)
            {
                System.Windows.Input.InputMethod.SetIsInputMethodEnabled(x.textbox, (bool)e.NewValue);
            }
        }

        /// <summary>
        /// 设置启用或关闭ime输入法
        /// </summary>
        public bool CanChangeInputMethod
        {
            get { return (bool)GetValue(CanChangeInputMethodProperty); }
            set
            {
                SetValue(CanChangeInputMethodProperty, value);
            }
        }

        static RegexTextBoxControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RegexTextBoxControl), new FrameworkPropertyMetadata(typeof(RegexTextBoxControl)));
        }
        /// <summary>
        /// Caret position before the latest key press, used to restore the caret after a rejected
        /// edit. Edits that arrive without a key press, such as a mouse paste, leave it at the
        /// earlier value.
        /// </summary>
        public int index = 0;
        public TextBox textbox = null;

        public RegexTextBoxControl()
        {

        }
        /// <summary>
        /// Example with Pattern \d*: typing "a" after "12" makes "12a", whose matches "12" and two
        /// empty strings never equal the text, so the box returns to "12" and the caret returns to
        /// where it was before the key.
        /// </summary>
        public virtual void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            bool tx = true;

            if (!(checkText(textbox.Text))) tx = false;
            //正则表达式验证成功，Text赋值成textbox.text
            if (tx)
                Text = textbox.Text;
            else  //正则表达式验证失败，textbox.text赋值成Text
            {
                // Writing the box raises TextChanged again, which runs this check on the restored
                // text.
                textbox.Text = Text;
                textbox.CaretIndex = index;
            }
        }

        /// <summary>
        /// Preview runs before the key takes effect, so index holds the caret from before the edit.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (textbox != null)
                index = textbox.CaretIndex;

            base.OnPreviewKeyDown(e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhooks the box from any earlier template so that an old box does not keep updating
            // Text.
            if (textbox != null)
                textbox.TextChanged -= new TextChangedEventHandler(OnTextChanged);
            textbox = (TextBox)GetTemplateChild("PART_ContentHost");
            if (textbox != null)
            {
                textbox.TextChanged += new TextChangedEventHandler(OnTextChanged);
                // The handler is already attached, so this write runs the Pattern check on the
                // initial Text.
                textbox.Text = Text;
                if (MaxLength > 0) textbox.MaxLength = MaxLength;
                InputMethod.SetIsInputMethodEnabled(textbox, CanChangeInputMethod);
            }
        }

        /// <summary>
        /// 判断textbox.text是否与正则表达式相同
        /// </summary>
        /// <param name="txt">传入字符串</param>
        public virtual bool checkText(string txt)
        {
            if (string.IsNullOrEmpty(Pattern))
            {
                return true;
            }

            // Exactly one match must equal the whole input, as in the example above; a new Regex
            // is built on each call.
            Regex regex = new Regex(Pattern);
            MatchCollection mc = regex.Matches(txt);
            var ms = mc.Cast<Match>();
            int correctCount = ms.Where(p => p.Value.Equals(txt)).Count();
            return correctCount == 1;
        }

    }
}
