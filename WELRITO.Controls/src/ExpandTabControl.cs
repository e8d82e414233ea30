/*
 * Implements a tab control that keeps its tabs either directly in Items or in a bound ItemsSource,
 * and lets callers add, close, move and batch-delete tabs through events they can cancel. When the
 * drop-down opens, its content is rebuilt into TabItemSource as one checkable entry per tab.
 * Checked entries drive the move-up, move-down, move-top and remove buttons through the UpVisable,
 * DownVisable and RemoveVisable flags. Tabs are matched to their entries by GetHashCode, and that
 * same key is kept in ExpandTabItemRegistList for the selection-event subscriptions. The tab strip
 * is paged: _showPagerCount is the scroll viewer width divided by 151, and pagerIndex, ShowTabItem
 * and the left/right flags are recomputed whenever the selection or the size changes. The Loaded
 * handlers compute the paging state and hook the parent scroll viewer and the messenger before any
 * of this runs.
 */
using WELRITO.Controls.CustomMessageBoxs;
using WELRITO.Controls.Extentions;
using WELRITO.Controls.Helpers;
using WELRITO.Controls.TabControl;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;


namespace WELRITO.Controls
{
    /// <summary>
    /// Expandable Tabs SelectorTabControl
    /// </summary>
    public class ExpandTabControl : ExpandTabControlBase
    {
        #region 事件定义

        /// <summary>
        /// 添加新的选项前触发
        /// </summary>
        public event EventHandler<CancelEventArgs> TabItemAdding;

        /// <summary>
        /// 添加了新的选项后触发
        /// </summary>
        public event EventHandler<TabItemEventArgs> TabItemAdded;

        /// <summary>
        /// 移除选项前触发
        /// </summary>
        public event EventHandler<TabItemCancelEventArgs> TabItemClosing;

        /// <summary>
        /// 移除选项后触发
        /// </summary>
        public event EventHandler<TabItemEventArgs> TabItemClosed;

        /// <summary>
        /// 添加新选项
        /// </summary>
        public event EventHandler<NewTabItemEventArgs> NewTabItem;

        /// <summary>
        /// 消息提示
        /// </summary>
        public event EventHandler<NewTabItemEventArgs> ShowMessage;

        /// <summary>
        /// 批量移除选项前触发
        /// </summary>
        public event IsSureEventHandler<RemoveTabItemEventArgs> RemoveTabItemsEvent;

        /// <summary>
        /// 标签页编辑完成触发（双击）
        /// </summary>
        public event EventHandler<TabItemEditEventArgs> TabItemEditEvent;

        /// <summary>
        /// 标签页获取焦点触发
        /// </summary>
        public event EventHandler<TabItemSelectEventArgs> TabItemGotFocusEvent;

        /// <summary>
        /// 选项移动触发
        /// </summary>
        public event EventHandler<TabItemMoveEventArgs> TabItemMove;

        /// <summary>
        /// 选项移动前触发
        /// </summary>
        public event EventHandler<CancelEventArgs> TabItemMoving;

        #endregion 事件定义

        #region 属性定义

        /// <summary>
        /// Holds the drop-down entries. UpdatePopUpItemsSource replaces it with a new
        /// ObservableCollection&lt;ExpandTabControlDropDownItem&gt; on each rebuild, and several
        /// methods cast it back to that type.
        /// </summary>
        public IList TabItemSource
        {
            get { return (IList)GetValue(TabItemSourceProperty); }
            set { SetValue(TabItemSourceProperty, value); }
        }

        /// <summary>
        /// Set on Loaded from whether ItemsSource is data-bound, and in OnItemsSourceChanged from
        /// whether a source is non-null. GetItems uses it to choose between ItemsSource and Items.
        /// </summary>
        public bool IsUsingItemsSource
        {
            get { return (bool)GetValue(IsUsingItemsSourceProperty); }
            private set { SetValue(IsUsingItemsSourcePropertyKey, value); }
        }

        /// <summary>
        /// Each rebuilt drop-down entry starts with this value as its IsChecked. Changing the value
        /// runs DropDownItemsCheckAllPropertyChanged.
        /// </summary>
        public bool DropDownItemsCheckAll
        {
            get { return (bool)GetValue(DropDownItemsCheckAllProperty); }
            set { SetValue(DropDownItemsCheckAllProperty, value); }
        }

        public static readonly DependencyProperty TabItemSourceProperty =
            DependencyProperty.Register("TabItemSource", typeof(IList), typeof(ExpandTabControl), new PropertyMetadata(null));

        public static readonly DependencyProperty DropDownItemsCheckAllProperty = DependencyProperty.Register("DropDownItemsCheckAll", typeof(bool), typeof(ExpandTabControl), new PropertyMetadata(false, new PropertyChangedCallback(DropDownItemsCheckAllPropertyChanged)));

        /// <summary>
        /// Last vertical offset seen on the parent scroll viewer. ParentScrollView_ScrollChanged
        /// compares against it so that only vertical movement closes the drop-down.
        /// </summary>
        private double offset;

        /// <summary>
        /// 记录ExpandTabItem是否注册过SelectedChanged事件
        /// </summary>
        List<int> ExpandTabItemRegistList = new List<int>();

        /// <summary>
        /// 标签页个数
        /// </summary>
        int _showPagerCount = 0;

        /// <summary>
        /// 页码索引
        /// </summary>
        int pagerIndex = 0;

        /// <summary>
        /// Tells MoveTabItem2Index whether the moved tab should stay checked in the rebuilt
        /// drop-down list. It does not for MoveTop.
        /// </summary>
        enum MoveType { MoveUp, MoveDown, MoveTop }

