/*
 * Shows one table parameter (a TableParam of a template) in a paged data grid and lets the user
 * add, batch add, insert, copy, delete, clear, reorder and edit its rows. Every change to
 * RowParams is followed by ComplexLinkService.TryAppliedLink with arguments that describe the
 * change, mostly on a worker task wrapped in waiting messages. BindDataGrid then rebuilds the
 * grid's DataTable from the TableParam. Editing goes through SetUpdateRowInit, which loads the row
 * into the shared UpdateTableParamView and keeps a clone in backRowItemTmp so SaveCancelRowItem
 * can commit or restore it. On pages 74 and 210, adds and edits also write rows into the linked
 * tables on the same page. Other views are told about height, waiting state, node add or delete
 * and row moves through Messenger tokens.
 */
using CommonBase.BaseDefine;
using CommonBase.CommonLib;
using CommonBase.SourceLinkServer;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using DotNet.Language;
using WELRITO.Archives;
using WELRITO.CommonControls.BusyIndicatorCtrl;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Controls.Control;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.ModuleManager;
using WELRITO.TableAddHandle;
using DBService.DBData;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Link.Services;
using WELRITO.MessageManager;
using WELRITO.ParamControls.Helpers;
using WELRITO.ParamControls.ViewModels;
using WELRITO.Service;
using WELRITO.DataManager;
using WELRITO.DataBaseService;
using WELRITO.Special;
using WELRITO.Special.Checks;
using static WELRITO.Special.SepcialService;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AutoCloseWindow=WELRITO.Controls.AutoCloseWindow;
using GalaSoft.MvvmLight.Threading;

namespace WELRITO.ParamControls
{
	public partial class TableParamCtl : UserControl, IUIData
	{
		/// <summary>
		/// Messenger tokens: each sender and receiver must use the same number, so a changed value
		/// silently breaks that pairing.
		/// </summary>
		private const int WaitingMessageId = 1048577;
		private const int JumpMessageHandleId = 1048580;
		private const int SetTableHeightMessageId = 1048599;
		private const int AddNodeMessageId = 1048600;
		private const int DeleteNodesMessageId = 1048601;
		private const int EditeNodeMessageId = 1048602;
		private const int MoveTableRowDataMessageId = 1048603;

		/// <summary>
		/// Set by SetAndUpdateViewModel each time a row is opened for editing, and cleared on
		/// unload; SaveCancelRowItem and GetUpdateViewSend read it, so they need a successful
		/// SetUpdateRowInit first.
		/// </summary>
		private UpdateTableParamViewModel paramViewModel;
		private UpdateTableParamView paramView;
		/// <summary>
		/// Clone of the row taken just before editing (or of DataTemplate before a custom batch
		/// add); a cancel puts it back into RowParams or DataTemplate.
		/// </summary>
		private RowItemParam backRowItemTmp = null;//update临时row数据
		/// <summary>
		/// Block id of the row last opened by SetUpdateRowInit, handed to SaveCancelRowItem when
		/// Prev/Next moves to another row.
		/// </summary>
		private int? _blockId = null;
		public Action RegisterAppliedParamChangesHandler { get; set; }
		public TemplateBase CurrentTemplate { get; private set; }
		public TableParam CurrentTableParam { get; private set; }
		/// <summary>
		/// Ids of the dgPage child groups followed by the gridPage child groups; passed to
		/// TableParam2DataTable.ToDataTable to choose columns, and left null by the first
		/// constructor.
		/// </summary>
		public List<int> CurrentColumnIds { get; private set; }
		public DbUiGroup CurrentUiGroup { get; private set; }
		/// <summary>
		/// Keeps Loaded from subscribing the grid and Messenger handlers twice when the control is
		/// loaded again; Unloaded resets it.
		/// </summary>
		private bool _isUILoaded = false;
		/// <summary>
		/// Per linked block id, a dictionary of channel index to the parameters entered for that
		/// channel, taken from the BasicParamCtl of the edit or custom add dialog and read when
		/// rows are written into the linked tables.
		/// </summary>
		public Dictionary<int, Dictionary<int, List<ParamBase>>> _hasAddCount = null;

		/// <summary>
		/// Builds the control without a UI group, so CurrentUiGroup and CurrentColumnIds stay null
		/// and SetAndUpdateViewModel returns false, which stops row editing.
		/// </summary>
		public TableParamCtl(TableParam table, TemplateBase template = null, Action registerAppliedParamChangesHandler = null)
		{
			this.InitializeComponent();
			this.Tag = table;
			this.CurrentTemplate = template;
			this.CurrentTableParam = table;
			this.Loaded += TableParamCtl_Loaded;
            this.Unloaded += TableParamCtl_Unloaded;

			this.RegisterAppliedParamChangesHandler = registerAppliedParamChangesHandler;

            // Only the first two constructors register this refresh handler; the group-only
            // constructor does not.
            EventHelper.RegisterRefreshTable2DHandler(IsNeedFlashCurrentTable);//刷新单张表用途
		}

		public void OnRegisterAppliedParamChangesHandler()
		{
			if (this.RegisterAppliedParamChangesHandler != null)
				this.RegisterAppliedParamChangesHandler();
		}

		public TableParamCtl(TemplateBase template, TableParam table, DbUiGroup group)
		{
			this.InitializeComponent();
			this.Tag = table;
            // Columns from dgPage children come first, then gridPage children, in the order
            // GetChildIds returns them.
            List<int> curColumnIds = group.GetChildIds(GroupType.dgPage);
            curColumnIds.AddRange(group.GetChildIds(GroupType.gridPage));
            CurrentColumnIds = curColumnIds;
			CurrentUiGroup = group;
			this.CurrentTemplate = template;
			this.CurrentTableParam = table;
			this.Loaded += TableParamCtl_Loaded;
            this.Unloaded += TableParamCtl_Unloaded;

            EventHelper.RegisterRefreshTable2DHandler(IsNeedFlashCurrentTable);//刷新单张表用途
		}

		public TableParamCtl(TemplateBase template, DbUiGroup group)
		{
			// Resolves the table from the group's BlockId through BlockDataFactory and takes the
			// control's enabled state from the table's Enable flag.
			this.InitializeComponent();
            List<int> curColumnIds = group.GetChildIds(GroupType.dgPage);
            curColumnIds.AddRange(group.GetChildIds(GroupType.gridPage));
            CurrentColumnIds = curColumnIds;
			CurrentUiGroup = group;
			this.CurrentTemplate = template;
			var blockdata = BlockDataFactory.Instance.FindBlockData(group.BlockId, template, false);
			this.CurrentTableParam = blockdata.Table;
			this.Tag = this.CurrentTableParam;

			this.IsEnabled = CurrentTableParam.Enable;
			this.Loaded += TableParamCtl_Loaded;
			this.Unloaded += TableParamCtl_Unloaded;
		}
		public void SetTableHeight(double height)
		{
			// Also used as the Messenger handler for SetTableHeightMessageId, registered in
			// TableParamCtl_Loaded.
			this.Height = height;
		}

		public void SetUiPage(DbUiPage uipage)
		{
			// curUIPage is read later by SetUpdateRowInit, ShowCustomAddView and the linked-table
			// code, so it must be set before those paths run.
			if (CurrentTableParam != null)
				this.CurrentTableParam.curUIPage = uipage;
		}
		#region event
		private void TableParamCtl_Loaded(object sender, RoutedEventArgs e)
		{
			// Subscriptions happen only on the first load after construction or unload; the size,
			// binding and button state below are redone on every load.
			if (!_isUILoaded)
			{
				Messenger.Default.Register<double>(this, SetTableHeightMessageId, SetTableHeight);
				dgTableParam.dataGrid.MouseDoubleClick += OnDatagridMouseLeftButtonDown;
				this.SizeChanged += Panel_SizeChanged;
				dgTableParam.dataGrid.SelectionChanged += DgTableParamOnSelectionChanged;
				_isUILoaded = true;
			}
			// Fits the height to the enclosing UserScrollViewer named "elementBox", minus 50 when
			// the control also sits inside a UserControl named "t2d".
			var usvTableParam = root.GetParentObject<UserScrollViewer>("elementBox");
			if (usvTableParam != null)
			{
				var parent2DView = root.GetParentObject<UserControl>("t2d");
				if (parent2DView != null)
				{
					this.Height = usvTableParam.ActualHeight - 50;
				}
				else
				{
					this.Height = usvTableParam.ActualHeight;
				}

			}
			// Binding has to come before SetBtnEnabled, which reads ItemsSource and the selection
			// to decide button states.
			BindDataGrid(true);
			SetUiDisplay();
			this.UpdataAddButtonState();

			var curBlockObj = BlockDataFactory.Instance.FindBlockData(this.CurrentTableParam.BlockID, this.CurrentTemplate);
			if (curBlockObj != null)
			{
				// Blocks listed in the TableParamFixedLinks configuration lose the delete, copy,
				// clean and add buttons.
				if (SerializeConfig.Instance.Config.TableParamFixedLinks.Any(x => x.BlockId == curBlockObj.ID))
				{
					btnDelete.Visibility = System.Windows.Visibility.Hidden;
					btnCopy.Visibility = System.Windows.Visibility.Hidden;
					btnRowClean.Visibility = System.Windows.Visibility.Hidden;
					btnAdd.Visibility = System.Windows.Visibility.Hidden;
				}
			}
            SetBtnEnabled();            
		}


		private void TableParamCtl_Unloaded(object sender, RoutedEventArgs e)
		{
            // Reverses the Loaded subscriptions and drops editing state and the grid source;
            // RegisterAppliedParamChangesHandler is set only in the constructor, so once it is
            // nulled here it stays null after a later reload.
            dgTableParam.dataGrid.MouseDoubleClick -= OnDatagridMouseLeftButtonDown;
            dgTableParam.dataGrid.SelectionChanged -= DgTableParamOnSelectionChanged;
            this.SizeChanged -= Panel_SizeChanged;
			this._isUILoaded = false;
			this.backRowItemTmp = null;
            paramView = null;
            paramViewModel = null;

			dgTableParam.ItemsSource = null;

			this.RegisterAppliedParamChangesHandler = null;

			Messenger.Default.Unregister<double>(this, SetTableHeightMessageId, SetTableHeight);
		}
		private void DgTableParamOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
		{
			this.SetBtnEnabled();
		}
		private void Panel_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The grid takes the control's height minus the top row (row0), and UpdatePager gets
			// the new height.
			this.dgTableParam.Height = this.ActualHeight - row0.ActualHeight;
			this.dgTableParam.UpdatePager((dgTableParam.Height));
		}

