/*
 * Shows one table parameter of a template as an editable DataGrid and edits its rows. The
 * constructor finds the table for the UI group's block, binds its RowParams to the grid through
 * DataRowViews and sets up relay commands for add, batch add, copy, delete and the two moves. Add
 * and move handlers change DataRowViews (what the grid shows) and CurrentTableParam.RowParams (the
 * model) together. They then run the complex-link service on a background task and send a
 * page-node message on the dispatcher. CollectionView hides rows whose Visiable is false, so its
 * indexes can differ from DataRowViews indexes. Messenger subscriptions are made on Loaded and
 * dropped on Unloaded, and a waiting message brackets the longer operations.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using CommonBase.BaseDefine;
using DBService.DBData;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Archives;
using WELRITO.CommonControls;
using WELRITO.ComplexRule;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using DBService.DBData;
using WELRITO.Framework;
using WELRITO.Link.Services;
using WELRITO.MessageManager;
using WELRITO.ParamControls.Helpers;
using WELRITO.Special;
using WELRITO.TableAddHandle;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace WELRITO.ParamControls
{
	/// <summary>
	/// Interaction logic for EditTableParamCtl.xaml
	/// </summary>
	public partial class EditTableParamCtl : UserControl, INotifyPropertyChanged, IGetSortColumnIds
	{
		#region 属性

		/// <summary>
		/// Backing store for DataRowViews; the setter raises change notification so the grid
		/// binding picks up a new collection.
		/// </summary>
		private ObservableCollection<ParamRowView> _dataRowViews;
		/// <summary>
		/// Select-all state; written by OnSelected and read by OnSelectedAll.
		/// </summary>
		private bool _isSelectedAll;

		/// <summary>
		/// Parameter ids usable in this UI group. They are computed once in the constructor and
		/// returned to every SortColumnIdsCallBack request.
		/// </summary>
		public List<int> CurrentUiUsableIds { get; private set; }

		/// <summary>
		/// 当前的模板
		/// </summary>
		public TemplateBase CurrentTemplate { get; private set; }

		/// <summary>
		/// 当前的table参数
		/// </summary>
		public TableParam CurrentTableParam { get; private set; }

		/// <summary>
		/// 当前行参数
		/// </summary>
		public ParamRowView CurrentDataRowView { get; private set; }

		/// <summary>
		/// 当前界面分组
		/// </summary>
		public DbUiGroup CurrentUiGroup { get; private set; }

		/// <summary>
		/// 参数文档
		/// </summary>
		public ParameterDocumentViewModel DocumentViewModel { get; private set; }

		/// <summary>
		/// 控制数据源
		/// </summary>
		public ListCollectionView CollectionView { get; private set; }

		/// <summary>
		/// 全选
		/// </summary>
		public RelayCommand SelectAllCommand { get; private set; }

		/// <summary>
		/// 选择
		/// </summary>
		public RelayCommand SelectCommand { get; private set; }

		/// <summary>
		/// 增加
		/// </summary>
		public RelayCommand AddCommand { get; private set; }

		/// <summary>
		/// 批量增加
		/// </summary>
		public RelayCommand BatchAddCommand { get; private set; }

		/// <summary>
		/// 上移
		/// </summary>
		public RelayCommand UpRowCommand { get; private set; }

		/// <summary>
		/// 下移
		/// </summary>
		public RelayCommand DownRowCommand { get; private set; }

		/// <summary>
		/// 删除
		/// </summary>
		public RelayCommand DeleteRowCommand { get; private set; }

		/// <summary>
		/// 复制行
		/// </summary>
		public RelayCommand CopyRowCommand { get; private set; }

		/// <summary>
		/// 数据
		/// </summary>
		public ObservableCollection<ParamRowView> DataRowViews
		{
			get { return _dataRowViews; }
			set
			{
				_dataRowViews = value;
				OnPropertyChanged("DataRowViews");
			}
		}

		/// <summary>
		/// 是否全选
		/// </summary>
		public bool IsSelectedAll
		{
			get { return _isSelectedAll; }
			set
			{
				_isSelectedAll = value;
				OnPropertyChanged("IsSelectedAll");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged only when a listener is attached.
		/// </summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region 构造

		/// <summary>
		/// 构造
		/// </summary>
		/// <param name="template">当前模块</param>
		/// <param name="group">当前界面分组</param>
		public EditTableParamCtl(TemplateBase template, DbUiGroup group)
		{
			InitializeComponent();
			DataContext = this;
			Loaded += EditTableParamCtl_Loaded;
			Unloaded += EditTableParamCtl_Unloaded;

			// The table of the group's block becomes CurrentTableParam, which the rest of the
			// control reads. It and CurrentUiGroup must be set before InitTableParam runs below.
			var blockData = BlockDataFactory.Instance.FindBlockData(group.BlockId, template, false);
			CurrentUiGroup = group;
			CurrentTemplate = template;
			CurrentTableParam = blockData.Table;
			CurrentUiUsableIds = CurrentTableParam.GetUiUsableIds(CurrentUiGroup);

			SelectAllCommand = new RelayCommand(OnSelectedAll);
			SelectCommand = new RelayCommand(OnSelected);
			AddCommand = new RelayCommand(OnAdd);
			BatchAddCommand = new RelayCommand(OnBatchAdd);
			// Up, down, delete and copy carry predicates that disable them unless the current
			// selection allows the action. Add and batch add have none and do their checks inside
			// their handlers.
			UpRowCommand = new RelayCommand(OnUpRow, CanExcuteUpRow);
			DownRowCommand = new RelayCommand(OnDownRow, CanExcuteDownRow);
			DeleteRowCommand = new RelayCommand(OnDeleteRow, CanDeleteRow);
			CopyRowCommand = new RelayCommand(OnCopyRow, CanCopyRow);
			// Registered here so the sort-column request is answered even before the control is
			// loaded.
			Messenger.Default.Register<RequestDataMessage<IEnumerable<int>>>(this, "SortColumnIdsCallBack", SortColumnIdsCallBack);
			InitTableParam();
		}



		private void EditTableParamCtl_Loaded(object sender, RoutedEventArgs e)
		{
			// The control expects an enclosing UIPageTemplateEditorCtl1. Its document panel's view
			// model later shows parameter docs, and its element box fixes this control's height.
			UIPageTemplateEditorCtl1 UIPageTemplateEditorCtl1 =
		ViewHelper.GetParentObject<UIPageTemplateEditorCtl1>(this, null);
			DocumentViewModel = UIPageTemplateEditorCtl1.parameterDocView.DataContext as ParameterDocumentViewModel;

			if (Height != UIPageTemplateEditorCtl1.elementBox.ActualHeight)
			{
				Height = UIPageTemplateEditorCtl1.elementBox.ActualHeight;
			}
			dataGrid.GotFocus += DataGrid_GotFocus;
			// Unregistering first keeps the constructor's registration from being doubled on the
			// first load, while still restoring it after an Unloaded.
			Messenger.Default.Unregister<RequestDataMessage<IEnumerable<int>>>(this, "SortColumnIdsCallBack", SortColumnIdsCallBack);
			Messenger.Default.Register<RequestDataMessage<IEnumerable<int>>>(this, "SortColumnIdsCallBack", SortColumnIdsCallBack);
			Messenger.Default.Register<RequestDataMessage<string>>(this, "CalculateParamRepeatCallBack", CalculateParamRepeatCallBack);
			Messenger.Default.Register<ParamBase>(this, "SetOneDimenParamDoc", SetOneDimenParamDoc);
			// RegisterComplexLink clears the service's handlers first, so the control loaded most
			// recently is the one that receives applied link changes.
			RegisterComplexLink();
			// Only rows whose Row.Visiable is true pass the filter, so CollectionView counts
			// visible rows only. Example: with rows A (hidden), B, C, row B is index 0 in
			// CollectionView but index 1 in DataRowViews.
			CollectionView = CollectionViewSource.GetDefaultView(dataGrid.ItemsSource) as ListCollectionView;
			if (CollectionView != null && CollectionView.CanFilter)
			{
				CollectionView.Filter = obj =>
				{
					var view = obj as ParamRowView;
					return view.Row.Visiable;
				};
			}
		}

		/// <summary>
		/// Removes the focus handler and the three messenger subscriptions. The link handler stays
		/// until another RegisterComplexLink clears it.
		/// </summary>
		private void EditTableParamCtl_Unloaded(object sender, RoutedEventArgs e)
		{
			dataGrid.GotFocus -= DataGrid_GotFocus;
			Messenger.Default.Unregister<ParamBase>(this, "SetOneDimenParamDoc", SetOneDimenParamDoc);
			Messenger.Default.Unregister<RequestDataMessage<IEnumerable<int>>>(this, "SortColumnIdsCallBack", SortColumnIdsCallBack);
			Messenger.Default.Unregister<RequestDataMessage<string>>(this, "CalculateParamRepeatCallBack", CalculateParamRepeatCallBack);
		}

		/// <summary>
		/// When a grid cell gains focus, its row becomes CurrentDataRowView, any pending edit is
		/// committed and a new edit begins, so one click starts editing. If BeginEdit refuses, the
		/// previous current row is restored. A TextBox in the cell then gets focus with its text
		/// selected, so typing replaces the old value.
		/// </summary>
		private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
		{
			// An exact type match, so focus landing on an element inside a cell, or on a subclass
			// of DataGridCell, is ignored here.
			if (e.OriginalSource.GetType() == typeof(System.Windows.Controls.DataGridCell))
			{
				var oldValue = CurrentDataRowView;
				var cell = e.OriginalSource as DataGridCell;
				var grid = (DataGrid)sender;
				CurrentDataRowView = (cell.DataContext as ParamRowView);
				grid.CommitEdit();
				if (!grid.BeginEdit(e))
				{
					CurrentDataRowView = oldValue;
				}
				var textBox = cell.GetChildObject<TextBox>(null);
				if (textBox != null)
				{
					textBox.Focus();
					textBox.SelectAll();
				}
			}
		}

		#endregion

		#region 权限判定
		/// <summary>
		/// 当前数据是否被选中
		/// </summary>
		/// <returns></returns>
		private bool CanCopyRow()
		{
			// True when at least one row is selected, hidden rows included; any exception turns
			// into false, which just disables the command.
			try
			{
				return DataRowViews.Count(x => x.IsSelected) > 0;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// 是否可以删除
		/// </summary>
		/// <returns></returns>
		private bool CanDeleteRow()
		{
			try
			{
				// Like CanCopyRow, but at least one selected row must also allow removal.
				return DataRowViews.Count(x => x.IsSelected && x.Row.CanRemove) > 0;
			}
			catch (Exception)
			{
				return false;
			}

		}

		/// <summary>
		/// Moving up needs exactly one selected movable row. Its visible index must be above 0 and
		/// past FixedIndex when one is set (-1 means none), and its grid row must show no
		/// validation error. Example: with FixedIndex 2, a row at index 2 cannot move up and a row
		/// at index 3 can.
		/// </summary>
		private bool CanExcuteUpRow()
		{
			try
			{
				var rows = DataRowViews.Where(x => x.IsSelected && x.Row.Canmove).ToList();
				if (rows.Count != 1)
				{
					return false;
				}
				var idx = CollectionView.IndexOf(rows.FirstOrDefault());
				if (idx == 0)
				{
					return false;
				}
				if (CurrentTableParam.FixedIndex != -1 && idx <= CurrentTableParam.FixedIndex)
				{
					return false;
				}
				// ContainerFromIndex gives null for rows without a generated container; the error
				// check is then skipped.
				var row = dataGrid.ItemContainerGenerator.ContainerFromIndex(idx) as DataGridRow;
				if (row != null && Validation.GetHasError(row))
				{
					return false;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Mirror of CanExcuteUpRow: the row must not be the last visible one and not before
		/// FixedIndex. Example: with FixedIndex 2, rows 0 and 1 cannot move down, row 2 can.
		/// </summary>
		private bool CanExcuteDownRow()
		{
			try
			{
				var rows = DataRowViews.Where(x => x.IsSelected && x.Row.Canmove).ToList();
				if (rows.Count != 1)
				{
					return false;
				}
				var idx = CollectionView.IndexOf(rows.FirstOrDefault());
				if (idx == CollectionView.Count - 1)
				{
					return false;
				}
				if (CurrentTableParam.FixedIndex != -1 && idx < CurrentTableParam.FixedIndex)
				{
					return false;
				}
				var row = dataGrid.ItemContainerGenerator.ContainerFromIndex(idx) as DataGridRow;
				if (row != null && Validation.GetHasError(row))
				{
					return false;
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		#endregion

		private async void OnAdd()
		{
			try
			{
				btnAdd.IsEnabled = false;
				// With no remaining capacity, PreprocessOverCount decides. It returns false except
				// for one model and block case, so any other full table refuses the add with
				// OverMaxLength. With capacity left, no check is made.
				if (CurrentTableParam.CanAddRowsCount == 0)
				{
					bool canAddRow;
					PreprocessOverCount(out canAddRow, 1);
					if (!canAddRow)
					{
						AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("OverMaxLength"), 100, 300);
						btnAdd.IsEnabled = true;
						return;
					}
				}
				// The finally block hides the waiting message on every exit.
				SendWaittingMsg(true);
				// The template is prepared before it is cloned, so the new row inherits the
				// prepared values.
				await PreprocessBeforeAdd();
				// The new row is a deep clone of the table's DataTemplate. It is adjusted,
				// appended to the grid's views and to RowParams, and the link service then runs on
				// a worker thread with AddRowArgs.
				var newRowItem = CurrentTableParam.DataTemplate.DeepClone(false);
				ParamValueAdjustHelper.Adjust(CurrentTemplate, new List<RowItemParam> { newRowItem }, false);
				var newRow = DataGridHelper.AddRowItem(DataRowViews, newRowItem);
				CurrentTableParam.RowParams.Add(newRowItem);
				await Task.Factory.StartNew(() => ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new AddRowArgs(newRowItem, CurrentTableParam)));
				// The last row is the new one: it is selected and scrolled into view, select-all
				// is recomputed and the node tree is told of the added row with the new row count.
				Dispatcher.Invoke(new Action(() =>
				{
					dataGrid.SelectedIndex = DataRowViews.Count - 1;
					dataGrid.ScrollIntoView(newRow);
					OnSelected();
					btnAdd.IsEnabled = true;
					UIPageNodeEntityFactory.SendAddNodeMsg(CurrentTableParam, newRowItem, CurrentUiGroup, CurrentTableParam.Count);
				}));
			}
			catch (Exception ex)
			{
				// Failures are logged and the button re-enabled, so the user can try again.
				Logger.Error(string.Format("EditTableParamCtl Fun: OnAdd Error:{0}", ex));
				btnAdd.IsEnabled = true;
			}
			finally
			{
				SendWaittingMsg(false);
			}
		}

		private async void OnBatchAdd()
		{
			try
			{
				btnBatchAdd.IsEnabled = false;
				// Same capacity rule as OnAdd, checked for a single row even though the count is
				// only chosen later in the dialog.
				if (CurrentTableParam.CanAddRowsCount == 0)
				{
					bool canAddRow;
					PreprocessOverCount(out canAddRow, 1);
					if (!canAddRow)
					{
						AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("OverMaxLength"), 100, 300);
						btnBatchAdd.IsEnabled = true;
						return;
					}
				}
				int addCount = 0;
				// The template is adjusted before the dialog so the dialog starts from adjusted
				// values.
				ParamValueAdjustHelper.Adjust(CurrentTemplate, new List<RowItemParam> { CurrentTableParam.DataTemplate }, false);
				do
				{
					// ShowCustomAddView returns the chosen row count, or 0 when the dialog is
					// cancelled or its view model is missing.
					addCount = await ShowCustomAddView();
					if (addCount != 0)
					{
						string repeateKeys = string.Empty;
						bool isSingleRepeatValued = false;
						//检查当前批量新增的行数据是不是重复的
						var repeatIds = TableRowAddHandleServer.Instance.GetRepeatRowDataIds(CurrentTableParam, CurrentTableParam.DataTemplate, ref repeateKeys, ref isSingleRepeatValued);
						// A duplicate message shows when the server returned text or repeated ids.
						// Text from the server is used as is. Otherwise it is built from each
						// repeated parameter's alias, English or Chinese by language, plus a
						// localized suffix. Example in en-US with aliases Name and Id: " Name Id "
						// followed by the suffix.
						if (!string.IsNullOrEmpty(repeateKeys) || (repeatIds != null && repeatIds.Any()))
						{
							if (string.IsNullOrEmpty(repeateKeys))
							{
								var allkeys = string.Empty;
								foreach (var item in repeatIds)
								{
									var pb = CurrentTableParam.DataTemplate.GetParamByParamId(item);
									if (pb != null)
									{
										var currKeyName = LanguagePackage.CurrentLanguageType == "en-US" ? pb.AliasEn : pb.AliasCn;
										allkeys += " " + currKeyName;
									}
								}
								var dot = LanguagePackage.CurrentLanguageType == "en-US" ? " " : "";
								repeateKeys = allkeys + dot + LanguagePackage.FindKey("DataDuplicateAndReenterValue");
							}
							CMessageBox.Show(repeateKeys, CMessageBoxButton.OK, false);
						}
						// Only repeated ids reopen the dialog; a message with no ids is shown and
						// the add goes on.
						if (repeatIds != null && repeatIds.Any())
						{
							continue;
						}
					}
					break;
				} while (true);

				if (addCount == 0)
				{
					btnBatchAdd.IsEnabled = true;
					return;
				}
				SendWaittingMsg(true);
				// The first new row will sit at this index; it is used to select and scroll to it
				// afterwards.
				int originalCount = DataRowViews.Count;
                var rows = new List<RowItemParam>();
                await TaskEx.Run(() =>
				{
					// The server may return null or fewer rows than asked; clones of DataTemplate
					// fill the gap. Example: addCount 5 and 3 returned rows give 2 clones.
					rows = TableRowAddHandleServer.Instance.GetNewTableRowData(CurrentTemplate, CurrentTableParam.BlockID, addCount);
					if (rows == null)
					{
						rows = new List<RowItemParam>();
					}
					while (rows.Count < addCount)
					{
						rows.Add(CurrentTableParam.DataTemplate.DeepClone(false));
					}
					// Each row is added to RowParams on the worker thread and to the grid through
					// a blocking Dispatcher.Invoke, so both lists receive the rows in the same
					// order. The whole batch is adjusted afterwards.
					rows.ForEach(x =>
					{
						CurrentTableParam.RowParams.Add(x);
						Dispatcher.Invoke(new Action(() =>
						{
							DataGridHelper.AddRowItem(DataRowViews, x);

						}));
					});
					ParamValueAdjustHelper.Adjust(CurrentTemplate, rows, true);
				});
				
				await TaskEx.Run(() =>
				{
					try
					{
						// A link failure is logged and does not stop the selection step below.
						ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new BatchAddRowArgs(addCount, CurrentTableParam, new List<RowItemParam>(rows)));
					}
					catch (Exception e)
					{
						Logger.Error("CustomAdd error : ", e);
					}
				});
				Dispatcher.Invoke(new Action(() =>
				{
					dataGrid.SelectedIndex = originalCount;
					dataGrid.ScrollIntoView(DataRowViews[originalCount]);
					OnSelected();
					btnBatchAdd.IsEnabled = true;
					UIPageNodeEntityFactory.SendAddNodesMsg(rows, CurrentTableParam, CurrentUiGroup, CurrentTableParam.Count);
				}));
            }
			catch (Exception ex)
			{
				Logger.Error(string.Format("EditTableParamCtl Fun: OnBatchAdd Error:{0}", ex));
				btnBatchAdd.IsEnabled = true;
			}
			finally
			{
				SendWaittingMsg(false);
				// On every exit, including a cancelled dialog, the link handlers are cleared and
				// this control's handler is registered again.
				RegisterComplexLink();
			}
		}

		/// <summary>
		/// 删除选中的行
		/// </summary>
		private async void OnDeleteRow()
		{
			try
			{
				btnDelete.IsEnabled = false;
				// Only visible, removable, selected rows are deleted.
				var selectViews = DataRowViews.Where(x => x.IsSelected && x.Row.CanRemove && x.Row.Visiable).ToList();
				if (selectViews == null || selectViews.Count == 0)
				{
					btnDelete.IsEnabled = true;
					return;
				}
				// Indexes are DataRowViews positions sorted ascending and then reversed, so
				// removing by index from the end leaves the remaining indexes valid. Example:
				// deleting [1, 3] removes 3 then 1; in ascending order, row 3 would have shifted
				// to 2.
				List<int> delIndexs = GetIndexs(selectViews);

				//inverse index sequence
				delIndexs.Reverse();
				// The special delete check runs before the confirmation, but its result is only
				// acted on after the confirmation and minimum-count checks.
				var specRes = SepcialService.DeleteManage.Delete(CurrentTemplate, CurrentTableParam, delIndexs);

				//message
				if (CMessageBox.Show(LanguagePackage.FindKey("SureDelSelectRow"), LanguagePackage.FindKey("Warning"),
					 CMessageBoxButton.OKCancel, CMessageBoxImage.Warning, false) != CMessageBoxResult.OK)
				{
					btnDelete.IsEnabled = true;
					return;
				}

				// Refuses when the removable visible rows are already at the minimum or would fall
				// below it. Example: minimum 2, 4 such rows, 3 selected gives 4 - 3 = 1 < 2, so
				// nothing is deleted.
				var rowCount = CurrentTableParam.RowParams.Count(x => x.CanRemove && x.Visiable);
				if (rowCount <= CurrentTableParam.GetMinRowCount()
					|| rowCount - selectViews.Count(x => x.Row.CanRemove && x.Row.Visiable) <
					 CurrentTableParam.GetMinRowCount())
				{
					AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("LeastKeep") + " " + CurrentTableParam.GetMinRowCount() + " " + LanguagePackage.FindKey("DataCount"), 100, 300);
					btnDelete.IsEnabled = true;
					return;
				}

				if (!specRes.IsSucesses)
				{
					AutoCloseWindow.ShowDialog(specRes.Msg, 100, 300);
					btnDelete.IsEnabled = true;
					return;
				}

				var delRows = new List<RowItemParam>();
				bool hasError = false;
				// Indexes are handled in descending order. Once any row reports a validation
				// error, later rows skip the check; the flag then chooses between a full Items
				// refresh and a row-number refresh.
				delIndexs.ForEach(x =>
				{
					if (!hasError)
					{
						object item = null;
						if (x < dataGrid.Items.Count)
						{
							item = dataGrid.Items[x];
						}
						// Under virtualization, rows scrolled out of view have no container. Such
						// a row is scrolled in and laid out before reading its validation state;
						// if it still has none, a 50 ms timer polls for it for up to 15 s.
						var row = dataGrid.ItemContainerGenerator.ContainerFromIndex(x) as DataGridRow;
						if (item != null)
						{
							if (row == null)
							{
								dataGrid.ScrollIntoView(dataGrid.Items[x]);
								dataGrid.UpdateLayout();
								row = dataGrid.ItemContainerGenerator.ContainerFromIndex(x) as DataGridRow;
								if (row != null)
								{
									hasError = Validation.GetHasError(row);
								}
								var timer = new DispatcherTimer();
								timer.Interval = TimeSpan.FromMilliseconds(50);
								var allSpanTime = 0;
								timer.Tick += (sender, e) =>
								{
									row = dataGrid.ItemContainerGenerator.ContainerFromIndex(x) as DataGridRow;
									allSpanTime += 50;
									if (allSpanTime > 15000)
									{
										timer.Stop();
										hasError = true;
									}
									if (row != null)
									{
										timer.Stop();
										hasError = Validation.GetHasError(row);
									}
								};
								if (row == null)
								{
									timer.Start();
								}
							}
							else
							{
								hasError = Validation.GetHasError(row);
							}
						}
					}
					// The view is removed at x, and the model row at the same index is collected
					// for the link arguments.
					DataRowViews.RemoveAt(x);
					delRows.Add(CurrentTableParam.GetRow(x));
				});
				SendWaittingMsg(true);
				OnSelected();
				if (hasError)
				{
					dataGrid.Items.Refresh();
				}
				else
				{
					DataGridHelper.RefreshRowIndex(dataGrid);
				}

				// The link service gets the descending indexes and the removed rows; the node tree
				// is then told which indexes went.
				await Task.Factory.StartNew(() => { ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new BatchDeleteRowArgs(delIndexs, delRows, CurrentTableParam)); });
				Dispatcher.Invoke(new Action(() =>
				{
					btnDelete.IsEnabled = true;
					UIPageNodeEntityFactory.SendDeleteNodesMsg(delIndexs, CurrentUiGroup);
				}));
			}
			catch (Exception ex)
			{
				Logger.Error(string.Format("EditTableParamCtl Fun: OnDeleteRow Error:{0}", ex));
				btnDelete.IsEnabled = true;
			}
			finally
			{
				SendWaittingMsg(false);
			}
		}

		/// <summary>
		/// 复制行
		/// </summary>
		private async void OnCopyRow()
		{
			try
			{
				btnCopy.IsEnabled = false;
				// Selected rows are copied whether or not they are visible.
				var selectRows = DataRowViews.Where(x => x.IsSelected).ToList();
				if (selectRows == null || selectRows.Count == 0)
				{
					btnCopy.IsEnabled = true;
					return;
				}
				// The capacity check runs only when more rows are selected than can still be
				// added.
				if (selectRows.Count > CurrentTableParam.CanAddRowsCount)
				{
					bool canAddRow;
					PreprocessOverCount(out canAddRow, selectRows.Count);
					if (!canAddRow)
					{
						AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("OverMaxLength"), 100, 300);
						btnCopy.IsEnabled = true;
						return;
					}
				}
				SendWaittingMsg(true);
				int originalCount = DataRowViews.Count;
				var sourceRows = new List<RowItemParam>();
				var newRows = new List<RowItemParam>();
				// GetIndexs sorts ascending, so copies are appended in their original order.
				GetIndexs(selectRows).ForEach(x =>
				{
					sourceRows.Add(CurrentTableParam.GetRow(x));
				});
				bool canCopyRow;
				string contactTypeName;
				// For one model and block, a selected row whose parameter 74 has the value "2"
				// blocks the copy, and the message names that row's value.
				ProcessCopyContactAllCall(sourceRows, out canCopyRow, out contactTypeName);
				if (!canCopyRow)
				{
					AutoCloseWindow.ShowDialog(contactTypeName + LanguagePackage.FindKey("OverMaxLength"), 100, 300);
					btnCopy.IsEnabled = true;
					return;
				}
				// Each copy is built from its source row and appended to RowParams. The batch is
				// adjusted and linked, then all copies are added to the grid in one dispatcher
				// call.
				await Task.Factory.StartNew(() =>
				{
					for (int i = 0; i < sourceRows.Count; i++)
					{
						var rowParam = sourceRows[i];
						var newRowItem = new RowItemParam(rowParam.BlockID, rowParam);
						newRows.Add(newRowItem);
						CurrentTableParam.RowParams.Add(newRowItem);
					}
					ParamValueAdjustHelper.Adjust(CurrentTemplate, newRows, false);
					ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new BatchAddRowArgs(newRows.Count, CurrentTableParam, newRows));

					Dispatcher.Invoke(new Action(() => { DataGridHelper.AddRowItems(DataRowViews, newRows); }));
				});
				Dispatcher.Invoke(new Action(() =>
				{
					// Selection jumps to the first copy, which starts at the old row count.
					dataGrid.SelectedIndex = originalCount;
					dataGrid.ScrollIntoView(DataRowViews[originalCount]);
					OnSelected();
					btnCopy.IsEnabled = true;
					UIPageNodeEntityFactory.SendAddNodesMsg(newRows, CurrentTableParam, CurrentUiGroup, CurrentTableParam.Count);
				}));
			}
			catch (Exception ex)
			{
				Logger.Error(string.Format("EditTableParamCtl Fun: OnCopyRow Error:{0}", ex));
				btnCopy.IsEnabled = true;
			}
			finally
			{
				SendWaittingMsg(false);
			}
		}


        #region 参数上下移动

        /// <summary>
        /// 上移一行
        /// </summary>
        private async void OnUpRow()
        {
            btnUpRow.IsEnabled = false;
            //获取选中的Row
            var row = DataRowViews.FirstOrDefault(x => x.IsSelected);
            if (row == null)
            {
                btnDownRow.IsEnabled = true;
                return;
            }
            // index is the row's position among visible rows and drives the row-number refresh and
            // grid selection. realIndex is its DataRowViews position and drives the move in both
            // lists.
            var index = CollectionView.IndexOf(row);
            int realIndex = DataRowViews.IndexOf(row);
            DataRowViews.Move(realIndex, realIndex - 1);

            DataGridHelper.RefreshSingleRowIndex(dataGrid, index);
            dataGrid.ScrollIntoView(row);
            dataGrid.SelectedIndex = index - 1;
            //连带移动数据
            var rowItem = CurrentTableParam.RowParams[realIndex];
            CurrentTableParam.RowParams.Move(realIndex, realIndex - 1);
            SendWaittingMsg(true);
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new TableMoveUpArgs(CurrentTableParam, rowItem));
                }
                catch (Exception ex)
                {
                    Logger.Error("TableParamCtl.BtnUpRow_OnClick", ex);
                }
            });

            Dispatcher.Invoke(new Action(() =>
            {
                btnUpRow.IsEnabled = true;
                // The node message carries realIndex, the row's position before the move.
                UIPageNodeEntityFactory.MoveNodeMsg(CurrentUiGroup.GetName(), realIndex, DataMoveDirect.UpMove, CurrentUiGroup.BlockId);
            }));
            SendWaittingMsg(false);
        }

		/// <summary>
		/// 下移一行
		/// </summary>
		private async void OnDownRow()
        {
            btnDownRow.IsEnabled = false;
            var row = DataRowViews.FirstOrDefault(x => x.IsSelected);
            if (row == null)
            {
                btnDownRow.IsEnabled = true;
                return;
            }

            // Same steps as OnUpRow in the other direction: visible index for the grid, real index
            // for both lists.
            var index = CollectionView.IndexOf(row);
            var realIndex = DataRowViews.IndexOf(row);
            DataRowViews.Move(realIndex, realIndex + 1);
            DataGridHelper.RefreshSingleRowIndex(dataGrid, index);
            dataGrid.ScrollIntoView(row);
            dataGrid.SelectedIndex = index + 1;
            //连带移动数据
            var rowItem = CurrentTableParam.RowParams[realIndex];
            CurrentTableParam.RowParams.Move(realIndex, realIndex + 1);
            SendWaittingMsg(true);
            await Task.Factory.StartNew(() =>
            {
                try
                {
                    ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new TableMoveDownArgs(CurrentTableParam, rowItem));
                }
                catch (Exception ex)
                {
                    Logger.Error("TableParamCtl.BtnUpRow_OnClick", ex);
                }
            });

            Dispatcher.Invoke(new Action(() =>
            {

                btnDownRow.IsEnabled = true;
                // The node message carries the row's position before the move.
                UIPageNodeEntityFactory.MoveNodeMsg(CurrentUiGroup.GetName(), realIndex, DataMoveDirect.DownMove, CurrentUiGroup.BlockId);
            }));
            SendWaittingMsg(false);
        }

		#endregion

		/// <summary>
		/// 选中一行数据执行方法
		/// </summary>
		private void OnSelected()
		{
			// True only when the grid has rows, at least one is visible and every visible row is
			// selected; hidden rows never block it. Example: 3 visible rows all selected plus 1
			// hidden unselected gives true.
			IsSelectedAll = DataRowViews.Count != 0 && CollectionView.Count != 0 &&
								 DataRowViews.Count(x => !x.IsSelected && CollectionView.Contains(x)) == 0;
		}

		/// <summary>
		/// 全选或取消选择
		/// </summary>
		private void OnSelectedAll()
		{
			// Commits a pending cell edit, then copies IsSelectedAll to every visible row; hidden
			// rows keep their selection.
			dataGrid.CommitEdit();
			foreach (var item in DataRowViews)
			{
				if (CollectionView.Contains(item))
				{
					item.IsSelected = IsSelectedAll;
				}
			}
		}


		/// <summary>
		/// 设置ItemsSource, 以及注册 marked Event
		/// </summary>
		private void InitTableParam()
		{
			// The helper binds the grid to RowParams and returns the row views. Tag keeps the
			// table for the helpers, and columns are generated from it. Row-node blocks also get a
			// link-button column, with one column frozen on the left and one on the right.
			DataRowViews = DataGridHelper.SetItemsSourceBinding(dataGrid, CurrentTableParam.RowParams);
			dataGrid.Tag = CurrentTableParam;
			DataGridHelper.TryGenerateParamColumns(dataGrid, true, true);
			if (SpecialParamCenter.IsRowNodeTableBlock(CurrentUiGroup.BlockId))
			{
				DataGridHelper.GenerateButtonLinkColumn(dataGrid, CurrentUiGroup);
				dataGrid.FrozenColumnCount = 1;
				this.dataGrid.RightFrozenCount = 1;
			}
		}

		private void InitButtonsVisibility()
		{

			// Each button's visibility follows the table's matching capability flag; a hidden
			// button is collapsed, not disabled.
			btnAdd.Visibility = CurrentTableParam.CanAdd ? Visibility.Visible : Visibility.Collapsed;
			btnBatchAdd.Visibility = CurrentTableParam.CanBatchAdd ? Visibility.Visible : Visibility.Collapsed;
			btnUpRow.Visibility = CurrentTableParam.CanMove ? Visibility.Visible : Visibility.Collapsed;
			btnDownRow.Visibility = CurrentTableParam.CanMove ? Visibility.Visible : Visibility.Collapsed;
			btnDelete.Visibility = CurrentTableParam.CanDelete ? Visibility.Visible : Visibility.Collapsed;
		}

		#region 联动填充

		/// <summary>
		/// 注册复杂联动事件
		/// </summary>
		private void RegisterComplexLink()
		{
			// Clearing before registering keeps repeated calls from stacking this handler.
			ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
			ComplexLinkService.Instance.RegisterAppliedParamChangesHandler(HandleComloexLinkRelationAppliedParamChanges);
		}

		/// <summary>
		/// 填充改变
		/// </summary>
		private void HandleComloexLinkRelationAppliedParamChanges(object sender, EventArgs e)
		{
			// Runs when the link service applies a parameter change. Anything other than a
			// ParamBase sender with ComplexParamBaseChangedEventArgs is ignored.
			var paramBase = sender as ParamBase;
			if (paramBase == null)
			{
				return;
			}

			ComplexParamBaseChangedEventArgs newArgs = null;
			if (e is ComplexParamBaseChangedEventArgs)
			{
				newArgs = e as ComplexParamBaseChangedEventArgs;
			}

			if (newArgs == null)
			{
				return;
			}

			// Without a selected row nothing is done. The row is found by the selected view's
			// position in DataRowViews, which keeps RowParams' order, hidden rows included.
			var selectedRealIndex = DataRowViews.IndexOf(dataGrid.SelectedItem as ParamRowView);
			if (selectedRealIndex < 0)
			{
				return;
			}
			var curRow = CurrentTableParam.RowParams[selectedRealIndex];

			// The clone stands in when the changed parameter is not the selected row's own
			// instance but holds the same value as its copy.
			var curRowClone = curRow.DeepClone(false);

			var refreshRow = (RowItemParam)null;

			// A UniqueId match means the changed parameter belongs to the selected row itself.
			if (paramBase.UniqueId == curRow.GetParamByParamId(paramBase.Id)?.UniqueId)
			{
				//当前行
				refreshRow = curRow;
			}
			else
			{
				//克隆的行
				var clonePb = curRowClone.GetParamByParamId(paramBase.Id);
				if (clonePb != null && paramBase.Value.Equals(clonePb.Value))
				{
					refreshRow = (RowItemParam)curRowClone;
				}
			}

			//联动到的行并不是当前选择的行
			if (refreshRow == null)
			{
				return;
			}
			// The changed value is linked as a cell change, then the whole row as a row change,
			// with the same row as both old and new.
			var sourceArgs = new RowValueChangedArgs(refreshRow, paramBase.Id, newArgs.ChangedValue, CurrentTableParam);
			ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, sourceArgs);

			ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new RowChangedArgs(CurrentTableParam, refreshRow, refreshRow));


			OnReNameNode(paramBase, refreshRow, dataGrid.SelectedIndex);
			//刷新当前行
			foreach (var cell in ViewHelper.GetChildObjects<DataGridCell>(dataGrid.ItemContainerGenerator.ContainerFromItem(dataGrid.SelectedItem) as DataGridRow))
			{
				var dgcTextBlock = cell.GetChildObject<DGCTextBlock>();
				if (dgcTextBlock != null)
				{
					var textBindingExpress = dgcTextBlock.GetBindingExpression(DGCTextBlock.TextProperty);
					var enableBindingExpress = dgcTextBlock.GetBindingExpression(DGCTextBlock.IsEnabledProperty);
					if (textBindingExpress != null)
					{
						textBindingExpress.UpdateTarget();
					}
					if (enableBindingExpress != null)
					{
						enableBindingExpress.UpdateTarget();
					}
				}
			}
		}

		#region OnReNameNode

		/// <summary>
		/// Renames the page node only when the table's block has an alias parameter id registered
		/// and the changed parameter is that one. The row's current value is sent with editIdx, the
		/// grid's selected index, on the UI dispatcher.
		/// </summary>
		private void OnReNameNode(ParamBase param, RowItemParam CurRow, int editIdx)
		{
			if (param == null || CurrentTableParam == null || CurrentUiGroup == null)
			{
				return;
			}

			if (UIPageNodeEntityFactory.RowItemAliesId.ContainsKey(CurrentTableParam.BlockID))
			{
				var paramId = UIPageNodeEntityFactory.RowItemAliesId[CurrentTableParam.BlockID];
				if (param.Id == paramId)
				{
					var curParam = CurRow.GetParamByParamId(param.Id);
					var newName = curParam.Value;
					DispatcherHelper.UIDispatcher.Invoke(new Action(() =>
					{
						UIPageNodeEntityFactory.SendNodeReNameMsg(editIdx, newName, CurrentUiGroup);

					}));
				}
			}
		}

		#endregion


		#endregion

		#region Helper函数

		private void SendWaittingMsg(bool isLoding)
		{
			// No waiting message is sent when there is no table or the block id is 669.
			if (CurrentTableParam == null || CurrentTableParam.BlockID == 669)
			{
				return;
			}
			Messenger.Default.Send(new WaitingMessage(isLoding, LanguagePackage.FindKey("DealData")), MessageId.WaitingMessageId);
		}

		/// <summary>
		/// 新增前处理
		/// </summary>
		/// <returns></returns>
		private Task PreprocessBeforeAdd()
		{
			// Runs on a worker thread: hooks the identity-flag handler onto DataTemplate and
			// applies the model-specific template data. Callers await it before using the
			// template.
			return Task.Factory.StartNew(() =>
			{
				CurrentTableParam.IdentityFlagValueChangedEventRegister(CurrentTableParam.DataTemplate);
				CurrentTableParam.DataTemplate.S35RowTemplateDataSet(CurrentTemplate.ModelNumber);
			});
		}

		/// <summary>
		/// smg批量添加
		/// </summary>
		/// <returns></returns>
		private async Task<int> ShowCustomAddView()
		{
			// Prepares the template, then gets the cached batch-add view or loads one. Content is
			// set with the table's CanCustomBatchAdd flag, and the view is shown modally. A deep
			// clone taken before showing lets a cancel put the template back.
			var paramStore = CurrentTemplate.FindParamStoreByBlock(CurrentTableParam.BlockID);

			// Special：查找顺序号（时隙号）的unique
			LinkService.Instance.TryAdjustSingleTableParams(CurrentTemplate, CurrentTableParam.DataTemplate, paramStore);

			await PreprocessBeforeAdd();
			var view = MvvmManager.Instance.GetView<CustomAddEditView>();
			if (view == null)
			{
				view = MvvmManager.Instance.LoadView<CustomAddEditView>();
			}
			var viewModel = view.DataContext as CustomAddEditViewModel;
			if (viewModel == null)
			{
				return 0;
			}
			if (!CurrentTableParam.CanCustomBatchAdd)
			{
				viewModel.SetDataContent(CurrentTemplate, CurrentTableParam, view, false);
			}
			else
			{
				viewModel.SetDataContent(CurrentTemplate, CurrentTableParam, view, true);
			}

			var oldData = CurrentTableParam.DataTemplate.DeepClone(false);

			// GetChildGroups returns a list here, since AddRange extends it with the Carousel
			// groups after the UiPage groups.
			var uiGroups = CurrentUiGroup.GetChildGroups(GroupType.UiPage);
			uiGroups.AddRange(CurrentUiGroup.GetChildGroups(GroupType.Carousel));
			view.EditParamsControl.SetUiGroups(uiGroups);
			view.EditParamsControl.SetCurrentTemplate(CurrentTemplate);
			view.EditParamsControl.SetCurTableParam(CurrentTableParam);

			var showResult = view.Show();
			if (showResult != true)
			{
				// On cancel, the edited template is swapped for the snapshot, and the edited
				// template's complex state is refreshed from the snapshot's values.
				var dataTemplate = CurrentTableParam.DataTemplate;
				CurrentTableParam.DataTemplate = oldData;
				RecoverComplex(dataTemplate, oldData);
				viewModel.UnLoadLinkEventHandler();
				return 0;
			}
			viewModel.UnLoadLinkEventHandler();
			// A confirmed dialog without a count yields 0, which callers treat like a cancel.
			return viewModel.AddRowsCount.HasValue ? viewModel.AddRowsCount.Value : 0;
		}

		private void RecoverComplex(RowItemParam sourceItemParam, RowItemParam realRowItemParam)
		{
			if (sourceItemParam == null)
			{
				return;
			}
			// Only parameters whose values differ between the two rows are refreshed. Example: if
			// parameter 5 is "A" in the edited row and "B" in the snapshot, the edited parameter's
			// RefreshComplex gets "B".
			var ids = sourceItemParam.CompareParam(realRowItemParam);
			if (ids == null || !ids.Any())
			{
				return;
			}
			var sourceParams = sourceItemParam.GetParamList().Where(x => ids.Contains(x.Id)).ToList();
			var realParams = realRowItemParam.GetParamList().Where(x => ids.Contains(x.Id)).ToList();
			foreach (var sourcePb in sourceParams)
			{
				var realPb = realParams.FirstOrDefault(x => x.Id == sourcePb.Id);
				if (realPb != null)
				{
					sourcePb.RefreshComplex(realPb.Value);
				}
			}
		}

		/// <summary>
		/// get indexs
		/// </summary>
		/// <param name="rows"></param>
		/// <returns></returns>
		private List<int> GetIndexs(List<ParamRowView> rows)
		{
			// Positions are DataRowViews indexes, hidden rows included, sorted ascending; a view
			// not in the list gives -1.
			List<int> returnValue = new List<int>();
			for (int i = 0; i < rows.Count; i++)
			{
				returnValue.Add(DataRowViews.IndexOf(rows[i]));
			}
			returnValue.Sort();
			return returnValue;
		}

		/// <summary>
		/// 新增前预处理检测
		/// </summary>
		/// <param name="canAddRow"></param>
		private void PreprocessOverCount(out bool canAddRow, int addCount = 1)
		{
			// canAddRow stays false unless the model is IsS35, the block is 3 and the template has
			// parameter 74.
			canAddRow = false;
			if (!CurrentTemplate.ModelNumber.IsS35())
			{
				return;
			}
			/*是一代设备*/
			if (CurrentTableParam.BlockID != 3)
			{
				return;
			}
			var shareParam = CurrentTableParam.DataTemplate.GetParamByParamId(74);
			if (shareParam == null)
			{
				return;
			}
			// A value of "2" is reset to "0" and linked before the capacity is read, so the count
			// below reflects any change the link made.
			if (shareParam.Value == "2")
			{
				shareParam.SetRamValue("0");
				var sourceArgs = new RowValueChangedArgs(CurrentTableParam.DataTemplate, 74, "0", CurrentTableParam);
				ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, sourceArgs);
			}
			// Example: CanAddRowsCount 1 and addCount 1 gives 0 >= 0, so the add is allowed.
			canAddRow = ((CurrentTableParam.CanAddRowsCount - addCount) >= 0);
		}


		/// <summary>
		/// 1代设备呼叫方为全部呼叫时 不支持复制行
		/// </summary>
		/// <param name="selectedRows"></param>
		/// <param name="canCopyRow"></param>
		/// <param name="contactTypeName"></param>
		private void ProcessCopyContactAllCall(List<RowItemParam> selectedRows, out bool canCopyRow, out string contactTypeName)
		{
			// Copying is allowed by default; only IsS35 models on block 3 are checked.
			canCopyRow = true;
			contactTypeName = string.Empty;
			if (!CurrentTemplate.ModelNumber.IsS35() || CurrentTableParam.BlockID != 3 || selectedRows == null)
			{
				return;
			}
			foreach (var RowItem in selectedRows)
			{
				if (RowItem != null)
				{
					var shareParam = RowItem.GetParamByParamId(74);
					if (shareParam == null || shareParam.Value != "2")
					{
						continue;
					}
					// The first row with value "2" stops the scan; its display value plus the
					// localized "Contact" word becomes the message prefix.
					canCopyRow = false;
					contactTypeName = shareParam.UiValue + LanguagePackage.FindKey("Contact");
					break;
				}
			}
		}

		/// <summary>
		/// 显示参数文档
		/// </summary>
		/// <param name="paramBase"></param>
		private void SetOneDimenParamDoc(ParamBase paramBase)
		{
			// DocumentViewModel is set in Loaded; before that the call is skipped by the
			// null-conditional.
			DocumentViewModel?.SetCurrentParamDoc(paramBase, CurrentTemplate == null ? null : CurrentTemplate.ModelNumber);
		}
		#endregion

		//IGetSortColumnIds
		#region IGetSortColumnIds
		public void SortColumnIdsCallBack(RequestDataMessage<IEnumerable<int>> message)
		{
			// Answers any sort-column request with the ids usable in this group.
			message.Callback(CurrentUiUsableIds);
		}
		#endregion

		public void CalculateParamRepeatCallBack(RequestDataMessage<string> message)
		{
			// The header is read dynamically and must carry BlockId, RepeatIds and RepeatValue, or
			// the binder throws at runtime.
			dynamic requestHeader = message.RequestHeader;
			int blockId = requestHeader.BlockId;
			List<int> repeatIds = requestHeader.RepeatIds;
			string msg = requestHeader.RepeatValue;
			// The table is looked up by the requested block in the current template; with no table
			// or no rows, no callback is made.
			var table = BlockDataFactory.Instance.FindBlockData(blockId, CurrentTemplate)?.Table;
			if (table == null || table.Count == 0)
			{
				return;
			}
			foreach (var id in repeatIds)
			{
				// Every row is checked for each id, comparing trimmed display values. The first
				// match calls back with the alias, the localized duplicate word and the table
				// name, and stops. Example: RepeatValue " 12" matches a cell showing "12 ". With
				// no match, no callback is made.
				for (var rowIndex = 0; rowIndex < table.RowParams.Count; rowIndex++)
				{
					var pb = table.RowParams[rowIndex].GetParamByParamId(id);
					if (pb.UiValue.Trim() == msg.Trim())
					{
						var paramAlias = pb.Alias;
						var tableName = table.Name;
						message.Callback(paramAlias + LanguagePackage.FindKey("Duplicate") + ", " + tableName);
						return;
					}
				}
			}
		}

	}
}
