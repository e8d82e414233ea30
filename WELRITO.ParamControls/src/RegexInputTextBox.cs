/*
 * Restricts a TextBox to text that matches RegexString. The check runs at three points:
 * OnPreviewTextInput tests typed text and the text it would produce, TextBox_Paste tests every
 * pasted character and the pasted result, and OnTextChanged tests the whole text. OnPreviewKeyDown
 * records the caret and text before each change, and rejected changes are swallowed and rolled
 * back to that snapshot. Because single characters and full text meet the same pattern, "^[0-9]+$"
 * passes both, while a pattern that demands a minimum length rejects every single typed character.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace WELRITO.ParamControls
{
    public class RegexInputTextBox : TextBox
    {
        public static readonly DependencyProperty RegexStringProperty =
            DependencyProperty.Register("RegexString",
            typeof (string),
            typeof (RegexInputTextBox),
            new PropertyMetadata(null)
            );

        public static readonly DependencyProperty CanChangeInputMethodProperty =
            DependencyProperty.Register("CanChangeInputMethod",
            typeof (bool),
            typeof (RegexInputTextBox),
            new PropertyMetadata(false));

     
        private int _index;

        public RegexInputTextBox()
        {
            DataObject.AddPastingHandler(this, TextBox_Paste);

            Loaded += OnLoaded;

            // CanChangeInputMethod is read only in OnLoaded, so a true value must be set before
            // loading to keep the IME enabled.
            CanChangeInputMethod = false;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
           
            // An empty pattern matches any text, so a RegexString that was never set accepts
            // everything.
            if (RegexString == null)
            {
                RegexString = string.Empty;
            }

            if (!CanChangeInputMethod)
            {
                InputMethod.SetIsInputMethodEnabled(this, false);
            }
        }

        public string RegexString
        {
            get { return (string) GetValue(RegexStringProperty); }
            set { SetValue(RegexStringProperty, value); }
        }

        public bool CanChangeInputMethod
        {
            get { return (bool) GetValue(CanChangeInputMethodProperty); }
            set { SetValue(CanChangeInputMethodProperty, value); }
        }
      

        private string _everString = string.Empty;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            _index = CaretIndex;
            _everString = Text;

            base.OnPreviewKeyDown(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Empty text is always accepted, so the box can be cleared even when the pattern
            // requires characters.
            var regex = new Regex(RegexString ?? string.Empty);
            if (string.IsNullOrEmpty(Text))
            {
                base.OnTextChanged(e);
                return;
            }
            // Catches changes that skipped the preview checks, such as deletions or text set from
            // code, by rolling back to the key-down text and caret.
            if (!regex.IsMatch(Text))
            {
                RemoveInput(e);
                Text = _everString;
                CaretIndex = _index;
                return;
            }
            base.OnTextChanged(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            var regex = new Regex(RegexString);
            if (!regex.IsMatch(e.Text))
            {
                RemoveInput(e);
                Text = _everString;
                CaretIndex = _index;
                return;
            }

            // Candidate text: the selection is removed and the input is inserted at the key-down
            // caret, then the result is tested as a whole.
            var newText = _everString;
            newText = newText.Remove(SelectionStart, SelectedText.Length);
            newText = newText.Insert(_index, e.Text);
            if (!regex.IsMatch(newText))
            {
                RemoveInput(e);
                return;
            }
            base.OnPreviewTextInput(e);
        }

        private void TextBox_Paste(object sender,
                                   DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof (string)))
            {
                string pastedText = e.DataObject.GetData(typeof (string)).ToString();
                char[] chars = pastedText.ToCharArray();

                var regex = new Regex(RegexString);
                bool isCanPaste = true;
                // Each character must match the pattern on its own before the combined text at the
                // selection is checked.
                foreach (var c in chars)
                {
                    if (!regex.IsMatch(c.ToString()))
                    {
                        isCanPaste = false;
                        break;
                    }
                }
                var newText = Text;
                newText = newText.Remove(SelectionStart, SelectedText.Length);
                newText = newText.Insert(SelectionStart, pastedText);
                if (isCanPaste && !regex.IsMatch(newText))
                {
                    isCanPaste = false;
                }
                if (!isCanPaste)
                {
                    e.CancelCommand();
                }
            }
        }

        private void SetCurrentToolTip(string content)
        {
            if (ToolTip == null)
            {
                ToolTip = new ToolTip();
            }
            var toolTip = ToolTip as ToolTip;
            if (toolTip != null)
            {
                SetToolTip(toolTip, content);
            }
        }

        /// <summary>
        /// Shows the tooltip below the box, then a background thread waits two seconds and closes
        /// it through the Dispatcher, because UI objects may be touched only on their own thread.
        /// IsBackground keeps that thread from holding the process open.
        /// </summary>
        private void SetToolTip(ToolTip toolTip, string content)
        {
            toolTip.Content = content;
            toolTip.IsOpen = true;
            toolTip.PlacementTarget = this;
            toolTip.Placement = PlacementMode.Bottom;

            var thread = new Thread(CloseTooltip);
            thread.IsBackground = true;
            ToolTip = toolTip;
            thread.Start();
        }

        private void CloseTooltip(object obj)
        {
            try
            {
                Thread.Sleep(2000);
                Dispatcher.Invoke(new Action(() =>
                {
                    var tt = ToolTip as ToolTip;
                    if (tt != null)
                    {
                        tt.IsOpen = false;
                        ToolTip = null;
                    }
                }));
            }
            catch {} 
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
    }
}
