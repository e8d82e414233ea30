/*
 * Splits Text into three display pieces around a highlighted run: StartText before it, SelectText
 * itself and EndText after it, for a template to show side by side. Setting SelectText, or
 * changing Text, searches Text for that string ignoring case and calls Select, which cuts the
 * three pieces by index and length. SelectText is then overwritten with the slice taken from Text,
 * so the shown highlight keeps Text's own casing.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    /// <summary>
    /// 选择TextBlock中文字的控件
    /// </summary>
    public class SelectTextBlock : System.Windows.Controls.Control
    {
        /// <summary>
        /// 文本属性
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SelectTextBlock), new PropertyMetadata(null, TextPropertyChanged));

        /// <summary>
        /// 需要高亮显示文本属性
        /// </summary>
        public static readonly DependencyProperty SelectTextProperty = DependencyProperty.Register("SelectText", typeof(string), typeof(SelectTextBlock), new PropertyMetadata(null, SelectTextPropertyChanged));

        /// <summary>
        /// 选择文本之前的文本属性
        /// </summary>
        public static readonly DependencyProperty StartTextProperty = DependencyProperty.Register("StartText", typeof(string), typeof(SelectTextBlock), new PropertyMetadata(null));

        /// <summary>
        /// 选择文本之后的文本属性
        /// </summary>
        public static readonly DependencyProperty EndTextProperty = DependencyProperty.Register("EndText", typeof(string), typeof(SelectTextBlock), new PropertyMetadata(null));

        /// <summary>
        /// 总文本
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// 选择文本，当前高亮显示文本属性
        /// </summary>
        public string SelectText
        {
            get { return (string)GetValue(SelectTextProperty); }
            set { SetValue(SelectTextProperty, value); }
        }

        /// <summary>
        /// 之前的文本属性
        /// </summary>
        public string StartText
        {
            get { return (string)GetValue(StartTextProperty); }
            set { SetValue(StartTextProperty, value); }
        }

        /// <summary>
        /// 文本之后的文本属性
        /// </summary>
        public string EndText
        {
            get { return (string)GetValue(EndTextProperty); }
            set { SetValue(EndTextProperty, value); }
        }

        /// <summary>
        /// 高亮显示开始下标
        /// </summary>
        public int SelectStartIndex { get; set; }

        /// <summary>
        /// 高亮显示字符长度
        /// </summary>
        public int SelectLength { get; set; }

        /// <summary>
        /// 设置字符串选中项
        /// </summary>
        /// <param name="index">起始下标</param>
        /// <param name="length">字符长度</param>
        public void Select(int index, int length)
        {
            // Ranges that run past the end of Text are ignored by GetTextItems, leaving all three
            // pieces as they were.
            GetTextItems(index, length);
        }

        /// <summary>
        /// 总文本改变处理
        /// </summary>
        private static void TextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            SelectTextBlock selectTextBlock = sender as SelectTextBlock;
            // A new Text re-runs the search for the current SelectText so the pieces follow the
            // new text.
            selectTextBlock.SelectTextChanged(selectTextBlock.SelectText);
        }

        /// <summary>
        /// 文本属性改变处理
        /// </summary>
        private static void SelectTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // When Select writes the case-corrected slice back into SelectText, this callback runs
            // once more and finds the same position; the next write is an equal value, which
            // raises no further change.
            if (e.OldValue == e.NewValue)
                return;

            SelectTextBlock selectTextBlock = sender as SelectTextBlock;
            selectTextBlock.SelectTextChanged(e.NewValue as string);
        }

        private void SelectTextChanged(string txt)
        {
            if (string.IsNullOrEmpty(txt) || Text == null)
                return;

            // Case-insensitive, first occurrence only. A null Text is skipped. Example: Text "Hello
            // World" with "WORLD" gives index 6, so StartText is "Hello ", SelectText "World" and
            // EndText "".
            int index = Text.ToLower().IndexOf(txt.ToLower());
            if (index < 0)
                return;

            this.Select(index, txt.Length);
        }

        /// <summary>
        /// 选择文本切分
        /// </summary>
        /// <param name="startIndex">起始索引</param>        
        /// <param name="length">字符长度</param>
        public void GetTextItems(int startIndex, int length)
        {
            // A range past the end leaves every piece unchanged. A negative startIndex matches
            // neither branch below and also changes nothing.
            if (Text.Length < startIndex + length)
                return;

            if (startIndex == 0)
            {
                // At index 0 the prefix is empty; the other two pieces are cut the same way as in
                // the branch below.
                this.StartText = "";
                this.SelectText = Text.Substring(startIndex, length);
                this.EndText = Text.Substring(startIndex + length, Text.Length - (startIndex + length));
            }
            else if (startIndex > 0)
            {
                // Example: Text "abcdef" with Select(2, 3) gives StartText "ab", SelectText "cde"
                // and EndText "f".
                this.StartText = Text.Substring(0, startIndex);
                this.SelectText = Text.Substring(startIndex, length);
                this.EndText = Text.Substring(startIndex + length, Text.Length - (startIndex + length));
            }
        }
    }
}
