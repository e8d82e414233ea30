/*
 * Provides the behaviour-only base for an extended WPF tab control. It registers a set of
 * dependency properties, clamps and gates their values, and hands most visible reactions to
 * abstract members that a derived type implements together with its template. Property changes
 * flow through static callbacks that cast the sender back to this type and call the matching
 * abstract method, while coercion callbacks turn several Allow and IsShow flags off when
 * ItemsSource is not a resizable IList. OnApplyTemplate calls InitControl, which looks up named
 * template parts, wires their clicks to the abstract add, delete, pager and item-move methods, and
 * hooks size changes and the owning window's PreviewKeyDown. The window hook is redone on Loaded
 * and dropped on Unloaded, so key presses reach OnTabControlKeyDown while the mouse is over the
 * control.
 */
using System;
using System.Windows.Controls.Primitives;
using WELRITO.Controls.Helpers;
using System.Windows;
using System.Collections.Generic;
using WELRITO.Controls.TabControl;
using WELRITO.Controls;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections;

namespace WELRITO.Controls
{
    /// <summary>
    /// ExpandTabControlBase实现了ExpandTabControl的所有功能的逻辑代码，但不包含界面
    /// 设置继承自ExpandTabControlBase类而不是直接继承自TabControl类，是为了方便你自己根据需要，
    /// 可以更简单的设计自己的界面。
    /// </summary>
    [TemplatePartAttribute(Name = "PART_DropDown", Type = typeof(System.Windows.Controls.Primitives.ToggleButton))]
    [TemplatePartAttribute(Name = "PART_RepeatLeft", Type = typeof(System.Windows.Controls.Primitives.RepeatButton))]
    [TemplatePartAttribute(Name = "PART_RepeatRight", Type = typeof(System.Windows.Controls.Primitives.RepeatButton))]
    [TemplatePartAttribute(Name = "PART_NewTabButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePartAttribute(Name = "PART_ScrollViewer", Type = typeof(System.Windows.Controls.ScrollViewer))]
    [TemplatePartAttribute(Name = "PART_EditTabButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePartAttribute(Name = "PART_RemoveTabButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePartAttribute(Name = "PART_MoveTabLeftButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    [TemplatePartAttribute(Name = "PART_MoveTabRightButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    public abstract class ExpandTabControlBase : System.Windows.Controls.TabControl
    {
        /// <summary>
        /// Filled in InitControl from the template child named PART_ScrollViewer. It stays null
        /// until a template is applied, and the hard cast there throws if that part exists but is
        /// not a ScrollViewer.
        /// </summary>
        internal System.Windows.Controls.ScrollViewer scrollViewer = null;
        /// <summary>
        /// Looked up in InitControl under the name Part_OperateItemsScrollViewer with the same
        /// hard-cast rule, so a template may omit it but must not give that name to another element
        /// type.
        /// </summary>
        internal ScrollViewer Part_OperateItemsScrollViewer = null;
        /// <summary>
        /// Template child named TabPanel, which must be a StackPanel. OnMinMaxChanged invalidates
        /// its measure so that a new tab size limit takes effect on the next layout pass.
        /// </summary>
        internal System.Windows.Controls.StackPanel tabPanel = null;
        internal ToggleButton _toggleButton;
        /// <summary>
        /// Result of DependencyObjectHelper.FindParentControl&lt;ScrollViewer&gt; for this control,
        /// taken again each time the template is applied; this class only stores it.
        /// </summary>
        internal System.Windows.Controls.ScrollViewer ParentScrollView = null;
        /// <summary>
        /// Template child named Part_Popup, hard-cast to Popup, so an element of that name with the
        /// wrong type throws during InitControl.
        /// </summary>
        internal Popup Part_Popup = null;
        /// <summary>
        /// Template button named Part_UpBtn. Its click calls MoveItemUp with no item, leaving the
        /// default null argument for the derived type to interpret.
        /// </summary>
        internal ButtonBase Part_UpBtn = null;
        /// <summary>
        /// Counterpart named Part_DownBtn, whose click calls MoveItemDown with the default null
        /// item.
        /// </summary>
        internal ButtonBase Part_DownBtn = null;
        /// <summary>
        /// Found under PART_NewTabButton; each click runs AddTabItem.
        /// </summary>
        internal ButtonBase _addNewButton;
        /// <summary>
        /// Found under PART_RemoveTabButton; each click runs BatchDeleteTabItem.
        /// </summary>
        internal ButtonBase _RemoveButton;
        /// <summary>
        /// Holds the part named PART_RepeatLeft, whose clicks page with MovePagerUp.
        /// </summary>
        internal ButtonBase _moveLeftButtton;
        /// <summary>
        /// Holds PART_RepeatRight, whose clicks page with MovePagerDown.
        /// </summary>
        internal ButtonBase _moveRightButton;
        /// <summary>
        /// The window whose PreviewKeyDown is currently hooked. Keeping it lets the handler be
        /// detached from that same window before a new one is looked up, so moving to another
        /// window leaves no stale subscription.
        /// </summary>
        internal Window ParentWindow = null;
        #region AddNewButtonTooltip
        /// <summary>
        /// Like the other tooltip strings in these regions, this is a plain public field rather
        /// than a dependency property. XAML can assign it but cannot bind to it, and a change
        /// raises no notification.
        /// </summary>
        public string AddNewButtonTooltip;
        #endregion

        #region EditButtonTooltip
        public string EditButtonTooltip;
        #endregion

        #region RemoveButtonTooltip
        public string RemoveButtonTooltip;
        #endregion

        #region MoveLeftButtonTooltip
        public string MoveLeftButtonTooltip;
        #endregion

        #region MoveRightButtonTooltip
        public string MoveRightButtonTooltip;
        #endregion

        #region 依赖属性，允许TabItem自动化时新建

        /// <summary>
        /// Assigned in the static constructor. It defaults to true and is coerced by
        /// OnCoerceAllowAddNewCallback, and a change in the effective value calls
        /// SetAddNewButtonVisibility.
        /// </summary>
        public static readonly DependencyProperty AllowAddNewProperty = null;

        /// <summary>
        /// Key of a read-only property: only code holding this key can call SetValue on it, while
        /// IsUsingItemsSourceProperty is the identifier for reading and binding. The default is
        /// false.
        /// </summary>
        public static readonly DependencyPropertyKey IsUsingItemsSourcePropertyKey = null;

        public static readonly DependencyProperty IsUsingItemsSourceProperty = null;

        /// <summary>
        /// Auto-property, not a dependency property, so it starts at 0 and cannot be a binding
        /// target.
        /// </summary>
        public int MaxNameLength
        {
            get;
            set;
        }

        /// <summary>
        /// Also a plain auto-property; as a uint it starts at 0 and can never be negative.
        /// </summary>
        public uint TabItemMaxCount
        {
            get;
            set;
        }

   
        #endregion

        #region TabItemNormalBackground
        /// <summary>
        /// Identifier for TabItemSelectedBackground, whose wrapper sits in a later region. It is
        /// registered with a null default.
        /// </summary>
        public static readonly DependencyProperty TabItemSelectedBackgroundProperty = null;
        public static readonly DependencyProperty TabItemNormalBackgroundProperty = null;
        /// <summary>
        /// The brush properties in this group default to null and have no change callbacks, so new
        /// values reach the UI only through whatever template or style reads them.
        /// </summary>
        public System.Windows.Media.Brush TabItemNormalBackground
        {
            get { return (System.Windows.Media.Brush)GetValue(TabItemNormalBackgroundProperty); }
            set { SetValue(TabItemNormalBackgroundProperty, value); }
        }
        #endregion

        #region TabItemMouseOverBackground
        public static readonly DependencyProperty TabItemMouseOverBackgroundProperty = null;
        public System.Windows.Media.Brush TabItemMouseOverBackground
        {
            get { return (System.Windows.Media.Brush)GetValue(TabItemMouseOverBackgroundProperty); }
            set { SetValue(TabItemMouseOverBackgroundProperty, value); }
        }
        #endregion

        #region 绑定Background属性区
        /// <summary>
        /// 绑定Background属性
        /// </summary>
        public System.Windows.Media.Brush TabItemSelectedBackground
        {
            get { return (System.Windows.Media.Brush)GetValue(TabItemSelectedBackgroundProperty); }
            set { SetValue(TabItemSelectedBackgroundProperty, value); }
        }
        #endregion

        /// <summary>
        /// The getter returns the effective value after coercion. It can therefore read false right
        /// after being set to true when ItemsSource is not a resizable IList.
        /// </summary>
        public bool AllowAddNew
        {
            get { return (bool)GetValue(AllowAddNewProperty); }

            set { SetValue(AllowAddNewProperty, value); }
        }

        /// <summary>
        /// The static coerce wrappers cast to this base type, so coercing these properties works
        /// on any subclass.
        /// </summary>
        private static object OnCoerceAllowAddNewCallback(System.Windows.DependencyObject d, object basevalue)
        {
            // Overload resolution picks the private instance method of the same name, which takes
            // only the base value.
            return ((ExpandTabControlBase)d).OnCoerceAllowAddNewCallback(basevalue);
        }





        #region AllowMove

        public static readonly DependencyProperty AllowMoveProperty = null;
        /// <summary>
        /// 是否允许移动tabitem
        /// </summary>
        public bool AllowMove
        {
            // Defaults to false and has neither a callback nor coercion. Toggling it triggers
            // nothing in this class, and it is not limited by ItemsSource.
            get { return (bool)GetValue(AllowMoveProperty); }
            set { SetValue(AllowMoveProperty, value); }
        }
        #endregion
        #region AllowRemove

        /// <summary>
        /// 是否可以删除TabItem中的所有项
        /// </summary>
        public static readonly DependencyProperty AllowRemoveProperty = null;

        /// <summary>
        /// 获取或设置是否允许删除TabItem中的所有项
        /// </summary>
        public bool AllowRemove
        {
            // Effective value after OnCoerceAllowAllowRemoveTabsCallback, which also forces false
            // when the bound IList is empty.
            get { return (bool)GetValue(AllowRemoveProperty); }

            set { SetValue(AllowRemoveProperty, value); }
        }

        /// <summary>
        /// Static bridge that WPF invokes for AllowRemove; it forwards to the instance overload of
        /// the same name.
        /// </summary>
        private static object OnCoerceAllowAllowRemoveTabsCallback(System.Windows.DependencyObject d, object baseValue)
        {
            return ((ExpandTabControlBase)d).OnCoerceAllowAllowRemoveTabsCallback(baseValue);
        }
        #endregion

        #region AllowDelete
        /// <summary>
        /// 是否允许删除tabitem，该属性只在tabitem自动生成时有效
        /// </summary>
        public static readonly DependencyProperty AllowDeleteProperty = null;

        /// <summary>
        /// 获取或设置是否允许删除
        /// </summary>
        public bool AllowDelete
        {
            // Effective value after OnCoerceAllowDeleteCallback; a change calls
            // SetTabItemsCloseButtonVisibility.
            get { return (bool)GetValue(AllowDeleteProperty); }

            set { SetValue(AllowDeleteProperty, value); }
        }

        /// <summary>
        /// Registered as AllowDelete's coercion callback. It forwards to
        /// OnCoerceAllowDeleteCallback, an instance method with a different name from this one.
        /// </summary>
        private static object OnCoerceAllowDeleteNewCallback(System.Windows.DependencyObject d, object basevalue)
        {
            return ((ExpandTabControlBase)d).OnCoerceAllowDeleteCallback(basevalue);
        }
        #endregion

        #region AllowEdit
        /// <summary>
        /// 是否允许编辑tabitem
        /// </summary>
        public static readonly DependencyProperty AllowEditProperty = null;

        /// <summary>
        /// 获取或设置是否允许编辑tabitem
        /// </summary>
        public bool AllowEdit
        {
            // AllowEdit has no coercion, so unlike AllowDelete it keeps its set value whatever
            // ItemsSource holds; a change calls SetTabItemsAllowEditState.
            get { return (bool)GetValue(AllowEditProperty); }

            set { SetValue(AllowEditProperty, value); }
        }
        #endregion

        #region SelectNewTabOnCreate
        public static readonly DependencyProperty SelectNewTabOnCreateProperty = null;
        public bool SelectNewTabOnCreate
        {
            // Defaults to true with no callback, so this class does nothing when it changes.
            get { return (bool)GetValue(SelectNewTabOnCreateProperty); }
            set { SetValue(SelectNewTabOnCreateProperty, value); }
        }
        #endregion
        #region AddNewTabToEnd
        public static readonly DependencyProperty AddNewTabToEndProperty = null;
        public bool AddNewTabToEnd
        {
            // Defaults to true and, as with SelectNewTabOnCreate, has no callback.
            get { return (bool)GetValue(AddNewTabToEndProperty); }
            set { SetValue(AddNewTabToEndProperty, value); }
        }
        #endregion

        #region TabItemMinWidth
        /// <summary>
        /// 自动生成的tabitem最小宽度
        /// </summary>
        public static readonly DependencyProperty TabItemMinWidthProperty = null;

        /// <summary>
        /// 获取或设置TabItemMinWidth  长度最小值
        /// </summary>
        public double TabItemMinWidth
        {
            // Defaults to 20; the value read back is the one coerced by CoerceMinWidth.
            get { return (double)GetValue(TabItemMinWidthProperty); }

            set { SetValue(TabItemMinWidthProperty, value); }
        }

        /// <summary>
        /// Keeps the minimum within 0 and TabItemMaxWidth. With the max at 100, setting 150 yields
        /// 100 and setting -5 yields 0; a NaN fails both comparisons and also becomes 0. Together
        /// with CoerceMaxWidth this keeps min no greater than max for ordinary numbers, whichever
        /// of the two is set second.
        /// </summary>
        private static object CoerceMinWidth(System.Windows.DependencyObject d, object value)
        {
            ExpandTabControlBase ctl = (ExpandTabControlBase)d;
            double v = (double)value;
            if (v > ctl.TabItemMaxWidth)
                return ctl.TabItemMaxWidth;

            // Returns v only when it is positive, so 0 and negatives both come out as 0.
            return v > 0.0d ? v : 0.0d;
        }
        #endregion

        #region TabItemMinHeight

        /// <summary>
        /// 自动生成的tabitem最小高度
        /// </summary>
        public static readonly DependencyProperty TabItemMinHeightProperty = null;

        /// <summary>
        /// 获取或设置TabItemMinHeight  高度最小值
        /// </summary>
        public double TabItemMinHeight
        {
            // Defaults to 20 and is coerced by CoerceMinHeight.
            get { return (double)GetValue(TabItemMinHeightProperty); }

            set { SetValue(TabItemMinHeightProperty, value); }
        }

        /// <summary>
        /// Same clamp as CoerceMinWidth on the vertical axis. With TabItemMaxHeight at 30, a
        /// requested 40 becomes 30 and -1 becomes 0.
        /// </summary>
        private static object CoerceMinHeight(System.Windows.DependencyObject d, object value)
        {
            ExpandTabControlBase ctl = (ExpandTabControlBase)d;
            double v = (double)value;
            if (v > ctl.TabItemMaxHeight)
                return ctl.TabItemMaxHeight;
            return v > 0.0d ? v : 0.0d;
        }
        #endregion

        #region TabItemMaxWidth

        /// <summary>
        /// 自动生成的tabitem最大宽度
        /// </summary>
        public static readonly DependencyProperty TabItemMaxWidthProperty = null;

        /// <summary>
        /// 获取或设置TabItemMaxWidth  长度最大值
        /// </summary>
        public double TabItemMaxWidth
        {
            // Defaults to positive infinity, so until it is set there is no upper limit and
            // CoerceMinWidth never lowers the minimum.
            get { return (double)GetValue(TabItemMaxWidthProperty); }

            set { SetValue(TabItemMaxWidthProperty, value); }
        }

        /// <summary>
        /// Raises a maximum that would fall below the current minimum. With TabItemMinWidth at 20,
        /// setting 10 yields 20, while 200 is kept. It has no lower bound of its own; the minimum's
        /// floor of 0 supplies one.
        /// </summary>
        private static object CoerceMaxWidth(System.Windows.DependencyObject d, object value)
        {
            ExpandTabControlBase ctl = (ExpandTabControlBase)d;
            double v = (double)value;
            if (v < ctl.TabItemMinWidth)
                return ctl.TabItemMinWidth;
            return v;
        }
        #endregion

        #region TabItemMaxHeight

        /// <summary>
        /// 自动生成tabitem的最大高度
        /// </summary>
        public static readonly DependencyProperty TabItemMaxHeightProperty = null;

        /// <summary>
        /// 获取或设置TabItemMaxHeight  高度最大值
        /// </summary>
        public double TabItemMaxHeight
        {
            // Defaults to positive infinity and is coerced by CoerceMaxHeight.
            get { return (double)GetValue(TabItemMaxHeightProperty); }

            set { SetValue(TabItemMaxHeightProperty, value); }
        }

        /// <summary>
        /// Vertical twin of CoerceMaxWidth: with TabItemMinHeight at 20, a requested 15 becomes 20.
        /// </summary>
        private static object CoerceMaxHeight(System.Windows.DependencyObject d, object value)
        {
            ExpandTabControlBase ctl = (ExpandTabControlBase)d;
            double v = (double)value;
            if (v < ctl.TabItemMinHeight)
                return ctl.TabItemMinHeight;
            return v;
        }

        /// <summary>
        /// Shared change callback of all four size limits. Without a template there is no panel
        /// yet, so nothing is done. Otherwise only the panel's measure is invalidated; the items
        /// themselves are not touched here.
        /// </summary>
        private static void OnMinMaxChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ExpandTabControlBase ctl = (ExpandTabControlBase)d;
            if (ctl.Template == null)
                return;

            // tabPanel can still be null when the template has no element named TabPanel.
            if (ctl.tabPanel != null)
                ctl.tabPanel.InvalidateMeasure();
        }
        #endregion

        #region UIVisibility

        #region IsDropDownOpen

        /// <summary>
        /// 获取或设置下拉按钮ToggleButton.IsChecked属性
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = null;

        /// <summary>
        /// 获取或设置下拉按钮ToggleButton.IsChecked属性
        /// </summary>
        public bool IsDropDownOpen
        {
            // Each change of this value, from code or a binding, calls IsOpenDropDownChanged.
            // There is no coercion, so it is not gated by ItemsSource.
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        #endregion

        #region IsShowDropDown

        /// <summary>
        /// 是否显示下拉箭头按钮
        /// </summary>
        public static readonly DependencyProperty IsShowDropDownProperty = null;

        /// <summary>
        /// 获取或设置是否显示下拉按钮
        /// </summary>
        public bool IsShowDropDown
        {
            // Effective value after the ItemsSource gate; a change calls
            // SetDropDownButtonVisibility.
            get { return (bool)GetValue(IsShowDropDownProperty); }
            set { SetValue(IsShowDropDownProperty, value); }
        }

        /// <summary>
        /// Static coercion entry for IsShowDropDown, forwarding to the instance overload.
        /// </summary>
        private static object OnCoerceIsShowDropDownButtonCallback(System.Windows.DependencyObject d, object basevalue)
        {
            return ((ExpandTabControlBase)d).OnCoerceIsShowDropDownButtonCallback(basevalue);
        }
        #endregion

        #region IsShowRepeatLeftButton

        /// <summary>
        /// 是否显示向左箭头按钮
        /// </summary>
        public static readonly DependencyProperty IsShowRepeatLeftButtonProperty = null;

        /// <summary>
        /// 获取或设置是否显示向左箭头按钮
        /// </summary>
        public bool IsShowRepeatLeftButton
        {
            // Gated like IsShowDropDown; a change of the effective value calls
            // SetRepeatLeftButtonVisibility.
            get { return (bool)GetValue(IsShowRepeatLeftButtonProperty); }
            set { SetValue(IsShowRepeatLeftButtonProperty, value); }
        }

        private static object OnCoerceIsShowRepeatLeftButtonCallback(System.Windows.DependencyObject d, object basevalue)
        {
            return ((ExpandTabControlBase)d).OnCoerceIsShowRepeatLeftButtonCallback(basevalue);
        }
        #endregion

        #region IsShowRepeatRightButton

        /// <summary>
        /// 是否显示向右箭头按钮
        /// </summary>
        public static readonly DependencyProperty IsShowRepeatRightButtonProperty = null;

        /// <summary>
        /// 获取或设置是否显示向右箭头按钮
        /// </summary>
        public bool IsShowRepeatRightButton
        {
            // Gated the same way; a change calls SetRepeatRightButtonVisibility.
            get { return (bool)GetValue(IsShowRepeatRightButtonProperty); }
            set { SetValue(IsShowRepeatRightButtonProperty, value); }
        }

        private static object OnCoerceIsShowRepeatRightButtonCallback(System.Windows.DependencyObject d, object basevalue)
        {
            return ((ExpandTabControlBase)d).OnCoerceIsShowRepeatRightButtonCallback(basevalue);
        }
        #endregion

        #region ShowTabItem

        /// <summary>
        /// 可见的TabItem
        /// </summary>
        public static readonly DependencyProperty ShowTabItemProperty = null;

        /// <summary>
        /// 可见的TabItem
        /// </summary>
        public IList ShowTabItem
        {
            // Registered without metadata, so it defaults to null and has no callback; readers
            // must handle a null list.
            get { return (IList)GetValue(ShowTabItemProperty); }
            set { SetValue(ShowTabItemProperty, value); }
        }
        #endregion

        #region LeftVisable

        public static readonly DependencyProperty LeftVisableProperty = null;

        /// <summary>
        /// The visibility flags in this and the following regions default to true and carry no
        /// callbacks, so a change is acted on only by whatever binds to or reads them.
        /// </summary>
        public bool LeftVisable
        {
            get { return (bool)GetValue(LeftVisableProperty); }
            set { SetValue(LeftVisableProperty, value); }
        }

        #endregion

        #region RightVisable
        public static readonly DependencyProperty RightVisableProperty = null;

        public bool RightVisable
        {
            get { return (bool)GetValue(RightVisableProperty); }
            set { SetValue(RightVisableProperty, value); }
        }

        #endregion

        #region UpVisable
        public static readonly DependencyProperty UpVisableProperty = null;

        public bool UpVisable
        {
            get { return (bool)GetValue(UpVisableProperty); }
            set { SetValue(UpVisableProperty, value); }
        }

        #endregion

        #region DownVisable
        public static readonly DependencyProperty DownVisableProperty = null;

        public bool DownVisable
        {
            get { return (bool)GetValue(DownVisableProperty); }
            set { SetValue(DownVisableProperty, value); }
        }
        #endregion

        #region RemoveVisable
        public static readonly DependencyProperty RemoveVisableProperty = null;

        public bool RemoveVisable
        {
            get { return (bool)GetValue(RemoveVisableProperty); }
            set { SetValue(RemoveVisableProperty, value); }
        }
        #endregion

        #endregion

        #region 属性判断逻辑及设置属性

        /// <summary>
        /// 设置AddNewButton可见状态
        /// </summary>
        private static void OnAllowAddNewChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((ExpandTabControlBase)d).SetAddNewButtonVisibility();
        }


        /// <summary>
        /// Called by OnAllowAddNewChanged, which WPF raises only when the effective, coerced value
        /// changes. Setting true while ItemsSource forces false therefore calls nothing.
        /// </summary>
        public abstract void SetAddNewButtonVisibility();

        /// <summary>
        /// 允许删除tabitem
        /// </summary>
        private static void OnAllowDeleteChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ExpandTabControlBase ctl = (ExpandTabControlBase)d;
            // Runs after the effective AllowDelete value changes, including a change produced when
            // the property is coerced again.
            ctl.SetTabItemsCloseButtonVisibility();
        }

        public abstract void SetTabItemsCloseButtonVisibility();

        /// <summary>
        /// 允许编辑tabitem
        /// </summary>
        private static void OnAllowEditChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ExpandTabControlBase ctl = (ExpandTabControlBase)d;
            // AllowEdit has no coercion, so this runs on every change of the set value.
            ctl.SetTabItemsAllowEditState();
        }

        public abstract void SetTabItemsAllowEditState();

        /// <summary>
        /// 设置AllowRemove的可见性
        /// </summary>
        private static void OnAllowRemoveTabsChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((ExpandTabControlBase)d).SetRemoveTabsButtonVisibility();
        }

        /// <summary>
        /// Reached from OnAllowRemoveTabsChanged after the effective AllowRemove value changes.
        /// That value can turn false when a coercion finds the bound list empty.
        /// </summary>
        public abstract void SetRemoveTabsButtonVisibility();

        public abstract void UpdateSelectedContentEnabled();


        #region IsShowDropDown
        /// <summary>
        /// 设置下拉按钮可见性
        /// </summary>
        private static void OnIsShowDropDownChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((ExpandTabControlBase)d).SetDropDownButtonVisibility();
        }

        /// <summary>
        /// Reached from OnIsShowDropDownChanged whenever the gated IsShowDropDown value changes.
        /// </summary>
        public abstract void SetDropDownButtonVisibility();


        #endregion

        #region IsDropDownOpen
        /// <summary>
        /// 当下拉按钮状态改变时，通知控件处理drop down菜单
        /// </summary>
        private static void IsOpenDropDownPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as ExpandTabControlBase;
            // Runs for every change of IsDropDownOpen, in either direction.
            control.IsOpenDropDownChanged();
        }

