/*
 * Implements a WPF tab control on ExpandTabControlBase that adds, removes, reorders and pages
 * ExpandTabItem tabs, whether they sit in Items directly or are generated from a data-bound
 * ItemsSource. A dropdown popup is backed by TabItemSource, a list of ExpandTabControlDropDownItem
 * entries that UpdatePopUpItemsSource rebuilds from the tabs; checking entries drives moving,
 * batch deletion and the UpVisable/DownVisable/RemoveVisable flags. Paging shows a window of
 * _showPagerCount tabs derived from the scroll viewer width, and every selection change recomputes
 * the page, the popup's selected flags and whether the selected content is enabled. Template
 * button visibility and per-tab delete/edit flags are refreshed on load and when ItemsSource
 * changes, and fixed-size sources turn off add and delete. The popup closes on parent scrolling, a
 * wheel outside it, lost focus or a "WindowNoActivate" messenger message.
 */
using WELRITO.Controls.Extentions;
using WELRITO.Controls.Helpers;
using WELRITO.Controls.TabControl;
using GFramework.BlankWindow;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace WELRITO.Controls
{
    [TemplatePart(Name = "PART_RemoveTabButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_NewTabButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(TabControlScrollViewer))]
    [TemplatePart(Name = "PART_DropDown", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_RepeatLeft", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_RepeatRight", Type = typeof(ButtonBase))]
    public class ExpandTabControl : ExpandTabControlBase
    {
        #region  public method
        /// <summary>
        /// Wires up two Loaded handlers and one Unloaded handler. The first Loaded handler syncs
        /// the template to current state; the second and the Unloaded handler keep the messenger
        /// registration tied to the loaded lifetime.
        /// </summary>
        public ExpandTabControl()
        {
            // Runs after the template is applied, so the template children looked up by the
            // Set...Visibility methods and the scroll viewer used by LoadPagerInfo can be found.
            Loaded += new RoutedEventHandler((t, ag) =>
            {
                this.SetAddNewButtonVisibility();
                this.SetTabItemsCloseButtonVisibility();
                this.SetDropDownButtonVisibility();
                this.SetRepeatLeftButtonVisibility();
                this.SetRepeatRightButtonVisibility();
                // Decides item mode from whether ItemsSource is bound, so a source assigned
                // directly without a binding still counts as Items mode here, while
                // OnItemsSourceChanged uses a plain null test instead.
                IsUsingItemsSource = System.Windows.Data.BindingOperations.IsDataBound(this, ItemsControl.ItemsSourceProperty);
                // A bound source that is not a growable IList cannot take inserts or removals, so
                // both add and delete are switched off before the buttons are used.
                if (IsUsingItemsSource && IsFixedSize)
                {
                    AllowAddNew = AllowDelete = false;
                }
                LoadPagerInfo();

                // Remembering the current vertical offset lets ParentScrollView_ScrollChanged tell
                // a real vertical scroll from a change on another axis.
                if (ParentScrollView != null)
                {
                    //解决拉动滚动条弹出框状态也不会消失的问题
                    ParentScrollView.PreviewMouseWheel += ParentScrollView_PreviewMouseWheel;
                    ParentScrollView.ScrollChanged += ParentScrollView_ScrollChanged;
                    offset = ParentScrollView.VerticalOffset;
                }
            });
            // Starts with no practical limit; AddTabItem compares Items.Count against this value
            // and raises ShowMessage once it is reached.
            this.TabItemMaxCount = uint.MaxValue;
            Loaded += new RoutedEventHandler(ExpandTabControl_Loaded);
            Unloaded += new RoutedEventHandler(ExpandTabControl_Unloaded);
        }

        #region Event
        /// <summary>
        /// Fires when tab item is being added.
        /// </summary>
        public event EventHandler<CancelEventArgs> TabItemAdding;
        /// <summary>
        /// Fires when a tab item was added.
        /// </summary>
        public event EventHandler<TabItemEventArgs> TabItemAdded;
        /// <summary>
        /// Fires when tab item is being closed.
        /// </summary>
        public event EventHandler<TabItemCancelEventArgs> TabItemClosing;
        /// <summary>
        /// Fires when a tab item was closed.
        /// </summary>
        public event EventHandler<TabItemEventArgs> TabItemClosed;
        /// <summary>
        /// Fires when a new tab item is being created.
        /// </summary>
        public event EventHandler<NewTabItemEventArgs> NewTabItem;
        /// <summary>
        /// Fires When Was Add or Remove tabItem
        /// </summary>
        public event EventHandler<NewTabItemEventArgs> ShowMessage;
        /// <summary>
        /// Fires when delete more tabItem
        /// </summary>
        public event IsSureEventHandler<RemoveTabItemEventArgs> RemoveTabItemsEvent;

        /// <summary>
        /// Fires when flag tabItem edit or eidt complete
        /// </summary>
        public event EventHandler<TabItemEditEventArgs> TabItemEditEvent;

        /// <summary>
        /// Fires When Focus Item
        /// </summary>
        public event EventHandler<TabItemSelectEventArgs> TabItemGotFocusEvent;
        /// <summary>
        /// Fires When Item Move
        /// </summary>
        public event EventHandler<TabItemMoveEventArgs> TabItemMove;
        /// <summary>
        /// Fires When TabItem Moving 2 Another Position
        /// </summary>
        public event EventHandler<CancelEventArgs> TabItemMoving;

        #endregion
        /// <summary>
        /// Gets whether or not you are using a items source
        /// </summary>
        public bool IsUsingItemsSource
        {
            // Read-only dependency property: the public getter reads IsUsingItemsSourceProperty,
            // while only this class can write it through the private property key.
            get { return (bool)GetValue(IsUsingItemsSourceProperty); }
            private set { SetValue(IsUsingItemsSourcePropertyKey, value); }
        }
        /// <summary>
        /// Pop Up Control TabControl Items Source
        /// </summary>
        public IList TabItemSource
        {
            // Holds the popup's list. UpdatePopUpItemsSource always assigns an
            // ObservableCollection of ExpandTabControlDropDownItem, and several methods cast it
            // back to that type, so any other list type set here would break those casts.
            get { return (IList)GetValue(TabItemSourceProperty); }
            set { SetValue(TabItemSourceProperty, value); }
        }
        /// <summary>
        /// Gets the state of whether the itemsource is one of the first dimension collection
        /// </summary>
        bool IsFixedSize
        {
            // True when the active collection (ItemsSource or Items, chosen by GetItems) is not an
            // IList, which includes null, or reports IsFixedSize; every add/delete/visibility rule
            // in the class keys off this value.
            get
            {
                var collection = GetItems();
                return !(collection is IList)
                || (collection as IList).IsFixedSize;
            }
        }

        /// <summary>
        /// Select All or  UnSelect All
        /// </summary>
        public bool DropDownItemsCheckAll
        {
            get { return (bool)GetValue(DropDownItemsCheckAllProperty); }
            set
            { SetValue(DropDownItemsCheckAllProperty, value); }
        }

        /// <summary>
        /// Applies the check-all toggle to the popup entries. Setting it true checks every entry.
        /// Setting it false clears every entry only if all entries are currently checked, so when
        /// UpdateDropDownItemsCheckAll clears the flag because one entry was unchecked, the other
        /// entries keep their individual checks.
        /// </summary>
        static void DropDownItemsCheckAllPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tabControl = sender as ExpandTabControl;
            var tabItemSource = (ObservableCollection<ExpandTabControlDropDownItem>)tabControl.TabItemSource;
            if (tabControl.DropDownItemsCheckAll == true)
            {
                tabItemSource.ToList().ForEach(p => p.IsChecked = true);
            }
            else if (tabControl.DropDownItemsCheckAll == false && tabItemSource.Where(p => p.IsChecked == false).Count() == 0)
            {
                // Reached only when every entry is still checked, i.e. the user cleared the
                // check-all box itself.
                tabItemSource.ToList().ForEach(p => p.IsChecked = false);
            }
        }

        #endregion

        #region override


        /// <summary>
        /// When the popup is closed and this control holds mouse capture, the wheel scrolls the
        /// parent scroll viewer one line per event: a positive delta scrolls up, zero or negative
        /// scrolls down.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (!IsDropDownOpen)
            {
                if (!IsMouseCaptured) return;
                if (e.Delta > 0)
                {
                    ParentScrollView.LineUp();
                }
                else
                {
                    ParentScrollView.LineDown();
                }
            }
            base.OnPreviewMouseWheel(e);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // Tabs placed directly in Items are used as-is; any other item gets a generated
            // ExpandTabItem container.
            return item is ExpandTabItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            ExpandTabItem item = new ExpandTabItem();
            return item;
        }

        /// <summary>
        /// Keeps tab selection-event subscriptions in step with the item collection, then
        /// optionally selects the newest tab. Only Add and Remove actions are handled; Replace,
        /// Move and Reset leave subscriptions untouched.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only added or removed items that are ExpandTabItem are handled. The
                // registry of hash codes keeps a tab from being subscribed twice when it is added
                // again.
                List<ExpandTabItem> newAddTabItemList = e.NewItems.OfType<ExpandTabItem>().ToList();
                if (newAddTabItemList != null) newAddTabItemList.ForEach(tab =>
                {
                    if (!ExpandTabItemRegistList.Contains(tab.GetHashCode()))
                    {
                        tab.ExpandTabItemSelectedEvent += Tab_ExpandTabItemSelectedEvent;
                        ExpandTabItemRegistList.Add(tab.GetHashCode());
                    }
                });
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                List<ExpandTabItem> removeTabItemList = e.OldItems.OfType<ExpandTabItem>().ToList();
                if (removeTabItemList != null) removeTabItemList.ForEach(tab =>
                {
                    if (ExpandTabItemRegistList.Contains(tab.GetHashCode()))
                    {
                        tab.ExpandTabItemSelectedEvent -= Tab_ExpandTabItemSelectedEvent;
                        ExpandTabItemRegistList.Remove(tab.GetHashCode());
                    }
                    // Every removed ExpandTabItem is disposed, whether or not it was in the
                    // subscription registry.
                    tab.Dispose();
                });
            }
            // Check if the new item was added and if we had added the selected property.
            if (e.Action == NotifyCollectionChangedAction.Add && SelectNewTabOnCreate)
            {
                // With several items added at once, only the last one is selected and focused. Its
                // container may not exist yet, in which case SelectedItem becomes null and focus
                // is skipped.
                var createdTab = (ExpandTabItem)ItemContainerGenerator.ContainerFromItem(e.NewItems[e.NewItems.Count - 1]);
                SelectedItem = createdTab;
                if (createdTab != null) createdTab.Focus();
            }
        }

        /// <summary>
        /// Re-raises a tab's own selected event as TabItemGotFocusEvent, with this control as
        /// sender and fresh event args that carry the same tab.
        /// </summary>
        private void Tab_ExpandTabItemSelectedEvent(object sender, TabItemSelectEventArgs e)
        {
            if (TabItemGotFocusEvent != null)
            {
                var tabItem = e.TabItem;
                TabItemSelectEventArgs tabItemEditEventArgs = new TabItemSelectEventArgs(tabItem);
                TabItemGotFocusEvent(this, tabItemEditEventArgs);
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            // Check for collection should either implement INotifyCollectionChanged
            base.OnItemsSourceChanged(oldValue, newValue);
            // Any non-null ItemsSource counts as source mode here, bound or not, so GetItems and
            // IsFixedSize switch to the new source before the flags below are recomputed.
            IsUsingItemsSource = newValue != null;

            if (IsFixedSize) AllowAddNew = AllowDelete = false;
            this.SetAddNewButtonVisibility(); this.SetTabItemsCloseButtonVisibility();
            this.SetTabItemsAllowEditState();
        }

        /// <summary>
        /// Runs when the dropdown opens or closes: it disables or enables the selected content
        /// first, then rebuilds the popup list so it reflects the current tab order.
        /// </summary>
        public override void IsOpenDropDownChanged()
        {
            UpdateSelectedContentEnabled();
            UpdatePopUpItemsSource();
        }

        // Set the visibility of the Remove Tabs Button
        public override void SetRemoveTabsButtonVisibility()
        {
            // Does nothing until a template is applied or when the template has no
            // PART_RemoveTabButton; fixed-size sources always hide the button, otherwise
            // AllowRemove decides.
            if (Template == null) return;
            var removeTabButton = Template.FindName("PART_RemoveTabButton", this) as ButtonBase;
            if (removeTabButton == null) return;
            if (IsFixedSize) removeTabButton.Visibility = Visibility.Collapsed;
            else removeTabButton.Visibility = AllowRemove ? Visibility.Visible : Visibility.Collapsed;
        }

        // Set the visibility of the Add NewTabButton
        public override void SetAddNewButtonVisibility()
        {
            if (Template == null) return;
            var addNewTabButton = (ButtonBase)GetTemplateChild("PART_NewTabButton");
            if (addNewTabButton == null) return;
            // Fixed-size sources always hide the add button; otherwise it shows only while
            // AllowAddNew is true.
            if (IsFixedSize != true)
                addNewTabButton.Visibility = AllowAddNew == false
                ? Visibility.Collapsed : Visibility.Visible;
            else addNewTabButton.Visibility = Visibility.Collapsed;
        }

        // Set the visibility of the TabItems Close Button
        public override void SetTabItemsCloseButtonVisibility()
        {
            // IsFixedSize is read once before the loop because each read enumerates GetItems. Tabs
            // without a generated container come back null and are skipped, so they keep their old
            // AllowDelete until the next call.
            bool isFixedSize = IsFixedSize;
            int tabcount = GetTabsCount();
            for (int i = 0; i < tabcount; i++)
            {
                ExpandTabItem item = GetTabItem(i);
                if (item != null) //当IsFixedSize为true时候就隐藏TabItem按钮
                    item.AllowDelete = !isFixedSize && AllowDelete;
            }
        }

        /// <summary>
        /// The dropdown, left repeat and right repeat buttons all follow one rule: hidden for
        /// fixed-size sources, otherwise shown by their IsShow... flag, and nothing happens when
        /// the template or part is missing.
        /// </summary>
        public override void SetDropDownButtonVisibility()
        {
            if (Template != null)
            {
                var dropDownButton = (ButtonBase)GetTemplateChild("PART_DropDown");
                if (dropDownButton != null)
                {
                    bool isFixedSize = IsFixedSize;
                    if (isFixedSize)
                    {
                        dropDownButton.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        dropDownButton.Visibility = IsShowDropDown ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }

        public override void SetRepeatLeftButtonVisibility()
        {
            if (Template != null)
            {
                var rep = (ButtonBase)GetTemplateChild("PART_RepeatLeft");
                if (rep != null)
                {
                    bool isFixedSize = IsFixedSize;
                    if (isFixedSize)
                    {
                        rep.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        rep.Visibility = IsShowRepeatLeftButton ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }

        public override void SetRepeatRightButtonVisibility()
        {
            if (Template != null)
            {
                var rep = (ButtonBase)GetTemplateChild("PART_RepeatRight");
                if (rep != null)
                {
                    bool isFixedSize = IsFixedSize;
                    if (isFixedSize)
                    {
                        rep.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        rep.Visibility = IsShowRepeatRightButton ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// Pushes the control-level AllowEdit onto each tab that has a container. Unlike the delete
        /// flag, fixed size does not affect it.
        /// </summary>
        public override void SetTabItemsAllowEditState()
        {
            int tabcount = GetTabsCount();
            for (int i = 0; i < tabcount; i++)
            {
                ExpandTabItem item = GetTabItem(i);
                if (item != null) item.AllowEdit = AllowEdit;
            }
        }

        /// <summary>
        /// Lazily yields one ExpandTabItem per item in GetItems order. Data items are mapped to
        /// their containers, so the sequence can contain null for items whose container has not
        /// been generated.
        /// </summary>
        public System.Collections.IEnumerable InternalChildren()
        {
            foreach (var child in GetItems())
            {
                if (child is ExpandTabItem) yield return child;
                else yield return this.ItemContainerGenerator.ContainerFromItem(child) as ExpandTabItem;
            }
            yield break;
        }

        /// <summary>
        /// On Selection Changed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectionChanged(System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                // The removed item may be a data object in source mode, so it is mapped to its
                // container before edit mode is ended. This ensures that leaving a tab ends any
                // rename in progress on it.
                ExpandTabItem lastTabItem = e.RemovedItems[0] as ExpandTabItem ?? ItemContainerGenerator.ContainerFromItem(e.RemovedItems[0]) as ExpandTabItem;
                if (lastTabItem != null) lastTabItem.IsEdit = false;
            }

            // Page, popup flags and content enablement are refreshed before
            // base.OnSelectionChanged raises SelectionChanged, so handlers see the updated pager
            // state.
            UpdatePagerInfo();
            UpdatePopUpItemsParams();
            UpdateSelectedContentEnabled();
            base.OnSelectionChanged(e);
        }

        /// <summary>
        /// Toggles rename mode on the selected tab, then lets EditTabItem report it. Entering edit
        /// mode raises nothing; leaving it raises TabItemEditEvent.
        /// </summary>
        void EditTabItemName()
        {
            if (SelectedItem != null)
            {
                ExpandTabItem item = SelectedItem as ExpandTabItem;
                item.IsEdit = !item.IsEdit;
                EditTabItem(item);
            }
        }

        void EditTabItem(ExpandTabItem item)
        {
            if (item == null) return;
            // The event fires only on the transition out of edit mode, with IsEditComplete always
            // true.
            bool isEditComplete = !item.IsEdit;
            if (TabItemEditEvent != null && isEditComplete)
                TabItemEditEvent(this, new TabItemEditEventArgs(item) { IsEditComplete = isEditComplete });
        }

        void RemoveTabItem()
        {
            if (SelectedItem != null)
            {
                // In source mode SelectedItem is a data object, so the cast yields null and that
                // null is passed on to the overload.
                RemoveTabItem(SelectedItem as ExpandTabItem);
            }
        }
        #region Dependency Property
        /// <summary>
        /// Plain list-typed property with no change callback; the popup binds to it and it is
        /// replaced rather than mutated by UpdatePopUpItemsSource.
        /// </summary>
        public static readonly DependencyProperty TabItemSourceProperty =
                DependencyProperty.Register("TabItemSource", typeof(IList), typeof(ExpandTabControl), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to false; the callback propagates changes to the individual popup entries.
        /// </summary>
        public static readonly DependencyProperty DropDownItemsCheckAllProperty =
            DependencyProperty.Register("DropDownItemsCheckAll", typeof(bool), typeof(ExpandTabControl),
                new PropertyMetadata(false, DropDownItemsCheckAllPropertyChanged));
        #endregion
        #endregion

        #region private method

        /// <summary>
        /// Update PopUp ItemSource
        /// </summary>
        /// <param name="hashCode"></param>
        public void UpdatePopUpItemsSource(Int32? hashCode = null)
        {
            // Builds a fresh collection so the popup always mirrors the current order of Items.
            // Each entry starts with the check-all state, gets this control as Owner and receives
            // the three move callbacks.
            ObservableCollection<ExpandTabControlDropDownItem> itemSource = new ObservableCollection<ExpandTabControlDropDownItem>();
            itemSource.Clear();

            foreach (object o in Items)
            {
                if (o is ExpandTabItem)
                {
                    ExpandTabControlDropDownItem item = new ExpandTabControlDropDownItem(o as ExpandTabItem) { IsChecked = DropDownItemsCheckAll, Owner = this };
                    item.SetMoveUp(MoveItemUp);
                    item.SetMoveDown(MoveItemDown);
                    item.SetMoveTop(MoveTop);
                    // The first tab cannot move to the top, so its entry's CanMoveTopChecked is
                    // false.
                    if (Items.IndexOf(o) == 0) item.CanMoveTopChecked = false; else item.CanMoveTopChecked = true;
                    item.IsSelected = (o as ExpandTabItem).IsSelected;
                    // When a hash code is passed (after a move up or down), the moved tab's entry
                    // is re-checked so the user can keep moving it without checking it again.
                    if (hashCode != null && (o as ExpandTabItem).GetHashCode() == hashCode.Value) item.IsChecked = true;
                    itemSource.Add(item);
                }
            }
            TabItemSource = itemSource;
            var allSelectedTabItem = itemSource.Where(p => p.IsChecked == true);
            // Exactly one checked entry: Remove is offered, Up is hidden at index 0 and Down is
            // hidden at the last index. For example, with 3 entries and only index 2 checked, Up
            // and Remove are visible and Down is hidden. Several checked entries allow only
            // Remove; none hides all three.
            if (allSelectedTabItem.Count() == 1)
            {
                RemoveVisable = true;
                if (itemSource.IndexOf(allSelectedTabItem.FirstOrDefault()) == 0) UpVisable = false; else UpVisable = true;
                if (itemSource.IndexOf(allSelectedTabItem.FirstOrDefault()) == itemSource.Count() - 1) DownVisable = false; else DownVisable = true;
            }
            else if (allSelectedTabItem.Count() > 0)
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
            // Runs after TabItemSource is replaced, so the page shown matches the rebuilt list.
            UpdatePagerInfo();
        }


        /// <summary>
        /// Updates only the IsSelected flags of the existing popup entries, matching each entry's
        /// ID to a tab by hash code, without rebuilding the list or touching checks. Entries whose
        /// tab is not found are left unchanged.
        /// </summary>
        internal void UpdatePopUpItemsParams()
        {
            ObservableCollection<ExpandTabControlDropDownItem> itemSource = (ObservableCollection<ExpandTabControlDropDownItem>)TabItemSource;
            if (itemSource == null) return;
            for (int i = 0; i < itemSource.Count; i++)
            {
                ExpandTabItem tabItem = GetTabItemByhashCode(itemSource[i].ID);
                if (tabItem != null)
                {
                    itemSource[i].IsSelected = tabItem.IsSelected;
                }
            }
        }

        /// <summary>
        /// With no entry given, the first checked popup entry is moved. A target index of -1 for
        /// the first tab is rejected inside MoveTabItem2Index.
        /// </summary>
        internal override void MoveItemUp(ExpandTabControlDropDownItem item = null)
        {
            if (item == null) item = ((ObservableCollection<ExpandTabControlDropDownItem>)TabItemSource)
                    .Where(p => p.IsChecked).FirstOrDefault();
            if (item == null) return;
            ExpandTabItem t = GetTabItemByhashCode(item.ID);
            MoveTabItem2Index(t, GetTabItemIndex(t) - 1, MoveType.MoveUp);
        }
        /// <summary>
        /// The mirror of MoveItemUp. The target may equal the item count; the Items branch of
        /// MoveTabItem2Index turns that case into an append.
        /// </summary>
        internal override void MoveItemDown(ExpandTabControlDropDownItem item = null)
        {
            if (item == null) item = ((ObservableCollection<ExpandTabControlDropDownItem>)TabItemSource)
                    .Where(p => p.IsChecked).FirstOrDefault();
            if (item == null) return;
            ExpandTabItem t = GetTabItemByhashCode(item.ID);
            MoveTabItem2Index(t, GetTabItemIndex(t) + 1, MoveType.MoveDown);
        }
        /// <summary>
        /// Moves the chosen or first checked tab to index 0. A tab already at index 0 is a no-op
        /// because the old and new indices match.
        /// </summary>
        void MoveTop(ExpandTabControlDropDownItem item = null)
        {
            if (item == null) item = ((ObservableCollection<ExpandTabControlDropDownItem>)TabItemSource)
                    .Where(p => p.IsChecked).FirstOrDefault();
            if (item == null) return;
            ExpandTabItem t = GetTabItemByhashCode(item.ID);
            MoveTabItem2Index(t, 0, MoveType.MoveTop);
        }

        /// <summary>
        /// 用于更新弹出框控件的选中（Check）状态
        /// </summary>
        public void UpdateDropDownItemsCheckAll()
        {
            // Keeps the check-all flag consistent with the entries: any unchecked entry clears it,
            // and all entries checked sets it. The property callback then runs, which leaves
            // individual checks alone in the clearing case, as explained at
            // DropDownItemsCheckAllPropertyChanged.
            ObservableCollection<ExpandTabControlDropDownItem> itemSource = (ObservableCollection<ExpandTabControlDropDownItem>)TabItemSource;
            if (itemSource.Where(p => !p.IsChecked).Count() > 0 && DropDownItemsCheckAll) DropDownItemsCheckAll = false;
            else if (itemSource.Where(p => !p.IsChecked).Count() == 0 && !DropDownItemsCheckAll) DropDownItemsCheckAll = true;
            var allSelectedTabItem = itemSource.Where(p => p.IsChecked);
            int allSelectedTabItemCount = allSelectedTabItem.Count();
            // Recomputes the Up/Down/Remove flags with the same rule as UpdatePopUpItemsSource.
            if (allSelectedTabItemCount == 1)
            {
                int selectedItemIndex = itemSource.IndexOf(itemSource.Where(p => p.IsChecked).FirstOrDefault());
                if (selectedItemIndex == 0) UpVisable = false; else UpVisable = true;
                if (selectedItemIndex == itemSource.Count - 1) DownVisable = false; else DownVisable = true;
                RemoveVisable = true;
            }
            else if (allSelectedTabItemCount > 0)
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

        #endregion

        /// <summary>
        /// Update Selected Content Enabled
        /// </summary>
        public override void UpdateSelectedContentEnabled()
        {
            // Disables the selected tab's content while the popup is open and re-enables it when
            // closed. Content that is not a FrameworkElement is left alone.
            var frameworkElemet = (SelectedContent as FrameworkElement);
            if (IsDropDownOpen && frameworkElemet != null)
            {
                frameworkElemet.IsEnabled = false;
            }
            if (!IsDropDownOpen && frameworkElemet != null)
            {
                frameworkElemet.IsEnabled = true;
            }
        }
        /// <summary>
        /// Closes the popup on any vertical scroll of the parent. Horizontal-only changes leave it
        /// open, because the saved offset is compared only on the vertical axis.
        /// </summary>
        private void ParentScrollView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (ParentScrollView.VerticalOffset != offset)
            {
                if (IsDropDownOpen)
                {
                    IsDropDownOpen = false;
                }
            }
            // Updated on every event so the next comparison is against the latest position.
            offset = ParentScrollView.VerticalOffset;
        }
        /// <summary>
        /// Resolve the problem that the popup remains when scroll ParentScrolview
        /////作用是解决拉动主视图滚动条，弹出框状态也不会消失并且控件也可以滚动的问题 
        /// </summary>
        private void ParentScrollView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Hit-tests the wheel position against the popup's placement rectangle origin, using
            // the list's actual width and the popup's MaxHeight as the bounds. For example, with
            // the origin at (10,20), the mouse at (50,300), width 200 and MaxHeight 250: x = 40
            // and y = 280, which exceeds 250, so the popup closes. Points strictly inside keep it
            // open.
            if (IsDropDownOpen)
            {
                Point mousePosition = e.GetPosition(Part_Popup);
                var popupLeft = Part_Popup.PlacementRectangle.X;
                var popupTop = Part_Popup.PlacementRectangle.Y;
                var popupMaxHeight = Part_Popup.MaxHeight;
                var listWidth = Part_OperateItemsScrollViewer.ActualWidth;
                var x = mousePosition.X - popupLeft; var y = mousePosition.Y - popupTop;
                if (x > 0 && y > 0 && x < listWidth && y < popupMaxHeight)
                {

                }
                else IsDropDownOpen = false;
            }
            base.OnPreviewMouseWheel(e);
        }

        /// <summary>
        /// Messenger callback; the argument is ignored and an open popup is closed.
        /// </summary>
        void WindowNoActivate(object obj = null)
        {
            if (IsDropDownOpen) IsDropDownOpen = false;
        }

        private void ExpandTabControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Registers under the "WindowNoActivate" token; the matching Unregister in the
            // Unloaded handler uses the same token and callback so the pair balances.
            Messenger.Default.Register<object>(this, "WindowNoActivate", WindowNoActivate);
        }

        private void ExpandTabControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Without this, the messenger could still invoke WindowNoActivate on a control that is
            // no longer in the visual tree.
            Messenger.Default.Unregister<object>(this, "WindowNoActivate", WindowNoActivate);
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Focus moving away closes the popup unless the pointer is over the control, so
            // interacting with the control itself does not close it.
            if (!IsMouseOver) IsDropDownOpen = false;
            base.OnPreviewLostKeyboardFocus(e);
        }

        /// <summary>
        /// Last seen vertical offset of ParentScrollView, set in the Loaded handler and after each
        /// scroll change.
        /// </summary>
        private double offset;

        /// <summary>
        /// Hash codes of tabs whose ExpandTabItemSelectedEvent is already subscribed, used to avoid
        /// double subscription and to unsubscribe only once.
        /// </summary>
        private List<int> ExpandTabItemRegistList = new List<int>();

        /// <summary>
        /// Number of tabs per page: the scroll viewer's width truncated to an int, divided by 151.
        /// Zero disables UpdatePagerInfo.
        /// </summary>
        private int _showPagerCount = 0;

        /// <summary>
        /// 1-based current page number, recomputed from SelectedIndex by UpdatePagerInfo and
        /// stepped by the pager methods.
        /// </summary>
        private int pagerIndex = 0;

        /// <summary>
        /// Scans Items for a tab in rename mode; arrow-key navigation is suppressed while one
        /// exists.
        /// </summary>
        bool HasExpandTabItemInEdit()
        {
            foreach (var item in Items)
            {
                if (item is ExpandTabItem)
                {
                    if ((item as ExpandTabItem).IsEdit)
                        return true;
                }
            }
            return false;
        }

        internal override void OnTabControlKeyDown(KeyEventArgs e)
        {
            // Keys whose source DependencyObjectHelper.HasControl reports for this control are
            // left alone, as are empty tab lists.
            if (DependencyObjectHelper.HasControl(this, e.Source as FrameworkElement) == true) return;
            // Move from the selected index.
            int count = GetTabsCount();
            if (count == 0) return;
            ExpandTabItem item = null;
            switch (e.Key)
            {
                case Key.Home:
                    item = GetTabItem(0);
                    break;
                case Key.End:
                    item = GetTabItem(count - 1);
                    break;
                // Ctrl+Tab steps forward and Ctrl+Shift+Tab backward, wrapping at both ends and
                // skipping hidden or disabled tabs. For example, with 3 tabs and SelectedIndex 2,
                // Ctrl+Tab goes to index 3, which wraps to 0. Other modifier combinations do
                // nothing.
                case Key.Tab:
                    if (e.KeyboardDevice.Modifiers == ModifierKeys.Control
                        || e.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift))
                    {
                        int index = SelectedIndex;
                        int incremental = (e.KeyboardDevice.Modifiers == (ModifierKeys.Control | ModifierKeys.Shift)) ? -1 : 1;
                        // At most count steps are taken, so the loop ends even when no tab
                        // qualifies; in that case item stays null and the selection is unchanged.
                        for (int n = 0; n < count; n++)
                        {
                            index += incremental;
                            if (index < 0) index = count - 1;
                            else if (index > count - 1) index = 0;
                            var tempItem = GetTabItem(index);
                            if (tempItem != null)
                            {
                                if (tempItem.Visibility == Visibility.Visible && tempItem.IsEnabled == true)
                                {
                                    item = GetTabItem(index);
                                    break;
                                }
                            }
                        }
                    }
                    break;
                case Key.Right:
                    // Right and Left move one tab at a time without wrapping, and only while no
                    // tab is being renamed.
                    if (HasExpandTabItemInEdit() == false && SelectedIndex + 1 < GetTabsCount()) item = GetTabItem(SelectedIndex + 1);
                    break;
                case Key.Left:
                    if (HasExpandTabItemInEdit() == false && SelectedIndex > 0) item = GetTabItem(SelectedIndex - 1);

                    break;
                // Up has no navigation; Down and all other keys fall through unhandled too.
                case Key.Up:
                    break;
            }
            if (item != null)
            {
                SelectedItem = item;
            }
        }

        internal override void TabControlSizeChanged()
        {
            // Example: a width of 640.7 truncates to 640, and 640 / 151 gives 4 tabs per page; the
            // page is then recomputed for the current selection.
            _showPagerCount = (int)scrollViewer.ActualWidth / 151;
            UpdatePagerInfo();
        }

        internal override System.Collections.IEnumerable GetItems()
        {
            // Chooses the collection from the IsUsingItemsSource flag, not from the binding check
            // used by GetTabItem and GetTabsCount.
            if (IsUsingItemsSource) return ItemsSource;
            else return Items;
        }

        /// <summary>
        /// Adds a tab, after the selected one or at the end. It throws for fixed-size sources, lets
        /// TabItemAdding cancel beforehand, and raises ShowMessage instead of adding once
        /// Items.Count reaches TabItemMaxCount.
        /// </summary>
        internal override void AddTabItem()
        {
            if (IsFixedSize) throw new InvalidOperationException("ItemsSource is Fixed Size");
            int newIndex = SelectedIndex;

            // Raise an optional, cancellable event before adding.
            CancelEventArgs addingArgs = new CancelEventArgs();
            if (TabItemAdding != null) TabItemAdding(this, addingArgs);

            // Whether the addition has been cancelled.
            if (addingArgs.Cancel) return;

            //Actually add the new tab item.
            if (Items.Count < TabItemMaxCount)
            {
                ExpandTabItem newTab;
                if (ItemsSource != null) //Using Items Source
                {
                    // In source mode the NewTabItem handler must supply the data item, and the
                    // method throws if no handler is attached. A null Content silently cancels the
                    // add.
                    IList ItemsSourceList = (IList)ItemsSource;
                    var newItemContent = new NewTabItemEventArgs();
                    if (NewTabItem == null) throw new InvalidOperationException(
                        "You must implement the NewTabItem event to supply the item to be added to the tab control.");
                    NewTabItem(this, newItemContent);
                    if (newItemContent.Content == null) return;
                    // Appends when nothing is selected, the last item is selected, or
                    // AddNewTabToEnd is set; otherwise inserts right after the selection. For
                    // example, with 4 items and SelectedIndex 1, the new item goes in at index 2.
                    if (!(newIndex != -1 && newIndex != ItemsSourceList.Count - 1) || AddNewTabToEnd == true)
                        ItemsSourceList.Add(newItemContent.Content);
                    else ItemsSourceList.Insert(++newIndex, newItemContent.Content);
                    // The generated container may not exist yet, so newTab, and therefore the
                    // selection set below, can be null.
                    newTab = (ExpandTabItem)ItemContainerGenerator.ContainerFromItem(newItemContent.Content);
                }
                else
                {
                    // Direct tabs get a fixed header and inherit the control's MaxNameLength.
                    newTab = new ExpandTabItem { Header = "New Tab" }; // create a new ExpandTabItem
                    newTab.MaxNameLength = MaxNameLength;
                    // Add the tab after the SelectedItem,
                    // or at the end if the last tab item or no tab item is selected.
                    if (!(newIndex != -1 && newIndex != Items.Count - 1) || AddNewTabToEnd == true)
                        Items.Add(newTab);
                    else Items.Insert(++newIndex, newTab);
                    // Raise an optional, cancellable event after adding.
                    if (TabItemAdded != null)
                    {
                        // Only the Items branch raises TabItemAdded. Cancelling it leaves the tab
                        // in place but skips the popup refresh and selection.
                        var addedArgs = new TabItemEventArgs(newTab);
                        TabItemAdded(this, addedArgs);
                        if (addedArgs.IsCanceled)
                        {
                            return;
                        }
                        UpdatePopUpItemsSource();
                        SelectedItem = newTab;
                        return;
                    }

                }
                // Reached by the source branch and by the Items branch when no TabItemAdded
                // handler is attached.
                UpdatePopUpItemsSource();
                SelectedItem = newTab;
            }
            else
            {
                // ShowMessage carries empty NewTabItemEventArgs; handlers learn only that the
                // limit was hit.
                if (ShowMessage != null)
                {
                    NewTabItemEventArgs e = new NewTabItemEventArgs();
                    ShowMessage(this, e);
                }
            }
        }

        /// <summary>
        /// Deletes every tab whose popup entry is checked, after RemoveTabItemsEvent has had a
        /// chance to cancel. It then tries to keep the same selected index.
        /// </summary>
        internal override void BatchDeleteTabItem()
        {
            ObservableCollection<ExpandTabControlDropDownItem> itemSource = (ObservableCollection<ExpandTabControlDropDownItem>)TabItemSource;
            var allNeedDelete = itemSource.Where(p => p.IsChecked);
            if (allNeedDelete.Count() > 0)
            {
                int selectedIndex = SelectedIndex;
                // Entries are resolved to tabs by hash code before the event, so handlers receive
                // the tab list; an entry without a matching tab contributes null.
                var toBeDeleteTablist = allNeedDelete.Select(p => GetTabItemByhashCode(p.ID)).ToList();
                // Fires when tab item is being Remove.
                RemoveTabItemEventArgs removeTabItemEventArgs = new RemoveTabItemEventArgs(toBeDeleteTablist);
                if (RemoveTabItemsEvent != null)
                {
                    RemoveTabItemsEvent(this, removeTabItemEventArgs);
                    if (removeTabItemEventArgs.Cancel) return;
                }
                // The captured itemSource keeps working after deletions because the popup list is
                // only replaced later, by UpdatePopUpItemsSource.
                foreach (var item in allNeedDelete)
                {
                    var tab = GetTabItemByhashCode(item.ID);
                    if (ItemsSource != null)
                    {
                        IList source = ItemsSource as IList;
                        object dataElement = tab != null ? ItemContainerGenerator.ItemFromContainer(tab) : null;
                        if (dataElement != null && source != null) source.Remove(dataElement);
                    }
                    else this.Items.Remove(tab);
                }
                // Rebuilding the popup replaces TabItemSource; itemSource below still refers to
                // the pre-deletion list.
                UpdatePopUpItemsSource();
                // If the old index is still in range it is kept; for example, with 5 tabs, index 1
                // and 2 deleted, 3 > 1 keeps index 1. Otherwise the entry marked selected before
                // deletion is looked up, falling back to index 0 if its tab was deleted. If no
                // entry was marked selected, the selection is left unchanged.
                if (GetTabsCount() > selectedIndex) SelectedIndex = selectedIndex;
                else
                {
                    var selectctemItem = itemSource.Where(p => p.IsSelected).FirstOrDefault();
                    if (selectctemItem != null)
                    {
                        ExpandTabItem newSelectedItem = GetTabItemByhashCode(selectctemItem.ID);
                        if (newSelectedItem != null)
                        {
                            SelectedIndex = GetTabItemIndex(newSelectedItem);
                        }
                        else
                        {
                            SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear search over tab containers by hash code, the key stored in popup entry IDs. It
        /// returns null when nothing matches or a container is not generated.
        /// </summary>
        internal ExpandTabItem GetTabItemByhashCode(int hashCode)
        {
            int count = GetTabsCount();
            for (int i = 0; i < count; i++)
            {
                ExpandTabItem item = GetTabItem(i);
                if (item != null && item.GetHashCode() == hashCode) return item;
            }
            return null;
        }

        // Get the tab index from an tab item.
        public int GetTabItemIndex(ExpandTabItem item)
        {
            // For a bound source the index is found by walking the source and comparing
            // containers, since the tab itself is not in the source; it returns -1 if not found.
            if (System.Windows.Data.BindingOperations.IsDataBound(this, ItemsControl.ItemsSourceProperty))
            {
                IList source = this.ItemsSource as IList;
                int i = 0;
                foreach (var child in this.ItemsSource)
                {
                    ExpandTabItem t = this.ItemContainerGenerator.ContainerFromItem(source[i]) as ExpandTabItem;
                    if (t != null && t == item) return i;
                    i++;
                }
                return -1;
            }
            else
                return Items.IndexOf(item);
        }

        // Get a tab item by index.
        public ExpandTabItem GetTabItem(int index)
        {
            // For a bound IList source the index goes straight into the list; other enumerables
            // are walked until the index is reached, returning null past the end. In both cases
            // the result is the container, which may be null if not generated.
            if (System.Windows.Data.BindingOperations.IsDataBound(this, ItemsControl.ItemsSourceProperty))
            {
                IList source = this.ItemsSource as IList;
                if (source != null) return this.ItemContainerGenerator.ContainerFromItem(source[index]) as ExpandTabItem;
                else
                {
                    int i = 0;
                    IEnumerator enumerator = this.ItemsSource.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (i == index) return this.ItemContainerGenerator.ContainerFromItem(enumerator.Current) as ExpandTabItem;
                        i++;
                    }
                    return null;
                }
            }
            else
                return Items[index] as ExpandTabItem;
        }

        // Get the tab count.
        public int GetTabsCount()
        {
            // Counts the bound source, enumerating it fully when it is not an IList; without a
            // binding it counts Items.
            if (System.Windows.Data.BindingOperations.IsDataBound(this, ItemsControl.ItemsSourceProperty))
            {
                IList source = this.ItemsSource as IList;
                if (source != null) return source.Count;
                else
                {
                    int count = 0;
                    IEnumerator enumerator = this.ItemsSource.GetEnumerator();
                    while (enumerator.MoveNext()) count++;
                    return count;
                }
            }
            else
                return Items != null ? Items.Count : 0;
        }

        // Remove a tab item on TabControl.
        public void RemoveTabItem(ExpandTabItem tabItem)
        {
            // The selected index is captured before removal so a neighbour can be selected
            // afterwards.
            int index = this.SelectedIndex;
            if (IsFixedSize) throw new InvalidOperationException("ItemsSource is Fixed Size");
            // TabItemClosing is raised with the tab itself as sender, unlike TabItemClosed, which
            // uses this control.
            TabItemCancelEventArgs e = new TabItemCancelEventArgs(tabItem);
            // Fires when tab item is being removed.
            if (TabItemClosing != null) TabItemClosing(tabItem, e);
            // Wether the removal has been cancelled.
            if (e.Cancel) return;

            // Get the bindings
            if (ItemsSource != null)
            {
                IList source = ItemsSource as IList;
                object dataElement = ItemContainerGenerator.ItemFromContainer(tabItem);
                if (dataElement != null && source != null) source.Remove(dataElement);
            }
            else
                Items.Remove(tabItem);
            // Fires when tab item was removed.
            if (TabItemClosed != null) TabItemClosed(this, new TabItemEventArgs(tabItem));
            this.UpdatePopUpItemsSource();
            // When the old index falls off the end, the previous tab is selected. For example,
            // with 3 tabs and index 2 selected, removal leaves 2 tabs, 2 <= 2 holds, so index 1 is
            // selected. Otherwise the same index is kept and now shows the next tab.
            if (GetTabsCount() <= index) SelectedIndex = index - 1;
            else SelectedIndex = index;
        }

        /// <summary>
        /// Moves one tab by removing it and reinserting it at the target index in either the bound
        /// source or Items, then raises TabItemMove, refreshes the popup and restores the earlier
        /// selection.
        /// </summary>
        private void MoveTabItem2Index(ExpandTabItem expandTabItem, int index, MoveType moveType)
        {

            int oldIndex = GetTabItemIndex(expandTabItem);
            // Negative targets and tabs that are not found are ignored, and moving to the current
            // index does nothing, so TabItemMoving is raised only for real moves.
            if (index < 0 || oldIndex < 0) return;
            if (oldIndex == index) return;
            if (TabItemMoving != null)
            {
                CancelEventArgs ex = new CancelEventArgs
                {
                    Cancel = false
                };
                TabItemMoving(this, ex);
                if (ex.Cancel) return;
            }
            // Removing and reinserting can change the selection, so the selected item is saved
            // here and restored at the end.
            var selectedItemTemp = SelectedItem;
            if (ItemsSource != null)
            {
                IList source = (IList)ItemsSource;
                object dataElement = ItemContainerGenerator.ItemFromContainer(expandTabItem);
                source.Remove(dataElement);
                source.Insert(index, dataElement);
                TabItemMoveEventArgs e = new TabItemMoveEventArgs(expandTabItem, index);
                if (TabItemMove != null) TabItemMove(this, e);
            }
            else
            {
                Items.Remove(expandTabItem);
                // Targets at or beyond the count after removal become an append.
                if (index + 1 > Items.Count) Items.Add(expandTabItem);
                else this.Items.Insert(index, expandTabItem);
                TabItemMoveEventArgs e = new TabItemMoveEventArgs(expandTabItem, index);
                if (TabItemMove != null) TabItemMove(this, e);
            }
            // Top moves rebuild the popup without re-checking; up/down moves re-check the moved
            // tab by hash code.
            if (moveType == MoveType.MoveTop) UpdatePopUpItemsSource();
            else UpdatePopUpItemsSource(expandTabItem.GetHashCode());
            SelectedItem = selectedItemTemp;
        }
        /// <summary>
        /// Initial paging setup, skipped until the scroll viewer exists. It computes the page size,
        /// takes the first page of Items, and either selects the first shown tab or, when something
        /// is already selected, rebuilds the popup and reassigns the selection.
        /// </summary>
        private void LoadPagerInfo()
        {
            if (scrollViewer == null) return;
            _showPagerCount = (int)scrollViewer.ActualWidth / 151;

            ShowTabItem = this.Items.IListTake(_showPagerCount);
            // With nothing selected and no tabs, both arrows are hidden. With tabs present, the
            // first shown tab is selected, the page is set to 1 and the left arrow is hidden; the
            // right arrow is hidden only when all tabs fit on one page.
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
                    SelectedIndex = GetTabItemIndex((ExpandTabItem)ShowTabItem[0]);
                    pagerIndex = 1;
                    LeftVisable = false;
                    if (GetTabsCount() <= _showPagerCount) RightVisable = false;
                }
            }
            else
            {
                UpdatePopUpItemsSource();
                // Reassigning the already selected item runs the selection path again, which
                // recomputes the page for it.
                SelectedItem = Items[SelectedIndex];
            }
        }


        /// <summary>
        /// Derives the page holding the selected tab as a ceiling division. For example, with 4 per
        /// page and SelectedIndex 5: 6 / 4 = 1 with remainder 2, so page 2, showing items 4 to 7.
        /// The left arrow shows past page 1, and the right arrow shows while tabs remain beyond
        /// this page.
        /// </summary>
        private void UpdatePagerInfo()
        {
            if (_showPagerCount == 0) return;
            int tempPageIndex = (SelectedIndex + 1) / _showPagerCount;
            if ((SelectedIndex + 1) % _showPagerCount > 0) tempPageIndex++;
            ShowTabItem = this.Items.IListSkip((tempPageIndex - 1) * _showPagerCount)
                .IListTake(_showPagerCount);
            pagerIndex = tempPageIndex;
            if (pagerIndex > 1) LeftVisable = true; else LeftVisable = false;
            if (GetTabsCount() > _showPagerCount * pagerIndex) RightVisable = true; else RightVisable = false;
        }

        /// <summary>
        /// Steps one page back by moving the selection back one page width, clamped at 0. The
        /// resulting selection change recomputes pagerIndex. For example, with 4 per page, index 6
        /// becomes 2. TabItemGotFocusEvent is then raised for the new selection.
        /// </summary>
        internal override void MovePagerUp()
        {
            if (pagerIndex == 0) return;
            pagerIndex--;
            PagerIndexChanged(SelectedIndex - _showPagerCount);

            TabItemSelectEventArgs tabItemEditEventArgs = new TabItemSelectEventArgs(SelectedItem as ExpandTabItem);
            if (TabItemGotFocusEvent != null) TabItemGotFocusEvent(this, tabItemEditEventArgs);
        }

        internal override void MovePagerDown()
        {
            int tubItemSourceCount = GetTabsCount();
            // The last page number is a ceiling division; for example, 10 tabs with 4 per page
            // gives 2 + 1 = 3 pages, and no move happens from page 3.
            int maxPageIndex = tubItemSourceCount / _showPagerCount + (tubItemSourceCount % _showPagerCount > 0 ? 1 : 0);
            if (pagerIndex == maxPageIndex) return;
            pagerIndex++;
            PagerIndexChanged(SelectedIndex + _showPagerCount);

            TabItemSelectEventArgs tabItemEditEventArgs = new TabItemSelectEventArgs(SelectedItem as ExpandTabItem);
            if (TabItemGotFocusEvent != null) TabItemGotFocusEvent(this, tabItemEditEventArgs);
        }

        /// <summary>
        /// Clamps the requested index into the tab range; for example, with 10 tabs a request of 12
        /// selects 9 and a request of -2 selects 0.
        /// </summary>
        private void PagerIndexChanged(int newSelectIndex = 0)
        {
            if (newSelectIndex >= GetTabsCount()) SelectedIndex = GetTabsCount() - 1;
            else if (newSelectIndex < 0) SelectedIndex = 0;
            else SelectedIndex = newSelectIndex;
        }

        /// <summary>
        /// Tells MoveTabItem2Index how to refresh the popup: MoveTop skips re-checking the moved
        /// tab, while MoveUp and MoveDown re-check it.
        /// </summary>
        private enum MoveType
        {
            MoveUp,
            MoveDown,
            MoveTop
        }
    }
}
