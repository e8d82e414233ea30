/*
 * Filters typing in the editable ComboBox against RegexString, like DGCEditableComboBox but
 * without ranges. OnApplyTemplate hooks PreviewTextInput and PreviewKeyDown on
 * PART_EditableTextBox. Each handler sets Handled to drop input when the resulting text, or a lone
 * space, fails the pattern. IsShowToolTip and ErrorMsg are stored for bindings only; the class
 * does not read them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace WELRITO.Controls
{
    /// <summary>
    /// 解决原生 Combobox 没有 ToolTip提示问题 + including Value Range Check
    /// </summary>
    public class DGCStringEditableComboBox : ComboBox
    {
        #region 属性
        public static readonly DependencyProperty RegexStringProperty =
            DependencyProperty.Register("RegexString", typeof(string), typeof(DGCStringEditableComboBox), new PropertyMetadata(null));

        public string RegexString
        {
            get { return (string)GetValue(RegexStringProperty); }
            set { SetValue(RegexStringProperty, value); }
        }

        public static readonly DependencyProperty IsShowToolTipProperty =
           DependencyProperty.Register("IsShowToolTip", typeof(bool), typeof(DGCStringEditableComboBox), new PropertyMetadata(true));
        public bool IsShowToolTip
        {
            get { return (bool)GetValue(IsShowToolTipProperty); }
            set { SetValue(IsShowToolTipProperty, value); }
        }

        public static readonly DependencyProperty ErrorMsgProperty =
           DependencyProperty.Register("ErrorMsg", typeof(string), typeof(DGCStringEditableComboBox), new PropertyMetadata(null));
        public string ErrorMsg
        {
            get { return (string)GetValue(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }
        #endregion 

        #region Value Range Check Region
       private TextBox _textBox;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var control = Template;
            // Detaching from the previous template's box keeps handlers from stacking when the
            // template is re-applied.
            if (_textBox != null)
            {
                _textBox.PreviewKeyDown -= _textBox_PreviewKeyDown;
                _textBox.PreviewTextInput -= _textBox_PreviewTextInput;
            }

            _textBox = (TextBox)control.FindName("PART_EditableTextBox", this);

            if (_textBox != null)
            {
                _textBox.PreviewKeyDown += _textBox_PreviewKeyDown;
                _textBox.PreviewTextInput += _textBox_PreviewTextInput;
            }
        }

        /// <summary>
        /// Removes a non-whitespace selection, inserts e.Text at the caret and checks the result;
        /// with a null or empty RegexString all input passes. Example: pattern ^[A-Z]*$, Text "AB",
        /// caret at 1 and input "c" give "AcB", which fails, so the character is dropped.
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

        private void _textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(RegexString) && e.Key == Key.Space && !Regex.IsMatch(" ", RegexString))
                e.Handled = true;
        }

        /// <summary>
        /// The empty override keeps ComboBox's own preview key handling from running.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
        }

        #endregion
    }
}
