/*
 * Turns a TextBox into a fixed-width editor for an int written in binary. The text is zero-padded
 * to a multiple of four digits, split into groups of four by spaces, and kept in step with
 * RealValue. OnPreviewKeyDown first records the caret and the text. OnPreviewTextInput and the
 * paste handler then test the would-be text against the digit pattern, the 32-digit limit and the
 * MinValue/MaxValue range before letting it in. OnTextChanged writes the parsed value to RealValue
 * and regroups the digits, while OnValueChanged renders RealValue back into text, and the static
 * _isSelfSet flag keeps these two directions from feeding each other.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DotNet.Language;
using WELRITO.ComplexRule;
using WELRITO.Controls;

namespace WELRITO.ParamControls
{
    public class BinaryTextBoxControl : TextBox
    {
        /// <summary>
        /// Matches a non-empty run of only 0 and 1. It is applied to typed text, to each pasted
        /// character and to the candidate text after its spaces are removed.
        /// </summary>
        private const string RegexString = "^[01]+$";

        #region Properties

        public Action<MessageEventArgs> MessageHandler { get; set; }

        #endregion

        /// <summary>
        /// Result of IsOutOfRange, used by the input and paste handlers to decide how to react to a
        /// value that is too large or too small.
        /// </summary>
        private enum State
        {
            IsRigth,
            IsLessThanMin,
            IsMoreThanMax
        }

        /// <summary>
        /// Caret position captured at key down. OnPreviewTextInput inserts typed text there, and
        /// OnTextChanged shifts it by the spaces that regrouping adds.
        /// </summary>
        private int _index;
        private const int _minValue = 0x00000000;
        /// <summary>
        /// Limit on digits with spaces excluded, matching the 32 digits that Convert.ToInt32 can
        /// read in base 2.
        /// </summary>
        private const int _maxLength = 32;
        /// <summary>
        /// Digits per space-separated group, and also the step to which GetMaxByteCount rounds the
        /// width.
        /// </summary>
        private const int _len = 4;
        /// <summary>
        /// Set once Loaded has run; before that, OnValueChanged writes raw binary because the
        /// Loaded handler formats Text itself.
        /// </summary>
        private bool _isLoaded;

        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue",
            typeof (int), typeof (BinaryTextBoxControl),
                                        new PropertyMetadata(0));
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue",
            typeof (int), typeof (BinaryTextBoxControl),
                                        new PropertyMetadata(int.MaxValue));
        public static readonly DependencyProperty RealValueProperty =
            DependencyProperty.Register("RealValue",
            typeof (int), typeof (BinaryTextBoxControl),
                                        new PropertyMetadata(0, OnValueChanged));
        public static readonly DependencyProperty MyCaretIndexProperty =
            DependencyProperty.Register("MyCaretIndex",
            typeof (int), typeof (BinaryTextBoxControl),
                                        new PropertyMetadata(0, OnCaretIndexChanged));

        /// <summary>
        /// Minimum displayed width in digits; GetMaxByteCount uses the larger of this and the width
        /// that MaxValue needs.
        /// </summary>
        public static readonly DependencyProperty BitCountProperty =
            DependencyProperty.Register("BitCount",
            typeof (int), typeof (BinaryTextBoxControl),
                                        new PropertyMetadata(0));
        /// <summary>
        /// Text as it stood at the last key down. OnPreviewTextInput builds the candidate text from
        /// it, and rejected input is reset to it.
        /// </summary>
        private string _everString = string.Empty;
        /// <summary>
        /// Keeps OnTextChanged from re-entering itself when it rewrites Text while regrouping.
        /// </summary>
        private bool _isSpitedText;

        public BinaryTextBoxControl()
        {
            // Pasting does not pass through OnPreviewTextInput, so clipboard text is checked in a
            // separate handler.
            DataObject.AddPastingHandler(this, TextBox_Paste);

            Loaded += BinaryTextBoxControl_Loaded;
        }

        private void BinaryTextBoxControl_Loaded(object sender, RoutedEventArgs e)
        {
            // With the IME off, keystrokes arrive as plain characters for OnPreviewTextInput to
            // check.
            InputMethod.SetIsInputMethodEnabled(this, false);
            int count = GetMaxByteCount();
            // Leaves room for the digits plus one space between each pair of groups; for example,
            // a width of 32 gives 32 + 8 - 1 = 39 characters.
            MaxLength = count + count/_len - 1;
            // Text set before loading is padded and grouped only now, because the width depends on
            // MaxValue and BitCount.
            Text = ConvertString(Text);
            _isLoaded = true;
        }

        public int MinValue
        {
            get { return (int) GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int) GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public int RealValue
        {
            get { return (int) GetValue(RealValueProperty); }
            set { SetValue(RealValueProperty, value); }
        }

        /// <summary>
        /// Static, so it is shared by every instance. OnTextChanged sets it around its RealValue
        /// write so that this callback does not rewrite the Text being edited.
        /// </summary>
        private static bool _isSelfSet = false;

        private static void OnValueChanged(DependencyObject d,
                                           DependencyPropertyChangedEventArgs e)
        {
            if (_isSelfSet)
            {
                return;
            }
            var target = d as BinaryTextBoxControl;
            if (target != null)
            {
                var max = int.Parse(d.GetValue(MaxValueProperty).ToString());
                // A value above MaxValue is put back to the old one. That reassignment re-enters
                // this callback, which then renders the old value as text.
                if (target.RealValue > max)
                {
                    target.RealValue = int.Parse(e.OldValue.ToString());
                    target.SetCurrentToolTip(string.Format("{0}{1}",
                        max,
                        LanguagePackage.FindKey("OutRange")));
                    return;
                }
                int value = default(int);
                if(int.TryParse(target.RealValue.ToString(),out value))
                {
                    // Convert.ToString in base 2 drops leading zeros, so 5 gives "101"; once
                    // loaded, ConvertString pads this to the full width.
                    string s = DecimalToBinary(value);
                    if(target._isLoaded)
                        target.Text = target.ConvertString(s);
                    else
                        target.Text = s;
                }
            }
        }

        public int MyCaretIndex
        {
            get { return (int) GetValue(MyCaretIndexProperty); }
            set { SetValue(MyCaretIndexProperty, value); }
        }

        /// <summary>
        /// Runs only when MyCaretIndex actually changes. It selects the single character at the new
        /// index, so the next typed digit replaces that character instead of being inserted.
        /// </summary>
        private static void OnCaretIndexChanged(DependencyObject d,
                                                DependencyPropertyChangedEventArgs e)
        {
            if (_isSelfSet)
            {
                return;
            }
            var target = d as BinaryTextBoxControl;
            if (target != null)
            {
                var index = int.Parse(d.GetValue(MyCaretIndexProperty).ToString());
                target.Do();
                target.SelectionStart = index;
                target.SelectionLength = 1;
            }
        }

        public int BitCount
        {
            get { return (int) GetValue(BitCountProperty); }
            set { SetValue(BitCountProperty, value); }
        }

        /// <summary>
        /// Moves the caret past a group-separating space so it lands on a digit; at the end of the
        /// text nothing moves.
        /// </summary>
        private void Do()
        {
            var length = Text.Length;
            if (CaretIndex < length)
            {
                if (string.IsNullOrWhiteSpace(Text[CaretIndex].ToString()))
                {
                    CaretIndex += 1;
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                return ;
            }

            Do();
            // Assigning MyCaretIndex triggers OnCaretIndexChanged, which selects the character
            // under the caret.
            MyCaretIndex = CaretIndex;
            base.OnKeyDown(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Runs before text input arrives, so _index and _everString hold the state that
            // OnPreviewTextInput builds on.
            _index = CaretIndex;
            _everString = Text;
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Applies the same space skipping as Do, then selects the clicked character through
        /// MyCaretIndex.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            var length = Text.Length;
            if ( CaretIndex < length)
            {
                if (string.IsNullOrWhiteSpace(Text[CaretIndex].ToString()))
                {
                    CaretIndex += 1;
                }
            }
            MyCaretIndex = CaretIndex;
            base.OnMouseDown(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (_isSpitedText)
            {
                return;
            }

            // Suppresses OnValueChanged so the typed text is not replaced mid-edit by its own
            // reformatted value.
            _isSelfSet = true;
            RealValue = BinaryToDecimal(Text);
            _isSelfSet = false;

            if (Text.Length > _len)
            {
                _isSpitedText = true;
                int preLen = _everString.Length;
                Text = DoSpitStringWhitespace(Text, _len);
                Text = ConvertString(Text);
                // The caret advances by how much longer the text is than before the key. For
                // example, with a width of 8, typing 1 after "0101" gives "0000 1011", 5
                // characters longer, so the caret moves from 4 to 9.
                int addLen = Text.Length - preLen;
                if (addLen > 0)
                {
                    _index += addLen;
                    CaretIndex = _index;
                }
                _isSpitedText = false;
            }

            base.OnTextChanged(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {            
            // The typed text itself must consist only of 0s and 1s; otherwise the input is
            // swallowed and Text is reset to the key-down snapshot.
            var regex = new Regex(RegexString);
            if (!regex.IsMatch(e.Text))
            {
                RemoveInput(e);
                Text = _everString;
                return;
            }

            // Candidate text: the selection is removed and the input is inserted at the key-down
            // caret, and this whole result is what the checks below test.
            string newText = _everString;
            newText = newText.Remove(SelectionStart, SelectedText.Length);
            newText = newText.Insert(_index, e.Text);
            if (!regex.IsMatch(TrimAllWhiteSpace(newText)))
            {
                RemoveInput(e);
                return;
            }

            // Counting digits without spaces keeps the value within the 32 digits that
            // BinaryToDecimal can parse.
            if (TrimAllWhiteSpace(newText).Length > _maxLength)
            {
                RemoveInput(e);
                SetCurrentToolTip(LanguagePackage.FindKey("OverMaxLength") +
                                  " " + _maxLength + "!");
                return;
            }

            int value = BinaryToDecimal(newText);
            State state = IsOutOfRange(value);
            if (state == State.IsMoreThanMax)
            {
                RemoveInput(e);
                SetCurrentToolTip(MaxValue + LanguagePackage.FindKey("OutRange"));
                return;
            }

            if (state == State.IsLessThanMin)
            {
                RemoveInput(e);
                SetCurrentToolTip(LanguagePackage.FindKey("LessThanMin") + GetMin());
                return;
            }
            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Pads with leading zeros to GetMaxByteCount digits, then groups by four; for example,
        /// with MaxValue 255 the width is 8, so "101" becomes "0000 0101". Text longer than the
        /// width keeps all of its digits.
        /// </summary>
        private string ConvertString(string source)
        {
            string text = TrimAllWhiteSpace(source);

            //Fill all zero.
            int offset = 0;
            var count = GetMaxByteCount();
            if (count > text.Length)
            {
                offset = count - text.Length;
            }
            for (int i = 0; i < offset; i++)
            {
                text = text.Insert(0, "0");
            }

            return DoSpitStringWhitespace(text, _len);
        }

        /// <summary>
        /// Width in digits is the bit length of MaxValue rounded up to a multiple of four, or
        /// BitCount if that is larger. For the default int.MaxValue, 31 bits round up to 32; for
        /// 255, 8 bits stay at 8.
        /// </summary>
        private int GetMaxByteCount()
        {
            string maxByteCountString =Convert.ToString(MaxValue, 2);
            int byteCount = maxByteCountString.Length / _len;
            if (maxByteCountString.Length % _len != 0)
            {
                byteCount++;
            }
            try
            {
                return Math.Max(byteCount * _len, BitCount);
            }
            catch (Exception)
            {

            }
            return 0;
        }

        /// <summary>
        /// Inserts a space every length characters counted from the right by working on the
        /// reversed string: "110100" reversed is "001011", becomes "0010 11", and reverses to "11
        /// 0100". When the count is an exact multiple, the last space lands at the end of the
        /// reversed string, and Trim removes it.
        /// </summary>
        private string DoSpitStringWhitespace(string sourceText, int length)
        {
            string newText = TrimAllWhiteSpace(sourceText);
            string convertString = new string(newText.Reverse<char>().ToArray());
            int count = newText.Length / length;
            for (int i = 1; i <= count; i++)
            {
                convertString = convertString.Insert(i * length + i - 1, " ");
            }
            return
                new string(convertString.Reverse<char>().ToArray()).
                    Trim();
        }

        private int GetMin()
        {
            return Math.Max(MinValue, _minValue);
        }
        /// <summary>
        /// When MinValue and MaxValue are both 0, the range is read as 0 to int.MaxValue. Otherwise
        /// the lower bound is never below 0, and MaxValue is used as given.
        /// </summary>
        private State IsOutOfRange(int value)
        {
            int min, max;
            if(MinValue == 0 && MaxValue == 0)
            {
                min = _minValue;
                max = int.MaxValue;
            }
            else
            {
                min = Math.Max(MinValue, _minValue);
                max = MaxValue;
            }
            if (value < min)
            {
                return State.IsLessThanMin;
            }
            if (value > max)
            {
                return State.IsMoreThanMax;
            }
            return State.IsRigth;
        }

        /// <summary>
        /// Strips spaces, then checks the pasted text character by character and as the whole text
        /// it would produce at the selection. Too many digits or a value above the maximum cancels
        /// the paste, while a value below the minimum does not.
        /// </summary>
        private void TextBox_Paste(object sender,
                                   DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof (string)))
            {
                string pastedText = e.DataObject.GetData(typeof (string)).ToString().Trim();

                //去除粘贴文本中的空格
                pastedText = TrimAllWhiteSpace(pastedText);

                char[] chars = pastedText.ToCharArray();
                var regex = new Regex(RegexString);
                bool isCanPaste = true;
                foreach (var c in chars)
                {
                    if (!regex.IsMatch(c.ToString()))
                    {
                        isCanPaste = false;
                        SetCurrentToolTip(
                            LanguagePackage.FindKey("PasteValueError"));
                        break;
                    }
                }

                // Uses the live Text and selection, which are current even when the paste comes
                // from a menu with no key press before it.
                var newText = Text;
                newText = newText.Remove(SelectionStart, SelectedText.Length);
                newText = newText.Insert(SelectionStart, pastedText);
                if (isCanPaste && !regex.IsMatch(TrimAllWhiteSpace(newText)))
                {
                    isCanPaste = false;
                    SetCurrentToolTip(LanguagePackage.FindKey("PasteError"));
                }

                if (isCanPaste)
                {
                    if (TrimAllWhiteSpace(newText).Length > _maxLength)
                    {
                        SetCurrentToolTip(LanguagePackage.FindKey("OverMaxLength") +
                          " " + _maxLength);
                        e.CancelCommand();
                        return;
                    }

                    int value = BinaryToDecimal(newText);
                    State state = IsOutOfRange(value);
                    if (state == State.IsMoreThanMax)
                    {
                        SetCurrentToolTip(MaxValue +
                          LanguagePackage.FindKey("OutRange"));
                        e.CancelCommand();
                        return;
                    }

                    if (state == State.IsLessThanMin)
                    {
                        SetCurrentToolTip(LanguagePackage.FindKey("LessThanMin") +
                                         Math.Max(MinValue, _minValue));
                    }
                }
                if (!isCanPaste)
                {
                    e.CancelCommand();
                }
            }
        }

        private void SetCurrentToolTip(string content)
        {
        }

        private void OnMessageHandler(MessageEventArgs arg)
        {
            AutoCloseWindow.ShowDialog(arg.Message, 100, 300);
        }

        /// <summary>
        /// Marking the event handled stops the TextBox from applying the input; the selection start
        /// then moves to the end of the text.
        /// </summary>
        private void RemoveInput(RoutedEventArgs e)
        {
            e.Handled = true;
            SelectionStart = Text.Length;
        }

        /// <summary>
        /// Empty text after space removal counts as 0. Convert.ToInt32 in base 2 reads a full 32
        /// digits as two's complement, so a leading 1 there yields a negative int.
        /// </summary>
        private int BinaryToDecimal(string binaryText)
        {
            string text = TrimAllWhiteSpace(binaryText);
            if (string.IsNullOrEmpty(text))
            {
                return 0;
            }
            return Convert.ToInt32(text, 2);
        }

        private static string DecimalToBinary(int value)
        {
            return Convert.ToString(value, 2);
        }

        /// <summary>
        /// Trim drops any whitespace at the ends, while inside the text only space characters are
        /// removed.
        /// </summary>
        public string TrimAllWhiteSpace(string text)
        {
            return text.Trim().Replace(" ", "");
        }
    }
}
