/*
 * Provides a pager that shows a window of page numbers with first, previous, next, next-window,
 * last and jump controls, and raises PageChanged whenever its state reloads. OnApplyTemplate finds
 * the named template parts, wires their mouse-up handlers, builds the page list and loads the info
 * text. Buttons and selected PagerData items only change CurrentPage. The property callback then
 * rebuilds the list through UpdatePager, re-marks the selected item, refreshes the text, raises
 * PageChanged and updates the button states. Until the template is applied, property changes leave
 * the display untouched.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.Controls
{
    /// <summary>
    /// 通用DataPager控件
    /// </summary>
    public class DataPagerControl : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// A new GUID string for each instance, assigned in the constructor.
        /// </summary>
        public string ControlID;

        #region Property

        /// <summary>
        /// 页码切换委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void PageChangedHandle(object sender, EventArgs e);

        /// <summary>
        /// 页码切换事件
        /// </summary>
        public event PageChangedHandle PageChanged;

        /// <summary>
        /// 最后一页
        /// </summary>
        private Button _endPageButton;

        /// <summary>
        /// 尾页
        /// </summary>
        private Button _endPageCountButton;

        /// <summary>
        /// 第一页
        /// </summary>
        private Button _firstButton;

        /// <summary>
        /// 跳转按钮
        /// </summary>
        private Button _jumpButton;

        /// <summary>
        /// 页码信息
        /// </summary>
        private TextBlock _pagerInfoTextBolck;

        /// <summary>
        /// 页码集合
        /// </summary>
        private System.Windows.Controls.ItemsControl _pagerListBox;

        /// <summary>
        /// 跳转页码
        /// </summary>
        private TextBox _jumpTextBox;

        /// <summary>
        /// 下一页
        /// </summary>
        private Button _nextButton;

        /// <summary>
        /// 下一个页码按钮
        /// </summary>
        private Button _nextpagerButton;

        /// <summary>
        /// 上一页数
        /// </summary>
        private Button _previousButton;

        /// <summary>
        /// 当前页
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(int), typeof(DataPagerControl),
            new PropertyMetadata(1, new PropertyChangedCallback(PagerChanged)));

        /// <summary>
        /// 总页数
        /// </summary>
        public static readonly DependencyProperty TotalPageProperty =
           DependencyProperty.Register("TotalPage", typeof(int), typeof(DataPagerControl),
           new PropertyMetadata(14, new PropertyChangedCallback(PagerChanged)));

        /// <summary>
        /// 总条数
        /// </summary>
        public static readonly DependencyProperty TotalCountProperty =
           DependencyProperty.Register("TotalCount", typeof(int), typeof(DataPagerControl),
           new PropertyMetadata(0, new PropertyChangedCallback(PagerChanged)));

        /// <summary>
        /// 显示页数
        /// </summary>
        public static readonly DependencyProperty ShowPageListCountProperty =
            DependencyProperty.Register("ShowPageListCount", typeof(int), typeof(DataPagerControl),
            new PropertyMetadata(10, new PropertyChangedCallback(PagerChanged)));

        /// <summary>
        /// All four properties share the PagerChanged callback, which WPF calls only when a value
        /// actually changes. Any change after the template is applied rebuilds the list and raises
        /// PageChanged. Defaults: CurrentPage 1, TotalPage 14, TotalCount 0, ShowPageListCount 10.
        /// </summary>
        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        public int TotalPage
        {
            get { return (int)GetValue(TotalPageProperty); }
            set { SetValue(TotalPageProperty, value); }
        }

        public int TotalCount
        {
            get { return (int)GetValue(TotalCountProperty); }
            set { SetValue(TotalCountProperty, value); }
        }

        public int ShowPageListCount
        {
            get { return (int)GetValue(ShowPageListCountProperty); }
            set { SetValue(ShowPageListCountProperty, value); }
        }

        #endregion END Property

        /// <summary>
        /// 内容滚动条
        /// </summary>
        private System.Windows.Controls.ScrollViewer _contentScrollViewer;

        #region Initialization

        /// <summary>
        /// Makes WPF look up a theme style keyed by this type, which supplies the named parts.
        /// </summary>
        static DataPagerControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DataPagerControl)
                , new FrameworkPropertyMetadata(typeof(DataPagerControl)));
        }

        public DataPagerControl()
        {
            _previousButton = null;
            _nextButton = null;
            _nextpagerButton = null;
            _endPageButton = null;
            _endPageCountButton = null;
            _firstButton = null;
            _jumpButton = null;
            _pagerInfoTextBolck = null;
            _jumpTextBox = null;
            _pagerListBox = null;
            _contentScrollViewer = null;
            ControlID = System.Guid.NewGuid().ToString();
        }

        #endregion END Initialization

        #region Override

        /// <summary>
        /// OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            // initControls must run first, because LoadPageInfo writes to the text block and
            // buttons it finds; this also raises PageChanged once for every template application.
            base.OnApplyTemplate();
            initControls();
            LoadPageInfo();
        }

        #endregion END Override

        #region EventFunc

        /// <summary>
        /// 页码改变的时候加载页码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void PagerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Registered only on this type, so sender is the pager; before the template is
            // applied, UpdatePager finds no list and does nothing.
            DataPagerControl selelf = sender as DataPagerControl;
            selelf.UpdatePager();
        }

        #endregion END EventFunc

        #region Funcs

        #region initControls

        /// <summary>
        /// 初始化控件事件信息
        /// </summary>
        private void initControls()
        {
            #region _previousButton

            // PreviewMouseUp tunnels and fires on the release of any mouse button, ahead of the
            // bubbling MouseUp; the old button loses its handler first, so re-templating never
            // doubles it.
            if (_previousButton != null)
            {
                _previousButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_previousButton_Click));
            }
            _previousButton = this.GetTemplateChild("previousButton") as Button;
            if (_previousButton != null)
            {
                _previousButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_previousButton_Click));
            }

            #endregion _previousButton

            #region _nextButton

            if (_nextButton != null)
            {
                _nextButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextButton_Click));
            }
            _nextButton = this.GetTemplateChild("nextButton") as Button;
            if (_nextButton != null)
            {
                _nextButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextButton_Click));
            }

            #endregion _nextButton

            #region _jumpButton

            if (_jumpButton != null)
            {
                _jumpButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_jumpButton_Click));
            }
            _jumpButton = this.GetTemplateChild("jumpButton") as Button;
            if (_jumpButton != null)
            {
                _jumpButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_jumpButton_Click));
            }

            #endregion _jumpButton

            #region _pagerInfoTextBolck

            // The info text, jump box and scroll viewer are only looked up; they carry no handlers
            // to detach.
            _pagerInfoTextBolck = this.GetTemplateChild("pagerInfoTextBlock") as TextBlock;

            #endregion _pagerInfoTextBolck

            #region _jumpTextBox

            _jumpTextBox = this.GetTemplateChild("jumpTextBox") as TextBox;

            #endregion _jumpTextBox

            #region _contentScrollViewer

            _contentScrollViewer = this.GetTemplateChild("ContentScrollViewer") as ScrollViewer;

            #endregion _contentScrollViewer

            #region _pagerListBox

            _pagerListBox = this.GetTemplateChild("pagerListBox") as System.Windows.Controls.ItemsControl;
            if (_pagerListBox != null)
            {
                // Marking the current item selected calls PagerIndexChanged(int) with the page
                // that is already current, so it changes nothing.
                var srcItem = this.CreateItemSource(TotalPage, CurrentPage, ShowPageListCount);
                _pagerListBox.ItemsSource = srcItem;
                var currentItem = srcItem.Find(item => item.Page == CurrentPage);
                if (currentItem != null)
                    currentItem.IsSelected = true;
            }

            #endregion _pagerListBox

            #region _nextpagerButton

            if (_nextpagerButton != null)
            {
                _nextpagerButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextpagerButton_Click));
            }

            _nextpagerButton = this.GetTemplateChild("nextpagerButton") as Button;
            if (_nextpagerButton != null)
            {
                _nextpagerButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextpagerButton_Click));
            }

            #endregion _nextpagerButton

            #region _endPageButton

            if (_endPageButton != null)
            {
                _endPageButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
            }

            _endPageButton = this.GetTemplateChild("endPageButton") as Button;
            if (_endPageButton != null)
            {
                _endPageButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
            }

            #endregion _endPageButton

            #region _endPageCountButton

            if (_endPageCountButton != null)
            {
                _endPageCountButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
            }

            // The end-count button shares the end-page handler, so both go to the last page.
            _endPageCountButton = this.GetTemplateChild("endPageCountButton") as Button;
            if (_endPageCountButton != null)
            {
                _endPageCountButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
            }

            #endregion _endPageCountButton

            #region _firstButton

            if (_firstButton != null)
            {
                _firstButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_firstButton_Click));
            }

            _firstButton = this.GetTemplateChild("firstButton") as Button;
            if (_firstButton != null)
            {
                _firstButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_firstButton_Click));
            }

            #endregion _firstButton
        }

        #endregion END initControls

        #region PageList

        /// <summary>
        /// 循环生成页码集合
        /// </summary>
        /// <param name="maxCount"></param>
        /// <param name="page">当前页面</param>
        /// <param name="showCount">显示页面数</param>
        /// <returns></returns>
        private System.Collections.Generic.List<PagerData> CreateItemSource(int maxCount, int page, int showCount)
        {
            // Picks the page window by four cases, traced with showCount 10 (halfCount 5): 7 pages
            // lists 1 to 7; page 3 of 50 lists 1 to 10; page 47 of 50, fewer than 5 from the end,
            // lists 41 to 50; page 45 of 50 is exactly 5 from the end and falls to the centred
            // case.
            var srcList = new System.Collections.Generic.List<PagerData>();
            int halfCount = showCount / 2;//总数的一般 （C:10*1/2=5）
            int i;
            // With maxCount 0 the list comes back empty.
            if (maxCount <= showCount)//1~5
            {
                for (i = 1; i <= maxCount; i++)
                {
                    srcList.Add(new PagerData(i, this));
                }
            }
            else if (maxCount > showCount && page <= halfCount)
            {//小于：1 ~ 10
                for (i = 1; i <= showCount; i++)
                {
                    srcList.Add(new PagerData(i, this));
                }
            }
            else if (maxCount > showCount && (maxCount - page) < halfCount)
            {
                // Starts showCount - 1 pages before the last one, so exactly showCount pages end
                // at maxCount.
                for (i = maxCount - showCount + 1; i <= maxCount; i++)
                {
                    srcList.Add(new PagerData(i, this));
                }
            }
            else
            {
                // Otherwise the window is centred on the current page; with 10 shown and page 15
                // it lists 10 to 19.
                if (showCount % 2 == 0)
                {
                    // Even counts show halfCount pages before the current one and halfCount - 1
                    // after it; these loops read CurrentPage, which every caller also passes as
                    // page.
                    for (i = CurrentPage - halfCount; i <= CurrentPage + halfCount - 1; i++)
                    {
                        srcList.Add(new PagerData(i, this));
                    }
                }
                else
                {
                    // Odd counts are symmetric: with 9 shown, halfCount is 4 and page 20 lists 16
                    // to 24.
                    for (i = CurrentPage - halfCount; i <= CurrentPage + halfCount; i++)
                    {
                        srcList.Add(new PagerData(i, this));
                    }
                }
            }
            return srcList;
        }

        /// <summary>
        /// 页数改变
        /// </summary>
        /// <returns></returns>
        public void PagerIndexChanged(int PagerIndex)
        {
            // PagerData calls this when an item becomes selected; the reload itself happens in
            // PagerChanged once CurrentPage changes.
            if (CurrentPage != PagerIndex)
                CurrentPage = PagerIndex;
        }

        /// <summary>
        /// 页码被更改
        /// </summary>
        public virtual void PagerIndexChanged()
        {
            // Brings the selection flags in line with CurrentPage and then reloads through
            // LoadPageInfo; setting the current item to true calls back with the current page,
            // which does nothing.
            if (_pagerListBox == null) return;
            var srcList = _pagerListBox.ItemsSource as System.Collections.Generic.List<PagerData>;
            if (srcList != null && srcList.Count > 0)
            {
                srcList.ForEach(item =>
                {
                    if (item.Page == CurrentPage)
                        item.IsSelected = true;
                    else
                        item.IsSelected = false;
                });
            }
            LoadPageInfo();
        }

        /// <summary>
        /// 更新数据源
        /// </summary>
        public void UpdatePager()
        {
            if (_pagerListBox != null)
            {
                // Every change replaces the list with new, unselected PagerData items;
                // PagerIndexChanged then marks the current page.
                var srcItem = this.CreateItemSource(TotalPage, CurrentPage, ShowPageListCount);
                _pagerListBox.ItemsSource = srcItem;
                PagerIndexChanged();
            }
        }

        /// <summary>
        /// 加载页码信息
        /// </summary>
        private void LoadPageInfo()
        {
            string pageInfo = "";
            // A found PagerInfoShow resource becomes the format string, with {0} current page, {1}
            // total pages and {2} total count; a placeholder above {2} makes string.Format throw.
            // Without it, page 3 of 14 with 0 items reads 3/14 页  共计0条.
            var pageInfoResource = this.TryFindResource("PagerInfoShow");
            if (pageInfoResource == null)
                pageInfo = string.Format("{0}/{1} 页  共计{2}条", CurrentPage, TotalPage, TotalCount);
            else
                pageInfo = string.Format(pageInfoResource.ToString(), CurrentPage, TotalPage, TotalCount);
            if (_pagerInfoTextBolck != null)
                _pagerInfoTextBolck.Text = pageInfo ;
            // Raised from here, so PageChanged also fires when only TotalCount or
            // ShowPageListCount changed.
            this.PageChangedFunc();
            UpdateButtonState();
        }

        /// <summary>
        /// 设置页码按钮是否可用
        /// </summary>
        private void UpdateButtonState()
        {
            // Requires all four buttons from the template. One page disables them all; otherwise
            // first and previous are off only on page 1, and next and end only on the last page,
            // e.g. page 5 of 5 keeps first and previous on.
            if (TotalPage == 1)
            {
                _previousButton.IsEnabled = false;
                _nextButton.IsEnabled = false;
                _endPageButton.IsEnabled = false;
                _firstButton.IsEnabled = false;
            }
            else
            {
                _previousButton.IsEnabled = true;
                _nextButton.IsEnabled = true;
                _endPageButton.IsEnabled = true;
                _firstButton.IsEnabled = true;

                if (CurrentPage > 1 && CurrentPage < TotalPage)//中间页
                {
                    _firstButton.IsEnabled = true;
                    _endPageButton.IsEnabled = true;
                    _previousButton.IsEnabled = true;
                    _nextButton.IsEnabled = true;
                }
                else
                {
                    if (CurrentPage == 1)//第一页
                    {
                        _firstButton.IsEnabled = false;
                        _previousButton.IsEnabled = false;
                    }
                    else
                    {
                        _firstButton.IsEnabled = true;
                        _previousButton.IsEnabled = true;
                    }

                    if (CurrentPage == TotalPage)//最后一页
                    {
                        _nextButton.IsEnabled = false;
                        _endPageButton.IsEnabled = false;
                    }
                    else
                    {
                        _nextButton.IsEnabled = true;
                        _endPageButton.IsEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// 更改提示页数
        /// </summary>
        private void PageChangedFunc()
        {
            // Raised with empty EventArgs, so handlers must read the page state from the control
            // itself.
            if (this.PageChanged != null)
            {
                this.PageChanged(this, new EventArgs());
            }
        }

        #endregion PageList

        #endregion END Funcs

        #region Events

        /// <summary>
        /// 页码跳转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _jumpButton_Click(object sender, RoutedEventArgs e)
        {
            var indexResult = 0;
            // Takes only a whole number from 1 to TotalPage after trimming; anything else, such as
            // 0, text or 15 of 14 pages, is ignored and the box keeps its text.
            if (int.TryParse(_jumpTextBox.Text.Trim(), out indexResult)
                && indexResult > 0
                && indexResult <= TotalPage)
            {
                CurrentPage = indexResult;
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _nextButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage < TotalPage)
            {
                CurrentPage = CurrentPage + 1;
            }
        }

        /// <summary>
        /// 下一个页列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _nextpagerButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage < TotalPage)
            {
                // Advances by a whole window, capped at the last page: with 10 shown and 14 pages,
                // page 3 goes to 13 and page 8 goes to 14.
                var jumpPagerCount = CurrentPage + ShowPageListCount;
                CurrentPage = (jumpPagerCount > TotalPage ? TotalPage : jumpPagerCount);
            }
        }

        /// <summary>
        /// 加载最后一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _endPageButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage < TotalPage)
            {
                CurrentPage = TotalPage;
            }
        }

        /// <summary>
        /// 加载第一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _firstButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting 1 while already on page 1 triggers nothing, because WPF skips the callback
            // for an unchanged value.
            CurrentPage = 1;
        }

        /// <summary>
        /// 上一页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _previousButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage > 1)
            {
                CurrentPage = CurrentPage - 1;
            }
        }

        #endregion END Events
    }
}
