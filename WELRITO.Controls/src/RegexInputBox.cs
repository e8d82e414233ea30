/*
 * Subclasses TextBox to filter typing with two regexes. Each inserted run of characters must be
 * wholly matched by CharPattern, and the complete text is then tested against Pattern to set
 * IsCorrect. OnTextChanged restores _previousText when an insertion fails and records the accepted
 * text for the next change. OnApplyTemplate seeds that snapshot and looks up the Part_Copy button.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    /// <summary>
    /// 可输入内容为正则表达式的文本框，同时可以检测键盘输入是否为正则表达式要求的字符。【可输入小数】
    /// 正则表达式的特殊用法 http://baike.baidu.com/view/881138.htm
    /// </summary>
    [TemplatePart(Name = "Part_Copy", Type = typeof(Button))]
    public class RegexInputBox : TextBox
    {
        public static readonly DependencyProperty PatternProperty = DependencyProperty.Register("Pattern", typeof(string), typeof(RegexInputBox), new PropertyMetadata(string.Empty));
        /// <summary>
        /// 文本内容的正则表达式
        /// </summary>
        public string Pattern
        {
            get { return (string)GetValue(PatternProperty); }
            set { SetValue(PatternProperty, value); }
        }

        /// <summary>
        /// Tested against each inserted run rather than single characters, so pasting "12" is
        /// rejected under \d, because neither match equals "12", but accepted under \d+.
        /// </summary>
        public static readonly DependencyProperty CharPatternProperty = DependencyProperty.Register("CharPattern", typeof(string), typeof(RegexInputBox), new PropertyMetadata(string.Empty));
        /// <summary>
        /// 输入的的每个文本符合的正则表达式
        /// </summary>
        public string CharPattern
        {
            get { return (string)GetValue(CharPatternProperty); }
            set { SetValue(CharPatternProperty, value); }
        }

        /// <summary>
        /// Reflects CheckText after every text change, and is written only when the value differs.
        /// </summary>
        public static readonly DependencyProperty IsCorrectProperty = DependencyProperty.Register("IsCorrect", typeof(bool), typeof(RegexInputBox), new PropertyMetadata(true));
        /// <summary>
        /// 当前文本框内容是否正确
        /// </summary>
        public bool IsCorrect
        {
            get { return (bool)GetValue(IsCorrectProperty); }
            set { SetValue(IsCorrectProperty, value); }
        }

        public static readonly DependencyProperty IsShowCopyProperty = DependencyProperty.Register("IsShowCopy", typeof(bool), typeof(RegexInputBox), new PropertyMetadata(false));
        /// <summary>
        /// 是否显示“复制”按钮
        /// </summary>
        public bool IsShowCopy
        {
            get { return (bool)GetValue(IsShowCopyProperty); }
            set { SetValue(IsShowCopyProperty, value); }
        }

        /// <summary>
        /// Template中的“复制”按钮
        /// </summary>
        protected Button _copy { get; private set; }

        /// <summary>
        /// 上次文本内容
        /// </summary>
        private string _previousText = string.Empty;

        public RegexInputBox()
        {
        }

        /// <summary>
        /// Points the default style lookup at this type so that the theme's RegexInputBox style and
        /// template apply.
        /// </summary>
        static RegexInputBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RegexInputBox), new FrameworkPropertyMetadata(typeof(RegexInputBox)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast leaves _copy null when the template has no Part_Copy part or it is not a
            // Button.
            _copy = GetTemplateChild("Part_Copy") as Button;

            // 记录上次文本内容
            _previousText = this.Text;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            var changes = e.Changes;
            if (changes != null && changes.Any())
            {
                // Only the first change record is tested; additions in any other records are not
                // checked.
                var first = changes.FirstOrDefault();
                // Deletions add nothing, so they are never rejected here.
                if (first.AddedLength > 0)
                {
                    string addChars = this.Text.Substring(first.Offset, first.AddedLength);
                    if (!CheckChange(addChars))
                    {
                        // Undoes a rejected insertion by restoring the snapshot and placing the
                        // caret where the insertion began.
                        this.Text = _previousText;
                        this.CaretIndex = first.Offset;
                    }
                }
            }

            // Taken after any restore, so after a rejection it holds the restored text.
            _previousText = this.Text;
            var t = CheckText();
            if (IsCorrect != t)
            {
                IsCorrect = t;
            }
        }

        /// <summary>
        /// Accepts the run if any match equals the whole run; an empty CharPattern accepts every
        /// run.
        /// </summary>
        private bool CheckChange(string addChars)
        {
            if (string.IsNullOrEmpty(CharPattern))
            {
                return true;
            }
            Regex chkRegex = new Regex(CharPattern);
            var matches = chkRegex.Matches(addChars).Cast<System.Text.RegularExpressions.Match>();
            return matches.Any(x => x.Groups[0].Value.Equals(addChars));
        }

        /// <summary>
        /// True when some match covers the whole text. For example, Pattern \d+ accepts "42" but
        /// not "4a2". An empty Pattern accepts any text.
        /// </summary>
        private bool CheckText()
        {
            if (string.IsNullOrEmpty(Pattern))
            {
                return true;
            }
            // A new Regex is built on every text change, so an invalid Pattern throws an
            // ArgumentException from OnTextChanged.
            Regex chkRegex = new Regex(Pattern);
            var matches = chkRegex.Matches(this.Text).Cast<System.Text.RegularExpressions.Match>();
            return matches.Any(x => x.Groups[0].Value.Equals(this.Text));
        }
    }
}
