/*
 * Filters typing in the editable ComboBox against a regular expression, and turns a set of decimal
 * ranges into tooltip text. OnApplyTemplate finds the template's PART_EditableTextBox and hooks
 * its preview events. Those handlers reject a keystroke when the text it would produce fails
 * RegexString. Setting ControlRanges rebuilds RangeTip from a localized heading plus each
 * ControlRange's ToString, one per line. ControlRange formats a fixed text, a plain range, or a
 * range with its step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using DotNet.Language;

namespace WELRITO.Controls
{
    /// <summary>
    /// 解决原生 Combobox 没有 ToolTip提示问题 + including Value Range Check
    /// </summary>
    public class DGCEditableComboBox : ComboBox
    {
        #region 属性
        public static readonly DependencyProperty RangeTipProperty =
            DependencyProperty.Register("RangeTip", typeof(string), typeof(DGCEditableComboBox), new PropertyMetadata(null));

        public string RangeTip
        {
            get { return (string)GetValue(RangeTipProperty);}
            set { SetValue(RangeTipProperty, value); }
        }
      
        public static readonly DependencyProperty RegexStringProperty =
            DependencyProperty.Register("RegexString", typeof(string), typeof(DGCEditableComboBox), new PropertyMetadata(null));

        public string RegexString
        {
            get { return (string)GetValue(RegexStringProperty); }
            set { SetValue(RegexStringProperty, value); }
        }

        public static readonly DependencyProperty IsShowToolTipProperty =
           DependencyProperty.Register("IsShowToolTip", typeof(bool), typeof(DGCEditableComboBox), new PropertyMetadata(true));
        public bool IsShowToolTip
        {
            get { return (bool)GetValue(IsShowToolTipProperty); }
            set { SetValue(IsShowToolTipProperty, value); }
        }

        public static readonly DependencyProperty ControlRangesProperty =
            DependencyProperty.Register("ControlRanges", typeof(IEnumerable<ControlRange<decimal>>), typeof(DGCEditableComboBox), new PropertyMetadata(null, ControlRangesPropertyChanged));
        public IEnumerable<ControlRange<decimal>> ControlRanges
        {
            get { return (IEnumerable<ControlRange<decimal>>)GetValue(ControlRangesProperty); }
            set
            {
                SetValue(ControlRangesProperty, value);
            }
        }

        /// <summary>
        /// Runs only when a different collection is assigned. A null or empty collection returns
        /// early and leaves the previous RangeTip in place. Example: two ranges give the
        /// "ParmaSize" heading, a colon and CRLF, then the two range texts joined by CRLF.
        /// </summary>
        private static void ControlRangesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cb = d as DGCEditableComboBox;
            if (cb.ControlRanges == null || !cb.ControlRanges.Any()) return;
            string textRanges = LanguagePackage.FindKey("ParmaSize") + ":\r\n";
            var rangeArray = cb.ControlRanges.Select(x => x.ToString());
            textRanges += string.Join("\r\n", rangeArray);
            cb.RangeTip = textRanges;
        }
        #endregion

        #region Value Range Check Region
        private TextBox _textBox;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var control = Template;
            // Unhooks the previous template's text box first, so a re-applied template neither
            // leaves handlers on the old box nor fires them twice.
            if (_textBox != null)
            {
                _textBox.PreviewKeyDown -= _textBox_PreviewKeyDown;
                _textBox.PreviewTextInput -= _textBox_PreviewTextInput;
            }

            // FindName yields null when the template has no part of this name, and then no
            // filtering is hooked.
            _textBox = (TextBox)control.FindName("PART_EditableTextBox", this);

            if (_textBox != null)
            {
                _textBox.PreviewKeyDown += _textBox_PreviewKeyDown;
                _textBox.PreviewTextInput += _textBox_PreviewTextInput;
            }
        }

        /// <summary>
        /// Builds the text as it would look after the input: the selection is removed only when it
        /// holds non-whitespace, then e.Text is inserted at the caret. Example: Text "12", caret at
        /// 2, input "a" and pattern ^\d*$ give "12a", which does not match, so Handled drops the
        /// keystroke. Regex.IsMatch accepts a match anywhere, so an unanchored pattern passes text
        /// it only partly covers.
        /// </summary>
        private void _textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (!string.IsNullOrEmpty(RegexString))
            {
                string str = tb.Text;
                if (!string.IsNullOrWhiteSpace(tb.SelectedText))
                    str = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength);
                str = str.Insert(tb.CaretIndex, e.Text);
                if (!Regex.IsMatch(str, RegexString))
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Space is tested as a lone " " against the pattern, not as part of the resulting text.
        /// </summary>
        private void _textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(RegexString) && e.Key == Key.Space && !Regex.IsMatch(" ", RegexString))
                e.Handled = true;
        }

        /// <summary>
        /// The empty body replaces ComboBox's own preview key handling for this control.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
        }

        #endregion
    }

    public class ControlRange<T> where T : struct ,IFormattable,IComparable<T>
    {
        public int Number { get; set; }

        public T Max { get; set; }

        public T Min { get; set; }

        public string Value { get; set; }

        public T Step { get; set; }

        /// <summary>
        /// A non-empty Value is returned as is. A zero Step fills the localized "MathUpDownTooTip"
        /// format with Min and Max. Any other Step gives "Min~Max ", then the step inside the
        /// localized "MathUpDownStepTooTip" format, then a space; for example, Min 1 and Max 10
        /// give "1~10 " followed by the step text.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Value))
                return Value;
            T zero = new T();
            if (this.Step.CompareTo(zero) == 0)
            {
                string str = LanguagePackage.FindKey("MathUpDownTooTip");
                return string.Format(str, Min, Max);
            }
            else
            {
                string rangeFormat = "{0}~{1} {2} ";
                string valueStr = Step.ToString();
                this.Step = (T)Convert.ChangeType(valueStr, typeof(T));
                valueStr = string.Format(LanguagePackage.FindKey("MathUpDownStepTooTip"), valueStr);
                return string.Format(rangeFormat, Min, Max, valueStr);
            }
        }
    }
}