		//如果行表的前两行数据为必选,且不可删除。故增加判断
		private int GetCanMoveStartIndex()
		{
			// Returns 1 for the three listed blocks and 0 for all others; SetBtnEnabled treats the
			// result as the first row that may move up or down.
			int startindex = 0;
			if (CurrentTableParam != null)
			{
				if (CurrentTableParam.BlockID == 619 || CurrentTableParam.BlockID == 575 || CurrentTableParam.BlockID == 835) //专家模式 & 跳频表情景 & wimax 参数配置频点
				   {
					startindex = 1;//表中第一行数据必选有效，且不允许操作，则从第二行数据可以开始操作
				}
			}

			return startindex;
		}

		private void SetBtnEnabled()
		{
			// Move buttons follow the selected index against startindex and the row count, e.g.
			// startindex 1 and 5 rows: index 0 disables both, index 1 enables only Down (5 > 2),
			// index 4 enables only Up, index 2 enables both; a multi-selection disables both.
			var startindex = GetCanMoveStartIndex();

			if (dgTableParam.ItemsSource == null || dgTableParam.SelectedItem == null)
			{
				btnDelete.IsEnabled = false;
				btnCopy.IsEnabled = false;

				btnUpRow.IsEnabled = false;
				btnDownRow.IsEnabled = false;
			}
			else if (dgTableParam.SelectedItems.Count > 1)
			{
				btnDelete.IsEnabled = CurrentTableParam.CanDelete;
				btnCopy.IsEnabled = CurrentTableParam.CanCopyRow;
				btnUpRow.IsEnabled = false;
				btnDownRow.IsEnabled = false;
			}
			else if (dgTableParam.SelectedIndex == startindex)
			{
				btnDelete.IsEnabled = CurrentTableParam.CanDelete;
				btnCopy.IsEnabled = CurrentTableParam.CanCopyRow;
				btnUpRow.IsEnabled = false;

				if (((System.Collections.IList)dgTableParam.ItemsSource).Count <= 1 + startindex)
				{
					btnDownRow.IsEnabled = false;
				}
				else
				{
					btnDownRow.IsEnabled = true;
				}

			}
			else if (dgTableParam.SelectedIndex < startindex)
			{
				btnDelete.IsEnabled = CurrentTableParam.CanDelete;
				btnCopy.IsEnabled = CurrentTableParam.CanCopyRow;
				btnUpRow.IsEnabled = false;
				btnDownRow.IsEnabled = false;
			}
			else if (dgTableParam.SelectedIndex == (((System.Collections.IList)dgTableParam.ItemsSource).Count) - 1)
			{
				btnDelete.IsEnabled = CurrentTableParam.CanDelete;
				btnCopy.IsEnabled = CurrentTableParam.CanCopyRow;
				btnDownRow.IsEnabled = false;

				if (((System.Collections.IList)dgTableParam.ItemsSource).Count <= 1 + startindex)
				{
					btnUpRow.IsEnabled = false;
				}
				else
				{
					btnUpRow.IsEnabled = true;
				}
			}
			else
			{
				btnDelete.IsEnabled = CurrentTableParam.CanDelete;
				btnCopy.IsEnabled = CurrentTableParam.CanCopyRow;
				btnUpRow.IsEnabled = true;
				btnDownRow.IsEnabled = true;

			}


			//控件根据配置文件需求显示或隐藏
			//导入APK按钮
			this.btnImportAPK.Visibility = this.CurrentTableParam.ImportAPHAPKShow ? Visibility.Visible : Visibility.Hidden;

			//导入按钮
			this.btnImport.Visibility = this.CurrentTableParam.ImportShow ? Visibility.Visible : Visibility.Hidden;

			//清空按钮
			this.btnClear.Visibility = this.CurrentTableParam.ClearShow ? Visibility.Visible : Visibility.Hidden;

            //最少保留行数
            this.btnRowClean.Visibility = (this.CurrentTableParam.GetMinRowCount() > 0) ? Visibility.Hidden : Visibility.Visible;

			//拷贝按钮
			this.btnCopy.Visibility = this.CurrentTableParam.CanCopyRow ? Visibility.Visible : Visibility.Hidden;
			//指定表允许拷贝
			if (!canCopyBlocks.Contains(CurrentTableParam.BlockID))
			{
				// canCopyBlocks overrides CanCopyRow: only the listed block ids get a visible copy
				// button here.
				this.btnCopy.Visibility = Visibility.Hidden;
			}
			else
			{
				this.btnCopy.Visibility = Visibility.Visible;
			}

			//清表按钮
			if (CurrentTableParam.RowParams != null)
			{
				// Clean is enabled only when at least one row has CanRemove and the table allows
				// delete.
				btnRowClean.IsEnabled = CurrentTableParam.RowParams.Count(x => x.CanRemove) > 0 &&
										 this.CurrentTableParam.CanDelete;
			}


			//获取当前选择行对应的Row数据字典
			var rowItemParam = this.CurrentTableParam.GetRow(this.dgTableParam.SelectedIndex);
			// When the selected index maps to a row, that row's CanRemove narrows delete, and
			// FixedIndex freezes rows above it.
			if (rowItemParam != null)
			{
				//最后一条,不可删除
				btnDelete.IsEnabled = rowItemParam.CanRemove && this.CurrentTableParam.CanDelete;

				// Position of the row object in RowParams; e.g. FixedIndex 2 freezes rows 0 and 1
				// completely and lets row 2 move down only.
				int selectedIndex =
					this.CurrentTableParam.RowParams.IndexOf(rowItemParam);
				//不可编辑项控制
				if (CurrentTableParam.FixedIndex != -1)
				{
					if (selectedIndex < CurrentTableParam.FixedIndex)
					{
						btnUpRow.IsEnabled = false;
						btnDownRow.IsEnabled = false;
					}
					else if (selectedIndex == CurrentTableParam.FixedIndex)
					{
						btnUpRow.IsEnabled = false;
					}
				}
			}
			btnCopy.Visibility = System.Windows.Visibility.Hidden;
		}

		public void GetUpdateViewSend(TableParamCtlTopic topic)
		{
			// Moves the edit dialog to the previous or next row: the current row is saved only
			// when the index changes, the selection moves, and the new row is loaded; if it cannot
			// be loaded the selection goes back.
			int max = this.dgTableParam.ItemsCount - 1;
			int index = this.dgTableParam.SelectedIndex;
			int newindex = 0;
			bool isNeedSave = false;
			switch (topic)
			{
				case TableParamCtlTopic.Prev:
					// Clamped at both ends, e.g. index 0 with Prev stays 0 and nothing is saved or
					// reloaded; index 3 of max 4 with Next becomes 4.
					newindex = index > 0 ? index - 1 : 0;
					isNeedSave = newindex != this.dgTableParam.SelectedIndex;
					break;
				case TableParamCtlTopic.Next:
					newindex = index < max ? index + 1 : max;
					isNeedSave = newindex != index;
					break;
			}

			if (isNeedSave)
			{
				// Must run while the selection still points at the edited row, because
				// SaveCancelRowItem writes to SelectedIndex.
				this.SaveCancelRowItem(_blockId, true);
			}

			dgTableParam.SelectedIndex = newindex;

			// SetUpdateRowInit(false) needs a selected item; on failure the grid selection returns
			// to the old index, but the dialog is not reloaded with it.
			if (isNeedSave && !SetUpdateRowInit(false))
			{
				dgTableParam.SelectedIndex = index;
			}
		}
		private bool SetAndUpdateViewModel(DbUiPage page)
		{
			// Reuses the view registered in MvvmManager or loads it once, and takes its view model
			// from DataContext.
			paramView = MvvmManager.Instance.GetView<UpdateTableParamView>();
			if (paramView == null)
			{
				paramView = MvvmManager.Instance.LoadView<UpdateTableParamView>();
			}
            paramViewModel = (UpdateTableParamViewModel)paramView.DataContext;
			if (this.CurrentUiGroup == null)
			{
				return false;
			}

            // On pages 74 and 210 the dialog shows the gridPage children of every group on the
            // page; elsewhere it shows this group's own dgGroup and gridPage children and returns
            // false if there are none.
            if (this.CurrentUiGroup.ParentPageId == 74 || this.CurrentUiGroup.ParentPageId == 210)
            {
                List<DbUiGroup> list = new List<DbUiGroup>();
                page.Groups.ToList().ForEach(group =>
                {
					list.AddRange(group.GetChildGroups(GroupType.gridPage));
                });
                paramViewModel.SetUiGroups(list);
            }
            else
            {
				List<DbUiGroup> list = this.CurrentUiGroup.GetChildGroups(GroupType.dgGroup);
				list.AddRange(this.CurrentUiGroup.GetChildGroups(GroupType.gridPage));
                if (list.Any() == false)
                {
                    return false;
                }
                paramViewModel.SetUiGroups(list);
            }

			// Gives the view model a back reference so its Prev/Next can call GetUpdateViewSend on
			// this control.
			paramViewModel.Parent_TableParamCtl = this;
			return true;
		}

		/// <summary>
		///  初始化项配置的更新按钮方法
		/// </summary>
		/// <returns></returns>
		private bool SetUpdateRowInit(bool initUpdateView = false)
		{
			// Loads the selected row into the edit dialog; a false return anywhere before the
			// clone leaves backRowItemTmp holding the previous snapshot.
			if (!initUpdateView && dgTableParam.SelectedItem == null)
				return false;

			if (dgTableParam.SelectedIndex >= this.CurrentTableParam.RowParams.Count)
				return false;

			// Indexes RowParams directly with the grid's SelectedIndex, so grid order and
			// RowParams order must match.
			var dgrowitemparam = this.CurrentTableParam.RowParams[dgTableParam.SelectedIndex];

			//通过监听注册的事件，判断该row是否处于联动状态，更新value值
			EventHelper.UpdateRowValue.Invoke(this.CurrentTemplate, dgrowitemparam);
			//更新row表 联动参数的可选参数范围 或者该联动参数是否可编辑
			TryAdjustSingleTableParams(this.CurrentTemplate, dgrowitemparam);

			// The link updates above run on the stored row before the dialog is prepared, so the
			// dialog opens with linked values and ranges already applied.
			var page = this.CurrentTableParam.curUIPage;
			if (SetAndUpdateViewModel(page) == false)
			{
				return false;
			}
			if (!CanUserEditSelectedRowItemParam(dgTableParam.SelectedIndex))
			{
				return false;
			}
			if (!dgrowitemparam.CanEdit)
				return false;

			//动态变化的内容适配到Ui界面
			ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate, new QueryTableDataArgs(this.CurrentTableParam, dgrowitemparam));

			//虚拟参数判断是否影响到更新行
			this.CurrentTableParam.IdentityFlagValueChangedEventRegister(dgrowitemparam);

			//视图模型句柄更新
			paramViewModel.UpdateTable(dgrowitemparam, this.CurrentTableParam, this.CurrentTemplate);

			//前后按钮是否可用
			SetUpdateViewPrevNext();

