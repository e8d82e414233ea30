/*
 * Shows a DataView in a DataGrid one page at a time, driven by a pager whose page-size combo box
 * picks a fixed 25 or 50 rows or an "Auto" count derived from the available height. Setting
 * ItemsSource runs UpdatePager on the UI thread, which counts the rows not marked hidden, sets the
 * pager's page totals and publishes the current slice through ShowItemsSource. Page changes and
 * size changes recompute that slice. Selection is exposed as an index into the whole source: the
 * grid row plus the page offset is shifted past the positions listed in HiddenIndexs, and setting
 * it reverses that and moves the pager to the matching page.
 */
using DotNet.Language;
using WELRITO.Controls.Extentions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WELRITO.ParamControls
{
    public partial class TableParamDataGrid : UserControl
    {
        public TableParamDataGrid()
        {
            InitializeComponent();
            // Pager handlers are attached on Loaded rather than here and removed on Unloaded, so a
            // control that is unloaded and loaded again does not gain a second handler.
            this.Loaded += TableParamDataGrid_Loaded;
            this.Unloaded += TableParamDataGrid_Unloaded;
        }
        private void TableParamDataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            pager.PageChanged -= Pager_PageChanged;
            if (pager.PageSizeComboBox != null)
            {
                pager.PageSizeComboBox.SelectionChanged -= PageSizeComboBox_SelectionChanged;
            }
        }
        /// <summary>
        /// Re-derives PageShowCount from the new choice using the last stored CalculateHeight
        /// rather than measuring again, then recomputes page totals and the shown slice the same
        /// way UpdatePager does.
        /// </summary>
        private void PageSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GetPageShowCount();
            if (!(ItemsSource is DataView))
            {
                return;
            }
            DataView dataView = (DataView)ItemsSource;
            int count = FilterItemSource.Count;
            if (PageShowCount > 0)
            {
                // Ceiling division: 101 rows at 50 per page gives 2 + 1 = 3 pages, while 100 rows
                // gives exactly 2.
                int totalPage = (count / PageShowCount) + (count % PageShowCount > 0 ? 1 : 0);
                int totalCount = count;
                // A page beyond the new total, such as page 5 after switching from 25 to 50 rows
                // with 101 rows, falls back to the first page.
                if (pager.CurrentPage > totalPage)
                {
                    pager.CurrentPage = 1;
                }
                // With no visible rows the count is 0, but the pager still reports one page.
                if (totalPage == 0)
                {
                    totalPage = 1;
                }
                pager.TotalPage = totalPage;
                pager.TotalCount = totalCount;
            }
            ShowItemsSource = GetCurrentPagerView();
        }

        private void TableParamDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            pager.PageChanged += Pager_PageChanged;
            if (pager.PageSizeComboBox != null)
            {
                pager.PageSizeComboBox.SelectionChanged += PageSizeComboBox_SelectionChanged;
            }
        }

        private void Pager_PageChanged(object sender, EventArgs e)
        {
            ShowItemsSource = GetCurrentPagerView();
        }

        /// <summary>
        /// Rows per page; zero or negative, as a small Auto height yields, makes
        /// GetCurrentPagerView return an empty table.
        /// </summary>
        public int PageShowCount
        {
            get; set;
        }

        /// <summary>
        /// Height available for rows, stored by UpdatePager and read only by the Auto page size.
        /// </summary>
        public double CalculateHeight { get; set; }
        /// <summary>
        /// Callers get the live list; the index mappers below always work on copies because the
        /// recursive one removes entries.
        /// </summary>
        List<int> _hiddenIndexs = new List<int>();

        /// <summary>
        /// 表格数据中隐藏行的序号,在分页显示、定位、选中时根据具体情况加上偏移量，表格重新加载数据后需要重新设置(设置为new List(),选中某行及翻页操作是需根据该数据添加偏移量),定位时需将实际位置减去偏移量
        /// </summary>
        public List<int> HiddenIndexs
        {
            get { return _hiddenIndexs; }
            set { _hiddenIndexs = value; }
        }


        /// <summary>
        /// 没有被隐藏的数据源
        /// </summary>
        public List<DataRowView> FilterItemSource
        {
            // Rebuilt on every read by walking the whole view and keeping rows whose Index column,
            // named through LanguagePackage.FindKey, is not -1, so page counts and slices leave
            // hidden rows out. Returns null when no source is set.
            get
            {
                if (ItemsSource == null)
                {
                    return null;
                }
                DataView source = (DataView)ItemsSource;
                List<DataRowView> rowViews = new List<DataRowView>();

                for (int i = 0; i < source.Count; i++)
                {
                    //索引>0的数据表示正常显示，=-1的数据代表被隐藏
                    if (Convert.ToInt32(source[i].Row[LanguagePackage.FindKey("Index")]) != -1)
                    {
                        rowViews.Add(source[i]);
                    }
                }
                return rowViews;
            }
        }
        /// <summary>
        /// 完整的数据源
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        // Using a DependencyProperty as the backing store for ItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(TableParamDataGrid), new PropertyMetadata(null, OnItemsSourcePropertyChanged));

        /// <summary>
        /// 当前显示的数据源
        /// </summary>
        public IEnumerable ShowItemsSource
        {
            get { return (IEnumerable)GetValue(ShowItemsSourceProperty); }
            set { SetValue(ShowItemsSourceProperty, value); }
        }
        // Using a DependencyProperty as the backing store for ShowItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShowItemsSourceProperty =
            DependencyProperty.Register("ShowItemsSource", typeof(IEnumerable), typeof(TableParamDataGrid), new PropertyMetadata(null));

        /// <summary>
        /// Any new source re-runs the paging setup.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as TableParamDataGrid).UpdatePager();
        }
        /// <summary>
        /// 更新分页控件<br/>
        /// </summary>
        /// <param name="height">可用的数据显示区域（表格自适应时使用）</param>
        public void UpdatePager(double height = double.NaN)
        {
            // The work reads and writes the grid and pager, so it is marshalled to the UI thread;
            // called from another thread, this method returns before the work has run.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(new Action(()=> 
            {
                int flag = 0;
                //此段只在父级页面的父控件非Grid布局时调用(如果改变布局则WPF的绑定，及分页控件都会失效)
                if (double.IsNaN(height))
                {
                    height = dataGrid.Height;
                }
                else
                {
                    height = height - 40;//减去表格抬头及分页控件高度
                    flag = 1;
                }
                // Paging is only done for a DataView; for any other source CalculateHeight, the
                // pager and the shown slice keep their previous values.
                if (!(ItemsSource is DataView))
                {
                    return;
                }
                int count = this.FilterItemSource.Count;
                CalculateHeight = height;
                // Must follow the CalculateHeight assignment, since Auto mode reads it.
                GetPageShowCount();
                if (this.PageShowCount > 0)
                {
                    int totalPage = (count / this.PageShowCount) + (count % this.PageShowCount > 0 ? 1 : 0);
                    int totalCount = count;

                    if (pager.CurrentPage > totalPage)
                    {
                        pager.CurrentPage = 1;
                    }
                    if (totalPage == 0)
                    {
                        totalPage = 1;
                    }
                    pager.TotalPage = totalPage;
                    pager.TotalCount = totalCount;
                    if (flag == 0)
                    {
                        ShowItemsSource = GetCurrentPagerView();
                    }
                }
                // The shown slice is refreshed whatever the page size, and the grid selection is
                // cleared because the rows under it have changed.
                ShowItemsSource = GetCurrentPagerView();
                dataGrid.SelectedIndex = -1;
            }));
        }
        /// <summary>
        /// 获取当前页数据
        /// </summary>
        private IEnumerable GetCurrentPagerView()
        {
            DataView source = (DataView)ItemsSource;
            // With no usable page size, returns an empty view that keeps the source's columns: the
            // table is copied for its schema and then cleared.
            if (PageShowCount <= 0 && source != null)
            {
                DataTable table = source.Table.Copy();
                table.Clear();
                table.TableName = "rowName";
                return new DataView
                {
                    Table = table
                };
            }
            // Skips earlier pages of visible rows and takes one page: page 3 at 25 rows passes 50
            // to IListSkip and 25 to IListTake.
            return this.FilterItemSource.IListSkip((pager.CurrentPage - 1) * PageShowCount).IListTake(PageShowCount);
        }
        /// <summary>
        /// 在整个表格(表格数据以50条为一页(具体根据每页显示数据的行数来判断)，所以如果计算选中行时选择的是50+1行，表格会显示第二页，并选中第二页的第一行)中的选中行序列,（翻页后的行序列）<br/>
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return GetSelectedIndex();
            }
            set
            {
                SetSelectedIndex(value);
            }
        }

        private int GetSelectedIndex()
        {
            // With no grid selection, -1 is passed to the mapper as is; otherwise the visible
            // position is the row on this page plus the rows of earlier pages, so row 3 on page 2
            // at 50 per page gives 53, which the mapper turns into a full-source position.
            if (dataGrid.SelectedIndex == -1)
                return GetTableRealIndex(dataGrid.SelectedIndex, new List<int>(this.HiddenIndexs));
            else
                //表格的隐藏实际上是加偏移量，下面就是获取真实的位置
                return GetTableRealIndex((dataGrid.SelectedIndex + (pager.CurrentPage - 1) * PageShowCount), new List<int>(this.HiddenIndexs));
        }
        /// <summary>
        /// 根据index获取表格实际对应的索引
        /// </summary>
        /// <param name="index">(相对于ItemSource的索引值)</param>
        public int GetTableRealIndex(int index)
        {
            // Passes a copy because the recursive overload removes entries from the list it is
            // given.
            return GetTableRealIndex(index, new List<int>(this.HiddenIndexs));
        }
        /// <summary>
        /// 获取隐藏实际位置(自使用)
        /// </summary>
        /// <param name="index">index不能是在List中已经存储了的隐藏索引,(相对于ItemSource的索引值)</param>
        private int GetTableRealIndex(int index, List<int> hiddenIndexs)
        {
            //要选中的序号对应的表格中的实际序号（具体表格里面实际选中的可能不是这一行或者是下一页里面的数据）(从0开始)
            if (hiddenIndexs == null || (hiddenIndexs.Count == 0) || hiddenIndexs.Count(x => x <= index) == 0)
            {
                // No hidden position at or before index leaves it unchanged.
                return index;
            }
            #region
            // Example with hidden {2, 3} and index 2: one entry is at or before 2, so index
            // becomes 3 and 2 is removed; the next call finds 3 at or before 3, gives 4 and
            // empties the list, so visible position 2 maps to full position 4.
            int oldIndex = index;
            //加上偏移量，得到准确的行号（计算过程中会加进列表中的隐藏行）
            index += hiddenIndexs.Count(x => x <= index);
            //将hiddenIndexs中的数据去掉小于oldindex的（判断hiddenLists中包含的每一行连接数据是否小于oldIndex,相等就移除）
            hiddenIndexs.RemoveAll(x => x <= oldIndex);
            index = GetTableRealIndex(index, hiddenIndexs);//(此处递归是为了重新计算可能会导致再次达到选中行的情况)
            return index;
            #endregion

        }
        /// <summary>
        /// 根据index获取Grid中相对于ItemSes的位置，有偏移量减去偏移量
        /// </summary>
        private int GetGridRealIndex(int index, List<int> hiddenIndexs)
        {
            //要选中的序号对应的表格中的实际序号（具体表格里面实际选中的可能不是这一行或者是下一页里面的数据）(从0开始)
            if (hiddenIndexs == null || (hiddenIndexs.Count == 0) || hiddenIndexs.Count(x => x < index) == 0)
            {
                // Shifts only when some hidden position lies strictly before index.
                return index;
            }
            #region
            //减去偏移量，得到准确的行号
            index -= hiddenIndexs.Count(x => x <= index);
            // Example with hidden {2, 3} and index 4: two entries are at or before 4, so the
            // visible position is 2, the reverse of GetTableRealIndex; this subtracts once,
            // without recursion.
            return index;
            #endregion
        }

        private void SetSelectedIndex(int index)
        {
            // Converts the full-source index to a position among visible rows before choosing a
            // page, again on a copy of the hidden list.
            index = GetGridRealIndex(index, new List<int>(this.HiddenIndexs));
            // Negative results and an unusable page size clear the selection.
            if (index < 0 || this.PageShowCount <= 0)
            {
                dataGrid.SelectedIndex = -1;
                return;
            }
            if (index >= 0 && index < this.PageShowCount)
            {
                pager.CurrentPage = 1;
                dataGrid.SelectedIndex = index;
            }
            else
            {
                // Works on the 1-based row number index + 1. Index 99 at 50 per page gives 100 /
                // 50 = 2 remainder 0, the last row (49) of page 2; index 50 gives 51 / 50 = 1
                // remainder 1, so page 2, row 0.
                int showingPage = (index + 1) / this.PageShowCount;
                int rowOnShowingPage = (index + 1) % this.PageShowCount;
                if (rowOnShowingPage == 0)
                {
                    pager.CurrentPage = showingPage;
                    dataGrid.SelectedIndex = this.PageShowCount - 1;
                }
                else
                {
                    // The target page is capped at pager.TotalPage, so an index past the last page
                    // lands on the last page with the row taken from the remainder.
                    if (pager.TotalPage > (showingPage + 1))
                    {
                        pager.CurrentPage = showingPage + 1;
                    }
                    else
                    {
                        pager.CurrentPage = pager.TotalPage;
                    }
                    dataGrid.SelectedIndex = rowOnShowingPage - 1;
                }
            }
        }

        private void SelectedIndexChanged()
        {
            // Assigns the value of the SelectedIndex getter to the grid, then scrolls the selected
            // row, if there is one, into view.
            dataGrid.SelectedIndex = this.SelectedIndex;
            if (dataGrid.SelectedItem != null)
            {
                dataGrid.ScrollIntoView(dataGrid.SelectedItem);
            }
        }

        private void GetPageShowCount()
        {
            // Without a size combo box the page size defaults to Auto.
            string optionSelectedItem = "Auto";
            if (pager.PageSizeComboBox != null)
            {
                optionSelectedItem = pager.PageSizeComboBox.SelectedItem.ToString();
            }
            switch (optionSelectedItem)
            {
                case "Auto":
                    // Auto fits rows of 41 units into CalculateHeight and keeps one back: a height
                    // of 500 gives 12 − 1 = 11 rows, while a height under 82 gives 0 or less.
                    this.PageShowCount = ((int)(this.CalculateHeight / 41)) - 1;
                    break;
                case "25":
                    this.PageShowCount = 25;
                    break;
                case "50":
                    this.PageShowCount = 50;
                    break;
                default:
                    // Any other combo text is treated like Auto.
                    this.PageShowCount = ((int)(this.CalculateHeight / 41)) - 1;
                    break;
            }
        }

        public object SelectedItem
        {
            get { return dataGrid.SelectedItem; }
        }

        public IList SelectedItems
        {
            get { return dataGrid.SelectedItems; }
        }

        public ItemCollection Items
        {
            get { return dataGrid.Items; }
        }

        public int ItemsCount
        {
            get
            {
                // Counts every row of the source, hidden ones included, unlike FilterItemSource; 0
                // when no source is set.
                IList source = (IList)ItemsSource;
                if (source != null)
                {
                    return source.Count;
                }
                return 0;
            }
        }
        private void dataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Only bound columns are changed: each binds through the row's indexer with the column
            // name in brackets, rather than as a property path, so names with dots or spaces still
            // reach the matching DataRowView column.
            var cb = e.Column as DataGridBoundColumn;
            if (cb != null)
            {
                cb.Binding = new Binding(string.Format("[{0}]", e.PropertyName));
            }
        }

    }
}
