/*
 * A numeric input whose template must provide a TextBox named PART_InputTextBox, keeping its text
 * and the nullable decimal Value in step both ways. Typing raises TextChanged, which parses the
 * text into Value. A Value change rewrites the text only when the text would read as a different
 * number, then raises ValueChangedEvent with the old value. Key filtering lets digits through only
 * when the resulting text still parses. Until the template is applied the part lookups fail, so
 * syncing and digit entry do nothing.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace WELRITO.Controls
{
    public class NumericBox : UserControl
    {
        public static readonly DependencyProperty ValueProperty =
             DependencyProperty.Register("Value",
                                         typeof(decimal?),
                                         typeof(NumericBox),
                                         new PropertyMetadata(null, OnValueChanged));

        public decimal? Value
        {
            get { return (decimal?)GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        public  NumericBox()
        {
        }

        public event ValueChangedEventHandler ValueChangedEvent;//Value改变事件

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Every key starts out blocked. Only backspace, left, right, Shift, and digits that
            // keep the text parseable are let through, so Delete, Tab and the decimal point stay
            // blocked.
            e.Handled = true;

            if (e.Key == Key.Back || e.Key == Key.Left || e.Key == Key.Right) //放开退格和左右方向键
                e.Handled = false;

            else if (e.Key == Key.LeftShift || e.Key == Key.RightShift) //放开Shift键
                e.Handled = false;
            else if ((e.Key >= Key.D0 && e.Key <= Key.D9) ||
                     (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) ||
                     ((e.Key == Key.ImeProcessed) && (e.ImeProcessedKey >= Key.D0 && e.ImeProcessedKey <= Key.D9)) ||
                     ((e.Key == Key.ImeProcessed) && (e.ImeProcessedKey >= Key.NumPad0 && e.ImeProcessedKey <= Key.NumPad9))) //数字高低位都可用
            {
                TextBox txtInput = (TextBox)this.GetTemplateChild("PART_InputTextBox");
                if (txtInput == null)
                {
                    base.OnPreviewKeyDown(e);
                    return;
                }
                Key key = ((e.Key == Key.ImeProcessed) ? e.ImeProcessedKey : e.Key); //获取按下的NUMBER
                // The candidate text inserts the digit at the caret. Example: text 12 with the
                // caret at 1 and key D5 gives 152, which is accepted because it parses; if the
                // part is missing, digits stay blocked.
                string str = txtInput.Text.Substring(0, txtInput.CaretIndex) + this.GetNumberByKey(key).ToString() + txtInput.Text.Substring(txtInput.CaretIndex, txtInput.Text.Length - txtInput.CaretIndex);
                decimal d;
                if (decimal.TryParse(str, out d))
                    e.Handled = false;
            }
            base.OnPreviewKeyDown(e);
        }

        public override void OnApplyTemplate()
        {

            TextBox txtInput = (TextBox)this.GetTemplateChild("PART_InputTextBox");
            if (txtInput != null)
            {
                     txtInput.TextChanged += OnTextChanged;
                   // A null Value becomes empty text.
                   txtInput.Text = Value.ToString();
            }
            

        }

        /// <summary>
        /// 文本框输入改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!(sender is TextBox))
                return;
            TextBox cp = sender as TextBox;
            if (cp == null)
                return;

            // Empty or unparseable text clears Value. Typing 007 stores 7, and OnValueChanged then
            // leaves the text as typed because it already parses to 7.
            if (string.IsNullOrEmpty(cp.Text)) Value = null;
            else
            {
                decimal cost;
                if(decimal.TryParse(cp.Text,out cost))
                    Value = cost;
                else
                    Value = null;
            }

        }


        /// <summary>
        /// Value改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is NumericBox))
                return;
            NumericBox numericBox = sender as NumericBox;
            TextBox _txtNumber = (TextBox)numericBox.GetTemplateChild("PART_InputTextBox");
            // Without the part this returns before updating the text or raising ValueChangedEvent.
            if (_txtNumber == null)
                return;
            decimal result;
            // Text that already parses to Value is left alone, which keeps input such as 1.50 or
            // 007 and the caret intact. Text that doesn't parse is replaced by Value, or emptied
            // when Value is null.
            if (decimal.TryParse(_txtNumber.Text, out result))
            {
                if (numericBox.Value != result)
                    _txtNumber.Text = numericBox.Value.ToString();
            }
            else
            {
                if (numericBox.Value == null)
                {
                    if (!string.IsNullOrEmpty(_txtNumber.Text))
                        _txtNumber.Text = string.Empty;
                }
                else
                    _txtNumber.Text = numericBox.Value.ToString();
            }


            //Value值改变事件
            if (numericBox.ValueChangedEvent != null)
                numericBox.ValueChangedEvent(numericBox, e.OldValue);
        }

        /// <summary>
        /// 通过ENUM转换数字
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private int? GetNumberByKey(Key key)
        {
            // Subtracts the Key enum value of D0 (34) or NumPad0 (74), so D7 gives 7; any other
            // key gives null.
            if (key >= Key.D0 && key <= Key.D9)
                return ((int)key - 34);  //0-9输入
            else if ((key >= Key.NumPad0 && key <= Key.NumPad9))
                return ((int)key - 74);  //数字键盘
            return null;

        }
    }
}
