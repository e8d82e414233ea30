/*
 * Shows a popup grid of parameter-table rows and lets the user check which rows to add, within a
 * limit held in CanAddCount. The constructors wrap each RowItemParam in a ViewItem with a 1-based
 * Index, build one grid column per shown parameter, and copy the items into CurrentViewSourceShow,
 * the list the filters narrow. A text search, an "unused only" filter and, on the Complex path, a
 * task-type combo box rebuild the shown list. Every check toggle writes both ViewItem.IsSelected
 * and Row.IsSelected, and finds the item through ViewSource[Index - 1], so Index must match the
 * item's position in the current ViewSource. Save and cancel both close the popup, and the caller
 * reads the choice from the rows' IsSelected flags.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using GalaSoft.MvvmLight.Command;
using WELRITO.ModuleManager;
using DotNet.Language;
using WELRITO.DataManager;
using WELRITO.Framework;
using WELRITO.Framework.Helpers;
using GalaSoft.MvvmLight;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// AddTableParamView.xaml 的交互逻辑
    /// </summary>
    public partial class AddTableParamView : BizControlBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Setting DialogResult throws in WPF when the window was not opened with ShowDialog, so
        /// the failure is only logged at Info level and closing goes on. Save and cancel both pass
        /// true, so DialogResult cannot tell them apart; cancel shows itself by clearing every
        /// Row.IsSelected instead.
        /// </summary>
        private void MessengerCloseTemplateAdd(bool e)
        {
            //尝试设置DialogResult
            if (CurrentPopupWindow != null)
            {
                try
                {
                    CurrentPopupWindow.DialogResult = e;
                }
                catch (Exception ex)
                {
                    LogBuilder.Logger.Info(string.Format("DialogResult Set Error:{0}", ex.Message));
                }
            }

            Dispose();

            //关闭窗体
            Close(true);
        }

        /// <summary>
        /// Empty body, so the Dispose call made before closing releases nothing in this class.
        /// </summary>
        public override void Dispose()
        {

        }

        /// <summary>
        /// Returns the title unchanged.
        /// </summary>
        internal static string SplitTitle(string title)
        {
            return title;
        }

        /// <summary>
        /// Window size scales the design sizes by the ratio of the primary screen to
        /// ResolutionHelper's Height and Width: with a Height of 1080, the window is 510 high on a
        /// 1080 screen and 1020 on a 2160 one. The width uses _width, which SetDataGridColumnWidth
        /// can change, so calling this again after that resizes the window.
        /// </summary>
        protected override void ResetWindow()
        {
            Title = LanguagePackage.FindKey("AddRelation");
            AddTableParamGridHeight = 471;
            AddTableParamGridWidth = _width;
            CurrentWindowHeight = SystemParameters.PrimaryScreenHeight * 510 / ResolutionHelper.GetInstance.Height;
            CurrentWindowWidth = SystemParameters.PrimaryScreenWidth * _width / ResolutionHelper.GetInstance.Width;
            CurrentWindowResizeMode = ResizeMode.CanMinimize;
            CurrentWindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        #region DataGrid相关

        /// <summary>
        /// Toggles CurrentViewItem in the same way as OnCheckDataCommand, but decides "all
        /// selected" by counting RowParams rather than ViewSource. The row is found at Index - 1,
        /// so Index 3 maps to ViewSource[2].
        /// </summary>
        private void dgTableParam_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = CurrentViewItem.Index - 1;
            bool b = !CurrentViewItem.Row.IsSelected;
            CurrentViewItem.Row.IsSelected = b;
            ViewSource[index].IsSelected = b;
            if (!b && IsSelectAll)
            {
                IsSelectAll = false;
                return;
            }
            if (b)
            {
                if (RowParams.Count(x => !x.IsSelected) == 0)
                {
                    IsSelectAll = true;
                }
            }
        }

        /// <summary>
        /// A click with no current item does nothing; otherwise the current row's check state
        /// flips.
        /// </summary>
        private void dgTableParam_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ViewItem viewItem = CurrentViewItem;
            if (viewItem == null)
            {
                return;
            }
            OnCheckDataCommand(viewItem);
        }

        /// <summary>
        /// Check state of the header "select all" box: cleared when any row is unchecked and set
        /// when no row is left unchecked.
        /// </summary>
        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            set
            {
                _isSelectAll = value;
                RaisePropertyChanged("IsSelectAll");
            }
        }

        public bool IsSelectUnused
        {
            get { return _isSelectUnused; }
            set
            {
                _isSelectUnused = value;
                RaisePropertyChanged("IsSelectUnused");
            }
        }

        public double AddTableParamGridHeight
        {
            get { return _addTableParamGridHeight; }
            set
            {
                _addTableParamGridHeight = value;
                RaisePropertyChanged("AddTableParamGridHeight");
            }
        }

        public double AddTableParamGridWidth
        {
            get { return _addTableParamGridWidth; }
            set
            {
                _addTableParamGridWidth = value;
                RaisePropertyChanged("AddTableParamGridWidth");
            }
        }

        /// <summary>
        /// Raises the event only when a handler is attached.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region 成员属性

        /// <summary>
        /// Nothing in this class assigns the limit, so it stays 0 unless the caller sets it; at 0,
        /// saving with any checked row shows the limit message and keeps the window open.
        /// </summary>
        public int CanAddCount
        {
            get { return _canAddCount; }
            set
            {
                _canAddCount = value;
                RaisePropertyChanged("CanAddCount");
            }
        }

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                _filterText = value;
                RaisePropertyChanged("FilterText");
            }
        }

        /// <summary>
        /// Notifies only when a different item is assigned.
        /// </summary>
        public ViewItem CurrentViewItem
        {
            get
            {
                return _currentViewItem;
            }
            set
            {
                if (_currentViewItem != value)
                {
                    _currentViewItem = value;
                    RaisePropertyChanged("CurrentViewItem");
                }
            }
        }

        /// <summary>
        /// Holds the rows currently shown after filtering. The setter raises no change
        /// notification, so code that replaces this list also sets dgTableParam.ItemsSource itself.
        /// </summary>
        public ObservableCollection<ViewItem> CurrentViewSourceShow
        {
            get { return _currentViewSourceShow; }
            set
            {
                if (_currentViewSourceShow != value)
                {
                    _currentViewSourceShow = value;
                }
            }
        }

        /// <summary>
        /// The getter returns a new empty collection when the field is null, so reads never yield
        /// null, but anything added to that temporary collection is lost. The setter rebinds the
        /// grid before notifying.
        /// </summary>
        public ObservableCollection<ViewItem> ViewSource
        {
            get
            {
                return _viewSource ?? new ObservableCollection<ViewItem>();
            }
            set
            {
                _viewSource = value;
                UpdateItemsSource();
                RaisePropertyChanged("ViewSource");
            }
        }

        /// <summary>
        /// The full, unfiltered item list the type combo box filters from; only the Complex
        /// constructor fills it, so on the other path the getter returns an empty collection.
        /// </summary>
        public ObservableCollection<ViewItem> ViewSourceBackUp
        {
            get
            {
                return _viewSourceBackUp ?? new ObservableCollection<ViewItem>();
            }
            set
            {
                _viewSourceBackUp = value;
            }
        }

        /// <summary>
        /// Assigning a different collection rebuilds ViewSource from it, which also rebinds the
        /// grid; assigning the same instance does nothing.
        /// </summary>
        public ObservableCollection<RowItemParam> RowParams
        {
            get
            {
                return _rowParams;
            }
            set
            {
                if (_rowParams != value)
                {
                    _rowParams = value;
                    ViewSource = ConvertRows2ViewSource(value);
                }
            }
        }

        public ObservableCollection<RowItemParam> RowParamsBackUp { get; set; }

        public TemplateBase CurrentTemplate { get; private set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        private bool _isSelectAll;
        private bool _isSelectUnused;
        private double _addTableParamGridHeight;
        private double _addTableParamGridWidth;
        private int _canAddCount;
        private string _filterText;
        private ViewItem _currentViewItem;
        private ObservableCollection<ViewItem> _viewSource;
        private ObservableCollection<ViewItem> _viewSourceBackUp;
        /// <summary>
        /// Block id used to look up the task-type parameter and the block's existing tables.
        /// </summary>
        public int CurrentTableBlockId;
        /// <summary>
        /// Desired window width; SetDataGridColumnWidth keeps it between 500 and 800.
        /// </summary>
        private double _width = 500;
        public ObservableCollection<ViewItem> _currentViewSourceShow = new ObservableCollection<ViewItem>();
        private ObservableCollection<RowItemParam> _rowParams = new ObservableCollection<RowItemParam>();

        /// <summary>
        /// STP 和 RDS tab页用
        /// </summary>
        /// <param name="blockId">blockId</param>
        /// <param name="rowItems">数据源</param>
        /// <param name="template">模板</param>
        public AddTableParamView(int blockId, ObservableCollection<RowItemParam> rowItems, TemplateBase template = null)
        {
            InitializeComponent();
            InitCommand();
            CurrentTemplate = template;
            RowParams = rowItems;
            FilterText = "";
            IsSelectUnused = false;
            CurrentTableBlockId = blockId;
            UpdateParamTable();
            InitCurrentShowViewSource();
            this.Loaded += AddTableParamView_Loaded;
        }

        /// <summary>
        /// Complex tab页用
        /// </summary>
        /// <param name="blockId">blockId</param>
        /// <param name="rowItems">数据源</param>
        /// <param name="template">模板</param>
        /// <param name="TypeNames">类型名字</param>
        public AddTableParamView(int blockId, ObservableCollection<RowItemParam> rowItems, List<string> TypeNames,TemplateBase template = null)
        {
            InitializeComponent();
            InitCommand();
            CurrentTemplate = template;
            RowParams = rowItems;
            FilterText = "";
            IsSelectUnused = false;
            UpdateParamTable();
            InitCurrentShowViewSource();
            ViewSourceBackUp = ConvertRows2ViewSource(rowItems);
            CurrentTableBlockId = blockId;
            AddFilterComboBox(TypeNames);
            this.Loaded += AddTableParamView_Loaded;
        }

        /// <summary>
        /// Inserts the "All" entry at position 0 of the caller's list itself, so index 0 always
        /// means "no type filter".
        /// </summary>
        public void AddFilterComboBox(List<string> list)
        {
            TextBlock tb = CreateTextBlockName(LanguagePackage.FindKey("TaskType"));
            stackPanel.Children.Add(tb);
            ComboBox cb = CreateComboBox();
            //初始化Userctrol ComboBox值
            list.Insert(0, LanguagePackage.FindKey("All"));
            cb.ItemsSource = list;
            cb.SelectedIndex = 0;
            stackPanel.Children.Add(cb);
        }

        /// <summary>
        /// Each created combo box routes its selection changes to cb_SelectionChanged.
        /// </summary>
        private ComboBox CreateComboBox()
        {
            ComboBox cb = new ComboBox();
            cb.SelectionChanged += cb_SelectionChanged;
            cb.Width = 200;
            cb.SetValue(Grid.ColumnProperty, 1);
            cb.SetValue(Grid.RowProperty, 0);
            cb.SelectedValue = 0;
            return cb;
        }

        private TextBlock CreateTextBlockName(string alias)
        {

            TextBlock tb = new TextBlock
            {
                Text = alias,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };
            tb.SetValue(TextBlock.MarginProperty, new Thickness(0, 0, 10, 0));
            tb.SetValue(Grid.ColumnProperty, 0);
            tb.SetValue(Grid.RowProperty, 0);
            tb.Foreground = System.Windows.Media.Brushes.White;
            tb.FontSize = 15;
            return tb;
        }

        /// <summary>
        /// Clears the text and unused filters, then rebuilds ViewSource from the backup, either
        /// filtered by task type or in full, and renumbers Index from 1 so that Index - 1 stays
        /// valid. For example, backup items A, B, C with types X, Y, X give A Index 1 and C Index 2
        /// when X is chosen. The renumbering changes the backup items themselves.
        /// </summary>
        void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FilterText = "";
            IsSelectUnused = false;
            ObservableCollection<ViewItem> tmpViewSource = new ObservableCollection<ViewItem>();
            ComboBox cb = sender as ComboBox;
            if (cb == null)
            {
                return;
            }
            //定义一个index变量作为新建table时的Index值
            int index = 1;
            //获取任务类型param在block中的index
            int taskParamIndex = ComplexRelateAdapter.Instance.Get_TypeParamId(CurrentTableBlockId);
            try
            {
                // Any entry other than "All": keep only the rows whose task-type parameter's
                // UiValue equals the selected text.
                if (cb.SelectedIndex != 0)//非ALL
                {
                    foreach (ViewItem viewSour in ViewSourceBackUp)
                    {
                        ParamBase taskDesc = viewSour.Row.GetParamByParamId(taskParamIndex);
                        // Rows that have no task-type parameter are left out.
                        if (taskDesc != null && taskDesc.UiValue.Equals(cb.SelectedItem.ToString()))
                        {
                            viewSour.Index = index;
                            tmpViewSource.Add(viewSour);
                            //选中项加1
                            index++;
                        }
                    }
                    ViewSource = tmpViewSource;
                }
                else
                {
                    //重置ViewItem.Index 
                    foreach (ViewItem viewSour in ViewSourceBackUp)
                    {
                        viewSour.Index = index;
                        index++;
                    }
                    ViewSource = ViewSourceBackUp;
                }
                //重置表是否全部选中状态.
                IsSelectAll = ViewSource.All(viewSour => viewSour.Row.IsSelected && viewSour.IsSelected);
                //重置展示Viewsource
                InitCurrentShowViewSource();
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("[Exception]:cb_SelectionChanged exception. " + ex.Message);
            }
        }

        /// <summary>
        /// 对控件自定义列进行处理.
        /// </summary>
        void AddTableParamView_Loaded(object sender, RoutedEventArgs e)
        {
            // Column widths are recomputed each time the grid changes size.
            SetDataGridColumnWidth(dgTableParam);
            dgTableParam.SizeChanged += (s, args) => { SetDataGridColumnWidth(dgTableParam); };
        }

        /// <summary>
        /// Creates the commands the view binds to; the properties raise no change notification when
        /// assigned.
        /// </summary>
        private void InitCommand()
        {
            SelectOrUnSelectAllCommand = new RelayCommand<bool>(OnSelectOrUnSelectAllCommand);
            SaveCancelCommand = new RelayCommand<bool>(OnSaveCancel);
            CheckDataCommand = new RelayCommand<ViewItem>(OnCheckDataCommand);
            SearchDataCommand = new RelayCommand(OnSearchDataCommand);
            SelectOrUnSelectUnusedCommand = new RelayCommand(OnSelectOrUnSelectUnusedCommand);
        }
        public ICommand SaveCancelCommand { get; private set; }

        public RelayCommand<bool> SelectOrUnSelectAllCommand { get; private set; }

        public ICommand CheckDataCommand { get; private set; }

        public ICommand SearchDataCommand { get; private set; }

        public ICommand SelectOrUnSelectUnusedCommand { get; private set; }

        /// <summary>
        /// Flips the row's check state and mirrors it onto the ViewSource entry at Index - 1.
        /// Unchecking clears the select-all box; checking sets it once no ViewSource item is left
        /// unchecked.
        /// </summary>
        private void OnCheckDataCommand(ViewItem viewItem)
        {
            int index = viewItem.Index - 1;
            bool bRowIsSelected = !viewItem.Row.IsSelected;
            viewItem.Row.IsSelected = bRowIsSelected;
            ViewSource[index].IsSelected = bRowIsSelected;
            if (!bRowIsSelected && IsSelectAll)
            {
                IsSelectAll = false;
                return;
            }
            if (bRowIsSelected)
            {
                if (ViewSource.Count(x => !x.IsSelected) == 0)
                {
                    IsSelectAll = true;
                }
            }
        }

        /// <summary>
        /// Save counts checked rows across all of RowParams, including rows hidden by filters. With
        /// CanAddCount 5 and 6 checked rows, it shows the limit message and keeps the window open.
        /// Cancel unchecks every row so that the caller sees no selection.
        /// </summary>
        private void OnSaveCancel(bool b)
        {
            if (b)
            {
                if (RowParams.Where(p => p.IsSelected).Count() > CanAddCount)
                {
                    AutoCloseWindow.ShowDialog(string.Format(LanguagePackage.FindKey("CanAddRowCount"), CanAddCount), 100, 300);
                    return;
                }
            }
            else
            {
                foreach (var row in RowParams)
                {
                    row.IsSelected = false;
                }
            }
            MessengerCloseTemplateAdd(true);
        }

        /// <summary>
        /// When checking all would go over the limit, the first CanAddCount shown items, in display
        /// order, are checked and the rest unchecked, and the select-all box is cleared. With 8
        /// shown and a limit of 5, items 1–5 are checked and 6–8 cleared. Otherwise every shown
        /// item gets the flag, and items hidden by filters keep their state.
        /// </summary>
        private void OnSelectOrUnSelectAllCommand(bool isCheckAll)
        {
            if (isCheckAll && CurrentViewSourceShow.Count > CanAddCount)
            {
                AutoCloseWindow.ShowDialog(string.Format(LanguagePackage.FindKey("CanAddRowCount"), CanAddCount), 100, 300);
                for (int i = 0; i < CurrentViewSourceShow.Count; i++)
                {
                    int index = CurrentViewSourceShow[i].Index - 1;
                    if (i < CanAddCount)
                    {
                        ViewSource[index].Row.IsSelected = isCheckAll;
                        ViewSource[index].IsSelected = isCheckAll;
                    }
                    else
                    {
                        ViewSource[index].Row.IsSelected = false;
                        ViewSource[index].IsSelected = false;
                    }
                }
                IsSelectAll = false;
                return;
            }
            foreach (ViewItem viewItem in CurrentViewSourceShow)
            {
                int index = viewItem.Index - 1;
                ViewSource[index].IsSelected = isCheckAll;
                ViewSource[index].Row.IsSelected = isCheckAll;
            }
        }

        /// <summary>
        /// Every search first unchecks the shown items. An empty filter restores the full list and
        /// reapplies the unused filter if it is on. A non-empty filter keeps the shown items where
        /// any parameter's UiValue contains the text (string.Contains is case-sensitive). It
        /// narrows the current shown list, so it stacks on the unused filter or an earlier search.
        /// </summary>
        private void OnSearchDataCommand()
        {
            ObservableCollection<ViewItem> viewSource = new ObservableCollection<ViewItem>();
            IsSelectAll = false;
            OnSelectOrUnSelectAllCommand(false);

            if (ViewSource == null || ViewSource.Count <= 0)
            {
                return;
            }

            if (_filterText == "" || _filterText == null)
            {
                UpdateItemsSource();
                InitCurrentShowViewSource();
                if (IsSelectUnused)
                {
                    // This and the unused filter call each other only under opposite
                    // IsSelectUnused values, so the mutual calls stop after one round.
                    OnSelectOrUnSelectUnusedCommand();
                }
                return;
            }
            foreach (ViewItem viewItem in CurrentViewSourceShow)
            {
                List<ParamBase> paramBases = viewItem.View;
                for (int i = 0; i < paramBases.Count; i++)
                {
                    if (paramBases[i].UiValue.Contains(_filterText))
                    {
                        viewSource.Add(viewItem);
                        break;
                    }
                }
            }
            if (viewSource != null)
            {
                CurrentViewSourceShow = viewSource;
                dgTableParam.ItemsSource = CurrentViewSourceShow;
            }
        }

        /// <summary>
        /// When the filter is off, it restores the full list and reapplies the text search. When it
        /// is on, a shown item counts as used if some row in any of the block's Table2D tables has,
        /// for every parameter Id of the item's row, the same Value. For example, item {1:5, 2:7}
        /// matches an existing row {1:5, 2:7, 3:9}. Only items with no such match stay visible, and
        /// the search starts from the current shown list.
        /// </summary>
        private void OnSelectOrUnSelectUnusedCommand()
        {
            IsSelectAll = false;
            OnSelectOrUnSelectAllCommand(false);
            ObservableCollection<ViewItem> viewSource = new ObservableCollection<ViewItem>();
            if (!IsSelectUnused)
            {

                InitCurrentShowViewSource();
                OnSearchDataCommand();
                return;
            }
            for (int i = 0; i < CurrentViewSourceShow.Count; i++)
            {
                // The block is looked up again for each shown item.
                BlockData block = BlockDataFactory.Instance.FindBlockData(CurrentTableBlockId, CurrentTemplate, false);
                bool curViewSourceIsUsering = false;
                List<ParamBase> curViewSourceParaValueList = CurrentViewSourceShow[i].Row.GetParamList();
                //遍历Block中的T2D
                foreach (TableParam tableParam in block.Table2D.TableParams)
                {
                    //遍历T2D中的RowParam
                    foreach (RowItemParam curRowParam in tableParam.RowParams)
                    {
                        int count = 0;
                        for (int j = 0; j < curViewSourceParaValueList.Count; j++)
                        {
                            if (curRowParam.GetParamByParamId(curViewSourceParaValueList[j].Id).Value == curViewSourceParaValueList[j].Value)
                            {
                                count++;
                            }
                        }
                        // Every parameter must match; a single differing value leaves the row
                        // unused against that existing row.
                        if (count == curViewSourceParaValueList.Count)
                        {
                            curViewSourceIsUsering = true;
                            break;
                        }
                    }
                    if (curViewSourceIsUsering)
                    {
                        break;
                    }
                }
                if (!curViewSourceIsUsering)
                {
                    viewSource.Add(CurrentViewSourceShow[i]);
                }
            }
            if (viewSource != null)
            {
                dgTableParam.ItemsSource = viewSource;
                CurrentViewSourceShow = viewSource;
            }
        }

        /// <summary>
        /// 更新表头内容
        /// </summary>
        private void UpdateParamTable()
        {
            if (ViewSource.Count() <= 0)
            {
                return;
            }
            List<ParamBase> paramBases = ViewSource[0].View;
            for (int i = 0; i < paramBases.Count; i++)
            {
                string aliasName = LanguagePackage.CurrentLanguageType == "zh-CN" ? paramBases[i].AliasCn : paramBases[i].AliasEn;
                DataGridTextColumn dgtc = new DataGridTextColumn
                {
                    Header = aliasName,
                    Binding = new Binding(string.Format("View[{0}].UiValue", i))
                };
                dgTableParam.Columns.Add(dgtc);
            }
        }

        /// <summary>
        /// Pushes ViewSource into the grid.
        /// </summary>
        private void UpdateItemsSource()
        {
            if (ViewSource != null)
            {
                dgTableParam.ItemsSource = ViewSource;
            }
        }

        /// <summary>
        /// Refills the same collection instance rather than replacing it, with the same ViewItem
        /// objects as ViewSource.
        /// </summary>
        private void InitCurrentShowViewSource()
        {
            _currentViewSourceShow.Clear();
            if (ViewSource != null)
            {
                foreach (ViewItem viewItem in ViewSource)
                {
                    _currentViewSourceShow.Add(viewItem);
                }
            }
        }

        /// <summary>
        /// Each View starts with the row's VirtualParams, followed by its visible parameters, so
        /// column i can be a virtual parameter. Index counts from 1: rows r1, r2 become Index 1, 2.
        /// IsSelected starts false whatever the row's state.
        /// </summary>
        private ObservableCollection<ViewItem> ConvertRows2ViewSource(ObservableCollection<RowItemParam> rows)
        {
            ObservableCollection<ViewItem> viewSource = new ObservableCollection<ViewItem>();
            int index = 1;
            foreach (RowItemParam row in rows)
            {
                ViewItem viewItem = new ViewItem();
                List<ParamBase> paramBaseList = (row.GetParamList()).Where(x => x.Visiable).ToList();
                paramBaseList.InsertRange(0, row.VirtualParams);
                viewItem.View = paramBaseList;
                viewItem.Index = index;
                viewItem.IsSelected = false;
                viewItem.Row = row;
                viewSource.Add(viewItem);
                index++;
            }
            return viewSource;
        }

        /// <summary>
        /// The space for the value columns is the grid width minus 4 and minus column 0. If the
        /// estimated header width (15 per character plus 20 per column: headers of 4, 6 and 10
        /// characters give 80 + 110 + 170 = 360) reaches the grid width, nothing changes.
        /// Otherwise, when the sum of actual column widths plus 32 lies strictly between 500 and
        /// 800, the window takes that width. Outside that range, each value column gets a MinWidth
        /// in proportion to its header length: 400 of space split over lengths 4, 6 and 10 gives
        /// 80, 120 and 200. Above 800 the width is capped at 800, and the window is then resized.
        /// </summary>
        private void SetDataGridColumnWidth(DataGrid dataGrid)
        {
            if (dataGrid != null)
            {
                double tempWidth = dataGrid.ActualWidth - 4;
                //先减去TABLE index 列宽.
                tempWidth -= dataGrid.Columns[0].ActualWidth;
                //将剩余列按表头的长度进行分配
                IEnumerable<DataGridColumn> enumerable = dataGrid.Columns.Except(new List<DataGridColumn>() { dataGrid.Columns[0] });
                //TABLE INDE X列 一般为 ###，或index
                if (enumerable.Sum(p => (p.Header.ToString().Length) * 15 + 20) >= dataGrid.ActualWidth)
                {
                    return;
                }
                double headerWidth = dataGrid.Columns.Sum(x => x.ActualWidth) + 20 + 12;
                if (headerWidth > 500 && headerWidth < 800)
                {
                    _width = headerWidth;
                }
                else if (headerWidth >= 800 || headerWidth <= 500)
                {
                    //计算TABLE INDE X列 的总长度
                    IEnumerable<DataGridColumn> valueColumns = dataGrid.Columns.Except(new List<DataGridColumn>() { dataGrid.Columns[0] });
                    int headerLength = valueColumns.Sum(p => p.Header.ToString().Length);
                    for (int i = 1; i < dataGrid.Columns.Count; i++)
                    {
                        if (headerLength != 0)
                        {
                            double pre = (double)dataGrid.Columns[i].Header.ToString().Length / (double)headerLength;
                            dataGrid.Columns[i].MinWidth = pre * tempWidth;
                        }
                    }
                    if (headerWidth > 800)
                    {
                        _width = 800;
                    }
                }
                ResetWindow();
                UpdateWindow();
            }
        }
    }

    /// <summary>
    /// Grid item for one row. Index is its 1-based position in the current ViewSource, View holds
    /// the displayed parameters, and Row is the wrapped row, whose IsSelected the view code keeps
    /// equal to this item's IsSelected.
    /// </summary>
    public class ViewItem : ViewModelBase
    {
        private int _index;
        private bool _isSelected;
        private List<ParamBase> _view;
        public RowItemParam Row;

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public List<ParamBase> View
        {
            get { return _view; }
            set
            {
                _view = value;
                RaisePropertyChanged("View");
            }
        }
    }
}
