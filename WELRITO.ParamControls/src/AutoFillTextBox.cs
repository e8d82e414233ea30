/*
 * A ComboBox whose editable part is an IntegerUpDownEx and whose current text is kept in the
 * SelectText dependency property. SelectText is fed from two sides. Picking an item copies
 * SelectedValue into it. The editable part pushes its own value when it reports a UI text change
 * and when focus handling finds it unfocused. Only the editable-part paths raise
 * OnSelectTextChanged with the old and new text; a selection change updates SelectText silently.
 * All handlers are hooked in OnApplyTemplate, so nothing is kept in step before the template has
 * been applied.
 */
using WELRITO.Controls;
using WELRITO.Controls.Helpers;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace WELRITO.ParamControls
{
    public class AutoFillTextBox : ComboBox
    {
        /// <summary>
        /// Editable part taken from the template, kept in a field so its handlers can be detached
        /// when the template is applied again.
        /// </summary>
        IntegerUpDownEx _PART_EditableTextBox;
		System.Windows.Controls.Primitives.Popup _PART_Popup;
        public static readonly DependencyProperty MinNumberProperty =
            DependencyProperty.Register("MinNumber", typeof(int), typeof(AutoFillTextBox),
            new PropertyMetadata(int.MinValue));

        public static readonly DependencyProperty MaxNumberProperty =
            DependencyProperty.Register("MaxNumber", typeof(int), typeof(AutoFillTextBox),
            new PropertyMetadata(int.MaxValue));

        public static readonly DependencyProperty SelectTextProperty =
            DependencyProperty.Register("SelectText", typeof(string), typeof(AutoFillTextBox),
            new PropertyMetadata(""));

        public static readonly DependencyProperty DiaTypeProperty =
            DependencyProperty.Register("DiaType", typeof(int), typeof(AutoFillTextBox),
            new PropertyMetadata(0));
        public delegate void SelectTextChangedEvent(object sender, UserTextChangedEventArgs e);
        public event SelectTextChangedEvent OnSelectTextChanged;
        /// <summary>
        /// Points the default style key at this type, so the theme style for AutoFillTextBox, not
        /// the plain ComboBox style, supplies the template that OnApplyTemplate searches.
        /// </summary>
        static AutoFillTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata
                (typeof(AutoFillTextBox), new FrameworkPropertyMetadata(typeof(AutoFillTextBox)));
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();


            // The template can be applied more than once, so handlers come off the previous
            // editable part before the new one is looked up; otherwise a replaced part could keep
            // writing into SelectText.
            if (_PART_EditableTextBox != null)
            {
                _PART_EditableTextBox.RemoveHandler(GotKeyboardFocusEvent, new RoutedEventHandler(_PART_EditableTextBox_FocusChanged));
                _PART_EditableTextBox.RemoveHandler(GotFocusEvent, new RoutedEventHandler(_PART_EditableTextBox_FocusChanged));
                _PART_EditableTextBox.OnUITextChanged -= _PART_EditableTextBox_TextChanged;
            }
            // If the template has no IntegerUpDownEx named PART_EditableTextBox, the field becomes
            // null and no text or focus handlers are attached.
            _PART_EditableTextBox = this.GetTemplateChild("PART_EditableTextBox") as IntegerUpDownEx ;
            if (_PART_EditableTextBox != null)
            {
                _PART_EditableTextBox.AddHandler(GotFocusEvent, new RoutedEventHandler(_PART_EditableTextBox_FocusChanged));
                _PART_EditableTextBox.AddHandler(LostFocusEvent, new RoutedEventHandler(_PART_EditableTextBox_FocusChanged));
                _PART_EditableTextBox.OnUITextChanged += _PART_EditableTextBox_TextChanged;
            }

			if (_PART_Popup == null)
			{
                _PART_Popup = DependencyObjectHelper.FindControl<Popup>(this, "PART_Popup");
			}

            // Removing before adding keeps exactly one SelectionChanged subscription however many
            // times the template is applied.
            this.SelectionChanged -= AutoFillTextBox_SelectionChanged;
            this.SelectionChanged += AutoFillTextBox_SelectionChanged;
        }

        private void AutoFillTextBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection leaves SelectedValue null; SelectText then keeps its last text
            // instead of being blanked.
            if (this.SelectedValue != null)
            {
                this.SelectText = this.SelectedValue.ToString();
            }
        }


        /// <summary>
        /// Registered for both GotFocus and LostFocus, but acts only while the editable part itself
        /// reports IsFocused false, which is its state after LostFocus. It then commits the part's
        /// numeric Value as text. The old text is read first so the event carries both values, and
        /// the event is raised even when they are equal.
        /// </summary>
        private void _PART_EditableTextBox_FocusChanged(object sender, RoutedEventArgs e)
        {
            if (_PART_EditableTextBox.IsFocused == false)
            {
                string tempOldValue = this.SelectText;
                this.SelectText = _PART_EditableTextBox.Value.ToString();
                if (OnSelectTextChanged != null)
                {
                    OnSelectTextChanged(this, new UserTextChangedEventArgs() { OldText = tempOldValue, NewText = this.SelectText });
                }
            }
        }
        /// <summary>
        /// OldText comes from the editable part's own event args, not from SelectText, so listeners
        /// see the part's previous text.
        /// </summary>
        private void _PART_EditableTextBox_TextChanged(object sender, UserTextChangedEventArgs e)
        {
            string tempOldValue = e.OldText;
            this.SelectText = e.NewText;
            if (OnSelectTextChanged != null)
            {
                OnSelectTextChanged(this, new UserTextChangedEventArgs() { OldText = tempOldValue, NewText = this.SelectText });
            }
        }

        #region Property

        public int MinNumber
        {
            get { return (int)GetValue(MinNumberProperty); }
            set { SetValue(MinNumberProperty, value); }
        }
        public int MaxNumber
        {
            get { return (int)GetValue(MaxNumberProperty); }
            set { SetValue(MaxNumberProperty, value); }
        }

        public string SelectText
        {
            get { return (string)GetValue(SelectTextProperty); }
            set { SetValue(SelectTextProperty, value); }
        }

        public int DiaType
        {
            get { return (int)GetValue(DiaTypeProperty); }
            set { SetValue(DiaTypeProperty, value); }
        }
        #endregion Property
    }
}