        #endregion 属性定义

        /// <summary>
        /// 标签集合是否为固定大小
        /// </summary>
        bool IsFixedSize
        {
            get
            {
                // A source that is not an IList counts as fixed size, so every add and remove
                // path, which all check this property, is blocked for it.
                var items = GetItems();
                return !(items is IList) || (items as IList).IsFixedSize;
            }
        }

        public ExpandTabControl()
        {
            // Refreshes the button visibility, records whether ItemsSource is bound, and turns off
            // add and delete for a fixed-size bound list. It then computes the paging state and
            // finally hooks the parent scroll viewer.
            this.Loaded += delegate
            {
                this.SetAddNewButtonVisibility();
                this.SetTabItemsCloseButtonVisibility();
                IsUsingItemsSource = BindingOperations.IsDataBound(this, ItemsSourceProperty);

                if (IsUsingItemsSource && IsFixedSize)
                    AllowAddNew = AllowDelete = false;

                this.LoadPagerInfo();

                // The scroll hooks are only attached when a parent scroll viewer exists. offset is
                // seeded here so the first ScrollChanged compares against the real starting
                // position.
                if (null != this.ParentScrollView)
                {
                    this.ParentScrollView.PreviewMouseWheel += ParentScrollView_PreviewMouseWheel;
                    this.ParentScrollView.ScrollChanged += ParentScrollView_ScrollChanged;
                    offset = this.ParentScrollView.VerticalOffset;
                }
            };
            // With the limit at uint.MaxValue, the Items.Count check in AddTabItem cannot be
            // reached until a caller lowers it.
            TabItemMaxCount = uint.MaxValue;

            // A second Loaded handler does the messenger registration, and Unloaded undoes it.
            // This keeps registration paired with the control's time in the visual tree.
            this.Loaded += ExpandTabControl_Loaded;
            this.Unloaded += ExpandTabControl_Unloaded;
        }

        private void ParentScrollView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only a change in vertical offset closes the drop-down. A horizontal-only scroll
            // leaves it open, and the stored offset is refreshed either way.
            if (ParentScrollView.VerticalOffset != offset)
            {
                if (this.IsDropDownOpen)
                {
                    this.IsDropDownOpen = false;
                }
            }
            offset = this.ParentScrollView.VerticalOffset;
        }

