/*
 * A Selector-based drop-down whose generated containers are MutyComboboxItem objects holding a
 * reference back to the list. Selection runs both ways: a SelectedIndex change is pushed to the
 * containers' IsSelected, and an item's IsSelected change writes SelectedIndex back.
 * IsDropDownOpen is toggled by clicking text that isn't inside an item. It is closed by choosing
 * an item, clicking elsewhere in the window, or wheeling a parent ScrollViewer. OnApplyTemplate
 * wires these handlers as remove-then-add pairs, so applying the template again keeps one
 * subscription each.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.Windows.Input;

namespace WELRITO.Controls
{
    [TemplatePart(Name = "Part_Drop", Type = typeof(ToggleButton))]
    public class MutyComboBox : Selector
    {
        public static readonly DependencyProperty IsDropDownOpenProperty = null;

        /// <summary>
        /// Raised from OnPreviewLostKeyboardFocus only when focus moves to another element while
        /// the mouse is not over this control.
        /// </summary>
        public event RoutedEventHandler MutyComboBoxLostFocus;

        public MutyComboBox()
        { }

        static MutyComboBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MutyComboBox),
                new FrameworkPropertyMetadata(typeof(MutyComboBox)));

            Selector.SelectedItemProperty.OverrideMetadata(
               typeof(MutyComboBox),
               new FrameworkPropertyMetadata(null, OnSelectedItemPropertyChanged));

            IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(MutyComboBox),
                 new FrameworkPropertyMetadata(false));
        }

        private static void OnSelectedItemPropertyChanged(
    DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MutyComboBox MutyTabControl = sender as MutyComboBox;
            if (MutyTabControl == null)
                return;
            MutyComboboxItem newItem =
                e.NewValue as MutyComboboxItem;
            if (newItem == null)
                return;
        }

        /// <summary>
        /// Each generated container gets this control as its parent, which lets the item write
        /// SelectedIndex and close the drop-down when clicked.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            MutyComboboxItem item = new MutyComboboxItem();
            item.ParentMutyCombobox = this;
            return item;
        }


        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            UpdateSelectionSataus();
        }

        /// <summary>
        /// 通过索引号更新tabcontrol的状态
        /// </summary>
        protected void UpdateSelectionSataus()
        {
            // Before Loaded the containers may not exist yet; ItemContainerGenerator_StatusChanged
            // calls this method again once they are generated.
            if (!this.IsLoaded)
                return;
            // Only the container at SelectedIndex ends up selected, and each write re-enters
            // IsSelectedPropertyChanged without moving the index. Example: with SelectedIndex 2 of
            // four distinct items, items 0, 1 and 3 are cleared while 2 is current, and item 2
            // writes 2 back.
            for (int i = 0; i < Items.Count; i++)
            {
                MutyComboboxItem tabItem = GetTabItem(i);
                if (i == this.SelectedIndex)
                {
                    if (tabItem != null)
                        tabItem.IsSelected = true;
                }
                else
                {
                    if (tabItem != null)
                        tabItem.IsSelected = false;
                }
            }
            this.Focus();
        }

        /// <summary>
        /// An IList source is indexed directly, so the index must be in range there. Any other
        /// source, or Items when ItemsSource is null, is walked up to the index. Null comes back
        /// past the end or when the item has no generated container yet.
        /// </summary>
        internal MutyComboboxItem GetTabItem(int index)
        {
            IList list = ItemsSource as IList;
            if (list != null)
                return this.ItemContainerGenerator.ContainerFromItem(list[index]) as MutyComboboxItem;
            else
            {
                int i = 0;
                IEnumerator enumerator = (ItemsSource ?? Items).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (i == index)
                        return this.ItemContainerGenerator.ContainerFromItem(enumerator.Current) as MutyComboboxItem;
                    i++;
                }
                return null;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            int count = Items.Count;
            switch (e.Key)
            {
                case Key.Down:
                    {
                        // With no selection (-1) and three items, Down selects item 0 because -1 <
                        // 2; at the last item nothing happens. The change goes through the item's
                        // IsSelected, whose callback sets SelectedIndex.
                        if (SelectedIndex < count - 1)
                        {
                            MutyComboboxItem item = GetTabItem(this.SelectedIndex + 1);
                            if (item != null)
                                item.IsSelected = true;
                        }
                        break;
                    }

                case Key.Up:
                    {
                        // Up only moves from index 1 or above, so with no selection it does
                        // nothing.
                        if (SelectedIndex > 0)
                        {
                            MutyComboboxItem item = GetTabItem(this.SelectedIndex - 1);
                            if (item != null)
                                item.IsSelected = true;
                        }
                        break;
                    }
            }
            base.OnPreviewKeyDown(e);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            InitControl();
        }


        ScrollViewer parentScrollViewer = null;
        private void InitControl()
        {
            // Preview handlers on the window run before any inner element can handle the click.
            // Removing first keeps one subscription, since delegates to the same method on the
            // same instance compare equal.
            Window w = Window.GetWindow(this);
            if (w != null)
            {
                w.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(W_MouseDown));
                w.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(W_MouseDown));
            }

            // Containers are generated after this point, so each generator status change reapplies
            // the selection to them.
            this.ItemContainerGenerator.StatusChanged -= new EventHandler(ItemContainerGenerator_StatusChanged);
            this.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);

            this.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(MutyComboBox_PreviewMouseDown));
            this.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(MutyComboBox_PreviewMouseDown));

            // The old ScrollViewer is detached before searching again, so the control doesn't keep
            // reacting to wheels on a former parent.
            if (parentScrollViewer != null)
            {
                this.parentScrollViewer.PreviewMouseWheel -=new MouseWheelEventHandler( ParentScrollViewer_PreviewMouseWheel);
            }
            this.parentScrollViewer = Helpers.DependencyObjectHelper.FindParentControl<ScrollViewer>(this);
            if (this.parentScrollViewer != null)
            {
                this.parentScrollViewer.PreviewMouseWheel += new MouseWheelEventHandler(ParentScrollViewer_PreviewMouseWheel);
            }

            this.Unloaded -= new RoutedEventHandler(MutyComboBox_Unloaded);
            this.Unloaded += new RoutedEventHandler(MutyComboBox_Unloaded);
        }

        void MutyComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 当鼠标对自己的内容添加鼠标按下处理事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MutyComboBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles only for a left press over the control whose original source is exactly a
            // TextBlock, not a subclass, and lies outside any MutyComboboxItem. Clicks on items
            // are handled by MutyComboboxItem instead.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (this.IsMouseOver)
                {
                    if (e.OriginalSource.GetType() == typeof(TextBlock))
                    {
                        FrameworkElement tb = e.OriginalSource as FrameworkElement;
                        if (tb != null)
                        {
                            MutyComboboxItem item = Helpers.DependencyObjectHelper.FindParentControl<MutyComboboxItem>(tb);
                            if (item == null)
                                this.IsDropDownOpen = !this.IsDropDownOpen;
                        }
                    }
                }
            }
        }

        void ParentScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.IsDropDownOpen)
                this.IsDropDownOpen = false;
        }

        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            this.UpdateSelectionSataus();
        }

        private void W_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The window sees every click, including ones on this control, so IsMouseOver keeps
            // the drop-down open when the click lands here.
            if (!this.IsMouseOver)
                IsDropDownOpen = false;
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }


        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // With the mouse over the control, or focus moving to the control itself, this returns
            // without raising MutyComboBoxLostFocus or running the base handling.
            if (this.IsMouseOver ||( e.NewFocus!=null && e.NewFocus.Equals(this)))
                return;
            if (MutyComboBoxLostFocus != null)
                MutyComboBoxLostFocus(this, e);
            base.OnPreviewLostKeyboardFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // The same rule applies to LostFocus: a loss starting on the control itself, or
            // happening under the mouse, skips the base handling.
            if (e.OriginalSource == this || this.IsMouseOver)
                return;
            base.OnLostFocus(e);
        }
    }

    /// <summary>
    /// Container for one entry; its IsSelected and the parent's SelectedIndex keep each other in
    /// step through IsSelectedPropertyChanged.
    /// </summary>
    public class MutyComboboxItem : ContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = null;

        public MutyComboboxItem()
        {
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        static MutyComboboxItem()
        {
            IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(MutyComboboxItem),
                new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsSelectedPropertyChanged)));

        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // While the parent's drop-down is closed, clicks leave the selection alone; otherwise
            // the item selects itself and closes the drop-down. With no parent the item still
            // marks itself selected.
            if (this.ParentMutyCombobox != null && !this.ParentMutyCombobox.IsDropDownOpen)
                return;
            IsSelected = true;
            if (this.ParentMutyCombobox != null)
                this.ParentMutyCombobox.IsDropDownOpen = false;
        }

        private static void IsSelectedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MutyComboboxItem item = (MutyComboboxItem)sender;
            if (item == null)
                return;
            MutyComboBox cb = item.ParentMutyCombobox;
            if (cb == null)
                return;
            // The position is found by looking up Content, which for generated containers is the
            // data item, in the parent's Items. Example: with Items a, b, c and SelectedIndex 1,
            // selecting c sets 2 and clearing b sets -1. Clearing an item that is not current
            // leaves SelectedIndex alone.
            int i = cb.Items.IndexOf(item.Content);
            if (i > -1 && item.IsSelected)
                cb.SelectedIndex = i;
            else if(i ==cb.SelectedIndex && !item.IsSelected)
                cb.SelectedIndex = -1;
        }

        /// <summary>
        /// Set by GetContainerForItemOverride; it stays null for items created any other way, and
        /// then the parent updates are skipped.
        /// </summary>
        private MutyComboBox _parent = null;
        public MutyComboBox ParentMutyCombobox
        {
            get { return _parent; }
            set { _parent = value; }
        }
    }
}
