/*
 * Editable ComboBox that checks typed and pasted text against RegexString and reports in IsCorrect
 * whether the value equals a string item or fits one of the MathRanges. OnPreviewKeyDown saves the
 * text and caret before each key. OnTextChanged puts that snapshot back when the new text fails
 * the pattern, and otherwise runs CheckText. Changes to ItemsSource or MathRanges rebuild ToolMsg,
 * which raises PropertyChanged for bindings. SelectSetTextBox writes a text into the edit box and
 * selects it after a short timer, marshalled back to the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using DotNet.Language;
using System.Linq;
using System.Globalization;
using System.ComponentModel;
using WELRITO.Controls.Helpers;
using Controls = System.Windows.Controls;
namespace WELRITO.Controls
{
    public class EditComboBox : ComboBox, INotifyPropertyChanged
    {
        /// <summary>
        /// Text and caret index saved by OnPreviewKeyDown; OnTextChanged restores them when the new
        /// text fails RegexString.
        /// </summary>
        private string _everString = string.Empty;
        private int _index = 0;
        private TextBox editBox;
       private System.Timers.Timer _delayTimer;
        private string _text;
        public EditComboBox()
        {
            var obj = (TextBox)GetTemplateChild("PART_EditableTextBox");
            // RegexString has a null default. Setting it to an empty string means new Regex in
            // TextBox_Paste receives a pattern rather than null, which it would reject; an empty
            // pattern matches any text.
            if (RegexString == null) RegexString = string.Empty;
            // The interval is 0.1 millisecond. System.Timers.Timer raises Elapsed on a thread-pool
            // thread, which is why DelayTimer_Elapsed goes through Dispatcher.Invoke.
            _delayTimer = new System.Timers.Timer(0.1);
            _delayTimer.Elapsed += new System.Timers.ElapsedEventHandler(DelayTimer_Elapsed);

        }

        #region 重写模板事件
        /// <summary>
        /// Invoked when the item source property has changed.
        /// </summary>
        /// <param name="oldValue">事件之前的值,Old value.</param>
        /// <param name="newValue">事件之后的值,New value.</param>
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // Rebuilds ToolMsg, which lists the items when IsShowPointValuePopup is set.
            UpdateValueRangeText();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var control = Template;
            editBox = new TextBox();
            editBox = (TextBox)control.FindName("PART_EditableTextBox", this);
            // Lets TextBox_Paste cancel a paste before it reaches the text.
            DataObject.AddPastingHandler(editBox, TextBox_Paste);

            // TextChangedEvent raised by the inner text box bubbles up to this ComboBox, so
            // OnTextChanged sees every edit.
            AddHandler(TextBoxBase.TextChangedEvent, new RoutedEventHandler(OnTextChanged));
        }
        #endregion


       //to delay popup edit box text
        /// <summary>
        /// 使用延迟计时器 for textbox text changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DelayTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Disabling the timer first makes it one-shot, so each SelectSetTextBox call leads to
            // a single write.
            _delayTimer.Enabled = false;
            // Invoke blocks the timer thread until SelectSetText has run on the UI thread, which
            // owns editBox.
            Dispatcher.Invoke(new DelayOverHandler(SelectSetText), null);
            _delayTimer.Stop();
        }

        public delegate void DelayOverHandler();

        /// <summary>
        /// Stores the text that SelectSetText writes once the timer fires; that write waits until
        /// the UI thread is free.
        /// </summary>
        public void SelectSetTextBox(string text)
        {
            _delayTimer.Start();
            _text = text;
        }

        private void SelectSetText()
        {
            // editBox stays null until OnApplyTemplate finds the part, so a call before that only
            // stores the text.
            if (editBox != null)
            {
                editBox.Text = _text;
                 editBox.SelectAll();
           }
        }

        #region Regex for TextBox check  feature
        public static readonly DependencyProperty RegexStringProperty =
            DependencyProperty.Register("RegexString",
            typeof(string),
            typeof(EditComboBox),
            new PropertyMetadata(null));

        /// <summary>
        /// 文本框输入限制正则表达式
        /// </summary>
        public string RegexString
        {
            get { return (string)GetValue(RegexStringProperty); }
            set { SetValue(RegexStringProperty, value); }
        }

        /// <summary>
        /// TextBox text changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextChanged(object sender, RoutedEventArgs e)
        {
            // Empty text clears the selection and marks the value invalid even when no ranges are
            // set; CheckText is not consulted.
            if (String.IsNullOrEmpty(this.Text))
            {
                this.SelectedItem = null;
                IsCorrect = false;
            }
            else
            {
                //if regex is not nullOrEmpty
                if (!string.IsNullOrEmpty(RegexString))
                {
                    var regex = new Regex(RegexString);
                    bool isMatch = regex.IsMatch(this.Text);
                    // On a failed match the text and caret go back to the snapshot from
                    // OnPreviewKeyDown, and setting Text raises TextChanged again with the
                    // restored text. Example: with pattern ^\d*$, typing "x" after "12" gives
                    // "12x", which fails, so Text returns to "12" with the caret at 2.
                    if (!isMatch)
                    {
                        RemoveInput(e);
                        this.Text = _everString;
                        editBox.CaretIndex = _index;
                        return;
                    }
                }
                // Only text that passed the pattern reaches the item and range check.
                IsCorrect = CheckText();

                // Typed text that no longer equals the selected item's ToString drops the
                // selection. The typed text is saved before SelectedItem is cleared, written back
                // afterwards, and the caret is moved to its end.
                if (this.SelectedItem != null && this.Text != SelectedItem.ToString())
                {
                    string typedText = this.Text;
                    this.SelectedItem = null;
                    this.Text = typedText;
                   editBox.SelectionStart = this.Text.Length;
               }
           }
       }

        /// <summary>
        /// PreviewKeyDown event  for textbox index changed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
           // Runs before each key is processed, so _index and _everString hold the state from just
           // before the latest key; an edit made without a key is rolled back to the snapshot of
           // the last key.
           _index = editBox.CaretIndex;
            _everString = Text; 
            base.OnPreviewKeyDown(e);
       }

        /// <summary>
        /// The caret set here is overwritten by the rollback in OnTextChanged right after this
        /// call.
        /// </summary>
        private void RemoveInput(RoutedEventArgs e)
        {
            e.Handled = true;
            editBox.SelectionStart = this.Text.Length;
        }

        private void TextBox_Paste(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data is checked; a paste with no string format passes through untouched.
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                // Each character is first tested alone against the pattern, then the whole text
                // the paste would produce; failing either test cancels the paste. Example: with
                // pattern ^\d*$, pasting "4a" fails on 'a'.
                var pasteStr = e.DataObject.GetData(typeof(string)).ToString();
                var pasteStrCharArr = pasteStr.ToCharArray();
                var regex = new Regex(RegexString);
                var onlyContainsNumber = true;
                foreach (char number in pasteStrCharArr)
                {
                    bool isMatch = regex.IsMatch(number.ToString());
                    if (!isMatch)
                    {
                        onlyContainsNumber = false;
                        break;
                    }
                }

                var str = Text;
                // The candidate text is the current text with the selection replaced by the pasted
                // string at SelectionStart.
                str = str.Remove(editBox.SelectionStart, editBox.SelectedText.Length);
                str = str.Insert(editBox.SelectionStart, pasteStr);
                if (onlyContainsNumber)
                {
                    if (!regex.IsMatch(str))
                    {
                        onlyContainsNumber = false;
                    }
                }

                if (!onlyContainsNumber)
                {
                    e.CancelCommand();
                }
            }
        }
        #endregion

        #region  feature
        /// <summary>
        /// Uses the callback-only PropertyMetadata constructor, so the default is null. The
        /// callback fires only when a different list is assigned; adding to the same list does not
        /// rebuild ToolMsg.
        /// </summary>
        public static readonly DependencyProperty MathRangesProperty =
           DependencyProperty.Register("MathRanges",
          typeof(List<MathRange<double>>),
          typeof(EditComboBox),
          new PropertyMetadata(MathRangesChanged));

        public List<MathRange<double>> MathRanges
        {
          get { return (List<MathRange<double>>)GetValue(MathRangesProperty); }
          set { SetValue(MathRangesProperty, value); }
        }

        /// <summary>
        /// Plain CLR properties without change notification; like IsShowPointValuePopup below, they
        /// affect ToolMsg only the next time it is rebuilt.
        /// </summary>
        public List<MathRange<double>> MatchIntervalRanges
        {
            get;
            set;
        }

        public bool IsShowPointValuePopup { get; set; }
        /// <summary>
        /// 验证输入值是否符合 CR检查区间
        /// </summary>
        /// <returns></returns>
        protected bool CheckText()
        {
            // With no ranges, any non-empty text counts as correct, even text that is not among
            // the items.
            var mathRanges = MathRanges;
            if (mathRanges == null || !mathRanges.Any())
                return true;
            // The item match is tried first, and the range check runs only when it fails.
            var isMatch = CheckItemValue(ItemsSource, Text) || CheckRangeValue(mathRanges, Text);
            return isMatch;
        }

        /// <summary>
        /// 检查ItemsSource entity value
        /// </summary>
        /// <param name="itemsSourse"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool CheckItemValue(System.Collections.IEnumerable itemsSourse, string text)
        {
            bool isMatch = false;
            // Only a List<string> ItemsSource can match; any other collection type, or null, gives
            // false. The comparison is exact and case-sensitive.
            var source = itemsSourse as List<string>;
            isMatch = source != null && source.Any(x=>x==text);
            return isMatch;
        }

        /// <summary>
        /// 检查RangeValue
        /// </summary>
        /// <param name="mathRanges"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private bool CheckRangeValue(List<MathRange<double>> mathRanges, string text)
        {
            double value;
            // Parses the control's Text with the current culture; CheckText passes that same value
            // as text.
            var isDouble = double.TryParse(Text, out value);
            if (!isDouble)
                return false;

            bool result = false;
            // Example: a range with Min 0, Max 10 and Step 0.5. Text 2.5 is within bounds, has 1
            // decimal against a maximum of 1, and (2.5 - 0) % 0.5 is 0, so it passes. Text 2.3
            // leaves 0.3, which is not below 0.1, so it fails.
            foreach (var mathRange in mathRanges)
            {
                //若前面Number项区间范围为空,读取后面项区间
                if (EqualCompare(mathRange.Max, mathRange.Min)) continue;
                // A step at or above zero expects Min <= value <= Max, and a negative step expects
                // the bounds reversed. The first range that passes both the bounds and the step
                // ends the loop; if none passes, result stays false.
                if (mathRange.Step >= 0)
                {
                    result = PositiveStepValueCheck(mathRange, value) && CheckStepValue(mathRange, value);
                }
                else
                {
                    result = NegativeStepValueCheck(mathRange, value) && CheckStepValue(mathRange, value);
                }

                if (result)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 当Max>Min是,判断值是否在强制区间内
        /// </summary>
        /// <param name="mathRange"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool PositiveStepValueCheck(MathRange<double> mathRange, double value)
        {
            // Both ends are inclusive: Min 0 and Max 10 accept 0 and 10 and reject 10.01.
            double max = mathRange.Max;
            double min = mathRange.Min;
            if (value < min || value > max)
                return false;
            return true;
        }

        /// <summary>
        /// 当Max&lt;Min是,判断值是否在强制区间内
        /// </summary>
        /// <param name="mathRange"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool NegativeStepValueCheck(MathRange<double> mathRange, double value)
        {
            // Both ends are inclusive: Min 10 and Max 0 accept 5 and reject 11.
            double max = mathRange.Max;
            double min = mathRange.Min;
            // With a negative step, the range runs down from Min to Max.
            if (value > min || value < max)
                return false;
            return true;
        }

        /// <summary>
        /// step值判断
        /// </summary>
        /// <param name="mathRange"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool CheckStepValue(MathRange<double> mathRange, double value)
        {
            // A zero step allows only the two endpoints, each compared to 6 decimals. Example:
            // with Min 1 and Max 5, both 1 and 5 pass and 3 fails.
            if(EqualCompare(mathRange.Step, 0))
            {
                if (EqualCompare(value, mathRange.Min) || EqualCompare(value, mathRange.Max)) return true;
                else return false;
            }
            // The value may not have more decimal places than the most precise of Step, Min and
            // Max; with Step 0.5 and Min 0, the value 0.25 is rejected at once.
            int maxNumberOfDecimalDigits = GetMaxDoubleDecimalDigital(mathRange);
            int valueNumberOfDecimalDigits = GetDoubleDecimalDigital(value);
            if (valueNumberOfDecimalDigits > maxNumberOfDecimalDigits)
                return false;
            // The remainder is taken in decimal, so offsets such as 0.3 % 0.1 come out exactly 0.
            // Math.Abs covers a value below Min, whose remainder keeps the sign of the dividend.
            double ySIn = (double)Math.Abs(((decimal)value - (decimal)mathRange.Min) % (decimal)mathRange.Step);
            if (ySIn == 0 || ySIn < GetDoubleThreshold(maxNumberOfDecimalDigits))
                return true;
            return false;
        }

        private double GetDoubleThreshold(int maxNumberOfDecimalDigits)
        {
            // Builds 10 to the power of minus the digit count, with a floor of one digit. Example:
            // 3 builds "0.001", while 1 and 0 both build "0.1".
            var thresholdStr = "0.";
            while ((maxNumberOfDecimalDigits = maxNumberOfDecimalDigits - 1) > 0)
            {
                thresholdStr += "0";
            }
            thresholdStr += "1";

            return double.Parse(thresholdStr, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 获取数值中最大小数字位数
        /// </summary>
        /// <param name="mathRange"></param>
        /// <returns></returns>
        private int GetMaxDoubleDecimalDigital(MathRange<double> mathRange)
        {
            // Example: Step 0.25, Min 0 and Max 10.5 give max(2, 0, 1) = 2.
            int digitalNum = GetDoubleDecimalDigital(mathRange.Step);
            digitalNum = Math.Max(digitalNum, GetDoubleDecimalDigital(mathRange.Min));
            digitalNum = Math.Max(digitalNum, GetDoubleDecimalDigital(mathRange.Max));
            return digitalNum;
        }

        /// <summary>
        /// 获取double值的小数点的位数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private int GetDoubleDecimalDigital(double value)
        {
            // Counts the digits after '.' in the invariant-culture string, with trailing zeros
            // dropped. Example: 0.25 gives 2 and 3 gives 0.
            int poinIndex = value.ToString(CultureInfo.InvariantCulture).IndexOf('.');
            if (poinIndex < 0)
                return 0;
            string decimalValue = value.ToString(CultureInfo.InvariantCulture).Substring(poinIndex + 1);
            while (decimalValue.EndsWith("0"))
            {
                decimalValue = decimalValue.Remove(decimalValue.Length - 1);
            }

            return decimalValue.Length;
        }

        /// <summary>
        /// Compare twoValue with 6 Decimal digits
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        private bool EqualCompare(double first, double second)
        {
            // Rounding both sides to 6 decimals makes 0.1 + 0.2 equal 0.3; values that differ only
            // beyond the sixth place compare equal.
            return Math.Round(first, 6) == Math.Round(second, 6);
        }
        #endregion

        #region MathRanges Properyty Changed Event

        private static void MathRangesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered on EditComboBox, so the cast yields this control.
            var editComboBox = sender as EditComboBox;
            editComboBox.OnRangeInfoChanged();
        }

        private void OnRangeInfoChanged()
        {
            UpdateValueRangeText();
        }
        #endregion

        #region  算法接口测试必用
        /// <summary>
        /// Defaults to true, so a control that has never been edited reads as correct;
        /// OnTextChanged sets it false for empty text or a failed CheckText.
        /// </summary>
        public static readonly DependencyProperty IsCorrectProperty =
            DependencyProperty.Register("IsCorrect",
            typeof(bool),
            typeof(EditComboBox),
            new PropertyMetadata(true));

        public bool IsCorrect
        {
            get { return (bool)GetValue(IsCorrectProperty); }
            set { SetValue(IsCorrectProperty, value); }
        }
        #endregion

        #region  remind text
        private string _toolMsg;
        /// <summary>
        /// A plain property that raises PropertyChanged rather than a dependency property, so
        /// bindings pick it up through INotifyPropertyChanged.
        /// </summary>
        public string ToolMsg
        {
            get
            {
                return _toolMsg;
            }
            set
            {
                _toolMsg = value;
                RaisePropertyChanged("ToolMsg");
            }
        }

        /// <summary>
        /// 根据 ItemsSource/MathRanges 更新 提示信息
        /// </summary>
        private string GetValueRangeText()
        {
            var valueRangeText = string.Empty;
            // Returns an empty string when there are neither ranges nor items; otherwise the text
            // starts with the localized "InputParmaSize" heading and a colon.
            if ((MathRanges != null && MathRanges.Any()) || (Items != null && Items.Count > 0))
                valueRangeText = LanguagePackage.FindKey("InputParmaSize") + ":";
            else
                return valueRangeText;
            // Lists at most 10 items. Example: 12 items give 10 lines and a final "...", while
            // exactly 10 items give 10 lines and no ellipsis.
            if (Items != null && Items.Count > 0 && IsShowPointValuePopup)
            {
                const int MaxCountToShow = 10;
                int count = 0;
                foreach (var entity in Items)
                {
                    valueRangeText += Environment.NewLine + entity.ToString();
                    if (++count == MaxCountToShow && Items.Count > MaxCountToShow)
                    {
                        valueRangeText += Environment.NewLine + "...";
                        break;
                    }
                }
            }

            // MatchIntervalRanges takes the place of MathRanges only when point values are not
            // shown and it has entries. Otherwise only MathRanges whose Step is not exactly 0.0
            // are listed.
            if (!IsShowPointValuePopup && MatchIntervalRanges != null && MatchIntervalRanges.Count > 0)
            {
                 MatchIntervalRanges.ForEach(x => valueRangeText += Environment.NewLine + x.ToString());
             }
            else if (MathRanges != null)
            {
                var stepRanges = MathRanges.Where(x => x.Step != 0.0);
                if (stepRanges.Any())
                {
                     stepRanges.ToList().ForEach(x => valueRangeText += Environment.NewLine + x.ToString());
                }
            }
            return valueRangeText;
        }

        /// <summary>
        /// 更新ValueRangeText值
        /// </summary>
        private void UpdateValueRangeText()
        {
            ToolMsg = GetValueRangeText();
        }
        #endregion

        #region INotifyPropertyChanged Member

        /// <summary>
        /// Multi-Cast event for property change notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性值变化时执行
        /// </summary>
        /// <param name="propertyName">变化的属性名称</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
