/*
 * A ComboBox that validates its current text against the ParamBase held in Tag and reports the
 * outcome both in IsError and in that ParamBase's UIValidateResult. The text lives in SelectText,
 * set either from the selected item or from the editable text box when that box gains focus. Each
 * change of SelectText runs a chain of checks: the regular expression, then length or numeric
 * range, then the ParamBase's own CheckUiValue. A check runs only if the earlier ones left IsError
 * false, and the value reaches the ParamBase only when every check passes. Without a ParamBase in
 * Tag, no validation happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using System.Windows.Input;
using DotNet.Language;
using System.Text.RegularExpressions;
using WELRITO.Data.DialService;

namespace WELRITO.ParamControls
{
    public class OneTouchCallIdCombobox : ComboBox
    {
        private TextBox _PART_EditableTextBox;

        private System.Windows.Controls.Primitives.Popup _PART_Popup;

        private enum ValueType
        {
            Key,
            Value,
        }

        public delegate void SelectTextChangedEvent(object sender, UserTextChangedEventArgs e);
        public event SelectTextChangedEvent OnSelectTextChanged;

        public string SelectText
        {
            get { return (string)GetValue(SelectTextProperty); }
            set { SetValue(SelectTextProperty, value); }
        }
        /// <summary>
        /// The change callback calls ToString on both the old and the new value, so SelectText must
        /// not be set to null. As with any dependency property, setting the same text again does
        /// not trigger a new validation.
        /// </summary>
        public static readonly DependencyProperty SelectTextProperty =
            DependencyProperty.Register("SelectText", typeof(string), typeof(OneTouchCallIdCombobox),
            new PropertyMetadata(string.Empty, SelectTextPropertyChanged));

        public string PatternString
        {
            get { return (string)GetValue(PatternStringProperty); }
            set { SetValue(PatternStringProperty, value); }
        }





        public static readonly DependencyProperty PatternStringProperty =
            DependencyProperty.Register("PatternString", typeof(string), typeof(OneTouchCallIdCombobox), new PropertyMetadata(null));

       
        /// <summary>
        /// The defaults span the whole long range, so unless the range is narrowed the range check
        /// fails only for text that does not parse as a long.
        /// </summary>
        public long MinNumber
        {
            get { return (long)GetValue(MinNumberProperty); }
            set { SetValue(MinNumberProperty, value); }
        }
       
        public long MaxNumber
        {
            get { return (long)GetValue(MaxNumberProperty); }
            set { SetValue(MaxNumberProperty, value); }
        }
        public static readonly DependencyProperty MinNumberProperty =
            DependencyProperty.Register("MinNumber", typeof(long), typeof(OneTouchCallIdCombobox), new PropertyMetadata(long.MinValue));

        public static readonly DependencyProperty MaxNumberProperty =
            DependencyProperty.Register("MaxNumber", typeof(long), typeof(OneTouchCallIdCombobox), new PropertyMetadata(long.MaxValue));






        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }

        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.Register("IsError", typeof(bool),
                                        typeof(OneTouchCallIdCombobox),
                                        new PropertyMetadata(false));




        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();


            // Detaches the focus handlers from the text box of a previously applied template
            // before taking the new one.
            if (_PART_EditableTextBox != null)
            {
                _PART_EditableTextBox.RemoveHandler(LostFocusEvent, new RoutedEventHandler(this._PART_EditableTextBox_LoseFocusChanged));
                _PART_EditableTextBox.RemoveHandler(GotFocusEvent, new RoutedEventHandler(this._PART_EditableTextBox_GotFocusChanged));
            }
            _PART_EditableTextBox = this.GetTemplateChild("PART_EditableTextBox") as TextBox;
            if (_PART_EditableTextBox != null)
            {
                this._PART_EditableTextBox.AddHandler(GotFocusEvent, new RoutedEventHandler(this._PART_EditableTextBox_GotFocusChanged));
                this._PART_EditableTextBox.AddHandler(LostFocusEvent, new RoutedEventHandler(this._PART_EditableTextBox_LoseFocusChanged));
            }



            if (_PART_Popup == null)
            {
                _PART_Popup = this.GetTemplateChild("PART_Popup") as System.Windows.Controls.Primitives.Popup;
            }
            this.SelectionChanged -= OneTouchCallIdCombobox_SelectionChanged;
            this.SelectionChanged += OneTouchCallIdCombobox_SelectionChanged;
        }

        private void OneTouchCallIdCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives a null SelectedValue and leaves SelectText, and so the
            // validation state, as it was.
            if (this.SelectedValue == null)
                return;
            this.SelectText = this.SelectedValue.ToString();
        }

        private void _PART_EditableTextBox_GotFocusChanged(object sender, RoutedEventArgs e)
        {
            // Entering the editable box copies its text into SelectText, which validates it again.
            // The event is raised even when the text is unchanged.
            if (this._PART_EditableTextBox.IsFocused == true)
            {
                string tempOldValue = this.SelectText;
                this.SelectText = this._PART_EditableTextBox.Text;
                if (OnSelectTextChanged != null)
                {
                    OnSelectTextChanged(this, new UserTextChangedEventArgs() { OldText = tempOldValue, NewText = this.SelectText });
                }
            }
        }

        private void _PART_EditableTextBox_LoseFocusChanged(object sender, RoutedEventArgs e)
        {
        }

        private static void SelectTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            var comboBox = sender as OneTouchCallIdCombobox;
            if (comboBox == null)
                return;
            string oldValue = eventArgs.OldValue.ToString();
            string newValue = eventArgs.NewValue.ToString();

            // Clearing the selection here raises SelectionChanged with a null SelectedValue, which
            // the selection handler ignores, so SelectText is not overwritten in turn.
            if (comboBox.ItemsSource is Dictionary<string, string>)   //还原list值
            {
                comboBox.SelectedIndex = -1;
            }

            comboBox.UIValueChanged(oldValue, newValue);
        }

        private bool CheckUIValue(ParamBase currentPb, string newValue, string oldValue)
        {
            bool isError = false;
            // Only text accepted by CheckUiValue is pushed into the ParamBase; rejected text
            // leaves its UI value as it was. Returns true for an error.
            if (!currentPb.CheckUiValue(newValue))
            {
                isError = true;
            }
            else
            {
                currentPb.SetUIValue(newValue, false);
            }

            return isError;
        }

        private void IsCorrectValue(string newValue)
        {
            try
            {
                var tag = this.Tag as ParamBase;
                // For DataUnitType values other than 2, 3 and 7 the text is checked by length;
                // with Len 8, for example, a nine-character entry is an error. For those three
                // values the text must parse as a long between MinNumber and MaxNumber.
                if (tag.DataUnitType != 3 && tag.DataUnitType != 7 && tag.DataUnitType != 2)
                {
                    if (newValue.Length > tag.Len)//tag.Len 获得一个字符串合法的长度
                    {
                        this.IsError = true;
                    }
                    else
                    {
                        this.IsError = false;
                    }
                }
                else if (this.MinNumber > long.Parse(newValue) || this.MaxNumber < long.Parse(newValue))
                {
                    this.IsError = true;
                }

            }
            catch
            {
                // A parse failure, such as "12a" or a number too large for long, lands here and
                // counts as an error.
                this.IsError = true;
            }
        }

        private void IsMatchPatternString(string newValue)
        {
            if (string.IsNullOrWhiteSpace(this.PatternString))
            {
                IsError = false;
            }
            else
            {
                Regex reg = new Regex(this.PatternString);
                // Counts only matches equal to the whole input, so the pattern must cover the full
                // text. With "[0-9]+", "123" yields one match equal to the input and passes.
                // "12a3" yields "12" and "3", neither equal to the input, and fails.
                int matchCount = reg.Matches(newValue).Cast<Match>().Count(p => p.Value.Equals(newValue));
               
                if (matchCount == 1)
                {
                    IsError = false;
                }
                else
                {
                    IsError = true;
                }
            }


        }

        private void UIValueChanged(string oldValue, string newValue)
        {

            // Without a ParamBase, IsError and the validation result are left untouched.
            ParamBase currentPb = Tag as ParamBase;

            if (currentPb == null)
            {
                return;
            }

            IsMatchPatternString(newValue);
            
            if (!IsError)
            {
                // For Imsi and VbsGid dial IDs the length and range check is skipped, so only the
                // pattern and CheckUiValue apply.
                if (currentPb.DialIdType != DialIdType.Imsi && currentPb.DialIdType != DialIdType.VbsGid)
                {
                    IsCorrectValue(newValue);
                }
            }

            if (!IsError)
            {
                bool result = CheckUIValue(currentPb, newValue, oldValue);
                this.IsError = result;
            }
            // Runs on every path past the Tag check, so UIValidateResult matches the final
            // IsError.
            UpdateCheckResult();

        }

        private void UpdateCheckResult()
        {
            ParamBase currentPb = Tag as ParamBase;

            if (currentPb == null)
            {
                return;
            }

            // Any failure, whichever check raised it, is reported as OtherError.
            if (IsError)
            {
                currentPb.UIValidateResult.ErrorType = ErrorTypeEnum.OtherError;
            }
            else
            {
                currentPb.UIValidateResult.ErrorType = ErrorTypeEnum.Normal;
            }
        }
    }
}
