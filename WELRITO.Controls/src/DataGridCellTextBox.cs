/*
 * A TextBox that can restrict typing to text matching a regular expression. Its input handlers are
 * attached on Loaded and removed on Unloaded. Before each typed character lands, the text it would
 * produce is built and tested against RegexString, and the input is cancelled when the test fails.
 * With no pattern set, all input passes.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace WELRITO.Controls
{
    /// <summary>
    /// 在 XAML 文件中使用此自定义控件，步骤如下:
    ///
    /// 1.  请放置下列 XML 特性到文掷止 XAML 文件中
    ///
    ///     xmlns:MyNamespace="clr-namespace:WELRITO.Controls"
    ///
    ///
    /// 2.  在下列样式中添加此 XML 特性任何所需页
    ///
    ///     <MyNamespace:DataGridCellTextBox/>
    ///
    /// </summary>
    public class DataGridCellTextBox : TextBox
    {
        /// <summary>
        /// Pattern that the predicted text must match; null or empty turns filtering off.
        /// Regex.IsMatch is unanchored, so without ^ and $ a match anywhere in the text is enough.
        /// </summary>
        public string RegexString
        {
            get { return (string)GetValue(RegexStringProperty); }
            set { SetValue(RegexStringProperty, value); }
        }

        /// <summary>
        /// Defaults for this and the next two flags are true, true and false; this class reads none
        /// of them.
        /// </summary>
        public bool IsCtlEnabled
        {
            get { return (bool)GetValue(IsCtlEnabledProperty); }
            set { SetValue(IsCtlEnabledProperty, value); }
        }

        public bool IsShow
        {
            get { return (bool)GetValue(IsShowProperty); }
            set { SetValue(IsShowProperty, value); }
        }

        public bool IsRowSelected
        {
            get { return (bool)GetValue(IsRowSelectedProperty); }
            set { SetValue(IsRowSelectedProperty, value); }
        }

        public static readonly DependencyProperty RegexStringProperty =
            DependencyProperty.Register(
                "RegexString",
                typeof(string),
                typeof(DataGridCellTextBox),
                new PropertyMetadata(null));

        public static readonly DependencyProperty IsCtlEnabledProperty =
            DependencyProperty.Register(
                "IsCtlEnabled",
                typeof(bool),
                typeof(DataGridCellTextBox),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsShowProperty =
            DependencyProperty.Register(
                "IsShow",
                typeof(bool),
                typeof(DataGridCellTextBox),
                new PropertyMetadata(true));

        //选中行
        public static readonly DependencyProperty IsRowSelectedProperty =
            DependencyProperty.Register(
                "IsRowSelected",
                typeof(bool),
                typeof(DataGridCellTextBox),
                new PropertyMetadata(false));

        public DataGridCellTextBox()
        {
            Loaded += new RoutedEventHandler(OnLoaded);
            Unloaded += new RoutedEventHandler(OnUnloaded);
        }

        /// <summary>
        /// Removes before adding because Loaded can fire again when the element re-enters the
        /// visual tree. Removing a handler that is not attached does nothing, so each handler stays
        /// subscribed once.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            PreviewTextInput -= new TextCompositionEventHandler(DataGridCellTextBox_PreviewTextInput);
            PreviewKeyDown -= new KeyEventHandler(DataGridCellTextBox_PreviewKeyDown);
            PreviewTextInput += new TextCompositionEventHandler(DataGridCellTextBox_PreviewTextInput);
            PreviewKeyDown += new KeyEventHandler(DataGridCellTextBox_PreviewKeyDown);
        }
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            PreviewTextInput -= new TextCompositionEventHandler(DataGridCellTextBox_PreviewTextInput);
            PreviewKeyDown -= new KeyEventHandler(DataGridCellTextBox_PreviewKeyDown);
        }
        /// <summary>
        /// Space is checked here because a TextBox may not raise PreviewTextInput for it. The key
        /// is blocked when the pattern rejects a lone space, whatever text surrounds the caret.
        /// </summary>
        private void DataGridCellTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(RegexString) && e.Key == Key.Space &&
                !Regex.IsMatch(" ", RegexString))
                e.Handled = true;
        }
        /// <summary>
        /// Predicts the text after the input lands and cancels the input if the pattern rejects it.
        /// With pattern ^\d{0,3}$, text "12" and caret at 2, typing "3" gives "123", which is
        /// accepted. Typing "4" next gives "1234", so Handled is set and nothing is inserted.
        /// </summary>
        private void DataGridCellTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox txtemp = sender as TextBox;
            if (!String.IsNullOrEmpty(RegexString))
            {
                string sNext = txtemp.Text;
                // Typing replaces a selection, so the selection is cut from the prediction first;
                // a selection made only of whitespace is left in.
                if (!string.IsNullOrWhiteSpace(txtemp.SelectedText))
                    sNext = txtemp.Text.Remove(txtemp.SelectionStart, txtemp.SelectionLength);
                sNext = sNext.Insert(txtemp.CaretIndex, e.Text);
                if (!Regex.IsMatch(sNext, RegexString))
                    e.Handled = true;
            }
        }
    }
}