			// The clone is taken after all link updates, so a cancel restores the row as the
			// dialog first showed it; _blockId records which block it came from.
			backRowItemTmp = dgrowitemparam.DeepClone(false);
			_blockId = dgrowitemparam.BlockID;

			return true;

		}

		private void SetUpdateViewPrevNext()
		{
			if (paramViewModel == null)
			{
				return;
			}

			// Mapping: no selection or a single row gives None; a middle row gives both; the last
			// row (index above 0) gives Prev; the remaining case, index 0 with more rows, gives
			// Next.
			if ((dgTableParam.SelectedIndex == 0 && dgTableParam.ItemsCount == 1) || dgTableParam.SelectedIndex == -1)
			{
				paramViewModel.ShowPrevNext = PrevNextShowable.None;
			}
			else if (dgTableParam.SelectedIndex > 0 && dgTableParam.SelectedIndex < dgTableParam.ItemsCount - 1)
			{
				paramViewModel.ShowPrevNext = PrevNextShowable.PrevAndNext;
			}
			else if (dgTableParam.SelectedIndex > 0 && dgTableParam.SelectedIndex == dgTableParam.ItemsCount - 1)
			{
				paramViewModel.ShowPrevNext = PrevNextShowable.Prev;
			}
			else if (dgTableParam.SelectedIndex < dgTableParam.ItemsCount)
			{
				paramViewModel.ShowPrevNext = PrevNextShowable.Next;
			}
		}
		private void SetUiDisplay()
		{
			// Sets the delete state and the visibility of the move and insert buttons from the
			// table's flags, after refreshing the add buttons.
			if (CurrentTableParam == null)
				return;

			this.UpdataAddButtonState();

			this.btnDelete.IsEnabled = CurrentTableParam.CanDelete;
			this.btnUpRow.Visibility = CurrentTableParam.CanMove ? Visibility.Visible : Visibility.Hidden;
			this.btnDownRow.Visibility = CurrentTableParam.CanMove ? Visibility.Visible : Visibility.Hidden;
			this.btnInsert.Visibility = CurrentTableParam.CanInsert ? Visibility.Visible : Visibility.Hidden;
		}

		private void OnDatagridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
            try
            {
                #region express(过滤不进行update操作的情况)
                #region 双击DataGrid显示到UpdateColumnItemView,更新单行DataGrid
                // Reacts only to a left-button double click; right or middle clicks return at
                // once.
                if (e.ChangedButton != MouseButton.Left || e.LeftButton != MouseButtonState.Pressed)
                {
                    return;
                }

                //Find Row
                DataGrid dataGrid = sender as DataGrid;
                // Walks up the visual tree from the hit element to a DataGridRow, so clicks on
                // headers or empty grid space open nothing.
                Point pos = e.GetPosition(dataGrid);
                System.Windows.DependencyObject dObj = dataGrid.InputHitTest(pos) as System.Windows.DependencyObject;
                while (dObj != null)
                {
                    if (dObj is System.Windows.Controls.DataGridRow)
                        break;
                    dObj = System.Windows.Media.VisualTreeHelper.GetParent(dObj);
                }
                if (dObj == null)
                {
                    return;
                }
                // Rows stay read-only in the dialog when CanUpdateRow is false or the block is one
                // of the ids listed here and below.
                if (!this.CurrentTableParam.CanUpdateRow || CurrentTableParam.BlockID == 616 || CurrentTableParam.BlockID == 617 || CurrentTableParam.BlockID == 36)
                {
                    return;
                }

                if (CurrentTableParam.BlockID == 7) //行表--单行不可修改参数项，但可修改其依赖参数的可选参数范围
                {
                    return;
                }


                if (CurrentTableParam.BlockID == 607)//WIMAX spcrum plan
                {
                    return;
                }

                var dg = sender as DataGrid;
                if (dg == null || dg.SelectedItem == null)
                    return;

                // true lets SetUpdateRowInit proceed even if the grid reports no selected item;
                // the check just above already needs one.
                if (!SetUpdateRowInit(true))
                    return;
                #endregion

                // Modal: the dialog's result decides below whether the edited row replaces the
                // stored one or the clone is restored.
                var result = paramView.Show();
                OnRegisterAppliedParamChangesHandler();
                // Relies on the selection being unchanged since SetUpdateRowInit, because
                // SaveCancelRowItem writes to dgTableParam.SelectedIndex.
                SaveCancelRowItem(backRowItemTmp.BlockID, result.Value);

                #region Add two APContact at same time
                if (result.Value)
                {
					// 判断是AP联系人
	                if (this.CurrentUiGroup.ParentPageId == 74 || this.CurrentUiGroup.ParentPageId == 210)
	                {
						RowItemParam apContactRow = paramViewModel.CurrentRowItemParam;
						this._hasAddCount = ((paramView.ParentParams.Children[0]) as BasicParamCtl).GetHasAddCount();
						// First map gives, per linked block id, the parameter that receives the
						// edited row's parameter 4441 value; the second gives the parameter that
						// receives the channel index.
						Dictionary<int, int> dictBlockIDs2Ids = new Dictionary<int, int>() { { 885, 5966 }, { 886, 5969 }, { 887, 5974 }, { 888, 5979 }, { 889, 5984 } };
						Dictionary<int, int> dictBlockIDs2Ids_Channel = new Dictionary<int, int>() { { 885, 5965 }, { 886, 5968 }, { 887, 5973 }, { 888, 5978 }, { 889, 5983 } };
						// 获得添加的上下文中包含的六个表
						foreach (var uiGroup in this.CurrentTableParam.curUIPage.Groups)
						{
							// MIMO没有
							if (uiGroup.BlockId != 819)
							{
								TableParam updateTableParam = BlockDataFactory.Instance.FindBlockData(uiGroup.BlockId, CurrentTemplate).Table;
								DeleteAPContactTableData(apContactRow, CurrentTemplate, uiGroup.BlockId);
								// Row count after the removal, so Skip(count) below visits only
								// the rows AddDefaultRows appends.
								int count = updateTableParam.Count;
								Dictionary<int, List<ParamBase>> dict = this._hasAddCount[uiGroup.BlockId];
								if (dict.Count != 0)
								{

									// E.g. a dict with 3 entries on a table now holding 10 rows
									// adds rows 10, 11 and 12 with channels 0, 1 and 2 and the
									// values from dict[0], dict[1] and dict[2].
									updateTableParam.AddDefaultRows(dict.Count);
									int index = 0;

									foreach (var apRow in updateTableParam.RowParams.Skip(count))
									{
										ParamBase pbCHNN = apRow.GetParamByParamId(dictBlockIDs2Ids_Channel[uiGroup.BlockId]);
										if (pbCHNN != null)
										{
											pbCHNN.Value = index.ToString();
										}

										ParamBase pbAPKEY = apContactRow.GetParamByParamId(4441);
										ParamBase pbRemark = apRow.GetParamByParamId(dictBlockIDs2Ids[uiGroup.BlockId]);
										pbRemark.Value = pbAPKEY.Value;
										
										foreach (var paramBase in dict[index])
										{
											// The channel and key parameters were set just above
											// and are left out so the stored values cannot
											// overwrite them.
											if (paramBase.Id != pbCHNN.Id && paramBase.Id != pbRemark.Id)
											{
												var p = apRow.GetParamByParamId(paramBase.Id);
												p.Value = paramBase.Value;
											}
										}



										if (index < dict.Count - 1)
										{
											index++;
										}
										else
										{
											index = 0;
										}
									}
								}
							}
						}
	                }
                }
                #endregion

                BindDataGrid();
                #endregion
            }
			finally
			{
				// In finally so the jump message goes out on every exit, including each early
				// return above.
				Messenger.Default.Send<object>(null, JumpMessageHandleId);
			}

		}
		private void DeleteAPContact(TemplateBase template, BaseSourceArgs args)
		{
			// Removes linked rows for each deleted row: every index of a batch delete, or the
			// single row of a DeleteRowArgs; other argument types do nothing.
			if (args is BatchDeleteRowArgs)
			{
				BatchDeleteRowArgs ba = args as BatchDeleteRowArgs;
				foreach (int item in ba.DeletedIndexs)
				{
					var row = ba.CurrentTable.RowParams[item];
					DeleteAPContactTableData(row, template);
				}
			}
			else if (args is DeleteRowArgs)
			{
				DeleteRowArgs da = args as DeleteRowArgs;
				DeleteAPContactTableData(da.DeletedRow, template);
			}
		}

		private void DeleteAPContactTableData(RowItemParam row, TemplateBase template, int curblockid = 0)
		{
			Dictionary<int, List<int>> dictBlockIDs2Ids = new Dictionary<int, List<int>>() { { 4441, new List<int>() { 5966, 5969, 5974, 5979, 5984 } } };
			Dictionary<int, List<int>> dictBlockIDs2Ids_Channel = new Dictionary<int, List<int>>() { { 819, new List<int>() { 885, 886, 887, 888, 889 } } };
			// Acts only when the row's BlockID equals the key of dictBlockIDs2Ids_Channel; its
			// parameter 4441 value is then matched in each listed block.
			if (row.BlockID == dictBlockIDs2Ids_Channel.ElementAt(0).Key)
			{
				var deletePb = row.GetParamByParamId(dictBlockIDs2Ids.ElementAt(0).Key);
				for (int i = 0; i < dictBlockIDs2Ids_Channel.ElementAt(0).Value.Count; i++)
				{   
                    var ids = dictBlockIDs2Ids_Channel.ElementAt(0).Value[i];
					// curblockid 0 means all five blocks; otherwise only that block. The list
					// position pairs block and parameter, e.g. i = 2 checks parameter 5974 in
					// block 887.
					if (curblockid == 0 || ids == curblockid)
                    {
                        var table = BlockDataFactory.Instance.FindBlockData(ids, template).Table;
                        // Runs backwards so RemoveAt does not shift the rows not yet visited.
                        for (int index = table.RowParams.Count - 1; index >= 0; index--)
                        {
                            var apRow = table.RowParams[index];
                            var pb = apRow.GetParamByParamId(dictBlockIDs2Ids.ElementAt(0).Value[i]);
                            if (pb != null && pb.Value == deletePb.Value)
                            {
                                table.RowParams.RemoveAt(index);
                            }
                        }
                    }
				}

			}
		}

		private void SaveCancelRowItem(int? blockID, bool isSave = true)
		{
			// With no selection or an empty table nothing is saved or restored.
			if (dgTableParam.SelectedIndex < 0 || !(this.CurrentTableParam.RowParams.Any()))
			{
				return;
			}

			if (isSave)
			{
				// Save puts the dialog's row object into the selected slot, replacing the stored
				// instance, then runs the links with both the new row and the pre-edit clone.
				RowItemParam rowItemParam = (RowItemParam)paramViewModel.CurrentRowItemParam;

				this.CurrentTableParam.RowParams[dgTableParam.SelectedIndex] = rowItemParam;

				//保存所有的虚拟参数
				RowItemParamExtend.SaveAllVirtualParams(this.CurrentTableParam.RowParams[dgTableParam.SelectedIndex]);

				//手动更新row行,调用联动时,以rowItemParam为本轮计算基础
				ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate,
					new RowChangedArgs(this.CurrentTableParam, rowItemParam, backRowItemTmp, null));
			}
			else
			{
				// Cancel puts the clone back into the slot and resets linked item sources from the
				// row the dialog edited.
				var realRowItemParam = paramView.ParentParams.DataContext as RowItemParam;
				this.CurrentTableParam.RowParams[dgTableParam.SelectedIndex] = backRowItemTmp;

				//恢复联动控件的ItemSource
				RecoverComplex(backRowItemTmp, realRowItemParam);
			}
		}

		private void RecoverComplex(RowItemParam sourceItemParam, RowItemParam realRowItemParam)
		{
			// For each parameter id returned by CompareParam, the clone's parameter rebuilds its
			// linked choices from the dialog row's value for that id.
			if (sourceItemParam == null)
			{
				return;
			}
			//恢复回原ItemSource
			var ids = sourceItemParam.CompareParam(realRowItemParam);
			if (ids == null || !ids.Any())
			{
				return;
			}
			var sourcePbList = sourceItemParam.GetParamList().Where(x => ids.Contains(x.Id)).ToList();
			var realPbList = realRowItemParam.GetParamList().Where(x => ids.Contains(x.Id)).ToList();
			foreach (var sourcePb in sourcePbList)
			{

				var realPb = realPbList.FirstOrDefault(x => x.Id == sourcePb.Id);
				if (realPb != null)
				{
					//source的itemsource刷新为realRow的value
					sourcePb.RefreshComplex(realPb.Value);
				}
			}

		}


		private void TryAdjustSingleTableParams(TemplateBase template, RowItemParam selected2DRowItem)
		{
			// The ParamStore is looked up by the current table's block and CurrentTemplate, while
			// the link call receives the template argument.
			ParamStore paramStore = CurrentTemplate.FindParamStoreByBlock(CurrentTableParam.BlockID);//根据选中的blockid获取paramstore
			LinkService.Instance.TryAdjustSingleTableParams(template, selected2DRowItem, paramStore);
		}

		/// <summary>
		/// 绑定TableParam数据源到DataGrid数据源
		/// </summary>
		private void BindDataGrid(bool isFirstLoad = false)
		{
            try
            {
                // Rebuilds the whole DataTable from CurrentTableParam on each call; a conversion
                // exception is logged and the grid keeps its previous source.
                int selectIndex = dgTableParam.SelectedIndex;
                List<int> hidedRows = new List<int>();
                DataTable dataTable = TableParam2DataTable.ToDataTable(CurrentTableParam, this.CurrentTemplate,
                    CurrentColumnIds, ref hidedRows);
                dgTableParam.ItemsSource = dataTable.DefaultView;
                dgTableParam.HiddenIndexs = hidedRows;

                // Keeps the old selection only when it fits among visible rows, e.g. 10 rows with
                // 2 hidden: index 7 is kept, index 8 is not.
                if (selectIndex <= dataTable.DefaultView.Count - 1 - hidedRows.Count)
                {
                    dgTableParam.SelectedIndex = selectIndex;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("Load coloum failed" + ex);
            }
		}

		//通用方向.隐藏被舍弃的行
		private void ApplyRowVisibility()
		{
			// Hides grid rows whose localized Index column holds -1; realizes containers through
			// GetRow as needed.
			DataView dataView = dgTableParam.ItemsSource as DataView;
			var rows = dataView.Table.AsEnumerable().Where(x => Convert.ToInt32(x[LanguagePackage.FindKey("Index")]) == -1);
			foreach (var row in rows)
			{
				int rowIndex = dataView.Table.Rows.IndexOf(row);
				GetRow(dgTableParam.dataGrid, rowIndex).Visibility = Visibility.Hidden;
			}

		}
		public static DataGridRow GetRow(DataGrid dataGrid, int rowIndex)
		{
			// With UI virtualization the container may not exist yet, so the layout is updated and
			// the row scrolled into view before asking again; the result can still be null.
			DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
			if (row == null)
			{
				dataGrid.UpdateLayout();
				dataGrid.ScrollIntoView(dataGrid.Items[rowIndex]);
				row = dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
			}
			return row;
		}
		#endregion
		/// <summary>
		/// Localized name of the grid's Index column; btnInsert_Click reads the row number from it.
		/// </summary>
		string _index = LanguagePackage.FindKey("Index");
		/// <summary>
		/// Block ids whose copy button SetBtnEnabled shows.
		/// </summary>
		List<int> canCopyBlocks = new List<int>()
        {
            1,
            4, 913, 914, 915,916
        };//这些表允许拷贝

		/// <summary>
		/// Closes itself, as every AutoCloseWindow message here does.
		/// </summary>
		void OverRowCountLimitWarming()
		{
			AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("OverRowCountLimit"), 100, 300);
		}

		/// <summary>
		/// 往该控件对象对应的TableParam单元数据集中新增一行数据
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void btnAdd_Click(object sender, RoutedEventArgs e)
		{
			// Custom-add tables (not source-linked) go to CustomAdd in single mode; the others
			// check capacity, add rows by source link, by complex rule or as one default row, then
			// run the links.
			if (!canAdd) return;
			if (isCustomAdd && !SourceLinkServer.Instance.BlockIsSourceLink(this.CurrentTableParam.BlockID))
			{
				CustomAdd(false);
				return;
			}
			if (this.CurrentTableParam.CanAddRowsCount <= 0)
			{
				OverRowCountLimitWarming();
				return;
			}
			bool isNeedUpdata = false;
			RowItemParam newRow = null;
			int count = 0;
			List<RowItemParam> addRows = new List<RowItemParam>();

			if (SourceLinkServer.Instance.BlockIsSourceLink(this.CurrentTableParam.BlockID))
			{
				// count is returned by reference and stays 0 when there are no candidates or the
				// dialog is cancelled.
				SourceLinkAdd(ref count);
				if (count <= 0)
				{
					return;
				}
				if (count == 1)
				{
					newRow = this.CurrentTableParam.RowParams.LastOrDefault();
				}
				if (count > 0)
				{
					isNeedUpdata = true;
				}
			}
			else if (ComplexRelateAdapter.Instance.IsComplexRule(this.CurrentTableParam.BlockID))
			{
				count = ComplexRuleHandler(ref isNeedUpdata);
				if (count == 1)
				{
					newRow = this.CurrentTableParam.RowParams.LastOrDefault();
				}
				else if (count > 1)
				{
					// Takes the last count rows in table order, e.g. count 3 with 10 rows picks
					// elements 7, 8 and 9.
					for (int i = count; i > 0; i--)
					{
						addRows.Add(this.CurrentTableParam.RowParams.ElementAtOrDefault(this.CurrentTableParam.RowParams.Count - i));
					}
				}
			}
			else
			{
				// The default add reports the new row and whether links must run through the ref
				// arguments; count is fixed at 1.
				TemplateBaseService.AddRowItem(CurrentTableParam, ref newRow, ref isNeedUpdata);
				count = 1;
			}


			if (isNeedUpdata)
			{
				List<LinkAffectedCollection> affectedParamBases = new List<LinkAffectedCollection>();

				// Waiting message on, links on a worker task, then back on the UI thread to apply
				// affected parameters and rebind.
				SendWaittingMsg(true);

				await Task.Factory.StartNew(() =>
				{
					BaseSourceArgs args = null;

					// One row gives AddRowArgs with that row; any other count gives
					// BatchAddRowArgs with the collected rows.
					if (count == 1)
					{
						args = new AddRowArgs(newRow, this.CurrentTableParam);
					}
					else
					{
						args = new BatchAddRowArgs(count, CurrentTableParam, addRows);
					}
					try
					{
						affectedParamBases =
							ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, args);
					}
					catch (Exception ex)
					{
						LogBuilder.Logger.Error("TableParamCtl.btnAdd_Click", ex);
					}

				});

				SendWaittingMsg(false);

				LinkUIHelper.HandleComplexLinkAppliedParamChanges(affectedParamBases, false);
				BindDataGrid();

			}
			// Selects the new last row when the grid has more than one row.
			SetDataGridFocusRow(dgTableParam);
			btnRowClean.IsEnabled = CurrentTableParam.RowParams.Count > 0;
		}

		private void SourceLinkAdd(ref int addedRowCount)
		{
			// Candidates come from SourceLinkServer; the rows the user selects are appended
			// straight to RowParams.
			var rowParams = SourceLinkServer.Instance.GetAllCanAddRows(this.CurrentTemplate, this.CurrentTableParam);
			if (rowParams == null || rowParams.Any() == false)
			{
				AutoCloseWindow.ShowDialog(string.Format("{0}", LanguagePackage.FindKey("NoneData")), 100, 300);
				return;
			}

			var canSelectedParams = new System.Collections.ObjectModel.ObservableCollection<RowItemParam>(rowParams);
			var ud = new AddTableParamView(CurrentTableParam.BlockID, canSelectedParams, null);
			// The dialog limits its selection to the table's remaining capacity.
			ud.CanAddCount = CurrentTableParam.CanAddRowsCount;
			if (ud.Show() == false)
			{
				return;
			}

			var addRows = ud.RowParams.Where(x => x.IsSelected).ToList();
			addRows.ForEach(x => CurrentTableParam.RowParams.Add(x));
			addedRowCount = addRows.Count;
		}
		private int ComplexRuleHandler(ref bool isNeedUpdata)
		{
			ObservableCollection<RowItemParam> rowParams = new ObservableCollection<RowItemParam>();
			// A failed lookup shows its error but carries on when rows were still returned; an
			// empty result ends with a no-data message and 0.
			ResultMessage rsMessage = TemplateBaseService.GetComplexParams(CurrentTemplate, CurrentTableParam, ref rowParams);
			if (!rsMessage.Sucesses)
			{
				AutoCloseWindow.ShowDialog(rsMessage.ErrorMsg, 100, 300);
			}
			if (rowParams.Count <= 0)
			{
				AutoCloseWindow.ShowDialog(string.Format("{0}", LanguagePackage.FindKey("NoneData")), 100, 300);
				return 0;
			}
			//表格需求过滤
			AddTableParamView ud = null;
			List<string> filterParamType = new List<string>();
			// Filter types are filled only when the rule asks for filtering; the filter view is
			// used only with more than one filter type.
			if (IsNeedFilter)
			{
				QueryFilterHelp.Instance.SetFilterType(CurrentTableParam.BlockID, filterParamType, rowParams);
			}
			if (filterParamType.Count > 1)
			{
				ud = new AddTableParamView(CurrentTableParam.BlockID, rowParams, filterParamType, CurrentTemplate);
			}
			else
			{
				ud = new AddTableParamView(CurrentTableParam.BlockID, rowParams, CurrentTemplate);
			}
			ud.CanAddCount = CurrentTableParam.CanAddRowsCount;
			// Cancelling sets isNeedUpdata false and returns 0, so the caller runs no links.
			isNeedUpdata = (bool)ud.Show();
			if (!isNeedUpdata)
			{
				return 0;
			}

			// Lazy query over the dialog's rows: it is enumerated for adding and enumerated again
			// by Count below.
			var selectedRow = ud.RowParams.Where(x => x.IsSelected);

			selectedRow.ToList().ForEach(x => CurrentTableParam.RowParams.Add(x));
			UpdateVirtualArgs complexArgs = new UpdateVirtualArgs(this.CurrentTableParam);
			ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, complexArgs);
			int count = selectedRow.Count();
			SpecialResult specialResult =
					CheckManage.CheckCanAdd(CurrentTemplate, CurrentTableParam, count, CheckType.CanAdd, CurrentTableParam.BlockID);
			if (!specialResult.IsSucesses)
			{
				AutoCloseWindow.ShowDialog(specialResult.Msg, 100, 300);
				return 0;
			}
			return count;
		}

		/// <summary>
		/// 批量添加
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void btnBatchAdd_Click(object sender, RoutedEventArgs e)
		{
			// Same flow as btnAdd_Click, but custom-add tables open CustomAdd in batch mode;
			// errors are logged under the btnAdd_Click tag.
			if (!canAdd) return;
			if (isCustomAdd && !SourceLinkServer.Instance.BlockIsSourceLink(this.CurrentTableParam.BlockID))
			{
				CustomAdd();
				return;
			}
			if (this.CurrentTableParam.CanAddRowsCount <= 0)
			{
				OverRowCountLimitWarming();
				return;
			}
			bool isNeedUpdata = false;
			RowItemParam newRow = null;
			int count = 0;
			List<RowItemParam> addRows = new List<RowItemParam>();

			if (SourceLinkServer.Instance.BlockIsSourceLink(this.CurrentTableParam.BlockID))
			{
				SourceLinkAdd(ref count);
				if (count <= 0)
				{
					return;
				}
				if (count == 1)
				{
					newRow = this.CurrentTableParam.RowParams.LastOrDefault();
				}
				if (count > 0)
				{
					isNeedUpdata = true;
				}
			}
			else if (ComplexRelateAdapter.Instance.IsComplexRule(this.CurrentTableParam.BlockID))
			{
				count = ComplexRuleHandler(ref isNeedUpdata);
				if (count == 1)
				{
					newRow = this.CurrentTableParam.RowParams.LastOrDefault();
				}
				else if (count > 1)
				{
					for (int i = count; i > 0; i--)
					{
						addRows.Add(this.CurrentTableParam.RowParams.ElementAtOrDefault(this.CurrentTableParam.RowParams.Count - i));
					}
				}
			}
			else
			{
				TemplateBaseService.AddRowItem(CurrentTableParam, ref newRow, ref isNeedUpdata);
				count = 1;
			}


			if (isNeedUpdata)
			{
				List<LinkAffectedCollection> affectedParamBases = new List<LinkAffectedCollection>();

				SendWaittingMsg(true);

				await Task.Factory.StartNew(() =>
				{
					BaseSourceArgs args = null;

					if (count == 1)
					{
						args = new AddRowArgs(newRow, this.CurrentTableParam);
					}
					else
					{
						args = new BatchAddRowArgs(count, CurrentTableParam, addRows);
					}
					try
					{
						affectedParamBases =
							ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, args);
					}
					catch (Exception ex)
					{
						LogBuilder.Logger.Error("TableParamCtl.btnAdd_Click", ex);
					}

				});

				SendWaittingMsg(false);

				LinkUIHelper.HandleComplexLinkAppliedParamChanges(affectedParamBases, false);
				BindDataGrid();

			}
			SetDataGridFocusRow(dgTableParam);
			btnRowClean.IsEnabled = CurrentTableParam.RowParams.Count > 0;
		}


		/// <summary>
		/// With one row or none the selection is left as it is.
		/// </summary>
		private void SetDataGridFocusRow(TableParamDataGrid dg)
		{
			if (dg.ItemsCount <= 1)
				return;
			dg.SelectedIndex = dg.ItemsCount - 1;
		}

		/// <summary>
		/// Maps each selected DataRowView to its position in the view by reference; rows not found
		/// are skipped.
		/// </summary>
		private ICollection<int> GetSelectedIndexs()
		{
			List<int> arrIndexs = new List<int>();
			List<DataRowView> lstSelectedRows = dgTableParam.SelectedItems.OfType<DataRowView>().ToList();
			System.Data.DataView dataView = dgTableParam.ItemsSource as System.Data.DataView;
			for (int index = 0; index < lstSelectedRows.Count; index++)
			{
				for (int dindex = 0; dindex < dataView.Count; dindex++)
				{
					if (lstSelectedRows[index] == dataView[dindex])
					{
						arrIndexs.Add(dindex);
						break;
					}
				}
			}

			// Sorted descending so that removing rows in this order does not shift the indexes
			// still to be removed, e.g. selections 2, 5, 3 become 5, 3, 2.
			arrIndexs = arrIndexs.OrderByDescending(x => x).ToList();
			return arrIndexs;
		}

		private async void btnCleanRow_Click(object sender, RoutedEventArgs e)
		{
			if (this.CurrentTableParam == null || this.CurrentTableParam.RowParams == null || this.CurrentTableParam.RowParams.Count == 0)
				return;

			List<int> arrIndexs = new List<int>();
			// Collects every visible row from last to first, so the list is already descending.
			for (int i = this.CurrentTableParam.RowParams.Count; i > 0; i--)
			{
				if (!this.CurrentTableParam.RowParams[i - 1].IsHidden)
				{
					arrIndexs.Add(i - 1);
				}
			}
			var result = DeleteManage.Delete(CurrentTemplate, CurrentTableParam, arrIndexs.ToList());

			//防止用户错误操作(全选后直接清空;最少保留行参数错误;可操作行错误)
			if (CMessageBox.Show(LanguagePackage.FindKey("SureCleanUpTableData"), LanguagePackage.FindKey("Warning"),
							CMessageBoxButton.OKCancel, CMessageBoxImage.Warning) != CMessageBoxResult.OK)
			{
				return;
			}
			// The minimum is checked against all visible rows, e.g. 5 rows with minimum 2: 5 < 5 +
			// 2, so the clean is refused.
			if (this.CurrentTableParam.Count <= this.CurrentTableParam.GetMinRowCount() || this.CurrentTableParam.Count < arrIndexs.Count + this.CurrentTableParam.GetMinRowCount())
			{
				AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("LeastKeep") + " " + this.CurrentTableParam.GetMinRowCount() + " " + LanguagePackage.FindKey("DataCount"), 100, 300);
				return;
			}
			if (!result.IsSucesses)
			{
				AutoCloseWindow.ShowDialog(result.Msg, 100, 300);
				return;
			}
			// Only rows that exist and have CanRemove go into ls; CanUserEditSelectedRowItemParam
			// shows a message for each missing row.
			var ls = new List<int>();
			for (int i = 0; i < arrIndexs.Count(); i++)
			{
				var index = arrIndexs.ElementAt(i);
				// 检查参数的可删除状态
				if (CanUserEditSelectedRowItemParam(index) && CanUserRemoveSelectedRowItemParam(index))
				{
					ls.Add(index);
				}
			}

			if (!G2SpecialHelper.CanDeleteMPT1343SchemeRows(CurrentTableParam, ls))
			{
				AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("CannotDelete"), 100, 300);
				return;
			}

			BaseSourceArgs args = null;

			// The batch or single choice uses the count of all visible rows, while the arguments
			// carry the filtered list ls.
			if (arrIndexs.Count > 1)
			{
				List<RowItemParam> dataRows = new List<RowItemParam>();
				foreach (int index in ls)
				{
					if (this.CurrentTableParam.RowParams.Count > index)
					{
						dataRows.Add(this.CurrentTableParam.GetRow(index));
					}
				}
				args = new BatchDeleteRowArgs(ls, dataRows, CurrentTableParam);
			}
			else if (dgTableParam.Items[0] is DataRowView)
			{
				int index = ls.FirstOrDefault();
				// 检查参数的可删除状态
				if (this.CanUserEditSelectedRowItemParam(index) && this.CanUserRemoveSelectedRowItemParam(index))
				{
					RowItemParam rowItem = this.CurrentTableParam.GetRow(index);
					args = new DeleteRowArgs(index, rowItem, CurrentTableParam);
				}
			}

			BindDataGrid();
			if (args != null)
			{
				SendWaittingMsg(true);
				List<LinkAffectedCollection> affectedParamBases = new List<LinkAffectedCollection>();
				// Linked rows are removed and the links run on a worker; the UI then applies
				// affected parameters.
				await Task.Factory.StartNew(() =>
				{
					DeleteAPContact(this.CurrentTemplate, args);
					affectedParamBases = ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate, args);
				});
				if (affectedParamBases != null && affectedParamBases.Count > 0)
				{
					LinkUIHelper.HandleComplexLinkAppliedParamChanges(affectedParamBases, false);
				}

				// Not awaited: the waiting message is cleared and the grid rebound without waiting
				// for this virtual-parameter update.
				Task.Factory.StartNew(() =>
				{
					UpdateVirtualArgs complexArgs = new UpdateVirtualArgs(this.CurrentTableParam);
					ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate, complexArgs);
				});

				SendWaittingMsg(false);

				btnRowClean.IsEnabled = CurrentTableParam.RowParams.Count > 0;
				BindDataGrid();
			}
		}

		/// <summary>
		/// 删除按钮
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void btnDelete_Click(object sender, RoutedEventArgs e)
		{
			// Deletes the selected rows after a confirmation, a minimum-row check and per-row
			// removability checks, then runs the links and tells node views which indexes went.
			var items = dgTableParam.SelectedItems.OfType<DataRowView>().ToArray();

			if (items == null || items.Count() == 0)
				return;

			var arrIndexs = this.GetSelectedIndexs();
			var result = DeleteManage.Delete(CurrentTemplate, CurrentTableParam, arrIndexs.ToList());

			if (CMessageBox.Show(LanguagePackage.FindKey("SureDelSelectRow"), LanguagePackage.FindKey("Warning"),
						CMessageBoxButton.OKCancel, CMessageBoxImage.Warning) != CMessageBoxResult.OK)
			{
				return;
			}
			int delRowIndex = 0;
			// E.g. 6 rows, minimum 2 and 5 selected: 6 < 5 + 2, so the delete is refused.
			if (this.CurrentTableParam.Count <= this.CurrentTableParam.GetMinRowCount() || this.CurrentTableParam.Count < items.Length + this.CurrentTableParam.GetMinRowCount())
			{
				AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("LeastKeep") + " " + this.CurrentTableParam.GetMinRowCount() + " " + LanguagePackage.FindKey("DataCount"), 100, 300);
				return;
			}

			if (!result.IsSucesses)
			{
				AutoCloseWindow.ShowDialog(result.Msg, 100, 300);
				return;
			}
			var ls = new List<int>();
			for (int i = 0; i < arrIndexs.Count(); i++)
			{
				var index = arrIndexs.ElementAt(i);
				// 检查参数的可删除状态
				if (CanUserEditSelectedRowItemParam(index) && CanUserRemoveSelectedRowItemParam(index))
				{
					ls.Add(index);
				}
			}

			if (!G2SpecialHelper.CanDeleteMPT1343SchemeRows(CurrentTableParam, ls))
			{
				AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("CannotDelete"), 100, 300);
				return;
			}
			BaseSourceArgs args = null;

			// For a batch, delRowIndex is the last entry of the descending ls, i.e. the lowest
			// deleted index; e.g. rows 5 and 3 give 3.
			if (items != null && items.Length > 1)
			{
				delRowIndex = ls.LastOrDefault();
				List<RowItemParam> dataRows = new List<RowItemParam>();
				foreach (int index in ls)
				{
					if (this.CurrentTableParam.RowParams.Count > index)
					{
						dataRows.Add(this.CurrentTableParam.GetRow(index));
					}
				}

				args = new BatchDeleteRowArgs(ls, dataRows, CurrentTableParam);
			}
			else if (dgTableParam.SelectedItem is DataRowView)
			{
				var index = delRowIndex = arrIndexs.FirstOrDefault();
				// 检查参数的可删除状态
				if (this.CanUserEditSelectedRowItemParam(index) && this.CanUserRemoveSelectedRowItemParam(index))
				{
					RowItemParam dataRow = this.CurrentTableParam.GetRow(index);
					args = new DeleteRowArgs(index, dataRow, CurrentTableParam);
				}
			}

			this.BindDataGrid();
			// Selects the row just above the lowest deleted one, e.g. index 3 selects 2; deleting
			// row 0 leaves SelectedIndex at -1, no selection.
			if (delRowIndex > dgTableParam.ItemsCount)
				delRowIndex = dgTableParam.ItemsCount;
			dgTableParam.SelectedIndex = delRowIndex - 1;
			if (args != null)
			{

				SendWaittingMsg(true);
				List<LinkAffectedCollection> affectedParamBases = new List<LinkAffectedCollection>();
				await Task.Factory.StartNew(() =>
				{
					BaseSourceArgs source = args;
					DeleteAPContact(this.CurrentTemplate, source);
					affectedParamBases = ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate, source);
				});
				if (affectedParamBases != null && affectedParamBases.Count > 0)
				{
					LinkUIHelper.HandleComplexLinkAppliedParamChanges(affectedParamBases, false);
				}


				Task.Factory.StartNew(() =>
				{
					UpdateVirtualArgs complexArgs = new UpdateVirtualArgs(this.CurrentTableParam);
					ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate, complexArgs);
				});

				// Sends the filtered indexes, not every selected one, so node views match what was
				// removed.
				SendDeleteNodesMsg(ls);

				SendWaittingMsg(false);

				btnRowClean.IsEnabled = CurrentTableParam.RowParams.Count > 0;
				BindDataGrid();
			}
		}

		private bool CanUserRemoveSelectedRowItemParam(int index)
		{
			// 检查参数的可删除状态
			RowItemParam dataRow = this.CurrentTableParam.GetRow(index);
			if (dataRow == null)
				return false;

			return dataRow.CanRemove;
		}
		private bool CanUserEditSelectedRowItemParam(int index)
		{
			// Shows a message as a side effect when the index has no row, so loops that call it
			// can show it several times.
			bool result = true;
			RowItemParam dataRow = this.CurrentTableParam.GetRow(index);
			if (dataRow == null)
				result = false;

			if (!result)
			{
				AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("FirstRowError"), 100, 300);
			}
			return result;
		}

		private async void BtnUpRow_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.CurrentTableParam == null || this.CurrentTableParam.RowParams == null || !this.CurrentTableParam.RowParams.Any())
					return;

				System.Data.DataRowView[] items = dgTableParam.SelectedItems.OfType<System.Data.DataRowView>().ToArray();
				if (items == null || items.Length == 0)
				{
					AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("NotAssignData"), 100, 300);
					return;
				}

				var row2D = items[0];
				if (row2D == null)
					return;

				// selectRow indexes RowParams; the inner DataGrid's own index is kept separately
				// and used to reselect the moved row after rebinding.
				int selectRow = dgTableParam.SelectedIndex;
				int selectedIndex = dgTableParam.dataGrid.SelectedIndex;
				if (selectRow < 1)
					return;

				// E.g. selectRow 3: the row is removed and put back at 2.
				var rowItem = this.CurrentTableParam.RowParams[selectRow];
				this.CurrentTableParam.RowParams.Remove(rowItem);
				this.CurrentTableParam.RowParams.Insert(selectRow - 1, rowItem);


				btnUpRow.IsEnabled = false;

				this.SendWaittingMsg(true);

				await Task.Factory.StartNew(() =>
				{
					try
					{
						ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate,
							new TableMoveUpArgs(this.CurrentTableParam, rowItem));
					}
					catch (Exception ex)
					{
						LogBuilder.Logger.Error("TableParamCtl.BtnUpRow_OnClick", ex);
					}
				});

				this.btnUpRow.IsEnabled = true;

				// The direction flag in the message is 1 for up and 0 for down, with the row's old
				// index.
				Messenger.Default.Send(new Tuple<string, Tuple<int, int>>(CurrentUiGroup.GetName(), new Tuple<int, int>(selectRow, 1)),
					MoveTableRowDataMessageId);
				this.SendWaittingMsg(false);

				this.BindDataGrid();

				this.dgTableParam.dataGrid.SelectedIndex = selectedIndex - 1;
			}
			catch (Exception ex)
			{
				LogBuilder.Logger.Error("TableParamCtl UpRow Error!", ex);
			}
		}

		private async void BtnDownRow_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.CurrentTableParam == null || this.CurrentTableParam.RowParams == null || !this.CurrentTableParam.RowParams.Any())
					return;

				System.Data.DataRowView[] items = dgTableParam.SelectedItems.OfType<System.Data.DataRowView>().ToArray();
				if (items == null || items.Length == 0)
				{
					AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("NotAssignData"), 100, 300);
					return;
				}

				var row2D = items[0];
				if (row2D == null || row2D.Row == null)
					return;

				int selectRow = dgTableParam.SelectedIndex;
				int selectedIndex = dgTableParam.dataGrid.SelectedIndex;
				// The last row cannot move down, e.g. with 5 rows index 4 returns.
				if (selectRow >= this.CurrentTableParam.RowParams.Count - 1)
					return;

				var rowItem = this.CurrentTableParam.RowParams[selectRow];
				this.CurrentTableParam.RowParams.Remove(rowItem);
				this.CurrentTableParam.RowParams.Insert(selectRow + 1, rowItem);

				this.SendWaittingMsg(true);
				btnDownRow.IsEnabled = false;
				await Task.Factory.StartNew(() =>
				{
					try
					{
						ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate,
							new TableMoveDownArgs(this.CurrentTableParam, rowItem));
					}
					catch (Exception ex)
					{
						LogBuilder.Logger.Error("TableParamCtl.BtnDownRow_OnClick", ex);
					}
				});

				this.btnDownRow.IsEnabled = true;

				Messenger.Default.Send(new Tuple<string, Tuple<int, int>>(CurrentUiGroup.GetName(), new Tuple<int, int>(selectRow, 0)),
					MoveTableRowDataMessageId);
				this.SendWaittingMsg(false);

				this.BindDataGrid();

				this.dgTableParam.dataGrid.SelectedIndex = selectedIndex + 1;
			}
			catch (Exception ex)
			{
				LogBuilder.Logger.Error("TableParamCtl DownRow Error!", ex);
			}
		}


		private void SendWaittingMsg(bool isLoding)
		{
			// No waiting message for block 669 or when no table is set.
			if (this.CurrentTableParam != null)
			{
				if (this.CurrentTableParam.BlockID != 669)
				{
					Messenger.Default.Send(new WaitingMessage(isLoding, LanguagePackage.FindKey("DealData")),
									WaitingMessageId);
				}
			}
		}

		/// <summary>
		/// Set by UpdataAddButtonState; IsNeedFilter is only ever set to true there, never back to
		/// false.
		/// </summary>
		bool canAdd = false;
		bool isCustomAdd = false;
		bool canBatchAdd = false;
		bool IsNeedFilter = false; //具体查询使用
		private async void CustomAdd(bool isBatchAdd = true)
		{
			int count = 0;
			// Repeats the dialog until it is cancelled (count 0) or both duplicate checks let the
			// add through.
			while (true)
			{
                count = ShowCustomAddView(isBatchAdd);
                if (count == 0) break;
			    string msg = string.Empty;
			    bool isBlock = false;
			    //重复性检查
			    ICollection<int> repeatIds = TableRowAddHandleServer.Instance.GetRepeatRowDataIds(CurrentTableParam,
			        this.CurrentTableParam.DataTemplate, ref msg, ref isBlock);
			    // Duplicate check: a blocking result breaks out on OK and reopens the dialog on
			    // Cancel; a non-blocking one returns unless the box answers Yes.
			    if (!string.IsNullOrEmpty(msg) || (repeatIds != null && repeatIds.Any()))
			    {
			        if (string.IsNullOrEmpty(msg))
			        {
			            string strName = string.Empty;
			            foreach (var id in repeatIds)
			            {
			                var paramBase = this.CurrentTableParam.DataTemplate.GetParamByParamId(id);
			                if (paramBase != null)
			                {
			                    string tmpname =
			                        LanguagePackage.CurrentLanguageType == "en-US"
			                            ? paramBase.AliasEn
			                            : paramBase.AliasCn;
			                    strName = strName + " " + tmpname;
			                }
			            }
			            string tmp =
			                LanguagePackage.CurrentLanguageType == "en-US" ? " " : "";
			            msg = strName + tmp + LanguagePackage.FindKey("DataDuplicateAndReenterValue");
			        }

			        if (isBlock)
			        {
			            if (CMessageBox.Show(msg, LanguagePackage.FindKey("Warning"),
			                    CMessageBoxButton.OKCancel, CMessageBoxImage.Warning) == CMessageBoxResult.OK)
			            {
			                break;
			            }
			            continue;
			        }
			        else
			        {
			            if (CMessageBox.Show(msg, CMessageBoxButton.OK, false) != CMessageBoxResult.Yes)
			            {
			                return;
			            }
			        }
			    }

			    //第二次检查,除开重复性
			    var ids = TableRowAddHandleServer.Instance.GetExistRowDataIds(CurrentTableParam,
			        this.CurrentTableParam.DataTemplate);

			    // Second check lists existing values other than those already reported as
			    // duplicates; OK with no duplicates breaks out and adds, otherwise the dialog
			    // reopens.
			    ids = ids.Where(p => repeatIds.Contains(p) == false).ToList();
			    if (ids != null && ids.Any())
			    {
			        string strName = string.Empty;
			        foreach (var id in ids)
			        {
			            var paramBase = this.CurrentTableParam.DataTemplate.GetParamByParamId(id);
			            if (paramBase != null)
			            {
			                string tmpname =
			                    LanguagePackage.CurrentLanguageType == "en-US"
			                        ? paramBase.AliasEn
			                        : paramBase.AliasCn;
			                strName = strName + " " + tmpname;
			            }
			        }
			        string tmp = LanguagePackage.CurrentLanguageType == "en-US"
			            ? " "
			            : "";
			        msg = strName + tmp + LanguagePackage.FindKey("DataDuplicateAndSureAdd");

			        if (CMessageBox.Show(msg, CMessageBoxButton.OKCancel, false) == CMessageBoxResult.OK)
			        {
			            if (repeatIds.Any())
			            {
			                continue;
			            }
			            else
			            {
			                break;
			            }
			        }
			        else
			        {
			            continue;
			        }
			    }


			    // With no messages, duplicates still reopen the dialog, and no existing values end
			    // the loop and add.
			    if (repeatIds != null)
			    {
			        if (repeatIds.Any())
			        {
			            continue;
			        }
			    }

			    if (ids.Any() == false)
			    {
			        break;
			    }
			}

		    if (count == 0)
			{
				return;
			}
			SendWaittingMsg(true);
			List<RowItemParam> rows = new List<RowItemParam>();
			await TaskEx.Run(() =>
			{
				// The server may return fewer rows than asked, so the rest are filled with clones
				// of DataTemplate.
				rows = TableRowAddHandleServer.Instance.GetNewTableRowData(CurrentTemplate, CurrentTableParam.BlockID, count);
				if (rows == null)
				{
					rows = new List<RowItemParam>();
				}
				while (rows.Count < count)
				{
					rows.Add(this.CurrentTableParam.DataTemplate.DeepClone(false));
				}
				rows.ForEach(r =>
				{
					this.CurrentTableParam.RowParams.Add(r);
                    // Invoke runs each add-node message on the UI thread, and waits for it, while
                    // the worker keeps adding rows.
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
                    {
                        SendAddNodeMsg(r); 
                    })); 
				});
				// _hasAddCount must hold an entry for every group block on the page except 819, or
				// the dictionary lookup throws. The batch popup in ShowCustomAddView fills it; a
				// single add shows no popup, so it adds no linked rows.
				if (isBatchAdd && (this.CurrentUiGroup.ParentPageId == 74 || this.CurrentUiGroup.ParentPageId == 210))
				{
					Dictionary<int, int> dictBlockIDs2Ids = new Dictionary<int, int>() { { 885, 5966 }, { 886, 5969 }, { 887, 5974 }, { 888, 5979 }, { 889, 5984 } };
					Dictionary<int, int> dictBlockIDs2Ids_Channel = new Dictionary<int, int>() { { 885,5965}, { 886,5968}, { 887,5973}, { 888,5978},{889,5983} };
					foreach (var uiGroup in this.CurrentTableParam.curUIPage.Groups)
					{
						//MIMO没有
						if (uiGroup.BlockId != 819)
						{
							TableParam updateTableParam = BlockDataFactory.Instance.FindBlockData(uiGroup.BlockId, CurrentTemplate).Table;
							int tmpCount = updateTableParam.Count;
							Dictionary<int, List<ParamBase>> dict = this._hasAddCount[uiGroup.BlockId];
							// Adds count × dict.Count rows; index cycles through channels and
							// apindex moves to the next new row after each cycle, e.g. count 2 and
							// 3 channels gives 6 rows, rows 0–2 keyed to rows[0] and rows 3–5 to
							// rows[1].
							updateTableParam.AddDefaultRows(count * dict.Count);
							int index = 0;
							int apindex = 0;

							foreach (var apRow in updateTableParam.RowParams.Skip(tmpCount))
							{
								ParamBase pbCHNN = apRow.GetParamByParamId(dictBlockIDs2Ids_Channel[uiGroup.BlockId]);
								if (pbCHNN != null)
								{
									pbCHNN.Value = index.ToString();
								}

								ParamBase pbAPKEY = rows[apindex].GetParamByParamId(4441);
								ParamBase pbRemark = apRow.GetParamByParamId(dictBlockIDs2Ids[uiGroup.BlockId]);
								pbRemark.Value = pbAPKEY.Value;
								
								foreach (var paramBase in dict[index])
								{
									if (paramBase.Id != pbCHNN.Id && paramBase.Id != pbRemark.Id)
									{
										var p = apRow.GetParamByParamId(paramBase.Id);
										p.Value = paramBase.Value;
									}
								}


								if (index < dict.Count - 1)
								{
									index++;
								}
								else
								{
									index = 0;
									apindex++;
								}
							}
						}
					}
				}
			});

			await TaskEx.Run(() =>
			{
				try
				{
					// Always BatchAddRowArgs here, even for one row, with a copy of the new rows
					// list.
					ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate,
						new BatchAddRowArgs(count, this.CurrentTableParam, new List<RowItemParam>(rows)));
				}
				catch (Exception ex)
				{
					LogBuilder.Logger.Error("CustomAdd error : ", ex);
				}
			});


			btnRowClean.IsEnabled = CurrentTableParam.RowParams.Count > 0;
			BindDataGrid();
			SendWaittingMsg(false);
		}

		private void SendAddNodeMsg(RowItemParam curRowItem)
		{
			// The node group is built from this control's group and the new row; receivers get it
			// with the group name and the table.
			DbUiGroup curGroup = GetAddRowGroup(CurrentUiGroup, curRowItem);

			Messenger.Default.Send(new Tuple<DbUiGroup, string, RowItemParam, TableParam>(curGroup, CurrentUiGroup.GetName(), curRowItem, CurrentTableParam),
				AddNodeMessageId);
		}

		private void SendDeleteNodesMsg(List<int> deleteIndexs)
		{
			// One tuple of group name and index per deleted row, sent together as one message.
			List<Tuple<string, int>> deleteNodeMsgs = new List<Tuple<string, int>>();
			deleteIndexs.ForEach(x =>
			{
				//Node表移除最右侧node
				var tmp = new Tuple<string, int>(CurrentUiGroup.GetName(), x);
				deleteNodeMsgs.Add(tmp);
			});

			Messenger.Default.Send(deleteNodeMsgs, DeleteNodesMessageId);
		}

		private void EditeNodeMsg(int editeIdx)
		{
			//EditeRow范畴之内index
			var tmp = new Tuple<string, int>(CurrentUiGroup.GetName(), editeIdx);
			Messenger.Default.Send(tmp, EditeNodeMessageId);
		}

		/// <summary>
		/// 根据rowItemParam,获取需要更新的子级Group,传入UI
		/// </summary>
		/// <param name="group"></param>
		/// <param name="rowItemParam"></param>
		/// <returns></returns>
		private DbUiGroup GetAddRowGroup(DbUiGroup group, RowItemParam rowItemParam)
		{
			//参数1 : 新增Index
			int curIndex = this.CurrentTableParam.RowParams.Count + 1;
			//参数2 : 需要构造的group
			DbUiGroup curGroup = new DbUiGroup();
			// Copies the child groups of CurrentUiGroup; blocks in RowItemAliesId name the node
			// after a parameter value, others add the number RowParams.Count + 1 at call time to
			// each non-empty name, e.g. with 5 rows the suffix is 6.
			curGroup.CopyGroups(CurrentUiGroup.ChildGroups);
			//处理node名字,规则如下:
			int blockId = group.BlockId;

			if (UIPageNodeEntityFactory.RowItemAliesId.ContainsKey(blockId))
			{
				//1.有对应的别名Id,例如AlexId,LAC作为Node名称
				//获取指定参数项
				int itemId = UIPageNodeEntityFactory.RowItemAliesId[blockId];
				ParamBase itemParam = rowItemParam.GetParamByParamId(itemId);
				//设置到dbUiGroup
				curGroup.NameCn = itemParam.Value;
				curGroup.NameEn = itemParam.Value;
			}
			else
			{
				//2.其他情况,在UIPage的Name后面增加add的行顺序
				if (group.NameCn != null && group.NameCn != string.Empty)
				{
					curGroup.NameCn = group.NameCn + curIndex;
				}
				if (group.NameEn != null && group.NameEn != string.Empty)
				{
					curGroup.NameEn = group.NameEn + curIndex;
				}
				if (group.NamePt != null && group.NamePt != string.Empty)
				{
					curGroup.NamePt = group.NamePt + curIndex;
				}
			}

			return curGroup;
		}



		/// <summary>
		/// 自定义添加Row界面
		/// </summary>
		int ShowCustomAddView(bool isBatchAdd)
		{
			// Prepares DataTemplate, from which new rows are built, by running the range and link
			// updates and the identity and S35 setup before any dialog.
			TryAdjustSingleTableParams(CurrentTemplate, this.CurrentTableParam.DataTemplate);
			ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new QueryTableDataArgs(this.CurrentTableParam, this.CurrentTableParam.DataTemplate, true));

            // Block 839 is refused here when CheckFavouriteFolderCanAdd reports it cannot add.
            if (CurrentTableParam.BlockID == 839 && CheckFavouriteFolderCanAdd.Instance.IsCanadd == false)
            {
                AutoCloseWindow.ShowDialog(string.Format("{0}", LanguagePackage.FindKey("NoneData")), 100, 300);
                return 0;
            }

			this.CurrentTableParam.IdentityFlagValueChangedEventRegister(this.CurrentTableParam.DataTemplate); //动态变化的内容适配到Ui界面

			this.CurrentTableParam.DataTemplate.S35RowTemplateDataSet(CurrentTemplate.ModelNumber);

			// A single add shows no dialog and returns 1; a batch add opens CustomAddEditView and
			// returns its row count.
			if (isBatchAdd)
			{
				var ucontrol = MvvmManager.Instance.GetView<CustomAddEditView>();
				if (ucontrol == null)
				{
					ucontrol = MvvmManager.Instance.LoadView<CustomAddEditView>();
				}

                var viewmodel = ucontrol.DataContext as CustomAddEditViewModel;
				if (viewmodel == null)
				{
					return 0;
				}
				// Without CanCustomBatchAdd the content is set with binding turned off.
				if (!this.CurrentTableParam.CanCustomBatchAdd)
				{
					viewmodel.SetDataContent(CurrentTemplate, this.CurrentTableParam, ucontrol, false);
				}
				else
				{
					viewmodel.SetDataContent(CurrentTemplate, this.CurrentTableParam, ucontrol); //true 为是否启用绑定
				}

	            // Cloned after SetDataContent so a cancel can put DataTemplate back as the dialog
	            // first saw it.
	            backRowItemTmp = this.CurrentTableParam.DataTemplate.DeepClone(false);

				List<DbUiGroup> list = CurrentUiGroup.GetChildGroups(GroupType.dgPage);
				var page = CurrentTableParam.curUIPage;
				// Same group choice as SetAndUpdateViewModel, but starting from dgPage children,
				// with no empty check.
				if (CurrentUiGroup.ParentPageId == 74 || CurrentUiGroup.ParentPageId == 210)
				{
					CurrentTableParam.curUIPage.Groups.ToList().ForEach(group =>
					{
						list.AddRange(group.GetChildGroups(GroupType.gridPage));
					});
				}
				else
				{
					list.AddRange(this.CurrentUiGroup.GetChildGroups(GroupType.gridPage));
				}

				
				ucontrol.EditParamsControl.SetUiGroups(list);
				ucontrol.EditParamsControl.SetCurrentTemplate(CurrentTemplate);

				var result = ucontrol.Show();
				if (result != true)
				{
					//联动还原
					RowItemParam tmpcur = this.CurrentTableParam.DataTemplate;
					// On cancel DataTemplate gets the clone back, and RecoverComplex resets the
					// clone's linked choices from the values the dialog left.
					this.CurrentTableParam.DataTemplate = this.backRowItemTmp;
					this.RecoverComplex(tmpcur, this.backRowItemTmp);
					viewmodel.UnLoadLinkEventHandler();
					return 0;
				}
				// Kept for CustomAdd, which writes rows into the linked tables from it.
				_hasAddCount = ((ucontrol.EditParamsControl.ParentParams.Children[0]) as BasicParamCtl).GetHasAddCount();

				viewmodel.UnLoadLinkEventHandler();

				// No count from the dialog counts as a cancel.
				if (viewmodel.AddRowsCount.HasValue == false)
				{
					return 0;
				}
				return viewmodel.AddRowsCount.Value;
			}
			return 1;
		}



		void UpdataAddButtonState()
		{
			if (this.CurrentTableParam == null)
				return;

			//先获取是否是联动表类型
			var rule = ComplexRelateAdapter.Instance.FindComplexRule(this.CurrentTableParam.BlockID);
			//普通表，使用Ui的Excel可见性
			if (rule != null)
			{
				// Order of precedence: a complex rule, then CanCustomAdd, then CanAdd; e.g. a
				// rule-driven table follows its own CanAdd with batch off.
				this.canAdd = this.CurrentTableParam.CanAdd;
				this.isCustomAdd = false;
				this.canBatchAdd = false;
				if (rule.IsNeedFilter)
					IsNeedFilter = true;

			}
			else if (this.CurrentTableParam.CanCustomAdd)
			{
				this.canAdd = true;
				this.isCustomAdd = true;
				this.canBatchAdd = true;

			}
			else if (this.CurrentTableParam.CanAdd)
			{
				this.canAdd = true;
				this.isCustomAdd = false;
				if (CurrentTableParam.CanBatchAdd)
				{
					this.canBatchAdd = true;
				}
				else
				{
					this.canBatchAdd = false;
				}
			}
			else
			{
				this.canAdd = false;
			}


			//按钮可见性
			if (this.canAdd == false)
			{
				// With add off, Add stays visible but disabled and Batch Add is hidden.
				this.btnAdd.Visibility = Visibility.Visible;
				this.btnBatchAdd.Visibility = Visibility.Hidden;

				this.btnAdd.IsEnabled = false;
				this.btnBatchAdd.IsEnabled = false;
				return;
			}


			//处理按钮可见性
			if (isCustomAdd)
			{
				// Custom add shows both buttons and leaves their enabled state as it was.
				this.btnAdd.Visibility = Visibility.Visible;
				this.btnBatchAdd.Visibility = Visibility.Visible;

				return;
			}
			else
			{
				this.btnAdd.Visibility = Visibility.Visible;
				if (canBatchAdd == false)
				{
					this.btnBatchAdd.IsEnabled = false;
					this.btnBatchAdd.Visibility = Visibility.Hidden;
				}
				else
				{
					this.btnBatchAdd.IsEnabled = true;
					this.btnBatchAdd.Visibility = Visibility.Visible;
				}
			}
		}

		#region 导入
		private void btnImport_Click(object sender, RoutedEventArgs e)
		{
			// Rebinds on success; a failure only shows a message.
			if (ImportManage.Import(CurrentTemplate, CurrentTableParam.BlockID))
			{
				BindDataGrid();
			}
			else
			{
				AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("ImportFail"), 100, 300);
			}

		}
		#endregion

		#region 清空
		private void btnClear_Click(object sender, RoutedEventArgs e)
		{
			// Rebinds only on success; a failure shows nothing.
			if (ClearManage.Clear(CurrentTemplate, CurrentTableParam.BlockID))
			{
				BindDataGrid();
			}
		}
		#endregion

		/// <summary>
		/// 刷新单张表使用的方法
		/// </summary>
		/// <param name="IsFlashTable"></param>
		protected void IsNeedFlashCurrentTable(bool IsFlashTable = false)
		{
			// Rebinds only when asked and only for block 619, or block 7 on an S35 model.
			if (IsFlashTable)
			{
				if (this.CurrentTableParam.BlockID == 619 ||
					(ModelNumberHelper.IsS35(CurrentTemplate.ModelNumber) && this.CurrentTableParam.BlockID == 7)) //频谱处理专家模式下所用频段表，S35GSM行表
				{
					BindDataGrid();
				}
			}

		}


		private void Search_Click(object sender, CanExecuteRoutedEventArgs e)
		{
		}

		#region 扩充行表

		private async void btnInsert_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.CurrentTableParam == null || this.CurrentTableParam.RowParams == null || !this.CurrentTableParam.RowParams.Any())
					return;

				System.Data.DataRowView[] items = dgTableParam.SelectedItems.OfType<System.Data.DataRowView>().ToArray();
				if (items == null || items.Length == 0)
				{
					AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("NotAssignData"), 100, 300);
					return;
				}
				if (this.CurrentTableParam.CanAddRowsCount <= 0)
				{
					OverRowCountLimitWarming();
					return;
				}
				var row2D = items[0];
				if (row2D == null || row2D.Row == null)
					return;

				// The Index column is 1-based, so values below 1 or above RowParams.Count are
				// rejected.
				var index = Convert.ToInt32(row2D.Row[_index].ToString());
				if (index > this.CurrentTableParam.RowParams.Count || index < 1)
					return;

				bool isNeedUpdate = false;
				RowItemParam newRow = null;
				// Inserts before the selected row, e.g. Index 3 adds at position 2 and runs
				// InsertRowArgs with 2.
				TemplateBaseService.AddRowItem(this.CurrentTableParam, ref newRow, ref isNeedUpdate, index - 1, true);

				if (isNeedUpdate)
				{
					this.SendWaittingMsg(true);
					List<LinkAffectedCollection> affectedParamBases = new List<LinkAffectedCollection>();
					await Task.Factory.StartNew(() =>
					{
						BaseSourceArgs args = null;
						args = new InsertRowArgs(index - 1, newRow, this.CurrentTableParam);

						try
						{
							affectedParamBases =
								ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, args);


						}
						catch (Exception ex)
						{
							LogBuilder.Logger.Error("TableParamCtl.btnInsert_Click", ex);
						}
					});

					this.SendWaittingMsg(false);

					LinkUIHelper.HandleComplexLinkAppliedParamChanges(affectedParamBases, false);
					BindDataGrid();
				}

				// Selects the inserted row's position even when no link run was needed.
				dgTableParam.SelectedIndex = index - 1;
			}
			catch (Exception ex)
			{
				LogBuilder.Logger.Error("TableParamCtl InsertRow Error!", ex);
			}
		}

		#endregion

		#region 拷贝行
		/// <summary>
		/// 复制行
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private async void btnCopy_Click(object sender, RoutedEventArgs e)
		{
			// Refuses when more rows are selected than the table can still take.
			if (((System.Collections.IList)this.dgTableParam.dataGrid.SelectedItems).Count > (this.CurrentTableParam.CanAddRowsCount))
			{
				AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("OverMaxLength"), 100, 300);
				return;
			}

			List<RowItemParam> copyRows = new List<RowItemParam>();
			List<int> selectedIndexs = this.GetSelectedIndexs().ToList();
			// GetSelectedIndexs is descending, so reversing it appends copies in on-screen order,
			// e.g. selections 4 and 1 give copies of row 1 then row 4.
			selectedIndexs.Reverse(); //倒序
			List<int> arrSelectedIndexs = new List<int>();
			for (int i = 0; i < selectedIndexs.Count(); i++)
			{
				var index = selectedIndexs.ElementAt(i);
				if (this.CurrentTableParam.GetRow(index) == null)
				{
					continue;
				}
				arrSelectedIndexs.Add(index);
			}
			selectedIndexs.ForEach(x =>
			{
				copyRows.Add(this.CurrentTableParam.GetRow(x));
			});
			SendWaittingMsg(true);
			// Copies are built and appended to RowParams on the worker, then one BatchAddRowArgs
			// covers them all.
			await Task.Factory.StartNew(() =>
			{
				List<RowItemParam> source = new List<RowItemParam>();
				for (int i = 0; i < copyRows.Count; i++)
				{
					RowItemParam row = copyRows[i];
					// Each copy comes from the RowItemParam constructor taking the source row;
					// blocks 1 and 4 also enable two parameters on the copy.
					RowItemParam newRow = new RowItemParam(row.BlockID, row);
					if (row.BlockID == 1)
					{
						newRow.GetParamByParamId(7).Enable = true;
						newRow.GetParamByParamId(8).Enable = true;
					}
					else
					{
						if (row.BlockID == 4)
						{
							newRow.GetParamByParamId(84).Enable = true;
							newRow.GetParamByParamId(85).Enable = true;
						}
					}

					CurrentTableParam.RowParams.Add(newRow);
					source.Add(newRow);
				}

				ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate,
					new BatchAddRowArgs(copyRows.Count, this.CurrentTableParam, source));
			});
			SendWaittingMsg(false);
			BindDataGrid();
		}
		#endregion
	}
}
