/*
 * Lets the user choose which rows a 2D table parameter holds. The left grid lists candidate rows
 * built by GetUsableRowItems, and the right grid lists the table's current RowParams. Commands
 * move selected rows between the two collections, reorder member rows, and hide candidates already
 * used in the block. Moves and reorders hand the change to ComplexLinkService.TryAppliedLink on a
 * background task. The constructor builds the commands, binds the buttons and calls
 * InitContentCtl. Loaded and Unloaded re-register the sort-column-id messenger callback and the
 * refresh-content handler so each is attached at most once while the control is shown.
 */
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.MessageManager;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace WELRITO.ParamControls
{
	public partial class Table2dParamContentCtl : UserControl, INotifyPropertyChanged, IGetSortColumnIds
	{
		#region Property
		/// <summary>
		/// View collections behind the two grids; RefreshDataGridItemsSource replaces them
		/// wholesale, which is why the property setters raise PropertyChanged.
		/// </summary>
		private ObservableCollection<ParamRowView> _usableRowViews = new ObservableCollection<ParamRowView>();
		private ObservableCollection<ParamRowView> _memberRows = new ObservableCollection<ParamRowView>();
		private bool _isUsableSelectedAll;
		private bool _isSelectedAll;
		private string _moveToRightTip;
		private string _moveToLeftTip;

		/// <summary>
		/// Raised with the property name as a string, so the names passed in the setters must match
		/// the bound property names exactly.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public TemplateBase CurrentTemplate { get; set; }

		public DBService.DBData.DbUiGroup CurrentDbUiGroup { get; set; }

		public TableParam CurrentTableParam { get; set; }

		/// <summary>
		/// 当前界面使用中id
		/// </summary>
		public List<int> CurrentUiUsableIds { get; private set; }

		public RelayCommand SelectAllCommand { get; private set; }

		public RelayCommand SelectCommand { get; private set; }

		public RelayCommand UsableSelectAllCommand { get; private set; }

		public RelayCommand UsableSelectCommand { get; private set; }

		public RelayCommand MoveToRightCommand { get; private set; }

		public RelayCommand MoveToLeftCommand { get; private set; }

		public RelayCommand UpRowCommand { get; private set; }

		public RelayCommand DownRowCommand { get; private set; }

		public RelayCommand ShowUnUsedOnlyRowCommand { get; private set; }

		public ObservableCollection<ParamRowView> UsableRowViews
		{
			get => _usableRowViews;
			set
			{
				_usableRowViews = value;
				OnPropertyChanged("UsableRowViews");
			}
		}

		public ObservableCollection<ParamRowView> MemberRows
		{
			get => _memberRows;
			set
			{
				_memberRows = value;
				OnPropertyChanged("MemberRows");
			}
		}

		public bool IsUsableSelectedAll
		{
			get => _isUsableSelectedAll;
			set
			{
				_isUsableSelectedAll = value;
				OnPropertyChanged("IsUsableSelectedAll");
			}
		}

		public bool IsSelectedAll
		{
			get => _isSelectedAll;
			set
			{
				_isSelectedAll = value;
				OnPropertyChanged("IsSelectedAll");
			}
		}

		public string MoveToRightTip
		{
			get => _moveToRightTip;
			set
			{
				_moveToRightTip = value;
				OnPropertyChanged("MoveToRightTip");
			}
		}

		public string MoveToLeftTip
		{
			get => _moveToLeftTip;
			set
			{
				_moveToLeftTip = value;
				OnPropertyChanged("MoveToLeftTip");
			}
		}
		#endregion

		public Table2dParamContentCtl(TemplateBase template, DBService.DBData.DbUiGroup uiGroup, TableParam tableParam)
		{
			InitializeComponent();
			// DataContext is the control itself, so XAML bindings and the column names given to
			// GenerateIndexColumn resolve against the properties and commands declared here.
			DataContext = this;
			CurrentTemplate = template;
			CurrentDbUiGroup = uiGroup;
			CurrentTableParam = tableParam;
			CurrentUiUsableIds = CurrentTableParam.GetUiUsableIds(CurrentDbUiGroup);

			SelectAllCommand = new RelayCommand(OnSelectAll);
			SelectCommand = new RelayCommand(OnSelect);
			UsableSelectAllCommand = new RelayCommand(OnUsableSelectAll);
			UsableSelectCommand = new RelayCommand(OnUsableSelect);
			// The move and reorder commands carry CanExecute predicates that also update the
			// tooltip text as a side effect.
			MoveToRightCommand = new RelayCommand(OnMoveToRight, CanMoveToRight);
			MoveToLeftCommand = new RelayCommand(OnMoveToLeft, CanMoveToLeft);
			UpRowCommand = new RelayCommand(OnUpRow, CanUpRow);
			DownRowCommand = new RelayCommand(OnDownRow, CanDownRow);
			ShowUnUsedOnlyRowCommand = new RelayCommand(OnShowUnUsedOnlyRow);

			Loaded += Table2dParamContentCtl_Loaded;
			Unloaded += Table2dParamContentCtl_Unloaded;

			AddButton.Command = MoveToRightCommand;
			RemoveButton.Command = MoveToLeftCommand;
			UpRowButton.Command = UpRowCommand;
			DownRowButton.Command = DownRowCommand;
			UnUsedOnlyButton.Command = ShowUnUsedOnlyRowCommand;

			// Registered here as well as in Loaded; Loaded unregisters first, so the callback does
			// not run twice after the first load.
			Messenger.Default.Register<RequestDataMessage<IEnumerable<int>>>(this, "SortColumnIdsCallBack", SortColumnIdsCallBack);
			InitContentCtl();
		}

        private void Table2dParamContentCtl_Loaded(object sender, RoutedEventArgs e)
        {
			// Unregister-then-register keeps a single registration even when Loaded fires
			// repeatedly, as it can when the control is re-added to the visual tree.
			Messenger.Default.Unregister<RequestDataMessage<IEnumerable<int>>>(this, "SortColumnIdsCallBack", SortColumnIdsCallBack);
			Messenger.Default.Register<RequestDataMessage<IEnumerable<int>>>(this, "SortColumnIdsCallBack", SortColumnIdsCallBack);
            Table2dContentEventHelper.UnRegisterRefreshContentEventHandler(RefreshDataGridItemsSource);
			Table2dContentEventHelper.RegisterRefreshContentEventHandler(RefreshDataGridItemsSource);
		}

        /// <summary>
        /// Detaches both handlers so an unloaded control no longer answers sort-id requests or
        /// refresh events.
        /// </summary>
        private void Table2dParamContentCtl_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<RequestDataMessage<IEnumerable<int>>>(this, "SortColumnIdsCallBack", SortColumnIdsCallBack);
            Table2dContentEventHelper.UnRegisterRefreshContentEventHandler(RefreshDataGridItemsSource);
		}

		/// <summary>
		/// Rebuilds both view collections from current data; assigning through the properties
		/// notifies the bindings of the new instances.
		/// </summary>
		private void RefreshDataGridItemsSource(bool isRefresh = true)
		{
			UsableRowViews = GetUsableRowItems().ConvertToRowViews();
			MemberRows = CurrentTableParam.RowParams.ConvertToRowViews();
		}

        /// <summary>
        /// Applies the link with UpdateVirtualArgs before collecting, so the candidate list is
        /// built from linked state. GetComplexParams then fills the list through the ref argument.
        /// </summary>
        private IEnumerable<RowItemParam> GetUsableRowItems()
		{
			var list = new ObservableCollection<RowItemParam>();
			ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new UpdateVirtualArgs(CurrentTableParam));
			TemplateBaseService.GetComplexParams(CurrentTemplate, CurrentTableParam, ref list);
			return list;
		}

		/// <summary>增加/删除行后，row已经包含在datagrid中，只需要刷新datagrid</summary>
		private void DataRefresh()
		{
			OnSelect();
			OnUsableSelect();
			RowDataGrid.Items.Refresh();
			RowUsableDataGrid.Items.Refresh();
		}

		/// <summary>
		/// Enabled only when exactly one member row is selected and it is not the last one. With 5
		/// rows and index 4 selected, it returns false. Any exception disables the command instead
		/// of propagating.
		/// </summary>
		private bool CanDownRow()
		{
			try
			{
				IEnumerable<ParamRowView> rowViews = MemberRows.Where(x => x.IsSelected);
				if (rowViews.Count() != 1)
					return false;
				if (MemberRows.IndexOf(rowViews.FirstOrDefault()) == (MemberRows.Count - 1))
					return false;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Mirror of CanDownRow: exactly one selected row, and it must not be at index 0.
		/// </summary>
		private bool CanUpRow()
		{
			try
			{
				IEnumerable<ParamRowView> rowViews = MemberRows.Where(x => x.IsSelected);
				if (rowViews.Count() != 1)
					return false;
				if (MemberRows.IndexOf(rowViews.FirstOrDefault()) == 0)
					return false;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// Free slots are MaxRow minus the current row count. With MaxRow 10, 7 rows and 5
		/// selected, 3 slots remain. The tip reports 2 rows over and 3 allowed, and the command is
		/// disabled.
		/// </summary>
		private bool CanMoveToRight()
		{
			try
			{
				int canAddRowCount = CurrentTableParam.MaxRow - (CurrentTableParam?.RowParams?.Count ?? 0);
				int selectCount = UsableRowViews.Count(x => x.IsSelected);
				if (selectCount == 0)
				{
					MoveToRightTip = string.Empty;
					return false;
				}
				else if (selectCount > canAddRowCount)
				{
					MoveToRightTip = string.Format(LanguagePackage.FindKey("OverMaxCountTip"), selectCount - canAddRowCount, canAddRowCount);
					return false;
				}
				MoveToRightTip = string.Empty;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Blocks removal that would leave fewer than MinRowCount members. With 4 members,
		/// MinRowCount 3 and 2 selected, 2 &lt; 3 sets the tip and returns false.
		/// </summary>
		private bool CanMoveToLeft()
		{
			try
			{
				int selectCount = MemberRows.Count(x => x.IsSelected);
				if (selectCount == 0)
				{
					MoveToLeftTip = string.Empty;
					return false;
				}
				else if (MemberRows.Count - selectCount < CurrentTableParam.MinRowCount)
				{
					MoveToLeftTip = string.Format("将少于最少成员数：{0}", CurrentTableParam.MinRowCount);
					return false;
				}
				MoveToLeftTip = string.Empty;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Installs a filter on the candidate grid's default view. The toggle state is captured
		/// once, so an unchecked toggle yields a filter that shows every row.
		/// </summary>
		private void OnShowUnUsedOnlyRow()
		{
			if ((UsableRowViews?.Count ?? 0) == 0)
				return;
			var blockData = BlockDataFactory.Instance.FindBlockData(CurrentDbUiGroup.BlockId, CurrentTemplate, false);
			var listView = (ListCollectionView)CollectionViewSource.GetDefaultView(RowUsableDataGrid.ItemsSource);
			var isChecked = UnUsedOnlyButton.IsChecked.GetValueOrDefault();
			if (listView != null && listView.CanFilter == true)
			{
				// A candidate counts as used when some row in any table of the block data matches
				// all of its parameter values. Params {A=1,B=2} against a row with A=1,B=3 break
				// at B; against A=1,B=2 they reach the last index and match. A candidate with no
				// params never matches.
				listView.Filter = (obj) =>
				{
					bool hasUsed = false;
					if (isChecked)
					{
						ParamRowView rowview = obj as ParamRowView;
						var paramList = rowview.Row.GetParamList();
						foreach (var otherRow in blockData.Table2D.TableParams.SelectMany(data => data.RowParams))
						{
							for (int j = 0; j < paramList.Count; j++)
							{
								var paramModel = paramList[j];
								int modelId = paramModel.Id;
								if (otherRow.GetParamByParamId(modelId).Value != paramModel.Value)
									break;
								else if (j == paramList.Count - 1)
								{
									hasUsed = true;
									// Hidden rows are deselected so a later move cannot carry rows
									// the user can no longer see.
									rowview.IsSelected = false;
								}
							}
							if (hasUsed)
								break;
						}
					}
					return !hasUsed;
				};
				// Recomputes the select-all flag against the rows the new filter leaves visible.
				OnUsableSelect();
			}
		}

		/// <summary>
		/// Sets IsEnabled with SetCurrentValue so the CanAdd binding survives; UpdateTarget later
		/// restores the bound value. The views and RowParams are changed synchronously, and only
		/// the link runs in the background.
		/// </summary>
		private async void OnMoveToRight()
		{
			AddButton.SetCurrentValue(IsEnabledProperty, false);
			var moveRows = new List<RowItemParam>();
			var rowViews = UsableRowViews.Where(x => x.IsSelected).ToList();
			// Captured before appending, so it is the index of the first moved row in the member
			// grid.
			var memberCount = MemberRows.Count;
			rowViews.ForEach(x =>
			{
				x.IsSelected = false;
				UsableRowViews.Remove(x);
				x.ParentRowViews = MemberRows;
				MemberRows.Add(x);
				CurrentTableParam.RowParams.Add(x.Row);
				moveRows.Add(x.Row);
			});

			DataRefresh();
			RowDataGrid.ScrollIntoView(rowViews.FirstOrDefault());
			RowDataGrid.SelectedIndex = memberCount;
			if (RowUsableDataGrid.Items.Count > 0)
			{
				if (RowUsableDataGrid.SelectedIndex == -1)
					RowUsableDataGrid.ScrollIntoView(RowUsableDataGrid.Items[0]);
				else
					RowUsableDataGrid.ScrollIntoView(RowUsableDataGrid.Items[RowUsableDataGrid.SelectedIndex]);
			}
			// The waiting message is shown around the background link only, after the grids have
			// already been updated.
			SendWaittingMsg(true);
			AddButton.GetBindingExpression(IsEnabledProperty)?.UpdateTarget();
			await Task.Factory.StartNew(() => { ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new BatchAddRowArgs(moveRows.Count, CurrentTableParam, moveRows)); });
			SendWaittingMsg(false);
		}

		/// <summary>
		/// This method removes nothing from CurrentTableParam.RowParams directly; it passes indices
		/// and rows to BatchDeleteRowArgs. The link runs before the view collections change, so the
		/// recorded indices match the member list it was given.
		/// </summary>
		private async void OnMoveToLeft()
		{
			RemoveButton.SetCurrentValue(IsEnabledProperty, false);
			var moveRows = new List<RowItemParam>();
			var indexs = new List<int>();
			var rowViews = MemberRows.Where(x => x.IsSelected).ToList();
			// Reversing makes the indices descending. Selected rows at 1 and 3 give indexs [3,1],
			// and the rows are processed in that order.
			rowViews.Reverse();
			rowViews.ForEach(x =>
			{
				indexs.Add(MemberRows.IndexOf(x));
				moveRows.Add(x.Row);
			});
			await Task.Factory.StartNew(() => { ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new BatchDeleteRowArgs(indexs, moveRows, CurrentTableParam)); });

			for (var i = 0; i < rowViews.Count; i++)
			{
				var rowView = rowViews[i];
				rowView.IsSelected = false;
				MemberRows.Remove(rowView);
				rowView.ParentRowViews = UsableRowViews;
				// Inserting the reversed rows one by one at position 0 restores their original
				// order at the top. Row 3 goes in first, then row 1 lands above it.
				UsableRowViews.Insert(0, rowView);
			}
			DataRefresh();
			// The last of the reversed list is the first row in original order, which now sits at
			// index 0.
			RowUsableDataGrid.ScrollIntoView(rowViews.LastOrDefault());
			RowUsableDataGrid.SelectedIndex = 0;
			if (RowDataGrid.Items.Count > 0)
			{
				if (RowDataGrid.SelectedIndex == -1)
					RowDataGrid.ScrollIntoView(RowDataGrid.Items[0]);
				else
					RowDataGrid.ScrollIntoView(RowDataGrid.Items[RowDataGrid.SelectedIndex]);
			}
			RemoveButton.GetBindingExpression(IsEnabledProperty)?.UpdateTarget();
		}

		/// <summary>
		/// Moves the first selected view and the RowParams entry at the same index. This relies on
		/// MemberRows and RowParams staying aligned index for index. Errors in the background link
		/// are logged; any other exception is swallowed.
		/// </summary>
		private async void OnDownRow()
		{
			try
			{
				var rowView = MemberRows.FirstOrDefault(x => x.IsSelected);
				if (rowView == null)
					return;
				var index = MemberRows.IndexOf(rowView);
				var selectIndex = RowDataGrid.SelectedIndex;
				MemberRows.Move(index, index + 1);
				DataGridHelper.RefreshSingleRowIndex(RowDataGrid, index);
				RowDataGrid.ScrollIntoView(rowView);
				var item = CurrentTableParam.RowParams[index];
				CurrentTableParam.RowParams.Move(index, index + 1);
				SendWaittingMsg(true);
				await Task.Factory.StartNew(() =>
				{
					try
					{
						ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new TableMoveDownArgs(CurrentTableParam, item));
					}
					catch (Exception ex)
					{
						Logger.Error("TableParamCtl.BtnUpRow_OnClick", ex);
					}
				});
				SendWaittingMsg(false);
			}
			catch (Exception)
			{ }
		}
		/// <summary>
		/// Same as OnDownRow but one position up. CanUpRow keeps index 0 from reaching Move with
		/// -1.
		/// </summary>
		private async void OnUpRow()
		{
			try
			{
				var rowView = MemberRows.FirstOrDefault(x => x.IsSelected);
				if (rowView == null)
					return;
				var index = MemberRows.IndexOf(rowView);
				var selectIndex = RowDataGrid.SelectedIndex;
				MemberRows.Move(index, index - 1);
				DataGridHelper.RefreshSingleRowIndex(RowDataGrid, index);
				RowDataGrid.ScrollIntoView(rowView);
				var item = CurrentTableParam.RowParams[index];
				CurrentTableParam.RowParams.Move(index, index - 1);
				SendWaittingMsg(true);
				await Task.Factory.StartNew(() =>
				{
					try
					{
						ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new TableMoveUpArgs(CurrentTableParam, item));
					}
					catch (Exception ex)
					{
						Logger.Error("TableParamCtl.BtnUpRow_OnClick", ex);
					}
				});
				SendWaittingMsg(false);
			}
			catch (Exception)
			{ }
		}

		/// <summary>
		/// True only when candidates exist, the filtered view is not empty and no visible row is
		/// unselected; rows hidden by the filter are ignored.
		/// </summary>
		private void OnUsableSelect()
		{
			var cvs = (ListCollectionView)CollectionViewSource.GetDefaultView(RowUsableDataGrid.ItemsSource);
			
			IsUsableSelectedAll = UsableRowViews.Count != 0 && cvs.Count != 0 && UsableRowViews.Count(x => !x.IsSelected && cvs.Contains(x)) == 0;
		}

		/// <summary>
		/// Checking selects visible unselected rows until the selected count reaches the free
		/// slots, then shows a dialog and stops. Rows selected up to that point stay selected. With
		/// 3 slots, 1 already selected and 5 visible candidates, two more are selected before the
		/// dialog. Unchecking clears every visible row.
		/// </summary>
		private void OnUsableSelectAll()
		{
			int canAddRowCount = CurrentTableParam.MaxRow - (CurrentTableParam?.RowParams?.Count ?? 0);
			int selectCount = UsableRowViews.Count(x => x.IsSelected);
			var cvs = CollectionViewSource.GetDefaultView(RowUsableDataGrid.ItemsSource);
			foreach (var x in UsableRowViews)
			{
				if (!cvs.Contains(x))
					continue;
				if (IsUsableSelectedAll)
				{
					if (x.IsSelected)
						continue;
					else if(selectCount >= canAddRowCount)
					{
						AutoCloseWindow.ShowDialog(string.Format(LanguagePackage.FindKey("CanAddRowCount"), canAddRowCount), 100, 300);
						OnUsableSelect();
						return;
					}
					selectCount++;
				}
				x.IsSelected = IsUsableSelectedAll;
			}
		}

		/// <summary>
		/// Member selection has no filter, so every row must be selected for the flag to be set.
		/// </summary>
		private void OnSelect()
		{
			IsSelectedAll = MemberRows.Count != 0 && MemberRows.Count(x => !x.IsSelected) == 0;
		}

		/// <summary>
		/// Applies the flag to all member rows with no count limit, unlike OnUsableSelectAll.
		/// </summary>
		private void OnSelectAll()
		{
			foreach (var x in MemberRows)
				x.IsSelected = IsSelectedAll;
		}

		private void InitContentCtl()
		{
			// Attached editors are created before the grid bindings.
			RefreshAttach();
			InitContentCtlBinding();
		}

		private void RefreshAttach()
		{
			// Keeps only attached parameters whose ids appear among the group's child ids, in the
			// group's order; ids with no matching parameter are skipped.
			var attachParams = ParamFilter.GetUsableParamList(CurrentTableParam.AttachedData, true);
			var attachParamIds = CurrentDbUiGroup.GetChildIds(DBService.DBData.GroupType.GroupID);

			var allP = new List<ParamBase>();
			foreach (var attachParamId in attachParamIds)
			{
				var param = attachParams.FirstOrDefault(p => p.Id == attachParamId);
				if (param != null)
					allP.Add(param);
			}
			DataUnitControlFactory._Instance.CreateAttachParamElements(allP, Part1_AttachTableGrid, Part2_AttachTableGrid);
			// With no attached parameters the splitter is collapsed.
			Splitter.Visibility = allP.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
			var count = Part1_AttachTableGrid.RowDefinitions.Count;
			// Each attached row is sized at 44. Up to three rows use their full height as the
			// minimum; more rows start at 132, three rows' worth, and can grow to all rows. With 5
			// rows, MaxHeight is 220 and MinHeight and Height are both 132.
			AttachRow.MaxHeight = count * 44;
			if (count <= 3)
				AttachRow.MinHeight = count * 44;
			else
			{
				AttachRow.MinHeight = 132;
				AttachRow.Height = new GridLength(132);
			}
		}

		private void InitContentCtlBinding()
		{
			// Add and Remove enabled state track CanAdd and CanDelete on the table parameter,
			// which is why the move handlers override it with SetCurrentValue and then re-read it
			// through UpdateTarget.
			AddButton.SetBinding(IsEnabledProperty, new Binding("CanAdd")
			{
				Source = CurrentTableParam,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			});
			RemoveButton.SetBinding(IsEnabledProperty, new Binding("CanDelete")
			{
				Source = CurrentTableParam,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
			});
			UsableRowViews = RowUsableDataGrid.SetItemsSourceBinding(GetUsableRowItems());
			RowUsableDataGrid.Tag = CurrentTableParam;
			DataGridHelper.TryGenerateParamColumns(RowUsableDataGrid);
			// Property and command names are passed as strings and must match the members above,
			// since they are resolved against this DataContext.
			DataGridHelper.GenerateIndexColumn(RowUsableDataGrid, "IsUsableSelectedAll", "UsableSelectAllCommand", "UsableSelectCommand");
			MemberRows = RowDataGrid.SetItemsSourceBinding(CurrentTableParam.RowParams);
			RowDataGrid.Tag = CurrentTableParam;
			DataGridHelper.TryGenerateParamColumns(RowDataGrid);
			DataGridHelper.GenerateIndexColumn(RowDataGrid, "IsSelectedAll", "SelectAllCommand", "SelectCommand");
		}

		/// <summary>
		/// 查询显示的参数ids
		/// </summary>
		/// <param name="message"></param>
		public void SortColumnIdsCallBack(RequestDataMessage<IEnumerable<int>> message)
		{
			// Answers requests on the SortColumnIdsCallBack token with the ids computed in the
			// constructor.
			message.Callback(CurrentUiUsableIds);
		}

		private void SendWaittingMsg(bool isLoding)
		{
			// No waiting message is sent when there is no table parameter or the table belongs to
			// the calibration data block; otherwise it goes to the warning panel token.
			if (CurrentTableParam != null && CurrentTableParam.BlockID != (int)DBService.DBData.BlockInitType.CalibrationData)
			{
				Messenger.Default.Send<WaitingMessage>(new WaitingMessage(isLoding, LanguagePackage.FindKey("DealData")), MessageToken.WarningPanel);
			}
		}
	}
}
