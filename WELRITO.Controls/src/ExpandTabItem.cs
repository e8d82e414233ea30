/*
 * A WPF tab item that adds a close button, an icon and in-place renaming of its header. Each time
 * the template is applied, LoadControls looks up the named template parts. It detaches handlers
 * from any parts found earlier before attaching to the new ones. A quick second left press on the
 * header grid turns on IsEdit and focuses the header TextBox. Enter or losing focus turns it off
 * again, and losing focus first reports the old and new names through ExpandTabItemHeaderChanged.
 * The close button asks the enclosing ExpandTabControl to remove this item, and presses on the
 * background border raise ExpandTabItemSelectedEvent.
 */
using DotNet.Log4Net.LogBuilder;
using WELRITO.Controls.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.Controls
{
    /// <summary>
    /// Declares the close-button part for template authors; LoadCloseButton still copes with its
    /// absence because the cast result may be null.
    /// </summary>
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(System.Windows.Controls.Primitives.ButtonBase))]
    public class ExpandTabItem : System.Windows.Controls.TabItem, IDisposable
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(ExpandTabItem), new UIPropertyMetadata(null));					        //頁籤圖示
        public static readonly DependencyProperty AllowDeleteProperty = DependencyProperty.Register("AllowDelete", typeof(bool), typeof(ExpandTabItem), new UIPropertyMetadata(true));  //可否關閉頁籤
        /// <summary>
        /// Defaults to true; when false, MouseButtonClick ignores left presses entirely, so
        /// double-clicks neither enter edit mode nor update the click timestamp.
        /// </summary>
        public static readonly DependencyProperty AllowEditProperty = DependencyProperty.Register("AllowEdit", typeof(bool), typeof(ExpandTabItem), new UIPropertyMetadata(true));    //可否編輯頁籤
        /// <summary>
        /// Registered without a change callback, so setting it only updates the value and anything
        /// bound to it.
        /// </summary>
        public static readonly DependencyProperty IsEditProperty = DependencyProperty.Register("IsEdit", typeof(bool), typeof(ExpandTabItem), new PropertyMetadata(false));  //頁簽是否編輯狀態
        public event EventHandler<TabItemSelectEventArgs> ExpandTabItemSelectedEvent;                   //頁籤被左鍵選中時觸發的事件
        public event EventHandler<HeaderChangedEventArgs> ExpandTabItemHeaderChanged;                   //頁籤頭部文字編輯改變時觸發的事件
        /// <summary>
        /// Header editor found by name in LoadHeaderEdit; it stays null when the template has no
        /// matching TextBox.
        /// </summary>
        public System.Windows.Controls.TextBox _HeaderEdit = null;
        private System.Windows.Controls.Border bd = null;


        static ExpandTabItem()
        {
            // Points the default style key at this type so WPF looks up a theme style for
            // ExpandTabItem instead of using the TabItem look.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpandTabItem), new FrameworkPropertyMetadata(typeof(ExpandTabItem)));
        }

        private System.Windows.Controls.Primitives.ButtonBase PART_CloseButton = null;
        private System.Windows.Controls.Grid Part_HeaderGrid = null;
        /// <summary>
        /// Time of the previous qualifying left press on the header grid; starting ten days back
        /// means the very first click cannot pass the 250 ms double-click test.
        /// </summary>
        private DateTime dt = DateTime.Now.AddDays(-10);
        /// <summary>
        /// Time of the last border press, moved forward only when at least 200 ms have passed since
        /// the stored value.
        /// </summary>
        private DateTime _lastMouseLeftButtonDown = DateTime.Now;

        int _MaxNameLength;
        /// <summary>
        /// Copied into the editor's MaxLength only in LoadHeaderEdit, so a change takes effect on
        /// the next template application; the default 0 means TextBox imposes no length limit.
        /// </summary>
        public int MaxNameLength
        {
            get
            {
                return _MaxNameLength;
            }
            set
            {
                _MaxNameLength = value;
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public ExpandTabItem()
        {
        }
        /// <summary>
        /// 是否可以删除
        /// </summary>
        public bool AllowDelete
        {
            get { return (bool)GetValue(AllowDeleteProperty); }
            set { SetValue(AllowDeleteProperty, value); }
        }
        /// <summary>
        /// 是否可以编辑
        /// </summary>
        public bool AllowEdit
        {
            get { return (bool)GetValue(AllowEditProperty); }
            set { SetValue(AllowEditProperty, value); }
        }
        /// <summary>
        /// 页签是否编辑状态
        /// </summary>
        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }
        /// <summary>
        /// 图标
        /// </summary>
        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        private static void IsEditPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ExpandTabItem).IsEditChanged();
        }
        private void IsEditChanged()
        {
            _HeaderEdit_LostKeyboardFocus(this, null);
        }
        /// <summary>
        /// 应用新的触发器
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Runs on every template application, so each Load method must release the parts it
            // held from the previous template.
            this.LoadControls();
        }

        /// <summary>
        /// 加载控件
        /// </summary>
        private void LoadControls()
        {
            LoadBorder();
            LoadCloseButton();
            LoadTextBlock();
            LoadHeaderEdit();
            LoadHeaderGrid();
        }

        private void LoadHeaderGrid()
        {
            if (Part_HeaderGrid != null)
            {
                // Removing with a fresh delegate works because delegate equality compares target
                // and method, so re-applying the template never stacks duplicate handlers.
                Part_HeaderGrid.RemoveHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(MouseButtonClick));
                Part_HeaderGrid.RemoveHandler(Mouse.PreviewMouseMoveEvent, new MouseEventHandler(Part_HeaderGrid_MouseMove));
            }
            Part_HeaderGrid = this.Template.FindName("Part_HeaderGrid", this) as Grid;
            if (Part_HeaderGrid != null)
            {
                // Preview (tunnelling) handlers see presses before child elements such as the
                // TextBox can handle them.
                Part_HeaderGrid.AddHandler(Mouse.PreviewMouseDownEvent, new MouseButtonEventHandler(MouseButtonClick));
                Part_HeaderGrid.AddHandler(Mouse.PreviewMouseMoveEvent, new MouseEventHandler(Part_HeaderGrid_MouseMove));
            }
        }
        /// <summary>
        /// 判斷雙擊,進入編輯狀態
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MouseButtonClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && AllowEdit)
            {
                // 2,500,000 ticks is 250 ms (a tick is 100 ns), so a press this soon after the
                // previous recorded press counts as a double-click. For example, presses at 1.00 s
                // and 1.20 s differ by 2,000,000 ticks and enter edit mode.
                if (DateTime.Now.Ticks - dt.Ticks < 2500000)
                {
                    IsEdit = true;
                    if (_HeaderEdit != null)
                    {
                        _HeaderEdit.Focus();
                        // Puts the caret before the last character, e.g. "Tab1" (length 4) gives
                        // index 3; empty text gives 0.
                        _HeaderEdit.CaretIndex = _HeaderEdit.Text.Length > 0 ? _HeaderEdit.Text.Length - 1 : 0;
                    }
                }
                // Recorded after the check so every allowed press becomes the reference for the
                // next one.
                dt = DateTime.Now;
            }
        }

        /// <summary>
        /// 加载背景边框
        /// </summary>
        private void LoadBorder()
        {
            if (bd != null)
            {
                bd.MouseLeftButtonDown -= new MouseButtonEventHandler(Bd_MouseLeftButtonDown);
            }
            // Template.FindName only finds an element named Bd inside this item's own template.
            bd = this.Template.FindName("Bd", this) as Border;

            if (bd != null)
            {
                bd.MouseLeftButtonDown += new MouseButtonEventHandler(Bd_MouseLeftButtonDown);
            }
            // Subscribers receive a selection notification each time the template is applied, not
            // only on clicks.
            if (ExpandTabItemSelectedEvent != null)
            {
                ExpandTabItemSelectedEvent(this, new TabItemSelectEventArgs(this));
            }
        }

        /// <summary>
        /// 加载文本
        /// </summary>
        private void LoadTextBlock()
        {

        }

        /// <summary>
        /// 由TextBox的虚拟键盘事件代替KeyDown方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _HeaderEdit_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter ends editing, but the key is not marked handled, so the TextBox still receives
            // it.
            if (e.Key == Key.Return)
                IsEdit = false;
        }

        /// <summary>
        /// 加载标签头
        /// </summary>
        private void LoadHeaderEdit()
        {
            if (_HeaderEdit != null)
            {
                _HeaderEdit.LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(_HeaderEdit_LostKeyboardFocus);
                _HeaderEdit.PreviewKeyDown -= new KeyEventHandler(_HeaderEdit_PreviewKeyDown);
            }

            // Uses the helper's name lookup instead of Template.FindName, unlike the other parts.
            _HeaderEdit = Helpers.DependencyObjectHelper.FindControl<TextBox>(this, "HeaderEdit");
            if (_HeaderEdit != null)
            {
                _HeaderEdit.MaxLength = this.MaxNameLength;
                _HeaderEdit.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(_HeaderEdit_LostKeyboardFocus);
                _HeaderEdit.PreviewKeyDown += new KeyEventHandler(_HeaderEdit_PreviewKeyDown);
            }
        }

        /// <summary>
        /// 加载关闭按钮
        /// </summary>
        private void LoadCloseButton()
        {
            if (PART_CloseButton != null)
            {
                PART_CloseButton.Click -= new RoutedEventHandler(PART_CloseButton_Click);
            }

            PART_CloseButton = this.Template.FindName("PART_CloseButton", this) as System.Windows.Controls.Primitives.ButtonBase;

            if (PART_CloseButton != null)
            {
                PART_CloseButton.Click += new RoutedEventHandler(PART_CloseButton_Click);
            }
        }

        /// <summary>
        /// 失去焦點事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _HeaderEdit_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The whole body runs only when ExpandTabItemHeaderChanged has a subscriber; otherwise
            // IsEdit is left unchanged here.
            try
            {
                if (ExpandTabItemHeaderChanged != null)
                {
                    try
                    {
                        try
                        {
                            // Tag is read dynamically and must expose a Name; if it does not, the
                            // binder exception is swallowed by the empty catch and the finally
                            // block still runs.
                            dynamic tag = Tag;
                            // The comparison uses the trimmed text, while the event below receives
                            // the untrimmed text; e.g. Name "A" and text " A " counts as
                            // unchanged.
                            if (tag.Name == _HeaderEdit.Text.Trim()) return;

                            HeaderChangedEventArgs eventArgs = new HeaderChangedEventArgs(tag.Name, _HeaderEdit.Text);
                            ExpandTabItemHeaderChanged(this, eventArgs);
                            // Both returns still pass through the finally block, so whether edit
                            // mode ends depends only on where focus went, not on Cancel.
                            if (eventArgs.Cancel) return;
                        }
                        catch { }
                    }
                    finally
                    {
                        // Edit mode ends unless HasControl accepts the newly focused element for
                        // this item or focus moved to the item itself.
                        if (!Helpers.DependencyObjectHelper.HasControl(this, e.NewFocus as FrameworkElement)
                             && this != e.NewFocus)
                        {
                            IsEdit = false;
                        }
                    }
                }
            }
            catch (Exception ex) { Logger.Info(string.Format("{0}", ex)); }
        }

        /// <summary>
        /// 关闭按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PART_CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Walks up to the nearest ExpandTabControl and leaves the removal to its
            // RemoveTabItem; an item with no such ancestor ignores the click.
            var parent = Helpers.DependencyObjectHelper.FindParentControl<ExpandTabControl>(this);
            if (parent == null) return;
            parent.RemoveTabItem(this);
        }

        /// <summary>
        /// 背景边框左键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DateTime dtTime = DateTime.Now;
            // Presses closer than 200 ms to the stored time leave it unchanged, e.g. presses at 0,
            // 150 and 300 ms store 0 and then 300.
            if (dtTime.Subtract(_lastMouseLeftButtonDown).TotalMilliseconds >= 200)
            {
                _lastMouseLeftButtonDown = dtTime;
            }

            // The selection event fires on every press, regardless of the 200 ms window.
            if (ExpandTabItemSelectedEvent != null)
            {
                ExpandTabItemSelectedEvent(this, new TabItemSelectEventArgs(this));
            }
        }
        /// <summary>
        /// 头部左键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _HeadView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ExpandTabItemSelectedEvent != null)
            {
                ExpandTabItemSelectedEvent(this, new TabItemSelectEventArgs(this));
            }
        }

        private void Part_HeaderGrid_MouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            // The tooltip shows the editor's current text while the pointer is over the item and
            // is cleared otherwise.
            if (this.IsMouseOver)
            {
                fe.ToolTip = this._HeaderEdit.Text.ToString();
            }
            else
            {
                fe.ToolTip = "";
            }
        }
        private void _HeadView_MouseEnter(object sender, MouseEventArgs e)
        {
            // Uses Header.ToString(), so a non-string header shows its type's string form.
            this.ToolTip = this.Header.ToString();
        }

        /// <summary>
        /// Raised by OnTabItemMouseLeftButtonDown, which passes along the original sender and mouse
        /// arguments.
        /// </summary>
        public event EventHandler TabItemMouseLeftButtonDown;

        private void OnTabItemMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (TabItemMouseLeftButtonDown != null)
                this.TabItemMouseLeftButtonDown(sender, e);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
        }

        #region 實作IDisposable
        public void Dispose()
        {
        }
        #endregion
    }
}