        public abstract void IsOpenDropDownChanged();
        #endregion

        #region IsShowRepeatLeftButton
        /// <summary>
        /// 设置向左箭头按钮可见性
        /// </summary>
        private static void OnIsShowRepeatLeftButtonChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((ExpandTabControlBase)d).SetRepeatLeftButtonVisibility();
        }

        public abstract void SetRepeatLeftButtonVisibility();

        /// <summary>
        /// Paging steps wired to the PART_RepeatLeft and PART_RepeatRight clicks in InitControl;
        /// how far a step moves is left to the derived type.
        /// </summary>
        internal abstract void MovePagerUp();

        internal abstract void MovePagerDown();

        /// <summary>
        /// With the default null item, as passed by the Part_UpBtn click, the derived type decides
        /// which item moves. The parameter lets a caller name a dropdown item explicitly.
        /// </summary>
        internal abstract void MoveItemUp(ExpandTabControlDropDownItem item = null);

        /// <summary>
        /// Counterpart for Part_DownBtn, also called from there with a null item.
        /// </summary>
        internal abstract void MoveItemDown(ExpandTabControlDropDownItem item = null);
        #endregion

        #region IsShowRepeatRightButton
        /// <summary>
        /// 设置向右箭头按钮可见性
        /// </summary>
        private static void OnIsShowRepeatRightButtonChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((ExpandTabControlBase)d).SetRepeatRightButtonVisibility();
        }
        public abstract void SetRepeatRightButtonVisibility();
        #endregion

        #endregion

        #region 构造函数
        /// <summary>
        /// Runs once, before the first instance is created or any static member is used. Every
        /// identifier is first set to null and then registered further down, so each one holds a
        /// registered property by the time this constructor returns.
        /// </summary>
        static ExpandTabControlBase()
        {
            AllowAddNewProperty = null;
            TabItemSelectedBackgroundProperty = null;
            IsUsingItemsSourcePropertyKey = null;
            IsUsingItemsSourceProperty = null;
            TabItemNormalBackgroundProperty = null;
            AllowMoveProperty = null;
            AllowRemoveProperty = null;
            AllowDeleteProperty = null;
            AllowEditProperty = null;
            TabItemMouseOverBackgroundProperty = null;
            SelectNewTabOnCreateProperty = null;
            AddNewTabToEndProperty = null;
            TabItemMinWidthProperty = null;
            TabItemMinHeightProperty = null;
            TabItemMaxWidthProperty = null;
            TabItemMaxHeightProperty = null;
            IsDropDownOpenProperty = null;
            IsShowDropDownProperty = null;
            IsShowRepeatLeftButtonProperty = null;
            IsShowRepeatRightButtonProperty = null;
            ShowTabItemProperty = null;
            RightVisableProperty = null;
            UpVisableProperty = null;
            DownVisableProperty = null;
            RemoveVisableProperty = null;
            LeftVisableProperty = null;

            // The style key override targets the derived ExpandTabControl type, so that type looks
            // up its implicit style under its own type. This static constructor runs before any
            // instance of a derived type is constructed, so the override is already in place.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpandTabControl), new FrameworkPropertyMetadata(typeof(ExpandTabControl)));
            // Gives this type its own TabStripPlacement metadata, with Top as the default and
            // OnTabStripPlacementChanged as the change callback.
            TabStripPlacementProperty.AddOwner(typeof(ExpandTabControlBase), new FrameworkPropertyMetadata(Dock.Top, OnTabStripPlacementChanged));

            #region Properties

            // This property will be false only if the user of this control databinds the TabControl via its ItemsSource. For such cases,
            // AddNewTab and related functinality does not apply, because if it adds something to the control, it will get erased after re-binding.

            AllowAddNewProperty =
                DependencyProperty.Register("AllowAddNew", typeof(bool), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(true, OnAllowAddNewChanged, OnCoerceAllowAddNewCallback));

            IsUsingItemsSourcePropertyKey =
            DependencyProperty.RegisterReadOnly("IsUsingItemsSource", typeof(bool), typeof(ExpandTabControlBase),
                new UIPropertyMetadata(false));
            IsUsingItemsSourceProperty = IsUsingItemsSourcePropertyKey.DependencyProperty;

            AllowMoveProperty =
                DependencyProperty.Register("AllowMove", typeof(bool), typeof(ExpandTabControlBase), new FrameworkPropertyMetadata(false));

            // AllowRemove defaults to true; its coercion adds a list-count test to the ItemsSource
            // gate.
            AllowRemoveProperty =
                DependencyProperty.Register("AllowRemove", typeof(bool), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(true, OnAllowRemoveTabsChanged, OnCoerceAllowAllowRemoveTabsCallback));

            AllowDeleteProperty =
                DependencyProperty.Register("AllowDelete", typeof(bool), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(true, OnAllowDeleteChanged, OnCoerceAllowDeleteNewCallback));

            AllowEditProperty =
                DependencyProperty.Register("AllowEdit", typeof(bool), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(true, OnAllowEditChanged));

            SelectNewTabOnCreateProperty =
                DependencyProperty.Register("SelectNewTabOnCreate", typeof(bool), typeof(ExpandTabControlBase), new UIPropertyMetadata(true));

            AddNewTabToEndProperty =
                DependencyProperty.Register("AddNewTabToEnd", typeof(bool), typeof(ExpandTabControlBase), new UIPropertyMetadata(true));

            // The minimum defaults of 20 and the maximum defaults of infinity already satisfy the
            // min-not-above-max rule that the coercion callbacks maintain. All four properties
            // share OnMinMaxChanged.
            TabItemMinWidthProperty =
                DependencyProperty.Register("TabItemMinWidth", typeof(double), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(20.0d, OnMinMaxChanged, CoerceMinWidth));

            TabItemMinHeightProperty =
                DependencyProperty.Register("TabItemMinHeight", typeof(double), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(20.0d, OnMinMaxChanged, CoerceMinHeight));

            TabItemMaxWidthProperty =
                DependencyProperty.Register("TabItemMaxWidth", typeof(double), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(double.PositiveInfinity, OnMinMaxChanged, CoerceMaxWidth));

            TabItemMaxHeightProperty =
                DependencyProperty.Register("TabItemMaxHeight", typeof(double), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(double.PositiveInfinity, OnMinMaxChanged, CoerceMaxHeight));

            TabItemNormalBackgroundProperty =
                DependencyProperty.Register("TabItemNormalBackground", typeof(Brush), typeof(ExpandTabControlBase),
                new UIPropertyMetadata(null));

            TabItemMouseOverBackgroundProperty =
                DependencyProperty.Register("TabItemMouseOverBackground", typeof(Brush), typeof(ExpandTabControlBase),
                new UIPropertyMetadata(null));

            TabItemSelectedBackgroundProperty =
                DependencyProperty.Register("TabItemSelectedBackground", typeof(Brush), typeof(ExpandTabControlBase),
                new UIPropertyMetadata(null));

            #endregion

            #region UIVisibility

            // Plain PropertyMetadata without coercion; the change callback forwards to
            // IsOpenDropDownChanged.
            IsDropDownOpenProperty =
                DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ExpandTabControlBase),
                                            new PropertyMetadata(false, IsOpenDropDownPropertyChanged));

            IsShowDropDownProperty =
                DependencyProperty.Register("IsShowDropDown", typeof(bool), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(true, OnIsShowDropDownChanged, OnCoerceIsShowDropDownButtonCallback));

            IsShowRepeatLeftButtonProperty =
                DependencyProperty.Register("IsShowRepeatLeftButton", typeof(bool), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(true, OnIsShowRepeatLeftButtonChanged, OnCoerceIsShowRepeatLeftButtonCallback));

            IsShowRepeatRightButtonProperty =
                DependencyProperty.Register("IsShowRepeatRightButton", typeof(bool), typeof(ExpandTabControlBase),
                new FrameworkPropertyMetadata(true, OnIsShowRepeatRightButtonChanged, OnCoerceIsShowRepeatRightButtonCallback));

            ShowTabItemProperty =
                   DependencyProperty.Register("ShowTabItem", typeof(IList), typeof(ExpandTabControlBase));


            LeftVisableProperty =
                DependencyProperty.Register("LeftVisable", typeof(bool), typeof(ExpandTabControlBase),
                                            new PropertyMetadata(true));

            RightVisableProperty =
                DependencyProperty.Register("RightVisable", typeof(bool), typeof(ExpandTabControlBase),
                                            new PropertyMetadata(true));


            UpVisableProperty =
                DependencyProperty.Register("UpVisable", typeof(bool), typeof(ExpandTabControlBase),
                                            new PropertyMetadata(true));

            DownVisableProperty =
                DependencyProperty.Register("DownVisable", typeof(bool), typeof(ExpandTabControlBase),
                                            new PropertyMetadata(true));


            RemoveVisableProperty =
                DependencyProperty.Register("RemoveVisable", typeof(bool), typeof(ExpandTabControlBase),
                                            new PropertyMetadata(true));



            #endregion
        }

        /// <summary>
        /// Protected because the class is abstract; subclasses create the instances and supply the
        /// template-facing behaviour.
        /// </summary>
        protected ExpandTabControlBase()
        {
        }

        /// <summary>
        /// Gate for AllowDelete. With no ItemsSource the requested value stands. An ItemsSource
        /// that is not an IList, such as a LINQ query, gives false, and so does a fixed-size IList
        /// such as an array. A resizable one such as ObservableCollection&lt;T&gt; keeps the
        /// request. ItemsSource is read at coercion time, so a later change to it is reflected only
        /// once the property is coerced again.
        /// </summary>
        private object OnCoerceAllowDeleteCallback(object basevalue)
        {
            if (ItemsSource != null)
            {
                IList list = ItemsSource as IList;
                if (list != null)
                {
                    if (list.IsFixedSize)
                        return false;
                    else
                        return basevalue;
                }
                else
                    return false;
            }
            else
                return basevalue;
        }
        /// <summary>
        /// Same gate as AllowDelete, plus an emptiness test that runs first. A resizable
        /// List&lt;T&gt; with 0 items yields false, while the same list with 3 items keeps the
        /// requested value.
        /// </summary>
        private object OnCoerceAllowAllowRemoveTabsCallback(object basevalue)
        {
            if (ItemsSource != null)
            {
                IList list = ItemsSource as IList;
                if (list != null)
                {
                    if (list.Count == 0)
                        return false;
                    else if (list.IsFixedSize)
                        return false;
                    else
                        return basevalue;
                }
                else
                    return false;
            }
            else
                return basevalue;
        }

        /// <summary>
        /// Same three-way decision as the AllowDelete gate, applied to AllowAddNew. A request of
        /// true survives only when no list is bound or the bound IList reports a non-fixed size.
        /// </summary>
        private object OnCoerceAllowAddNewCallback(object basevalue)
        {
            if (ItemsSource != null)
            {
                IList list = ItemsSource as IList;
                if (list != null)
                {
                    if (list.IsFixedSize)
                        return false;
                    else
                        return basevalue;
                }
                else
                    return false;
            }
            else
                return basevalue;
        }

        /// <summary>
        /// Identical decision for IsShowDropDown. With a fixed-size or non-IList source, the
        /// dropdown flag reads false whatever was set.
        /// </summary>
        private object OnCoerceIsShowDropDownButtonCallback(object basevalue)
        {
            if (ItemsSource != null)
            {
                IList list = ItemsSource as IList;
                if (list != null)
                {
                    if (list.IsFixedSize)
                        return false;
                    else
                        return basevalue;
                }
                else
                    return false;
            }
            else
                return basevalue;
        }
        /// <summary>
        /// Identical decision for IsShowRepeatLeftButton.
        /// </summary>
        private object OnCoerceIsShowRepeatLeftButtonCallback(object basevalue)
        {
            if (ItemsSource != null)
            {
                IList list = ItemsSource as IList;
                if (list != null)
                {
                    if (list.IsFixedSize)
                        return false;
                    else
                        return basevalue;
                }
                else
                    return false;
            }
            else
                return basevalue;
        }
        /// <summary>
        /// Identical decision for IsShowRepeatRightButton; with an array bound, setting it to true
        /// still reads back false.
        /// </summary>
        private object OnCoerceIsShowRepeatRightButtonCallback(object basevalue)
        {
            if (ItemsSource != null)
            {
                IList list = ItemsSource as IList;
                if (list != null)
                {
                    if (list.IsFixedSize)
                        return false;
                    else
                        return basevalue;
                }
                else
                    return false;
            }
            else
                return basevalue;
        }

        #endregion

        #region StaticMethods

        /// <summary>
        /// Re-coerces TabItem.TabStripPlacementProperty on each item, so every item recomputes its
        /// placement from the control's new value. The sender is cast to ExpandTabControl, so this
        /// callback expects that concrete type rather than any subclass of this base. Each entry
        /// from InternalChildren must be an ExpandTabItem or null, because the foreach casts it;
        /// null entries are skipped.
        /// </summary>
        private static void OnTabStripPlacementChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ExpandTabControl ctl = (ExpandTabControl)d;
            foreach (ExpandTabItem item in ctl.InternalChildren())
            {
                if (item != null)
                {
                    item.CoerceValue(System.Windows.Controls.TabItem.TabStripPlacementProperty);
                }
            }
        }

        #endregion

        /// <summary>
        /// The base call runs first so the template tree exists before InitControl searches it by
        /// name. WPF calls this each time a template is applied, so InitControl has to cope with
        /// running more than once.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            InitControl();
        }



        #region 根据模板病获取模板内的控件
        /// <summary>
        /// Reads every named part afresh from the current template and attaches click handlers. It
        /// also sets up the size, window-key, Loaded and Unloaded subscriptions. Parts missing from
        /// a template leave their field null and their feature unwired rather than throwing, except
        /// where a hard cast meets an element of the wrong type.
        /// </summary>
        private void InitControl()
        {
            #region _addNewButton
            if (this._addNewButton != null)
            {
                this._addNewButton.ToolTip = null;
                this._addNewButton.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.AddTabItem()));
            }
            // FindName with this control as templated parent. The as cast gives null for a missing
            // part or one that is not a ButtonBase, and in that case no handler is attached below.
            _addNewButton = base.Template.FindName("PART_NewTabButton", this) as ButtonBase;
            if (this._addNewButton != null)
            {
                this._addNewButton.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.AddTabItem()));
            }
            #endregion

            #region _RemoveButton
            if (this._RemoveButton != null)
            {
                this._RemoveButton.ToolTip = null;
                this._RemoveButton.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.BatchDeleteTabItem()));
            }
            // Same lookup pattern; a template without PART_RemoveTabButton simply offers no batch
            // delete button.
            _RemoveButton = base.Template.FindName("PART_RemoveTabButton", this) as ButtonBase;
            if (this._RemoveButton != null)
            {
                this._RemoveButton.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.BatchDeleteTabItem()));
            }
            #endregion

            #region _moveLeftButtton
            if (this._moveLeftButtton != null)
            {
                this._moveLeftButtton.ToolTip = null;
                this._moveLeftButtton.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.MovePagerUp()));
            }
            // The left repeat button is stored in _moveLeftButtton and pages with MovePagerUp.
            // RepeatButton derives from ButtonBase, so the as cast accepts it.
            _moveLeftButtton = base.Template.FindName("PART_RepeatLeft", this) as ButtonBase;
            if (this._moveLeftButtton != null)
            {
                this._moveLeftButtton.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.MovePagerUp()));
            }
            #endregion

            #region _moveRightButton
            if (this._moveRightButton != null)
            {
                this._moveRightButton.ToolTip = null;
                this._moveRightButton.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.MovePagerDown()));
            }
            // PART_RepeatRight likewise pages with MovePagerDown.
            _moveRightButton = base.Template.FindName("PART_RepeatRight", this) as ButtonBase;
            if (this._moveRightButton != null)
            {
                this._moveRightButton.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.MovePagerDown()));
            }
            #endregion

            #region Part_DownBtn
            if (this.Part_DownBtn != null)
            {
                this.Part_DownBtn.ToolTip = null;
                this.Part_DownBtn.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.MoveItemDown()));
            }
            // Unlike the PART_ names, this part is looked up as Part_DownBtn, so the template must
            // use exactly this spelling.
            Part_DownBtn = base.Template.FindName("Part_DownBtn", this) as ButtonBase;
            if (this.Part_DownBtn != null)
            {
                this.Part_DownBtn.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.MoveItemDown()));
            }
            #endregion

            #region Part_UpBtn
            if (this.Part_UpBtn != null)
            {
                this.Part_UpBtn.ToolTip = null;
                this.Part_UpBtn.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.MoveItemUp()));
            }
            // Looked up as Part_UpBtn under the same spelling rule.
            Part_UpBtn = base.Template.FindName("Part_UpBtn", this) as ButtonBase;
            if (this.Part_UpBtn != null)
            {
                this.Part_UpBtn.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) => this.MoveItemUp()));
            }
            #endregion

            // GetTemplateChild is used with a cast rather than as. A missing part gives null, but
            // a differently typed element of this name throws InvalidCastException.
            Part_OperateItemsScrollViewer = (ScrollViewer)base.GetTemplateChild("Part_OperateItemsScrollViewer");

            scrollViewer = (ScrollViewer)base.GetTemplateChild("PART_ScrollViewer");
            // The element named TabPanel must be a StackPanel, not a TabPanel control, for this
            // cast to succeed.
            tabPanel = (StackPanel)base.GetTemplateChild("TabPanel");



            // SizeChangedEvent is the FrameworkElement routed event, reached through the derived
            // type name. Removing before adding leaves exactly one subscription, because delegates
            // built from the same method on the same instance compare equal.
            this.RemoveHandler(ExpandTabControl.SizeChangedEvent, new SizeChangedEventHandler(ExpandTabControl_SizeChanged));
            this.AddHandler(ExpandTabControl.SizeChangedEvent, new SizeChangedEventHandler(ExpandTabControl_SizeChanged));

            this.ParentScrollView = DependencyObjectHelper.FindParentControl<ScrollViewer>(this);
            this.Part_Popup = (Popup)base.GetTemplateChild("Part_Popup");
            if (ParentWindow != null)
            {
                ParentWindow.PreviewKeyDown -= ParentWindow_PreviewKeyDown;
            }
            // GetWindow returns null while the control is not yet inside a window. In that case no
            // key hook is made until the control is loaded or the template is applied again.
            ParentWindow = Window.GetWindow(this);
            if (ParentWindow != null)
            {
                ParentWindow.PreviewKeyDown += ParentWindow_PreviewKeyDown;
            }
            // Same remove-then-add pattern, so the Loaded and Unloaded handlers are attached once
            // no matter how often InitControl runs.
            this.Loaded -= ExpandTabControlBase_Loaded;
            this.Loaded += ExpandTabControlBase_Loaded;
            this.Unloaded -= ExpandTabControlBase_Unloaded;
            this.Unloaded += ExpandTabControlBase_Unloaded;
        }
        #endregion 根据模板病获取模板内的控件

        /// <summary>
        /// Repeats the window lookup done in InitControl, covering a template applied before the
        /// control was in a window. Detaching first keeps a single subscription when both paths
        /// find the same window.
        /// </summary>
        private void ExpandTabControlBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (ParentWindow != null)
            {
                ParentWindow.PreviewKeyDown -= ParentWindow_PreviewKeyDown;
            }
            ParentWindow = Window.GetWindow(this);
            if (ParentWindow != null)
            {
                ParentWindow.PreviewKeyDown += ParentWindow_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Detaches from the window but keeps ParentWindow. The next Loaded can then detach again
        /// harmlessly and attach to whichever window holds the control at that point.
        /// </summary>
        private void ExpandTabControlBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ParentWindow != null)
            {
                ParentWindow.PreviewKeyDown -= ParentWindow_PreviewKeyDown;
            }
        }

        /// <summary>
        /// Every size change of the control is passed on to the derived TabControlSizeChanged,
        /// without the event arguments.
        /// </summary>
        private void ExpandTabControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.TabControlSizeChanged();
        }

        /// <summary>
        /// Receives each SizeChanged of the control through ExpandTabControl_SizeChanged.
        /// </summary>
        internal abstract void TabControlSizeChanged();

        /// <summary>
        /// Listening at window level lets keys reach the control while focus sits elsewhere in the
        /// window. The IsMouseOver test limits handling to the control under the pointer, so
        /// several instances in one window do not all react. The event is not marked handled here;
        /// that is left to OnTabControlKeyDown.
        /// </summary>
        private void ParentWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.IsMouseOver)
            {
                OnTabControlKeyDown(e);
            }
        }

        /// <summary>
        /// Called only when a key goes down anywhere in the hooked window while the mouse is over
        /// this control.
        /// </summary>
        internal abstract void OnTabControlKeyDown(KeyEventArgs e);



        /// <summary>
        /// Wired to the PART_NewTabButton click.
        /// </summary>
        internal abstract void AddTabItem();

        /// <summary>
        /// Wired to the PART_RemoveTabButton click.
        /// </summary>
        internal abstract void BatchDeleteTabItem();

        internal abstract IEnumerable GetItems();
    }
}
