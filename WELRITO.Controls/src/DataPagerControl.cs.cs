/*
 * Turns a page count and a current page into a clickable window of page numbers, navigation
 * buttons and a summary text, and tells listeners through PageChanged. Changing any of the four
 * dependency properties, whether in code, from a button handler or from a PagerData item, runs
 * PagerChanged and then UpdatePager. UpdatePager rebuilds the PagerData list, marks the current
 * page, refreshes the texts, raises PageChanged and sets the button states. PagerData items hold a
 * reference back to this control, so selecting an item writes CurrentPage and starts the same
 * chain. Template parts are looked up again on every OnApplyTemplate; until then UpdatePager does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
namespace WELRITO.Controls
{
    /// <summary>
    /// 自定义的数据分页控件
    /// <example>
    /// <![CDATA[
    /// <IxtaTec:DataPagerControl x:Name="dataPagerControl1" PageChanged="dataPager_PageChanged"  Margin="5" Grid.Row="3" Height="30" >
    /// </IxtaTec:DataPagerControl> ]]></example> 
    /// </summary>
    public class DataPagerControl : ContentControl
    {
        #region Visual Part
        //按钮对象
        private Button _previousButton = null;
        private Button _nextButton = null;
        private Button _nextpagerButton = null;
        private Button _endPageButton = null;
        private Button _endPageCountButton = null;
        private Button _firstButton = null;
        private Button _jumpButton = null;
        //文本对象
        private TextBlock _pagerInfoTextBolck = null;
        private TextBox _jumpTextBox = null;
        //列表对象
        private ItemsControl _pagerListBox = null;
        //内容ScrollViewer
        private ScrollViewer _contentScrollViewer = null;

        //每页多少行，文本对象
        private TextBlock _pageSizeTextBlock = null;

        /// <summary>
        /// Replaced on every template application. Changing its selection only raises PageChanged,
        /// because the control never reads the chosen value itself, so handlers must read it.
        /// </summary>
        public ComboBox PageSizeComboBox = null;
        #endregion

        /// <summary>
        /// PageChanged is raised from LoadPageInfo, on every page or property change and once when
        /// the template is applied, and also when the page-size selection changes.
        /// </summary>
        public delegate void PageChangedHandle(object sender, EventArgs e);
        /// <summary>
        /// 分页事件
        /// </summary>
        public event PageChangedHandle PageChanged;
        public string ControlID = Guid.Empty.ToString();

        #region 依赖属性

        /// <summary>
        /// The default is 1. The CurrentPage setter in the handlers triggers the rebuild through
        /// PagerChanged, and WPF skips the callback when the value written is already the current
        /// one.
        /// </summary>
        public readonly static DependencyProperty CurrentPageProperty =
            DependencyProperty.Register(
                "CurrentPage",
                typeof(int),
                typeof(DataPagerControl),
                new PropertyMetadata(1, new PropertyChangedCallback(PagerChanged)));

        /// <summary>
        /// All four properties share PagerChanged, so changing TotalPage, TotalCount or
        /// ShowPageListCount also rebuilds the page list and raises PageChanged.
        /// </summary>
        public readonly static DependencyProperty TotalPageProperty =
            DependencyProperty.Register(
                "TotalPage",
                typeof(int),
                typeof(DataPagerControl),
                new PropertyMetadata(0x0E, new PropertyChangedCallback(PagerChanged)));

        public readonly static DependencyProperty TotalCountProperty =
            DependencyProperty.Register(
                "TotalCount",
                typeof(int),
                typeof(DataPagerControl),
                new PropertyMetadata(0x00, new PropertyChangedCallback(PagerChanged)));

        public readonly static DependencyProperty ShowPageListCountProperty =
            DependencyProperty.Register(
                "ShowPageListCount",
                typeof(int),
                typeof(DataPagerControl),
                new PropertyMetadata(0x5, new PropertyChangedCallback(PagerChanged)));
        #endregion

        static DataPagerControl()
        {
            // Without this key the control would not pick up the default template, and no template
            // parts would be found.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataPagerControl), new FrameworkPropertyMetadata(typeof(DataPagerControl)));
        }
        #region 属性

        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            set { base.SetValue(CurrentPageProperty, value); }
            get { return (int)base.GetValue(CurrentPageProperty); }
        }
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            set { base.SetValue(TotalPageProperty, value); }
            get { return (int)base.GetValue(TotalPageProperty); }
        }
        /// <summary>
        /// 总记录数
        /// </summary>
        public int TotalCount
        {
            set { base.SetValue(TotalCountProperty, value); }
            get { return (int)base.GetValue(TotalCountProperty); }
        }
        /// <summary>
        /// 显示数据集合数
        /// </summary>
        public int ShowPageListCount
        {
            set { base.SetValue(ShowPageListCountProperty, value); }
            get { return (int)base.GetValue(ShowPageListCountProperty); }
        }

        #endregion
        /// <summary>
        /// 重写，加载模板，初始化各显示对象
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Parts must be resolved before LoadPageInfo, which writes to the text blocks and the
            // buttons.
            initControls();
            LoadPageInfo();
        }
        /// <summary>
        /// 真正的属性变化通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void PagerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataPagerControl item = sender as DataPagerControl;
            // The cast uses as, but this callback is registered only on DataPagerControl, so the
            // sender is always one.
            item.UpdatePager();
        }
        /// <summary>
        /// 初始化各显示对象
        /// </summary>
        private void initControls()
        {
            //上一页
            {
                // Detaching from the previous part before looking up the new one keeps a
                // re-applied template from leaving handlers on old buttons. A new delegate over
                // the same target and method compares equal, so RemoveHandler finds the one added
                // earlier.
                if (_previousButton != null)
                {
                    _previousButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_previousButton_Click));
                }
                _previousButton = base.GetTemplateChild("previousButton") as Button;
                if (_previousButton != null)
                {
                    // Attached to PreviewMouseUpEvent rather than Click. The handler's
                    // RoutedEventArgs parameter binds to MouseButtonEventHandler through delegate
                    // variance.
                    _previousButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_previousButton_Click));
                }
            }
            //下一页
            {
                if (_nextButton != null)
                {
                    _nextButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextButton_Click));
                }
                _nextButton = base.GetTemplateChild("nextButton") as Button;
                if (_nextButton != null)
                {
                    _nextButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextButton_Click));
                }
            }


            //跳到按钮
            {
                if (_jumpButton != null)
                {
                    _jumpButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_jumpButton_Click));
                }
                _jumpButton = base.GetTemplateChild("jumpButton") as Button;
                if (_jumpButton != null)
                {
                    _jumpButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_jumpButton_Click));
                }
            }
            //分页信息文本
            {
                // These lookups use direct casts, which throw if a part of that name has another
                // type. The button lookups that use as give null instead.
                _pagerInfoTextBolck = (TextBlock)GetTemplateChild("pagerInfoTextBlock");
            }
            //跳到文本框
            {
                _jumpTextBox = (TextBox)GetTemplateChild("jumpTextBox");
            }
            //内容scrollviewer
            {
                _contentScrollViewer = (ScrollViewer)GetTemplateChild("ContentScrollViewer");
            }
            _pagerListBox = (ItemsControl)GetTemplateChild("pagerListBox");
            if (_pagerListBox != null)
            {
                // The first list is built here because UpdatePager can run before the template
                // exists and then does nothing.
                List<PagerData> items = CreateItemSource(TotalPage, CurrentPage, ShowPageListCount);
                _pagerListBox.ItemsSource = items;
                // The new items all start unselected. Selecting the match calls
                // PagerIndexChanged(Page) with the page that is already current, so CurrentPage is
                // not set again.
                PagerData currentItem = items.Find(item => item.Page == CurrentPage);
                if (currentItem != null)
                    currentItem.IsSelected = true;
            }
            //向后N个的按钮
            {
                if (_nextpagerButton != null)
                {
                    _nextpagerButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextpagerButton_Click));
                }
                _nextpagerButton = (Button)GetTemplateChild("nextpagerButton");
                if (_nextpagerButton != null)
                {
                    _nextpagerButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_nextpagerButton_Click));
                }
            }
            //到末尾
            {
                if (_endPageButton != null)
                {
                    _endPageButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
                }
                _endPageButton = (Button)GetTemplateChild("endPageButton");
                if (_endPageButton != null)
                {
                    _endPageButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
                }
            }
            {
                if (_endPageCountButton != null)
                {
                    // This button shares _endPageButton_Click, so both jump to the last page.
                    _endPageCountButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
                }
                _endPageCountButton = (Button)GetTemplateChild("endPageCountButton");
                if (_endPageCountButton != null)
                {
                    _endPageCountButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_endPageButton_Click));
                }
            }
            {
                //第一页
                if (_firstButton != null)
                {
                    _firstButton.RemoveHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_firstButton_Click));
                }
                _firstButton = (Button)GetTemplateChild("firstButton");
                if (_firstButton != null)
                {
                    _firstButton.AddHandler(Mouse.PreviewMouseUpEvent, new MouseButtonEventHandler(_firstButton_Click));
                }

                //pageSizeComboBox pageSizeTextBlock
                {
                    PageSizeComboBox = (ComboBox)GetTemplateChild("pageSizeComboBox");
                    if (PageSizeComboBox != null)
                    {
                        PageSizeComboBox.ItemsSource = new List<string>()
                        {
                            "Auto",
                            "25",
                            "50"
                        };
                        // The index is set before the handler is attached, so the initial
                        // selection does not raise PageChanged.
                        PageSizeComboBox.SelectedIndex = 0;
                        PageSizeComboBox.SelectionChanged += new SelectionChangedEventHandler(PageSizeComboBox_SelectionChanged);
                    }
                    //pageSizeTextBlock
                    _pageSizeTextBlock = (TextBlock)GetTemplateChild("pageSizeTextBlock");
                }
            }
        }

        private void PageSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The page size is not stored anywhere. Subscribers learn of the change only from this
            // event.
            PageChangedFunc();
        }

        #region 构造页码集合
        /// <summary>
        /// 构造页码集合
        /// </summary>
        /// <param name="maxCount">最大页数</param>
        /// <param name="page">当前页</param>
        /// <param name="showCount">要显示的个数</param>
        /// <returns></returns>
        private List<PagerData> CreateItemSource(int maxCount, int page, int showCount)
        {
            List<PagerData> result = new List<PagerData>();
            // Integer division makes this 2 for both 5 and 4.
            int halfCount = showCount / 2;//当前页前后各显示的页数
            // The four branches pick a window of page numbers. If every page fits (TotalPage 4,
            // showCount 5), they list 1 to 4.
            if (maxCount <= showCount)
            {
                for (int itemIndex = 1; itemIndex <= maxCount; itemIndex++)
                {
                    result.Add(new PagerData(itemIndex, this));
                }
            }
            else if (maxCount > showCount && page <= halfCount)
            {
                // Near the start, with 20 pages, 5 shown and page 1 or 2, the list is 1 to 5.
                for (int itemIndex = 1; itemIndex <= showCount; itemIndex++)
                {
                    result.Add(new PagerData(itemIndex, this));
                }
            }
            else if (maxCount > showCount && maxCount - page < halfCount)
            {
                // Near the end, with 20 pages, 5 shown and page 19 (20 - 19 = 1 < 2), the list is
                // 16 to 20.
                for (int itemIndex = maxCount - showCount + 1; itemIndex <= maxCount; itemIndex++)
                {
                    result.Add(new PagerData(itemIndex, this));
                }
            }
            else
            {
                // In the middle of 20 pages, an odd count of 5 at page 10 gives 8 to 12. An even
                // count of 4 at page 10 gives 9 to 12, one more page after the current one than
                // before it. Page 18 with 5 shown lands here, since 20 - 18 = 2 is not < 2, and
                // still gives 16 to 20.
                if (showCount % 2 == 0)//显示偶数个时
                {
                    for (int itemIndex = CurrentPage - halfCount + 1; itemIndex <= CurrentPage + halfCount; itemIndex++)
                    {
                        result.Add(new PagerData(itemIndex, this));
                    }
                }
                else
                {
                    for (int itemIndex = CurrentPage - halfCount; itemIndex <= CurrentPage + halfCount; itemIndex++)
                    {
                        result.Add(new PagerData(itemIndex, this));
                    }
                }
            }
            return result;
        }

        #region 选中页改变，CurrentIndex 属性变化，都会进行PagerIndexChanged的调用
        /// <summary>
        /// 选中页改变
        /// </summary>
        /// <param name="PagerIndex"></param>
        public void PagerIndexChanged(int PagerIndex)
        {
            // Called from the PagerData.IsSelected setter, so an item selected from the list
            // becomes the new CurrentPage.
            if (CurrentPage != PagerIndex)//如果相同原格数据模型有点问题，2个item对应同一个对象实例，但相同绑定成功多次，导致对列表修改会同步在两处显示，而且异常
                CurrentPage = PagerIndex;
        }
        /// <summary>
        /// CurrentIndex 属性变化，都会进行此方法的调用
        /// 两种情况：
        /// 1.首先改变CurrentIndex为PagerIndexChanged事件提供PagerIndex参数调用PagerIndexChanged
        /// 2.直接引发CurrentIndex变化，调用PagerIndexChanged，可能也会调用多几次
        /// </summary>
        public virtual void PagerIndexChanged()
        {
            // Before the template is applied, nothing is refreshed, not even the texts or the
            // PageChanged event.
            if (_pagerListBox == null)
                return;
            List<PagerData> items = _pagerListBox.ItemsSource as List<PagerData>;
            if (items != null && items.Count > 0)
            {
                // Every item is set to match CurrentPage, so at most one item is selected.
                // Selecting the match reaches PagerIndexChanged(int) with an equal value and stops
                // there.
                items.ForEach(
                    item =>
                    {
                        if (item.Page == CurrentPage)
                            item.IsSelected = true;
                        else
                            item.IsSelected = false;
                    });
            }
            // Runs on each rebuild, so PageChanged fires once per property change that reaches
            // UpdatePager.
            LoadPageInfo();
        }
        #endregion


        /// <summary>
        /// 更新模板
        /// </summary>
        public void UpdatePager()
        {
            if (_pagerListBox != null)
            {
                // The whole list is replaced instead of updated in place, because the window of
                // pages moves with the current page.
                List<PagerData> items = CreateItemSource(TotalPage, CurrentPage, ShowPageListCount);
                _pagerListBox.ItemsSource = items;
                PagerIndexChanged();
            }
        }

        /// <summary>
        /// 加载分页信息
        /// </summary>
        private void LoadPageInfo()
        {

            string value = "";
            // A PagerInfoShow resource overrides the text. It is used as a format string with {0}
            // as the current page, {1} as the total pages and {2} as the record count. With no
            // resource, page 3 of 10 with 245 records reads "3/10 页  共计245条".
            object format = TryFindResource("PagerInfoShow");
            if (format == null)
                value = string.Format("{0}/{1} 页  共计{2}条", CurrentPage, TotalPage, TotalCount);
            else
                value =string.Format(format.ToString(), CurrentPage, TotalPage, TotalCount);
            if (_pagerInfoTextBolck != null)
                _pagerInfoTextBolck.Text = value;

            //每页行数
            {
                value = "";

                // A PageSize resource replaces the label text, without formatting.
                format = TryFindResource("PageSize");
                if (format == null)
                    value = "每页行数";
                else
                    value = format.ToString();
                if (_pageSizeTextBlock != null)
                    _pageSizeTextBlock.Text = value;
            }
            //PageChanged
            PageChangedFunc();
            // Runs last, after the event, so the button states follow the final CurrentPage and
            // TotalPage.
            UpdateButtonState();
        }

        private void UpdateButtonState()
        {
            // With a single page all four navigation buttons are disabled. The jump, next-group
            // and end-count buttons are never changed here.
            if (TotalPage == 1)
            {
                _previousButton.IsEnabled = false;
                _nextButton.IsEnabled = false;
                _endPageButton.IsEnabled = false;
                _firstButton.IsEnabled = false;
                return;
            }
            else
            {
                _previousButton.IsEnabled = true;
                _nextButton.IsEnabled = true;
                _endPageButton.IsEnabled = true;
                _firstButton.IsEnabled = true;
            }
            // Between the first and last page, every button is enabled.
            if (CurrentPage > 1 && CurrentPage < TotalPage)
            {
                _firstButton.IsEnabled = true;
                _endPageButton.IsEnabled = true;
                _previousButton.IsEnabled = true;
                _nextButton.IsEnabled = true;
            }
            else
            {
                // At page 1 of 10, first and previous are disabled, while next and end stay
                // enabled.
                if (CurrentPage == 1)
                {
                    _firstButton.IsEnabled = false;
                    _previousButton.IsEnabled = false;
                }
                else
                {
                    _firstButton.IsEnabled = true;
                    _previousButton.IsEnabled = true;
                }
                // This is checked separately from the page-1 test, so a page that is both first
                // and last disables all four. TotalPage 1 already returned above.
                if (CurrentPage == TotalPage)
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
        private void PageChangedFunc()
        {
            // A snapshot is not taken, so a handler removed on another thread between the check
            // and the call is not guarded against.
            if (PageChanged != null)
            {
                PageChanged(this, new EventArgs());
            }
        }

        #region 按钮事件
        private void _jumpButton_Click(object sender, RoutedEventArgs e)
        {
            int result = 0;
            // Input is trimmed, so " 7 " is page 7. Text that is not a number, or is outside 1 to
            // TotalPage, is ignored with no message.
            if (int.TryParse(_jumpTextBox.Text.Trim(), out result)
                && result > 0
                && result <= TotalPage)
            {
                CurrentPage = result;
            }

        }
        private void _nextButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage < TotalPage)
            {
                CurrentPage++;
            }
        }
        private void _nextpagerButton_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentPage < TotalPage)
            {
                // Moves forward by a whole window and stops at the last page. With page 8, 5 shown
                // and 10 pages, 13 is clamped to 10.
                int result = CurrentPage + ShowPageListCount;
                CurrentPage = result > TotalPage ? TotalPage : result;
            }
        }
        private void _endPageButton_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when already on the last page. The callback would not fire anyway for
            // an unchanged value.
            if (CurrentPage < TotalPage)
            {
                CurrentPage = TotalPage;
            }
        }
        private void _firstButton_Click(object sender, RoutedEventArgs e)
        {
            // Has no guard. Writing 1 while already on page 1 triggers no callback.
            CurrentPage = 1;
        }
        private void _previousButton_Click(object sender, RoutedEventArgs e)
        {
            // Keeps CurrentPage at 1 or higher. CurrentPage-- reads and writes the dependency
            // property once each.
            if (CurrentPage > 1)
            {
                CurrentPage--;
            }
        }
        #endregion
        #endregion
    }
}