        private void ParentScrollView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.IsDropDownOpen)
            {
                // Both coordinates are taken relative to the popup and then shifted by its
                // placement rectangle's origin. The check is made against the operate-items viewer
                // width and the popup MaxHeight. Example: placement (10,20), width 200, MaxHeight
                // 300, mouse at (50,100) gives (40,80), which is inside, so the popup stays open.
                // Mouse at (5,100) gives x = -5, so it closes. The comparisons are strict, so a
                // point exactly on an edge also closes it.
                var p = e.GetPosition(this.Part_Popup);
                var rowX = this.Part_Popup.PlacementRectangle.X;
                var rowY = this.Part_Popup.PlacementRectangle.Y;
                var h = this.Part_Popup.MaxHeight;
                var w = this.Part_OperateItemsScrollViewer.ActualWidth;

                var x = p.X - rowX;
                var y = p.Y - rowY;

                if (x > 0 && y > 0 && x < w && y < h)
                {
                }
                else
                {
                    this.IsDropDownOpen = false;
                }
            }
            // The parent's wheel event is passed on to the base class handler after the drop-down
            // check.
            base.OnPreviewMouseWheel(e);
        }

        private void ExpandTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any "WindowNoActivate" message on the default messenger closes the open drop-down
            // while this control is loaded.
            Messenger.Default.Register<object>(this, "WindowNoActivate", WindowNoActivate);
        }

        private void ExpandTabControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<object>(this, "WindowNoActivate", WindowNoActivate);
        }

        /// <summary>
        /// The optional parameter lets this method be registered directly as the messenger's
        /// Action&lt;object&gt; callback.
        /// </summary>
        private void WindowNoActivate(object obj = null)
        {
            if (this.IsDropDownOpen)
                this.IsDropDownOpen = false;
        }

        #region 覆盖方法

        public override void SetRemoveTabsButtonVisibility()
        {
            if (this.Template == null)
                return;

            // The button is looked up through Template.FindName. The method returns silently when
            // there is no template or no such part.
            var rmeoveTabButton = this.Template.FindName("PART_RemoveTabButton", this) as ButtonBase;
            if (rmeoveTabButton == null)
                return;

            // A fixed-size collection hides the remove button whatever AllowRemove says.
            if (IsFixedSize)
                rmeoveTabButton.Visibility = Visibility.Collapsed;
            else
                rmeoveTabButton.Visibility = AllowRemove ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // ExpandTabItem instances are used as their own containers. Any other item gets a new
            // ExpandTabItem from GetContainerForItemOverride.
            return item is ExpandTabItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            var tab = new ExpandTabItem();

            return tab;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Added and removed items are cast to ExpandTabItem. Each tab is subscribed once,
                // keyed by its hash code, so a tab added again does not get a second handler.
                var items = e.NewItems.Cast<ExpandTabItem>().ToList();
                if (items != null)
                {
                    items.ForEach(tab =>
                    {
                        if (!ExpandTabItemRegistList.Contains(tab.GetHashCode()))
                        {
                            tab.ExpandTabItemSelectedEvent += Tab_ExpandTabItemSelectedEvent;
                            ExpandTabItemRegistList.Add(tab.GetHashCode());
                        }
                    });
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var items = e.OldItems.Cast<ExpandTabItem>().ToList();
                if (items != null)
                {
                    items.ForEach(tab =>
                    {
                        if (ExpandTabItemRegistList.Contains(tab.GetHashCode()))
                        {
                            tab.ExpandTabItemSelectedEvent -= Tab_ExpandTabItemSelectedEvent;
                            ExpandTabItemRegistList.Remove(tab.GetHashCode());
                        }
                        // Every removed tab is disposed after its handler is detached, whether or
                        // not it was in the registration list.
                        tab.Dispose();
                    });
                }
            }
            // With SelectNewTabOnCreate, the container of the last added item is selected and
            // focused. In Items mode that container is the tab itself.
            if (e.Action == NotifyCollectionChangedAction.Add && SelectNewTabOnCreate)
            {
                ExpandTabItem tab = this.ItemContainerGenerator.ContainerFromItem(e.NewItems[e.NewItems.Count - 1]) as ExpandTabItem;
                this.SelectedItem = tab;

                if (tab != null)
                    tab.Focus();
            }
        }

        /// <summary>
        /// Re-raises a tab's selected event as TabItemGotFocusEvent, with this control as sender
        /// and new arguments that wrap the same tab.
        /// </summary>
        private void Tab_ExpandTabItemSelectedEvent(object sender, TabItemSelectEventArgs e)
        {
            if (TabItemGotFocusEvent != null)
            {
                var item = e.TabItem;
                var arg = new TabItemSelectEventArgs(item);
                TabItemGotFocusEvent(this, arg);
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            // Unlike the Loaded check, any non-null source counts here, whether it was bound or
            // assigned directly.
            IsUsingItemsSource = newValue != null;

            // A fixed-size source switches off add and delete before the buttons and tab states
            // are refreshed from those flags.
            if (IsFixedSize)
                AllowAddNew = AllowDelete = false;

            this.SetAddNewButtonVisibility();
            this.SetTabItemsCloseButtonVisibility();
            this.SetTabItemsAllowEditState();
        }

        public override void IsOpenDropDownChanged()
        {
            // Each change of the open state toggles the selected content's IsEnabled and rebuilds
            // the drop-down list from the current tabs.
            UpdateSelectedContentEnabled(); ;
            UpdatePopUpItemsSource();
        }

        public override void SetAddNewButtonVisibility()
        {
            if (this.Template == null)
                return;

            // This looks the button up with GetTemplateChild, whereas the remove button uses
            // Template.FindName.
            var newTabButton = (ButtonBase)GetTemplateChild("PART_NewTabButton");
            if (newTabButton == null)
                return;
            if (IsFixedSize)
                newTabButton.Visibility = Visibility.Collapsed;
            else
                newTabButton.Visibility = AllowAddNew ? Visibility.Visible : Visibility.Collapsed;
        }

        public override void SetTabItemsCloseButtonVisibility()
        {
            // IsFixedSize is read once before the loop. Each tab's delete permission then combines
            // it with AllowDelete, and null containers are skipped.
            bool isFixedSize = IsFixedSize;
            var tabsCount = GetTabsCount();

            for (int i = 0; i < tabsCount; i++)
            {
                ExpandTabItem obj = GetTabItem(i);
                if (obj != null)
                    obj.AllowDelete = !isFixedSize && AllowDelete;
            }
        }

        /// <summary>
        /// 设置TabItem编辑状态
        /// </summary>
        public override void SetTabItemsAllowEditState()
        {
            // Copies AllowEdit onto every tab container that exists. Tabs whose containers are not
            // generated are skipped.
            var tabsCount = GetTabsCount();
            for (int i = 0; i < tabsCount; i++)
            {
                ExpandTabItem obj = GetTabItem(i);
                if (obj != null)
                    obj.AllowEdit = AllowEdit;
            }
        }

        /// <summary>
        /// 获取枚举器，该枚举器循环访问集合中的所有标签页。
        /// </summary>
        /// <returns>枚举器，该枚举器循环访问集合中的所有标签页。</returns>
        public IEnumerable InternalChildren() {
            // The sequence is lazy. A data item whose container has not been generated yields null
            // instead of being skipped.
            foreach (object o in GetItems())
            {
                if (o is ExpandTabItem)
                {
                    yield return o;
                }
                else
                {
                    yield return ItemContainerGenerator.ContainerFromItem(o) as ExpandTabItem;
                }
            }
        }

        #endregion 覆盖方法

        /// <summary>
        /// 选中项改变时结束原选项的编辑状态并更新分页信息。
        /// </summary>
        /// <param name="e"> 事件参数。 </param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Only the first removed item leaves edit mode. A multi-item RemovedItems list is not
            // walked.
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                var removedItem = e.RemovedItems[0] as ExpandTabItem;
                if (removedItem != null)
                    removedItem.IsEdit = false;
            }
            // Paging is recomputed first, then the drop-down entries' IsSelected and the content's
            // enabled state are refreshed. Only after that does the base class raise
            // SelectionChanged.
            UpdatePagerInfo();
            UpdatePopUpItemsParams();
            UpdateSelectedContentEnabled();

            base.OnSelectionChanged(e);
        }

        /// <summary>
        /// Toggles IsEdit on the selected tab and then lets EditTabItem decide whether the toggle
        /// finished an edit.
        /// </summary>
        void EditTabItemName()
        {
            if (this.SelectedItem != null)
            {
                ExpandTabItem item = this.SelectedItem as ExpandTabItem;
                item.IsEdit = !item.IsEdit;
                EditTabItem(item);
            }
        }

        private void EditTabItem(ExpandTabItem item)
        {
            if (item == null) return;
            // The event fires only when the toggle has just turned editing off. Example: IsEdit
            // was true, the toggle makes it false, so isedit is true and TabItemEditEvent is
            // raised with IsEditComplete true. Turning editing on raises nothing.
            var isedit = !item.IsEdit;
            if (TabItemEditEvent != null && isedit)
                TabItemEditEvent(this, new TabItemEditEventArgs(item) { IsEditComplete = isedit });
        }

        void RemoveTabItem()
        {
            if (this.SelectedItem != null)
            {
                RemoveTabItem(this.SelectedItem as ExpandTabItem);
            }
        }

        #region DropDownItemsCheckAllProperty

        private static void DropDownItemsCheckAllPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // TabItemSource must already hold an ObservableCollection of drop-down entries when
            // this flag changes, because it is cast without a check.
            var tabCtrl = sender as ExpandTabControl;
            var items = (ObservableCollection<ExpandTabControlDropDownItem>)tabCtrl.TabItemSource;

            // Setting the flag checks every entry. Clearing it unchecks them only if all are
            // currently checked. So when UpdateDropDownItemsCheckAll clears the flag because one
            // entry was unchecked, the remaining checks are kept.
            if (tabCtrl.DropDownItemsCheckAll)
            {
                items.ToList().ForEach(p => p.IsChecked = true);
            }
            else if (!tabCtrl.DropDownItemsCheckAll && items.Where(p => p.IsChecked == false).Count() == 0)
            {
                items.ToList().ForEach(p => p.IsChecked = false);
            }
        }

        #endregion DropDownItemsCheckAllProperty

        #region 页签菜单
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            
            // While the drop-down is closed and the mouse is captured, the wheel scrolls the
            // parent one line: up for a positive Delta, down otherwise. Without capture the method
            // returns before reaching the base handler.
            if (!IsDropDownOpen)
            {
                if (!IsMouseCaptured) return;
                if (e.Delta > 0)
                {
                    this.ParentScrollView.LineUp();
                }
                else
                {
                    this.ParentScrollView.LineDown();
                }
            }
            base.OnPreviewMouseWheel(e);
        }

        public override void UpdateSelectedContentEnabled()
        {
            // The selected content is disabled while the drop-down is open and enabled again when
            // it closes. Content that is not a FrameworkElement is left alone.
            var mc = SelectedContent as FrameworkElement;

            if (IsDropDownOpen && mc != null)
            {
                mc.IsEnabled = false;
            }
            else if (!IsDropDownOpen && mc != null)
            {
                mc.IsEnabled = true;
            }
        }

        public void UpdatePopUpItemsSource(int? hashCode = null)
        {
            // The local collection shadows the property. The list is built fresh on every call and
            // assigned to the property only once it is complete.
            var TabItemSource = new ObservableCollection<ExpandTabControlDropDownItem>();
            TabItemSource.Clear();
            foreach (var o in this.Items)
            {
                // Only entries of Items that are ExpandTabItem instances themselves get a
                // drop-down entry.
                if (o is ExpandTabItem)
                {
                    // Each entry gets this control as Owner and the three move callbacks. The
                    // first tab cannot be moved to the top.
                    var item = new ExpandTabControlDropDownItem(o as ExpandTabItem) { IsChecked = DropDownItemsCheckAll, Owner = this };
                    item.SetMoveUp(MoveItemUp);
                    item.SetMoveDown(MoveItemDown);
                    item.SetMoveTop(MoveTop);
                    if (this.Items.IndexOf(o) == 0)
                        item.CanMoveTopChecked = false;
                    else
                        item.CanMoveTopChecked = true;

                    item.IsSelected = (o as ExpandTabItem).IsSelected;
                    // A non-null hashCode forces the matching tab's entry to checked.
                    // MoveTabItem2Index uses this to keep a moved tab selected in the list after a
                    // rebuild.
                    if (hashCode != null && (o as ExpandTabItem).GetHashCode() == (int)hashCode)
                        item.IsChecked = true;
                    TabItemSource.Add(item);
                }
            }
            this.TabItemSource = TabItemSource;
            var selectedItems = TabItemSource.Where(p => p.IsChecked);
            // Exactly one checked entry shows Up unless it is first and Down unless it is last.
            // Several checked entries show only Remove, and none checked hides all three. Example:
            // four tabs with only index 3 checked show Up and Remove and hide Down.
            if (selectedItems.Count() == 1)
            {
                RemoveVisable = true;
                if (TabItemSource.IndexOf(selectedItems.FirstOrDefault()) == 0)
                    UpVisable = false;
                else
                    UpVisable = true;

                if (TabItemSource.IndexOf(selectedItems.FirstOrDefault()) == TabItemSource.Count() - 1)
                    DownVisable = false;
                else
                    DownVisable = true;
            }
            else if (selectedItems.Count() > 0)
            {
                UpVisable = false;
                DownVisable = false;
                RemoveVisable = true;
            }
            else
            {
                UpVisable = false;
                DownVisable = false;
                RemoveVisable = false;
            }

            // Paging is refreshed after each rebuild because a rebuild usually follows an add,
            // remove or move.
            UpdatePagerInfo();
        }

        internal void UpdatePopUpItemsParams()
        {
            // Does nothing until the drop-down list has been built once. It then copies each tab's
            // IsSelected onto the entry whose ID matches the tab's hash code.
            var items = (ObservableCollection<ExpandTabControlDropDownItem>)TabItemSource;
            if (items == null) return;
            for (int i = 0; i < items.Count; i++)
            {
                var c = this.GetTabItemByhashCode(items[i].ID);
                if (c != null)
                {
                    items[i].IsSelected = c.IsSelected;
                }
            }
        }

        internal override void MoveItemUp(ExpandTabControlDropDownItem item = null)
        {
            // With no entry given, the first checked entry is used. The target is one index lower,
            // and MoveTabItem2Index ignores a target below zero.
            if (item == null) item = (this.TabItemSource as ObservableCollection<ExpandTabControlDropDownItem>).Where(p => p.IsChecked).FirstOrDefault();
            if (item == null) return;
            var tab = this.GetTabItemByhashCode(item.ID);
            MoveTabItem2Index(tab, this.GetTabItemIndex(tab) - 1, MoveType.MoveUp);
        }

        internal override void MoveItemDown(ExpandTabControlDropDownItem item = null)
        {
            // The target is one index higher. In Items mode MoveTabItem2Index appends when that
            // index passes the end.
            if (item == null) item = (this.TabItemSource as ObservableCollection<ExpandTabControlDropDownItem>).Where(p => p.IsChecked).FirstOrDefault();
            if (item == null) return;
            var tab = this.GetTabItemByhashCode(item.ID);
            MoveTabItem2Index(tab, this.GetTabItemIndex(tab) + 1, MoveType.MoveDown);
        }

        void MoveTop(ExpandTabControlDropDownItem item = null)
        {
            // Moves the entry's tab to index 0. The rebuild that follows does not keep it checked.
            if (item == null) item = (this.TabItemSource as ObservableCollection<ExpandTabControlDropDownItem>).Where(p => p.IsChecked).FirstOrDefault();
            if (item == null) return;
            var tab = this.GetTabItemByhashCode(item.ID);
            MoveTabItem2Index(tab, 0, MoveType.MoveTop);
        }

        public void UpdateDropDownItemsCheckAll()
        {
            var items = TabItemSource as ObservableCollection<ExpandTabControlDropDownItem>;

            // Keeps the check-all flag in line with the entries: any unchecked entry clears it,
            // and all checked sets it. An empty list counts as all checked.
            if (items.Where(p => p.IsChecked == false).Count() > 0 && DropDownItemsCheckAll)
                DropDownItemsCheckAll = false;
            else if (items.Where(p => p.IsChecked == false).Count() == 0 && !DropDownItemsCheckAll)
                DropDownItemsCheckAll = true;

            // Applies the same Up, Down and Remove visibility rules as UpdatePopUpItemsSource to
            // the current check state, without rebuilding the list.
            int selectCount = items.Where(p => p.IsChecked).Count();
            if (selectCount == 1)
            {
                if (items.IndexOf(items.Where(p => p.IsChecked).FirstOrDefault()) == 0)
                    UpVisable = false;
                else
                    UpVisable = true;

                if (items.IndexOf(items.Where(p => p.IsChecked).FirstOrDefault()) == items.Count - 1)
                    DownVisable = false;
                else
                    DownVisable = true;
                RemoveVisable = true;
            }
            else if (selectCount > 0)
            {
                UpVisable = false;
                DownVisable = false;
                RemoveVisable = true;
            }
            else
            {
                UpVisable = false;
                DownVisable = false;
                RemoveVisable = false;
            }
        }

        #endregion 页签菜单

        #region KeyDown


        /// <summary>
        /// 失去焦点事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Losing keyboard focus closes the drop-down unless the mouse is still over the
            // control, so clicks inside the control keep it open.
            if (!this.IsMouseOver)
                this.IsDropDownOpen = false;
            base.OnPreviewLostKeyboardFocus(e);
        }

        /// <summary>
        /// 是否存在处于编辑状态的 ExpandTabItem
        /// </summary>
        /// <returns>true 存在 false 不存在</returns>
        private bool HasExpandTabItemInEdit()
        {
            foreach (var item in this.Items)
            {
                // Only items that are ExpandTabItem instances themselves are checked for edit
                // mode.
                if (item is ExpandTabItem && (item as ExpandTabItem).IsEdit)
                    return true;
            }
            return false;
        }

        internal override void OnTabControlKeyDown(KeyEventArgs e)
        {
            // Keys are ignored when the helper reports true for the event source, and also when
            // there are no tabs.
            var obj = DependencyObjectHelper.HasControl(this, e.Source as FrameworkElement);
            if (obj)
                return;
            int count = GetTabsCount();
            if (count == 0)
                return;

            ExpandTabItem tab = null;
            switch (e.Key)
            {
                // Home and End select the first and last tab.
                case Key.Home:
                    {
                        tab = GetTabItem(0);
                        break;
                    }
                case Key.End:
                    {
                        tab = GetTabItem(count - 1);
                        break;
                    }
                case Key.Tab:
                    {
                        // Ctrl+Tab walks forward and Ctrl+Shift+Tab walks backward, wrapping at
                        // both ends and skipping tabs that are hidden or disabled. Example: three
                        // tabs, SelectedIndex 2, forward step: i becomes 3 and wraps to 0.
                        if ((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                        {
                            int i = this.SelectedIndex;
                            int step = (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ? -1 : 1;
                            while (true)
                            {
                                i += step;
                                if (i < 0)
                                    i = count - 1;
                                else if (i > count - 1)
                                    i = 0;

                                FrameworkElement tabItem = GetTabItem(i);
                                if (tabItem != null && tabItem.Visibility == Visibility.Visible && tabItem.IsEnabled)
                                {
                                    tab = GetTabItem(i);
                                    break;
                                }
                            }
                        }
                        break;
                    }
                case Key.Right:
                    // Left and Right move one tab at a time, but only while no tab is being
                    // edited, so the arrows keep working inside an edited name.
                    if (!HasExpandTabItemInEdit() &&
                        this.SelectedIndex + 1 < GetTabsCount())
                    {
                        tab = GetTabItem(this.SelectedIndex + 1);
                    }
                    break;
                case Key.Left:
                    if (!HasExpandTabItemInEdit() &&
                        this.SelectedIndex > 0)
                    {
                        tab = GetTabItem(this.SelectedIndex - 1);
                    }
                    break;
                case Key.Up:
                    {
                        
                        break;
                    }
            }

            // Selection changes only when a key resolved to a tab. Unhandled keys and Up leave it
            // unchanged.
            if (tab != null)
            {
                this.SelectedItem = tab;
            }
        }
        #endregion

        /// <summary>
        /// 当控件尺寸发生变化时
        /// </summary>
        internal override void TabControlSizeChanged()
        {
            // The cast applies to the width before the integer division. Example: width 760.5
            // becomes 760, and 760 / 151 gives 5 tabs per page.
            _showPagerCount = (int)scrollViewer.ActualWidth / 151;
            UpdatePagerInfo();
        }

        /// <summary>
        /// 获取指定的集合
        /// </summary>
        /// <returns>指定集合</returns>
        internal override IEnumerable GetItems()
        {
            // The bound source is returned only when IsUsingItemsSource is set.
            if (IsUsingItemsSource)
                return ItemsSource;
            return Items;
        }

        #region 操作方法

        internal override void AddTabItem()
        {
            // Fixed-size collections throw instead of adding. TabItemAdding can then cancel before
            // anything else happens.
            if (IsFixedSize)
                throw new InvalidOperationException("ItemsSource is Fixed Size");

            var selectedIndex = this.SelectedIndex;

            var args = new CancelEventArgs();
            if (this.TabItemAdding != null)
                TabItemAdding(this, args);
            if (args.Cancel) return;

            // At the limit, only ShowMessage is raised, with empty arguments, and no tab is added.
            if (this.Items.Count >= TabItemMaxCount)
            {
                if (this.ShowMessage != null)
                {
                    var mgArgs = new NewTabItemEventArgs();
                    this.ShowMessage(this, mgArgs);
                }
            }
            else
            {
                ExpandTabItem item = null;

                if (this.ItemsSource != null)
                {
                    IList items = (IList)this.ItemsSource;

                    var newItemArgs = new NewTabItemEventArgs();
                    // In ItemsSource mode the new data item must come from a NewTabItem handler,
                    // which is required. A null Content aborts the add silently.
                    if (this.NewTabItem == null)
                        throw new InvalidOperationException("You must implement the NewTabItem event to supply the item to be added to the tab control.");
                    NewTabItem(this, newItemArgs);

                    if (newItemArgs.Content == null)
                        return;

                    // The new item goes after the selected tab unless nothing is selected, the
                    // last tab is selected, or AddNewTabToEnd is set. Example: five tabs with
                    // index 1 selected inserts at index 2.
                    if (selectedIndex == -1 || selectedIndex == items.Count - 1 || this.AddNewTabToEnd)
                        items.Add(newItemArgs.Content);
                    else
                        items.Insert(selectedIndex = selectedIndex + 1, newItemArgs.Content);

                    item = (ExpandTabItem)this.ItemContainerGenerator.ContainerFromItem(newItemArgs.Content);
                }
                else
                {
                    // In Items mode a tab headed "New Tab" is created, with the control's
                    // MaxNameLength copied onto it.
                    item = new ExpandTabItem { Header = "New Tab" };
                    var uie = this.SelectedContent as FrameworkElement;
                    item.MaxNameLength = MaxNameLength;

                    if (selectedIndex == -1 || selectedIndex == this.Items.Count - 1 || this.AddNewTabToEnd)
                        this.Items.Add(item);
                    else
                        this.Items.Insert(selectedIndex = selectedIndex + 1, item);

                    if (this.TabItemAdded != null)
                    {
                        var addArgs = new TabItemEventArgs(item);
                        this.TabItemAdded(this, addArgs);

                        // TabItemAdded fires after the tab is already inserted. Cancelling there
                        // only skips the list rebuild and the selection, and the new tab stays in
                        // Items.
                        if (addArgs.IsCanceled)
                        {
                            return;
                        }
                        UpdatePopUpItemsSource();
                        this.SelectedItem = item;
                        return;
                    }
                }
                UpdatePopUpItemsSource();
                this.SelectedItem = item;
            }
        }

        internal override void BatchDeleteTabItem()
        {
            // The collection is captured before the removals. The later UpdatePopUpItemsSource
            // swaps in a new list, so the loop and the reselection still read the old entries.
            var tabSouce = TabItemSource as ObservableCollection<ExpandTabControlDropDownItem>;
            var list = tabSouce.Where(p => p.IsChecked);
            if (list.Count() > 0)
            {
                var selectIndex = this.SelectedIndex;
                var tabItems = tabSouce.Where(p => p.IsChecked).Select(p => GetTabItemByhashCode(p.ID)).ToList();
                var arg = new RemoveTabItemEventArgs(tabItems);
                if (this.RemoveTabItemsEvent != null)
                {
                    // The handler gets every checked tab at once and can cancel the whole batch.
                    this.RemoveTabItemsEvent(this, arg);
                    if (arg.Cancel)
                        return;
                }

                foreach (var id in list)
                {
                    var removeTab = GetTabItemByhashCode(id.ID);
                    // Bound tabs are removed through their data item, and tabs in Items are
                    // removed directly.
                    if (this.ItemsSource != null)
                        (this.ItemsSource as IList).Remove(this.ItemContainerGenerator.ItemFromContainer(removeTab));
                    else
                        this.Items.Remove(removeTab);
                }
                UpdatePopUpItemsSource();

                // The old index is kept if it is still in range. Otherwise the tab whose old entry
                // was marked selected is reselected, or index 0 if that tab is gone. Example: five
                // tabs, index 4 selected, indexes 3 and 4 deleted leaves three tabs, and since tab
                // 4 is gone, index 0 is selected.
                if (!(GetTabsCount() > selectIndex))
                {
                    var item = tabSouce.Where(p => p.IsSelected).FirstOrDefault();
                    if (item != null)
                    {
                        var tabItem = GetTabItemByhashCode(item.ID);
                        if (tabItem != null)
                        {
                            this.SelectedIndex = GetTabItemIndex(tabItem);
                        } else
                        {
                            this.SelectedIndex = 0;
                        }
                    }
                }
                else
                    this.SelectedIndex = selectIndex;
            }
        }

        internal ExpandTabItem GetTabItemByhashCode(int hashCode)
        {
            // A linear scan comparing each tab's GetHashCode with the given value. It returns null
            // when none match.
            int tabsCount = GetTabsCount();
            for (int i = 0; i < tabsCount; i++)
            {
                ExpandTabItem tabItem = GetTabItem(i);
                if (tabItem.GetHashCode() == hashCode)
                    return tabItem;
            }
            return null;
        }

        /// <summary>
        /// 获得指定标签的索引
        /// </summary>
        /// <param name="item">ExpandTabItem 指定的标签页</param>
        /// <returns>integer 返回指定对象的索引</returns>
        public int GetTabItemIndex(ExpandTabItem item)
        {
            // For a bound source the loop advances an enumerator but reads the items by index
            // through the IList cast. It returns -1 when no generated container equals the tab.
            if (BindingOperations.IsDataBound(this, ItemsSourceProperty))
            {
                var items = this.ItemsSource as IList;

                var inc = 0;
                var enumerator = this.ItemsSource.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var o = this.ItemContainerGenerator.ContainerFromItem(items[inc]) as ExpandTabItem;
                    if (o != null && o == item)
                        return inc;
                    inc++;
                }
                return -1;
            }
            return Items.IndexOf(item);
        }

        /// <summary>
        /// 找到指定索引的标签
        /// </summary>
        /// <param name="index">integer 指定的索引值</param>
        /// <returns>ExpandTabItem 根据索引查找到的标签页</returns>
        public ExpandTabItem GetTabItem(int index)
        {
            // A bound IList is indexed directly. Any other enumerable is walked to the index.
            // Either way the result is null for a container that has not been generated yet.
            if (BindingOperations.IsDataBound(this, ItemsSourceProperty))
            {
                var items = this.ItemsSource as IList;

                if (items != null)
                    return this.ItemContainerGenerator.ContainerFromItem(items[index]) as ExpandTabItem;

                var inc = 0;
                var enumerator = this.ItemsSource.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    if (inc == index)
                        return this.ItemContainerGenerator.ContainerFromItem(enumerator.Current) as ExpandTabItem;
                    inc++;
                }
                return null;
            }
            return this.Items[index] as ExpandTabItem;
        }

        /// <summary>
        /// 获取当前集合标签页数量
        /// </summary>
        /// <returns> integer 当前集合标签页数量 </returns>
        public int GetTabsCount()
        {
            // A bound IList reports Count. Other enumerables are counted by walking them.
            if (BindingOperations.IsDataBound(this, ItemsSourceProperty))
            {
                var items = this.ItemsSource as IList;
                if (items != null)
                    return items.Count;

                int inc = 0;
                var enumerator = this.ItemsSource.GetEnumerator();
                while (enumerator.MoveNext())
                    inc += 1;
                return inc;
            }
            else if (Items != null)
                return Items.Count;
            return 0;
        }

        public void RemoveTabItem(ExpandTabItem tabItem)
        {
            var selectIndex = this.SelectedIndex;

            // Fixed-size collections throw. TabItemClosing is raised with the tab, not this
            // control, as sender, and can cancel the close.
            if (IsFixedSize)
                throw new InvalidOperationException("ItemsSource is Fixed Size");

            // close tab     
            var args = new TabItemCancelEventArgs(tabItem);

            if (this.TabItemClosing != null)
                this.TabItemClosing(tabItem, args);

            if (args.Cancel)
                return;
            if (this.ItemsSource != null)
            {
                var items = this.ItemsSource as IList;
                var item = this.ItemContainerGenerator.ItemFromContainer(tabItem);
                // In ItemsSource mode the tab is removed through the data item it was generated
                // for.
                if (item != null && items != null)
                    items.Remove(item);
            }
            else
                this.Items.Remove(tabItem);

            if (this.TabItemClosed != null)
                this.TabItemClosed(this, new TabItemEventArgs(tabItem));

            UpdatePopUpItemsSource();

            // If the old selected index is now past the end, the previous index is selected.
            // Example: three tabs, index 2 selected and closed leaves two tabs, so index 1 is
            // selected. Closing the only tab yields -1.
            if (!(GetTabsCount() > selectIndex))
                this.SelectedIndex = selectIndex - 1;
            else
                this.SelectedIndex = selectIndex;
        }

        private void MoveTabItem2Index(ExpandTabItem expandTabItem, int index, MoveType moveType)
        {
            int oldIndex = GetTabItemIndex(expandTabItem);
            // The move is ignored when the target is negative, the tab is not found, or the target
            // equals the current index.
            if (index < 0 || oldIndex < 0)
                return;
            if (oldIndex == index)
                return;

            if (this.TabItemMoving != null)
            {
                var args = new CancelEventArgs { Cancel = false };
                this.TabItemMoving(this, args);
                if (args.Cancel)
                    return;
            }
            // The selected item is remembered so it can be reselected after the remove and insert,
            // which may change the selection.
            var curent = this.SelectedItem;
            if (this.ItemsSource != null)
            {
                var items = (IList)this.ItemsSource;

                var dataItem = this.ItemContainerGenerator.ItemFromContainer(expandTabItem);
                items.Remove(dataItem);
                items.Insert(index, dataItem);

                var arg = new TabItemMoveEventArgs(expandTabItem, index);
                if (this.TabItemMove != null)
                    this.TabItemMove(this, arg);
            }
            else
            {
                this.Items.Remove(expandTabItem);
                // A target past the end of Items appends instead. Example: three tabs and target 3
                // append the tab at index 2.
                if (index + 1 > this.Items.Count)
                    this.Items.Add(expandTabItem);
                else
                    this.Items.Insert(index, expandTabItem);
                var arg = new TabItemMoveEventArgs(expandTabItem, index);
                if (this.TabItemMove != null)
                    this.TabItemMove(this, arg);
            }

            // MoveTop rebuilds the list without a forced check. Up and down moves pass the tab's
            // hash code so it stays checked for repeated moves.
            if (moveType == MoveType.MoveTop)
                UpdatePopUpItemsSource();
            else
                UpdatePopUpItemsSource(expandTabItem.GetHashCode());
            this.SelectedItem = curent;
        }

        /// <summary>
        /// 页面初始化加载
        /// </summary>
        void LoadPagerInfo()
        {
            // Does nothing before the template's scroll viewer exists. The page size uses the same
            // width / 151 rule as TabControlSizeChanged.
            if (scrollViewer == null)
                return;

            _showPagerCount = (int)scrollViewer.ActualWidth / 151;

            ShowTabItem = this.Items.IListTake(_showPagerCount);

            // With nothing selected, the first shown tab is selected and the page is set to 1.
            // Right paging is hidden when every tab fits on one page.
            if (SelectedIndex == -1)
            {
                if (ShowTabItem.Count == 0)
                {
                    LeftVisable = false;
                    RightVisable = false;
                    pagerIndex = 1;
                }
                else
                {
                    this.SelectedIndex = GetTabItemIndex((ExpandTabItem)ShowTabItem[0]);
                    pagerIndex = 1;
                    LeftVisable = false;
                    if (!(GetTabsCount() > _showPagerCount))
                        RightVisable = false;
                }
            }
            else
            {
                // With a selection already present, the drop-down list is rebuilt and the same
                // item is set again as SelectedItem.
                UpdatePopUpItemsSource();
                this.SelectedItem = this.Items[this.SelectedIndex];
            }
        }

        /// <summary>
        /// 更新页面信息
        /// </summary>
        void UpdatePagerInfo()
        {
            // Before the page size has been computed, a zero page size stops the calculation here.
            if (_showPagerCount == 0)
                return;
            // The page is the ceiling of (SelectedIndex + 1) / page size. Example: page size 5 and
            // SelectedIndex 7 give 8 / 5 = 1, with remainder 3, so page 2. ShowTabItem then holds
            // indexes 5 to 9.
            var pagerIndex = (this.SelectedIndex + 1) / _showPagerCount;
            if ((this.SelectedIndex + 1) % _showPagerCount > 0)
                pagerIndex++;

            ShowTabItem = this.Items.IListSkip((pagerIndex - 1) * _showPagerCount).IListTake(_showPagerCount);

            this.pagerIndex = pagerIndex;
            if (pagerIndex > 1)
                LeftVisable = true;
            else
                LeftVisable = false;

            // Right paging is shown only while tabs remain beyond the current page. Example: with
            // 5 per page, page 2 needs more than 10 tabs.
            if (GetTabsCount() > _showPagerCount * pagerIndex)
            {
                RightVisable = true;
            }
            else
            {
                RightVisable = false;
            }
        }

        /// <summary>
        /// pager上移
        /// </summary>
        internal override void MovePagerUp()
        {
            // Moves the selection back by one page size. PagerIndexChanged clamps it at 0, and the
            // resulting selection change recomputes the page from the new index.
            if (pagerIndex == 0)
                return;
            this.pagerIndex--;

            this.PagerIndexChanged(this.SelectedIndex - _showPagerCount);

            var arg = new TabItemSelectEventArgs(this.SelectedItem as ExpandTabItem);
            if (TabItemGotFocusEvent != null)
                TabItemGotFocusEvent(this, arg);
        }

        /// <summary>
        /// pager下移
        /// </summary>
        internal override void MovePagerDown()
        {
            var count = GetTabsCount();
            // The last page is the ceiling of count / page size. Example: 12 tabs at 5 per page
            // give 2 + 1 = 3.
            var maxPager = count / _showPagerCount + (count % _showPagerCount > 0 ? 1 : 0);
            if (pagerIndex == maxPager)
                return;
            this.pagerIndex++;
            // Moves the selection forward one page size, clamped to the last tab, then reports the
            // newly selected tab through TabItemGotFocusEvent.
            this.PagerIndexChanged(this.SelectedIndex + _showPagerCount);
            var arg = new TabItemSelectEventArgs(this.SelectedItem as ExpandTabItem);
            if (TabItemGotFocusEvent != null)
                TabItemGotFocusEvent(this, arg);
        }

        void PagerIndexChanged(int newSelectIndex = 0)
        {
            // Clamps the requested index into range. Example: 12 tabs, index 9 plus 5 gives 14,
            // which becomes 11. A negative value becomes 0.
            if (!(newSelectIndex < GetTabsCount()))
                this.SelectedIndex = GetTabsCount() - 1;
            else if (newSelectIndex < 0)
                this.SelectedIndex = 0;
            else
                this.SelectedIndex = newSelectIndex;
        }

        #endregion 操作方法
    }
}
