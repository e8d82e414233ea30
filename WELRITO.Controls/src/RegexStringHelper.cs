/*
 * Attached property that limits typing in a TextBox, or in a TextBox found inside the element, to
 * text that matches a regular expression. The change callback stores the pattern and hooks
 * PreviewTextInput and PreviewKeyDown. Those handlers set Handled to drop a keystroke when its
 * result, or a lone space, fails the pattern.
 */
using WELRITO.Controls.Helpers;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TextBox = System.Windows.Controls.TextBox;

namespace WELRITO.Controls
{
    public class RegexStringHelper
    {
        public static readonly DependencyProperty RegexStringProperty = DependencyProperty.RegisterAttached("RegexString", typeof(string), typeof(RegexStringHelper), new PropertyMetadata(null, OnRegexStringChangedCallback));

        /// <summary>
        /// One static field shared by every element using this helper. Each handler tests against
        /// the pattern assigned most recently on any element, not the value attached to its own
        /// TextBox.
        /// </summary>
        private static string RegexString;

        #region 操作GFRegexString属性

        /// <summary>
        /// 获取GFRegexString
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string GetRegexString(DependencyObject obj)
        {
            return (string)obj.GetValue(RegexStringProperty);
        }

        /// <summary>
        /// 设置GFRegexString
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="value"></param>
        public static void SetRegexString(DependencyObject obj, string value)
        {
            obj.SetValue(RegexStringProperty, value);
        }
        #endregion

        /// <summary>
        /// 使用该属性后控件绑定事件
        /// </summary>
        /// <param name="d">依赖绑定对象</param>
        /// <param name="e"></param>
        private static void OnRegexStringChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null value changes nothing: the stored pattern and any hooked handlers stay as
            // they were.
            if (e.NewValue != null)
            {
                RegexString = e.NewValue.ToString();
                FrameworkElement contraol = d as FrameworkElement;
                TextBox textBox = null;
                //获取TextBox对象
                if (contraol != null)
                {
                    if (contraol is TextBox)
                        textBox = contraol as TextBox;
                    else
                        textBox = VisualTreeFindElementHelper.FindChildControl<TextBox>(contraol);
                    //textBox侦听事件
                    if (textBox != null)
                    {
                        // Removing before adding keeps one subscription per TextBox when the
                        // pattern is set repeatedly, since delegates to the same static method
                        // compare equal.
                        textBox.PreviewTextInput -= new TextCompositionEventHandler(textBox_PreviewTextInput);
                        textBox.PreviewTextInput += new TextCompositionEventHandler(textBox_PreviewTextInput);
                        textBox.PreviewKeyDown -= new KeyEventHandler(textBox_PreviewKeyDown);
                        textBox.PreviewKeyDown += new KeyEventHandler(textBox_PreviewKeyDown);
                    }
                }
            }


        }

        /// <summary>
        /// 文本受限于正则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (!string.IsNullOrEmpty(RegexString))
            {
                var str = tb.Text;
                if (!string.IsNullOrWhiteSpace(tb.SelectedText))
                    str = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength);
                // Insertion here uses SelectionStart, after a non-whitespace selection has been
                // removed. Example: pattern ^\d{0,3}$, Text "123" and input "4" give "1234", so
                // the input is dropped.
                str = str.Insert(tb.SelectionStart, e.Text);
                if (!Regex.IsMatch(str, RegexString))
                    e.Handled = true;
            }
        }

        /// <summary>
        /// 解决拼音顾虑问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(RegexString) && e.Key == Key.Space && !Regex.IsMatch(" ", RegexString))
                e.Handled = true;
        }
    }
}
