/*
 * Turns a tab header into one whose title can be renamed in place and which shows a delete control
 * on hover or selection. Two private flags hold the header's mode: EditVisible for renaming and
 * DeleteVisible for the delete control. OnApplyTemplate finds the content button and text box
 * parts and hooks them. A quick second click on the button, or Enter, opens editing when AllowEdit
 * is true, and focus leaving the text box, or a second Enter, closes it again. Mouse enter, mouse
 * leave and deselection then adjust the delete flag, which is kept off while editing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.Controls
{
    /// <summary>
    /// 自定义TabItem
    /// </summary>
    public class DGCTabItem : TabItem
    {
        #region variables

        /// <summary>
        /// Template part found by name in OnApplyTemplate; null when the template has no such part.
        /// </summary>
        TextBox _contentTextBox;

        Button _contentButton;

        /// <summary>
        /// Time of the previous left-button release on the content button. Starting at MinValue
        /// makes the first interval huge, so the first click is never taken as a double click.
        /// </summary>
        DateTime _lastClickTime = DateTime.MinValue;
        #endregion

        #region dependency properties

        /// <summary>
        /// True while the header is being renamed. Its registered name is "EditVisible" although
        /// the field is IsHeaderEditProperty, so anything referring to it by name must use
        /// "EditVisible".
        /// </summary>
        private bool EditVisible
        {
            get => (bool)GetValue(IsHeaderEditProperty);
            set => SetValue(IsHeaderEditProperty, value);
        }
        private static readonly DependencyProperty IsHeaderEditProperty =
            DependencyProperty.Register("EditVisible",
                typeof(bool),
                typeof(DGCTabItem),
                new PropertyMetadata(false));

        /// <summary>
        /// True while the delete control should show. Mouse enter sets it, mouse leave clears it
        /// unless the tab is selected, and starting an edit or unselecting the tab also clears it.
        /// </summary>
        private bool DeleteVisible
        {
            get => (bool)GetValue(IsCloseBtnVisibleProperty);
            set => SetValue(IsCloseBtnVisibleProperty, value);
        }
        private static readonly DependencyProperty IsCloseBtnVisibleProperty =
            DependencyProperty.Register(
                "DeleteVisible",
                typeof(bool),
                typeof(DGCTabItem),
                new UIPropertyMetadata(false));

        public bool AllowDelete
        {
            get => (bool)GetValue(AllowDeleteProperty);
            set => SetValue(AllowDeleteProperty, value);
        }
        public static readonly DependencyProperty AllowDeleteProperty =
            DependencyProperty.Register(
                "AllowDelete",
                typeof(bool),
                typeof(DGCTabItem),
                new UIPropertyMetadata(true));

        /// <summary>
        /// Gates both ways into rename mode, the quick double click and the Enter key; defaults to
        /// true.
        /// </summary>
        public bool AllowEdit
        {
            get => (bool)GetValue(AllowEditProperty);
            set => SetValue(AllowEditProperty, value);
        }
        public static readonly DependencyProperty AllowEditProperty =
            DependencyProperty.Register(
                "AllowEdit",
                typeof(bool),
                typeof(DGCTabItem),
                new UIPropertyMetadata(true));

        /// <summary>
        /// No metadata is given, so the default value is 0.
        /// </summary>
        public int MaxNameLength
        {
            get => (int)GetValue(MaxNameLengthProperty);
            set => SetValue(MaxNameLengthProperty, value);
        }
        public static readonly DependencyProperty MaxNameLengthProperty =
            DependencyProperty.Register("MaxNameLength",
                typeof(int),
                typeof(DGCTabItem));

        public ICommand DeleteTabItemCommand
        {
            get => (ICommand)GetValue(DeleteTabItemCommandProperty);
            set => SetValue(DeleteTabItemCommandProperty, value);
        }

        public static readonly DependencyProperty
            DeleteTabItemCommandProperty =
                DependencyProperty.Register(
                    "DeleteTabItemCommand"
                    , typeof(ICommand)
                    , typeof(DGCTabItem));

        public object DeleteTabItemCommandParameter
        {
            get => GetValue(DeleteTabItemCommandParameterProperty);
            set => SetValue(DeleteTabItemCommandParameterProperty, value);
        }

        public static readonly DependencyProperty
            DeleteTabItemCommandParameterProperty =
                DependencyProperty.Register(
                    "DeleteTabItemCommandParameter"
                    , typeof(object)
                    , typeof(DGCTabItem));
        #endregion
        #region overrides


        /// <summary>
        /// Detaches the handlers from the previous parts before looking the parts up again. This
        /// way a reapplied template leaves no subscriptions on old elements and never hooks the new
        /// ones twice. FindName returns null for a missing part and the hookup is then skipped, but
        /// a part of another type makes the cast throw.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ControlTemplate template = Template;
            if (_contentButton != null)
                _contentButton.PreviewMouseLeftButtonUp -= _contentButton_PreviewMouseLeftButtonUp;
            if (_contentTextBox != null)
                _contentTextBox.PreviewLostKeyboardFocus -= _contentTextBox_PreviewLostKeyboardFocus;
            _contentTextBox = (TextBox)template.FindName("PART_ContentTextBox", this);

            _contentButton = (Button)template.FindName("PART_ContentButton", this);
            if (_contentButton != null)
                _contentButton.PreviewMouseLeftButtonUp += _contentButton_PreviewMouseLeftButtonUp;
            if (_contentTextBox != null)
                _contentTextBox.PreviewLostKeyboardFocus += _contentTextBox_PreviewLostKeyboardFocus;
        }

        /// <summary>
        /// Leaving selection ends any rename and hides the delete control, so only a selected or
        /// hovered tab shows it.
        /// </summary>
        protected override void OnUnselected(RoutedEventArgs e)
        {
            base.OnUnselected(e);

            EditVisible = false;
            DeleteVisible = false;
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // While renaming, hovering does not bring the delete control back.
            if (!EditVisible) DeleteVisible = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            // The selected tab keeps its delete control after the pointer leaves; other tabs hide
            // it.
            if (!IsSelected) DeleteVisible = false;
        }

        /// <summary>
        /// Enter toggles rename mode. The first press opens the text box with all its text
        /// selected, and the second closes it and restores the delete control. Nothing happens when
        /// AllowEdit is false. The event is not marked handled, so Enter still travels on.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.Enter)
            {
                //允许编辑显示的文字
                if (AllowEdit)
                {
                    if (!EditVisible)
                    {
                        EditVisible = true;
                        DeleteVisible = false;
                        _contentTextBox.Focus();
                        _contentTextBox.SelectAll();
                    }
                    else
                    {
                        EditVisible = false;
                        DeleteVisible = true;
                    }
                }
            }
        }

        #endregion

        #region event handlers


        /// <summary>
        /// Detects a double click from release times. Two releases less than 200 ms apart open
        /// rename mode, and any other release just selects the tab. For releases at 0 ms and 150
        /// ms, the first measures from MinValue and selects the tab, and the second sees 150 &lt;
        /// 200 and starts editing. A third release 150 ms later also counts as a double click, but
        /// editing is already on, so nothing changes.
        /// </summary>
        private void _contentButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //如果双击
            DateTime clickTime = DateTime.Now;
            double intervalTime = clickTime.Subtract(_lastClickTime).TotalMilliseconds;
            if (intervalTime < 200)
            {
                //对标题进行编辑操作
                if (AllowEdit)
                {
                    if (!EditVisible)
                    {
                        EditVisible = true;
                        DeleteVisible = false;
                        _contentTextBox.Focus();
                        _contentTextBox.SelectAll();
                    }
                }
            }
            else
            {
                if (!IsSelected) IsSelected = true;
            }

            // Stored on every release, double click or not, so the next interval is always
            // measured from the latest release.
            _lastClickTime = clickTime;
        }
        /// <summary>
        /// Selects the tab if it is not selected yet; it does not change either flag.
        /// </summary>
        private void _deleteButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsSelected) IsSelected = true;
        }

        /// <summary>
        /// Any loss of keyboard focus, by clicking elsewhere or tabbing away, ends the rename and
        /// shows the delete control again.
        /// </summary>
        private void _contentTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            EditVisible = false;
            DeleteVisible = true;
        }

        #endregion

    }
}
