/*
 * Builds and maintains the columns and row views of parameter tables shown in WPF DataGrids. Row
 * data becomes ParamRowView objects. Each one's ParamRow list holds the row's virtual parameters
 * first, then the parameters whose ids come back from the "SortColumnIdsCallBack" request, in that
 * id order. Every generated column binds by position to ParamRow[i], so row views and columns must
 * come from the same id order. TryGenerateParamColumns reads the first row, or the TableParam in
 * the grid's Tag, to make one display column per parameter, and GenerateEditingTemplate picks an
 * editor by UiType. Editors publish their parameter under "SetOneDimenParamDoc" when loaded, and a
 * checkbox index column named "SeqColumn" is refreshed by the RefreshRowIndex methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using DBService.DBData;
using WELRITO.ParamControls.Helpers;
using GalaSoft.MvvmLight.Messaging;
using DotNet.Language;
using System.Collections.ObjectModel;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Extension methods shared by the grids. They hold no state of their own; everything they
    /// create is attached to the DataGrid, its columns or the ParamRowView objects passed in.
    /// </summary>
    public static class DataGridHelper
    {
        /// <summary>
        /// 转换为行视图
        /// </summary>
        public static ParamRowView ConvertToRowView(RowItemParam row)
        {
            // 请求可见参数ID
            var uiUsableIds = new List<int>();
            // The id list is replaced only inside the response callback. If nothing answers before
            // the next line runs, the list stays empty and the row view gets only its virtual
            // parameters.
            Messenger.Default.Send(new RequestDataMessage<IEnumerable<int>>(response => uiUsableIds = new List<int>(response)), "SortColumnIdsCallBack");
            ParamRowView rowView = new ParamRowView();
            rowView.IsSelected = false;
            rowView.Row = row;
            // A copy of the row's parameters is searched once per visible id, so the cost grows as
            // ids × parameters.
            List<ParamBase> paramBases = new List<ParamBase>(row.GetParamList());
            // An id with no matching parameter adds null at that slot rather than being skipped.
            // Example: virtual params [v0, v1] and ids [5, 3] give ParamRow = [v0, v1, p5, p3], so
            // column index 2 binds ParamRow[2] = p5.
            uiUsableIds.ForEach(id => rowView.ParamRow.Add(paramBases.FirstOrDefault(x => x.Id == id)));
            // 添加虚拟参数
            rowView.ParamRow.InsertRange(0, row.VirtualParams);
            // ParentRowViews is left unset here; AddRowItem sets it, and TryGenerateParamColumns
            // uses this view only to read the parameter layout.
            return rowView;
        }

        /// <summary>
        /// 添加行
        /// </summary>
        public static ParamRowView AddRowItem(this ObservableCollection<ParamRowView> rowViews, RowItemParam row)
        {
            // Every call sends its own id request, so a row added later follows the id order
            // current at that moment, which may differ from the rows already present.
            var item = ConvertToRowView(row);
            // Points the row view at the collection it actually lives in, which the row view can
            // use to reach its sibling rows.
            item.ParentRowViews = rowViews;
            rowViews.Add(item);
            return item;
        }

        /// <summary>
        /// 添加多行
        /// </summary>
        public static ObservableCollection<ParamRowView> AddRowItems(this ObservableCollection<ParamRowView> rowViews, IEnumerable<RowItemParam> rows)
        {
            // ConvertToRowViews points each view at its own new collection; the loop below
            // re-points every view to the target collection instead.
            var views = ConvertToRowViews(rows);
            foreach (var view in views)
            {
                // The views are still held by the returned collection as well, so the caller gets
                // the same objects that were appended to rowViews.
                view.ParentRowViews = rowViews;
                rowViews.Add(view);
            }
            return views;
        }

        /// <summary>
        /// 转参数行集合
        /// </summary>
        public static ObservableCollection<ParamRowView> ConvertToRowViews(this IEnumerable<RowItemParam> rows)
        {
            // A single id request is shared by all rows in this batch, so every row view in the
            // result has the same parameter order.
            var rowViews = new ObservableCollection<ParamRowView>();
            // 请求可见参数ID
            var uiUsableIds = new List<int>();
            Messenger.Default.Send(new RequestDataMessage<IEnumerable<int>>(response => uiUsableIds = new List<int>(response)), "SortColumnIdsCallBack");

            foreach (var rowData in rows)
            {
                var rowView = new ParamRowView();
                rowView.IsSelected = false;
                rowView.Row = rowData;
                // Each view refers back to the collection being built here, which is also the
                // return value.
                rowView.ParentRowViews = rowViews;
                List<ParamBase> paramBases = new List<ParamBase>(rowData.GetParamList());
                // 筛选可见的
                uiUsableIds.ForEach(id => rowView.ParamRow.Add(paramBases.FirstOrDefault(x => x.Id == id)));
                // 添加虚拟参数
                rowView.ParamRow.InsertRange(0, rowData.VirtualParams);
                // Rows appear in the same order as the input sequence, and an empty input gives an
                // empty collection.
                rowViews.Add(rowView);
            }
            return rowViews;
        }

        /// <summary>
        /// 刷新可选择状态的单行索引
        /// </summary>
        public static void RefreshCanSelectedSingleRowIndex(this DataGrid dataGrid, int rowIndex)
        {
            // ContainerFromIndex gives null for rows whose container has not been generated, for
            // example rows scrolled out of a virtualized grid, so those rows are skipped.
            var dgRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (dgRow != null)
            {
                // "SeqColumn" is the name GenerateIndexColumn gives to the checkbox in each index
                // cell.
                var checkBoxIndex = ViewHelper.GetChildObject<CheckBox>(dgRow, "SeqColumn");
                // The index checkbox's Content binding has no path, so its source is the
                // DataGridRow itself. Inserting or removing rows raises no change on it, so the
                // target is refreshed by hand to rerun IndexConverter.
                checkBoxIndex?.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();
            }
        }

        /// <summary>
        /// 刷新单行索引
        /// </summary>
        public static void RefreshSingleRowIndex(this DataGrid dataGrid, int rowIndex)
        {
            // Same steps as RefreshCanSelectedSingleRowIndex: find the row's container, locate its
            // "SeqColumn" checkbox and push the index binding again.
            var dgRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (dgRow != null)
            {
                var checkBoxIndex = ViewHelper.GetChildObject<CheckBox>(dgRow, "SeqColumn");
                checkBoxIndex?.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();
            }
        }

        /// <summary>
        /// 刷新所有索引
        /// </summary>
        public static void RefreshRowIndex(this DataGrid dataGrid)
        {
            // Walks every item, but only rows that currently have a container are updated. Rows
            // generated later get a fresh binding evaluation when their container is created.
            for (int i = 0; i < dataGrid.Items.Count; ++i)
            {
                var dgRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(i);
                if (dgRow != null)
                {
                    var checkBoxIndex = ViewHelper.GetChildObject<CheckBox>(dgRow, "SeqColumn");
                    checkBoxIndex?.GetBindingExpression(ContentControl.ContentProperty)?.UpdateTarget();
                }
            }
        }

        /// <summary>
        /// 更新筛选后数据集合
        /// </summary>
        public static ObservableCollection<ParamRowView> SetItemsSourceBinding(this DataGrid dataGrid, IEnumerable<RowItemParam> rows)
        {
            // The rows are wrapped in a new collection, so any previous collection bound to the
            // grid is no longer its source.
            var rowViews = ConvertToRowViews(rows);
            // Binding to the collection as Source makes ItemsSource the ObservableCollection
            // itself. That is the type TryGenerateParamColumns casts to when it reads the first
            // row.
            dataGrid.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Source = rowViews });
            // Callers keep the returned collection to add or remove rows later, for example
            // through AddRowItem or AddRowItems.
            return rowViews;
        }

        /// <summary>
        /// 生成数据集列
        /// </summary>
        public static List<Tuple<int, DataGridTemplateColumn>> TryGenerateParamColumns(this DataGrid dataGrid, bool isGenerateIndexColumn = true, bool isEditable = false)
        {
            // All existing columns are removed first, including any earlier index column, so
            // repeated calls do not pile up columns.
            dataGrid.Columns.Clear();
            var generateTuples = new List<Tuple<int, DataGridTemplateColumn>>();

            DataGridTemplateColumn dgtc = null;
            // GenerateIndexColumn already inserts its column at position 0; it is only recorded
            // here, with key -1 because it maps to no entry in ParamRow.
            if (isGenerateIndexColumn)
            {
                dgtc = dataGrid.GenerateIndexColumn();
                generateTuples.Add(Tuple.Create(-1, dgtc));
            }

            ParamRowView rowView;
            // 首先从DataGrid列表中获取
            var rows = dataGrid.ItemsSource as ObservableCollection<ParamRowView>;
            // Columns come from the first bound row when there is one. Otherwise the TableParam
            // template in Tag is used, so column layout can be built before any data exists.
            if (rows == null || rows.Count == 0)
            {
                // 其次从作为标记的表参数中获取
                var tableParamTemplate = dataGrid.Tag as TableParam;
                // With no rows and no TableParam tag, only the index column (if requested) is
                // returned and the grid has no parameter columns.
                if (tableParamTemplate == null)
                {
                    return generateTuples;
                }

                // The template row goes through the same id request and virtual-parameter
                // insertion as real rows, so the column positions match the rows that will be
                // bound later.
                rowView = ConvertToRowView(tableParamTemplate.DataTemplate);
            }
            else
            {
                // Only the first row is read. All rows are assumed to share its ParamRow layout,
                // since each column binds to a fixed index.
                rowView = rows[0];
            }
            var paramTemplates = rowView.ParamRow;

            // Column i is bound to ParamRow[i], virtual parameters included. A null slot from a
            // missing id would fail at paramTemplate.Alias below.
            for (int i = 0; i < paramTemplates.Count; i++)
            {
                var paramTemplate = paramTemplates[i];
                // A new column object is made per parameter; the dgtc that held the index column
                // is just reused as a variable.
                dgtc = new DataGridTemplateColumn { Header = paramTemplate.Alias };
                dgtc.GenerateBasicColumn(paramTemplate, i, isEditable);
                
                dataGrid.Columns.Add(dgtc);

                // The key is the ParamRow index the column binds to. Example: with the index
                // column on and three parameters, the list holds keys -1, 0, 1, 2 in column order.
                generateTuples.Add(Tuple.Create(i, dgtc));
            }

            return generateTuples;
        }

        /// <summary>
        /// 生成索引列
        /// </summary>
        public static DataGridTemplateColumn GenerateIndexColumn(this DataGrid dataGrid, string selectedAllProperty = "IsSelectedAll", string selectAllCommand = "SelectAllCommand", string selectCommand = "SelectCommand")
        {
            // Fixed width floor and no resize, sort or reorder keep the index column in place as
            // the first column.
            var dgtc = new DataGridTemplateColumn();
            dgtc.MinWidth = 80;
            dgtc.CanUserResize = false;
            dgtc.CanUserSort = false;
            dgtc.CanUserReorder = false;

            var dataTemplateHeader = new DataTemplate();
            var factoryHeader = new FrameworkElementFactory(typeof(CheckBox));
            // Source is the DataContext at the moment this runs. If the grid's DataContext changes
            // later, the header still points at the old object.
            factoryHeader.SetBinding(ToggleButton.IsCheckedProperty, new Binding(selectedAllProperty)
            {
                Source = dataGrid.DataContext,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay
            });
            // The command and property names are looked up by path on the DataContext, so a wrong
            // name gives a silent binding failure, not an exception.
            factoryHeader.SetBinding(ButtonBase.CommandProperty, new Binding(selectAllCommand)
            {
                Source = dataGrid.DataContext,
            });
            // The header text is read from the language package once, at column creation.
            factoryHeader.SetValue(ContentControl.ContentProperty, LanguagePackage.FindKey("Index"));
            factoryHeader.SetValue(FrameworkElement.StyleProperty, Application.Current.Resources["DGCCheckBoxStyle"] as Style);
            factoryHeader.SetValue(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0));
            dataTemplateHeader.VisualTree = factoryHeader;
            dgtc.HeaderTemplate = dataTemplateHeader;

            var dataTemplateContent = new DataTemplate();
            var factoryContent = new FrameworkElementFactory(typeof(CheckBox));
            // No Path is given, so IndexConverter receives the DataGridRow itself. The
            // RefreshRowIndex methods force this binding to re-evaluate when row positions change.
            factoryContent.SetBinding(
                ContentControl.ContentProperty,
                new Binding
                {
                    Converter = new IndexConverter(),
                    RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1),
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                });
            // Bound to IsSelected of the row's data item (the ParamRowView), two-way, so ticking a
            // checkbox changes the row view's selection state.
            factoryContent.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsSelected")
            {
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Mode = BindingMode.TwoWay
            });
            factoryContent.SetBinding(ButtonBase.CommandProperty, new Binding(selectCommand)
            {
                Source = dataGrid.DataContext,
            });
            // Tracking the row's actual height makes the checkbox fill the full row height even
            // when other cells make the row taller.
            factoryContent.SetBinding(FrameworkElement.HeightProperty, new Binding("ActualHeight")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1)
            });
            factoryContent.SetBinding(FrameworkElement.VerticalAlignmentProperty, new Binding("VerticalContentAlignment")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1)
            });
            factoryContent.SetValue(FrameworkElement.StyleProperty, Application.Current.Resources["DGCCheckBoxStyle"] as Style);
            factoryContent.SetValue(FrameworkElement.ContextMenuProperty, null);
            // This name is what ViewHelper.GetChildObject searches for in the Refresh methods, so
            // renaming it breaks index refreshing.
            factoryContent.SetValue(FrameworkElement.NameProperty, "SeqColumn");

            dataTemplateContent.VisualTree = factoryContent;
            dgtc.CellTemplate = dataTemplateContent;

            dgtc.CellStyle = Application.Current.Resources["DataGridFirstColumnCellStyle"] as Style;
            dgtc.HeaderStyle = Application.Current.Resources["DataGridFirstColumnHeaderStyle"] as Style;

            // Inserted at position 0 rather than appended, so it stays first even when called
            // after other columns exist.
            dataGrid.Columns.Insert(0, dgtc);
            return dgtc;
        }

        /// <summary>
        /// Appends an "Operate" column whose cells each hold a link-style button that asks for the
        /// clicked row to be edited in the given group.
        /// </summary>
        public static DataGridTemplateColumn GenerateButtonLinkColumn(this DataGrid dataGrid, DbUiGroup DbUiGroup)
        {
            var dgtc = new DataGridTemplateColumn();
            dgtc.Header = new DynamicResourceExtension("Operate").ProvideValue(null);
            dgtc.MinWidth = 90;
            dgtc.CanUserResize = false;
            dgtc.CanUserSort = false;

            DataTemplate dataTemplate = new DataTemplate();
            FrameworkElementFactory buttonfactory = new FrameworkElementFactory(typeof(Button));
            buttonfactory.SetValue(FrameworkElement.StyleProperty, Application.Current.Resources["DGCButtonLinkStyle"] as Style);
            buttonfactory.SetValue(ContentControl.ContentProperty, new DynamicResourceExtension("EditeMore").ProvideValue(null));
            // The lambda captures dataGrid and DbUiGroup, so every button in this column reports
            // against the same grid and group.
            buttonfactory.AddHandler(Button.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                // The index is taken from the row that holds the clicked button.
                UIPageNodeEntityFactory.SendEditeNodeMsg(dataGrid.Items.IndexOf(((FrameworkElement)sender).DataContext), DbUiGroup);
            }));
            dataTemplate.VisualTree = buttonfactory;

            dgtc.CellTemplate = dataTemplate;

            dataGrid.Columns.Add(dgtc);
            return dgtc;

        }

        #region Cell Edit Template


        /// <summary>
        /// 进入单元格编辑状态模板
        /// </summary>
        public static void GenerateEditingTemplate(this DataGridTemplateColumn dgtc, ParamBase paramTemplate, int index)
        {
            // Enum.ToObject accepts any integer, so a UiType with no matching ParamUiType member
            // falls to the default branch and gets a text box.
            var uiType = (ParamUiType)Enum.ToObject(typeof(ParamUiType), paramTemplate.UiType);
            try
            {
                // Each branch sets the column's CellEditingTemplate and may also change its width
                // limits.
                switch (uiType)
                {
                    case ParamUiType.TextBox:
                        dgtc.CreateTextBoxColumn(paramTemplate, index);
                        break;
                    case ParamUiType.ComboBox:
                        dgtc.CreateComboBoxColumn(paramTemplate, index);
                        break;
                    case ParamUiType.EditableString:
                        dgtc.CreateStringEditableComboBoxColumn(paramTemplate, index);
                        break;
                    case ParamUiType.EditableComboBox:
                        dgtc.CreateEditableComboBoxColumn(paramTemplate, index);
                        break;
                    // Spinner and Percent share the decimal up-down editor; they differ only in
                    // the parameter data it is bound to.
                    case ParamUiType.Spinner:
                    case ParamUiType.Percent:
                        dgtc.CreateDecimalUpDownColumn(paramTemplate, index);
                        break;
                    case ParamUiType.IntUpDown:
                        dgtc.CreateIntUpDownColumn(paramTemplate, index);
                        break;
                    case ParamUiType.TxContactCtl:
                        dgtc.CreateTxContactCtlColumn(paramTemplate, index);
                        break;
                    default:
                        dgtc.CreateTextBoxColumn(paramTemplate, index);
                        break;
                }
            }
            catch (Exception e)
            {
                // Only the inner exception is logged, and the column keeps whatever was set before
                // the failure. It can be left without an editing template, or with only part of
                // one.
                Logger.Debug($"[{e.InnerException}]");
            }
        }

        /// <summary>
        /// 添加编辑对象
        /// </summary>
        public static void CreateTextBoxColumn(this DataGridTemplateColumn dgtc, ParamBase paramTemplate, int index)
        {
            // Every binding in this editor is relative to the ParamRowView that is the cell's
            // DataContext. Example: index 4 gives paths like "ParamRow[4].UiValue".
            var bindingPath = $@"ParamRow[{index}]";
            dgtc.MinWidth = 185;
            dgtc.CanUserResize = true;
            dgtc.MaxWidth = 300;

            var dataTemplate = new DataTemplate();

            var factory = new FrameworkElementFactory(typeof(DataGridCellTextBox));

            // PropertyChanged pushes each keystroke to UiValue, so the validation rules run on
            // every change, not only when the cell is committed.
            var binding = new Binding(bindingPath + ".UiValue") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay };
            // Rules run in the order added: length against Len under UTF encoding, then the
            // non-empty check if required, then uniqueness.
            binding.ValidationRules.Add(new ParamLengthValidationRule(paramTemplate.Len, Encode.utf));
            if (!paramTemplate.IsAllowValueEmpty)
            {
                binding.ValidationRules.Add(new ParamNullableValidationRule());
            }
            // The uniqueness rule is always attached, but it gets a row view only in the Loaded
            // handler below, and only when the parameter is marked IsDuplication.
            binding.ValidationRules.Add(new ParamUniqueValidationRule<string>(index));

            factory.SetBinding(TextBox.TextProperty, binding);
            factory.SetBinding(UIElement.IsEnabledProperty, new Binding(bindingPath + ".Enable"));
            factory.SetValue(FrameworkElement.StyleProperty, Application.Current.Resources["DGCEditingTextBoxStyle"] as Style);
            // Loaded runs each time an editing cell is created, which is when the cell's row view
            // and that row's own parameter become known.
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                DataGridCellTextBox caller = sender as DataGridCellTextBox;
                ParamRowView curRowView = (ParamRowView)caller.DataContext;
                // A null DataContext means the editor is not yet attached to a row, so nothing is
                // configured.
                if (curRowView == null) return;
                // curParam is the row's own parameter at this index, while paramTemplate is the
                // first row's parameter. Per-row settings below come from curParam.
                ParamBase curParam = curRowView[index];
                // 设置唯一规则
                if (paramTemplate.IsDuplication)
                {
                    // The Binding, and with it this rule instance, is shared by every cell built
                    // from the template. Loaded therefore points it at whichever row's editor
                    // loaded last.
                    ParamUniqueValidationRule<string> uniqueRule = BindingOperations.GetBinding(caller, TextBox.TextProperty).ValidationRules.FirstOrDefault(x => x.GetType() == typeof(ParamUniqueValidationRule<string>)) as ParamUniqueValidationRule<string>;
                    if (uniqueRule != null)
                    {
                        uniqueRule.CurrentRowView = curRowView;
                    }
                }

                // Input method switching and the allowed-character pattern come from the edited
                // row's parameter, not from the template parameter.
                caller.SetValue(InputMethodHelper.InputMethodProperty, curParam.CanChangeInputMethod);

                caller.SetValue(DataGridCellTextBox.RegexStringProperty, curParam.RegexString);

                // Publishes the parameter being edited to any receiver registered under this
                // token.
                Messenger.Default.Send(curParam, "SetOneDimenParamDoc");
            }));

            dataTemplate.VisualTree = factory;

            dgtc.CellEditingTemplate = dataTemplate;
        }

        /// <summary>
        /// 创建下拉框编辑对象
        /// </summary>
        public static void CreateComboBoxColumn(this DataGridTemplateColumn dgtc, ParamBase paramTemplate, int index)
        {
            var bindingPath = $@"ParamRow[{index}]";
            dgtc.MinWidth = 150;
            dgtc.CanUserResize = true;

            var dataTemplate = new DataTemplate();

            var factory = new FrameworkElementFactory(typeof(DGCComboBox));
            // Created outside the handlers so the binding and the Loaded closure share one
            // instance; Loaded gives it the current row.
            var uniqueRule = new ParamUniqueValidationRule<string>(index);
            // NotifyOnValidationError is what makes the Validation.ErrorEvent handler below
            // receive errors from this binding.
            var binding = new Binding(bindingPath + ".UiValue")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnValidationError = true,
            };
            binding.ValidationRules.Add(uniqueRule);

            // The combo box is editable, so Text, not SelectedItem, carries the value. Typed
            // values that are not in UIValues still reach UiValue.
            factory.SetBinding(ComboBox.TextProperty, binding);
            factory.SetBinding(UIElement.IsEnabledProperty, new Binding(bindingPath + ".Enable"));
            factory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(bindingPath + ".UIValues"));
            // Unlike the string editor, this one adds no length or non-empty rule; only uniqueness
            // is checked.
            factory.SetValue(ComboBox.IsEditableProperty, true);
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                var comboBox = sender as DGCComboBox;
                if (comboBox != null)
                {
                    ParamRowView curRowView = (ParamRowView)comboBox.DataContext;
                    if (curRowView == null) return;
                    var curParam = curRowView[index];

                    // The shared rule now compares against the row being edited.
                    uniqueRule.CurrentRowView = curRowView;

                    Messenger.Default.Send(curParam, "SetOneDimenParamDoc");
                }
            }));
            // Only newly added errors are copied into ErrorMsg; errors being removed are not
            // handled here.
            factory.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>((sender, e) =>
            {
                if (e.Action == ValidationErrorEventAction.Added)
                {
                    var dgc = sender as DGCComboBox;
                    dgc.ErrorMsg = e.Error.ErrorContent as string;

                }
            }));

            dataTemplate.VisualTree = factory;

            dgtc.CellEditingTemplate = dataTemplate;
        }

        /// <summary>
        /// 创建下拉框文本编辑可编辑对象
        /// </summary>
        public static void CreateStringEditableComboBoxColumn(this DataGridTemplateColumn dgtc, ParamBase paramTemplate, int index)
        {
            var bindingPath = $@"ParamRow[{index}]";
            dgtc.MinWidth = 150;
            // Allows resizing between 150 and 300 wide, the same upper limit as the text box
            // editor.
            dgtc.CanUserResize = true;
            dgtc.MaxWidth = 300;

            var dataTemplate = new DataTemplate();

            var factory = new FrameworkElementFactory(typeof(DGCStringEditableComboBox));

            var binding = new Binding(bindingPath + ".UiValue")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnValidationError = true
            };
            binding.ValidationRules.Add(new ParamLengthValidationRule(paramTemplate.Len, Encode.utf));
            if (!paramTemplate.IsAllowValueEmpty)
            {
                binding.ValidationRules.Add(new ParamNullableValidationRule());
            }
            // Added last, so uniqueness is checked only after length and emptiness.
            var uniqueRule = new ParamUniqueValidationRule<string>(index);
            binding.ValidationRules.Add(uniqueRule);

            factory.SetBinding(ComboBox.TextProperty, binding);
            factory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(bindingPath + ".UIValues"));
            factory.SetBinding(UIElement.IsEnabledProperty, new Binding(bindingPath + ".Enable"));
            factory.SetValue(ComboBox.IsEditableProperty, true);
            // The sender is cast without a null check, so this handler expects to be attached only
            // to DGCStringEditableComboBox instances.
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                DGCStringEditableComboBox comboBox = sender as DGCStringEditableComboBox;
                ParamRowView curRowView = (ParamRowView)comboBox.DataContext;
                if (curRowView == null) return;
                ParamBase curParam = curRowView[index];

                uniqueRule.CurrentRowView = curRowView;

                comboBox.SetValue(InputMethodHelper.InputMethodProperty, curParam.CanChangeInputMethod);

                comboBox.SetValue(DGCStringEditableComboBox.RegexStringProperty, curParam.RegexString);

                Messenger.Default.Send(curParam, "SetOneDimenParamDoc");
            }));
            // Same error forwarding as the plain combo box: the first message of each added error
            // goes into ErrorMsg.
            factory.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>((sender, e) =>
            {
                if (e.Action == ValidationErrorEventAction.Added)
                {
                    var dgc = sender as DGCStringEditableComboBox;
                    dgc.ErrorMsg = e.Error.ErrorContent as string;

                }
            }));

            dataTemplate.VisualTree = factory;

            dgtc.CellEditingTemplate = dataTemplate;
        }

        /// <summary>
        /// 创建数字输入下拉框对象
        /// </summary>
        public static void CreateEditableComboBoxColumn(this DataGridTemplateColumn dgtc, ParamBase paramTemplate, int index)
        {
            var bindingPath = $@"ParamRow[{index}]";
            dgtc.MinWidth = 150;
            dgtc.CanUserResize = true;

            var dataTemplate = new DataTemplate();

            var factory = new FrameworkElementFactory(typeof(DGCEditableComboBox));

            // Numeric text typed into the combo box is checked only by the range rule. There is no
            // NotifyOnValidationError, so no error event handler is attached.
            var binding = new Binding(bindingPath + ".UiValue") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            var rangeRule = new ParamRangeValidationRule();
            binding.ValidationRules.Add(rangeRule);
            factory.SetBinding(ComboBox.TextProperty, binding);
            factory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(bindingPath + ".UIValues"));
            // The converter receives the whole parameter and produces the ranges the control
            // enforces while typing.
            factory.SetBinding(DGCEditableComboBox.ControlRangesProperty, new Binding(bindingPath) { Converter = new ParamToComboBoxEditRangeConverter<decimal>() });
            factory.SetBinding(UIElement.IsEnabledProperty, new Binding(bindingPath + ".Enable"));
            factory.SetValue(ComboBox.IsEditableProperty, true);
            // Loaded gives the range rule the edited row's parameter, which the rule needs before
            // it can check a value.
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                DGCEditableComboBox comboBox = sender as DGCEditableComboBox;
                ParamRowView curRowView = (ParamRowView)comboBox.DataContext;
                if (curRowView == null) return;
                ParamBase curParam = curRowView[index];

                // As with the other rules, this instance is shared by all cells of the column and
                // follows the most recently loaded editor.
                rangeRule.CurrentParamBase = curParam;
                // Input method switching is turned off for numeric entry regardless of the
                // parameter's CanChangeInputMethod.
                comboBox.SetValue(InputMethodHelper.InputMethodProperty, false);

                comboBox.SetValue(DGCEditableComboBox.RegexStringProperty, rangeRule.CurrentParamBase.RegexString);

                Messenger.Default.Send(curParam, "SetOneDimenParamDoc");
            }));

            dataTemplate.VisualTree = factory;
            dgtc.CellEditingTemplate = dataTemplate;
        }

        /// <summary>
        /// 串口控件数据绑定
        /// </summary>
        public static void CreateTxContactCtlColumn(this DataGridTemplateColumn dgtc, ParamBase paramTemplate, int index)
        {
            var bindingPath = $@"ParamRow[{index}]";
            dgtc.MinWidth = 120;
            dgtc.CanUserResize = true;

            var dataTemplate = new DataTemplate();

            var factory = new FrameworkElementFactory(typeof(DGCEditableComboBox));

            // Text is bound to the whole parameter through DisplayValueConverter, not to UiValue,
            // so that converter decides what is shown and written back.
            var binding = new Binding(bindingPath)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = new DisplayValueConverter()
            };
            var rangeRule = new ParamRangeValidationRule();
            binding.ValidationRules.Add(rangeRule);
            factory.SetBinding(ComboBox.TextProperty, binding);
            // The drop-down lists the values of the parameter's CollectionRange, and
            // DisplayMemberPath below shows each item's Value property.
            factory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(bindingPath + ".CollectionRange.Values"));
            factory.SetBinding(DGCEditableComboBox.ControlRangesProperty, new Binding(bindingPath) { Converter = new ParamToComboBoxEditRangeConverter<decimal>() });
            factory.SetBinding(UIElement.IsEnabledProperty, new Binding(bindingPath + ".Enable"));
            // Set as a fixed value, so every item in CollectionRange.Values must expose a Value
            // property to display text.
            factory.SetValue(ItemsControl.DisplayMemberPathProperty, "Value");
            factory.SetValue(ComboBox.IsEditableProperty, true);
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                DGCEditableComboBox comboBox = sender as DGCEditableComboBox;
                ParamRowView curRowView = (ParamRowView)comboBox.DataContext;
                if (curRowView == null) return;
                ParamBase curParam = curRowView[index];

                rangeRule.CurrentParamBase = curParam;
                comboBox.SetValue(InputMethodHelper.InputMethodProperty, false);

                comboBox.SetValue(DGCEditableComboBox.RegexStringProperty, rangeRule.CurrentParamBase.RegexString);

                Messenger.Default.Send(curParam, "SetOneDimenParamDoc");
            }));

            dataTemplate.VisualTree = factory;
            dgtc.CellEditingTemplate = dataTemplate;
        }

        /// <summary>
        /// 创建拖拽控件模板对象
        /// </summary>
        public static void CreateDecimalUpDownColumn(this DataGridTemplateColumn dgtc, ParamBase paramTemplate, int index)
        {
            var bindingPath = $@"ParamRow[{index}]";
            dgtc.MinWidth = 130;
            dgtc.CanUserResize = true;

            // The display format follows the step size. Example: Increase 0.05 gives "0.05", a dot
            // at position 1, format "F" and 2 digits; Increase 1 gives "1", no dot, format "D" and
            // 0 digits.
            var convertInc = Convert.ToDecimal(paramTemplate.Increase).ToString();
            int decimalIndexOf = convertInc.IndexOf(".");
            var uiFormat = decimalIndexOf == -1 ? "D" : "F";
            var uiDigital = uiFormat == "D" ? 0 : convertInc.Substring(decimalIndexOf + 1).Length;
            // The display converter is built once per column, from the template parameter's
            // Increase, and applies to every row.
            var uiConverter = new ParamValueFormatConverter(uiFormat, uiDigital);
            // 设置显示内容
            dgtc.CellTemplate.VisualTree.SetBinding(TextBox.TextProperty, new Binding(bindingPath) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay, Converter = uiConverter });

            // The editor is a DecimalUpDown, and all of its limits are derived from the edited
            // parameter through converters.
            var factory = new FrameworkElementFactory(typeof(DecimalUpDown));

            var dataTemplate = new DataTemplate();
            var binding = new Binding(bindingPath + ".UiValue") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay };
            var rangeRule = new ParamRangeValidationRule();
            binding.ValidationRules.Add(rangeRule);
            // Value is bound two-way to UiValue, and each change runs the range rule against
            // CurrentParamBase.
            factory.SetBinding(NumericUpDown<decimal>.ValueProperty, binding);
            // Max, min, step and allowed ranges each come from a separate converter over the same
            // parameter, so they update together when ParamRow[index] changes.
            factory.SetBinding(NumericUpDown<decimal>.MaxValueProperty, new Binding(bindingPath) { Converter = new ParamToUpDownMaxConverter() });
            factory.SetBinding(NumericUpDown<decimal>.MinValueProperty, new Binding(bindingPath) { Converter = new ParamToUpDownMinConverter() });
            factory.SetBinding(NumericUpDown<decimal>.IncrementProperty, new Binding(bindingPath) { Converter = new ParamToUpDownStepConverter() });
            factory.SetBinding(NumericUpDown<decimal>.ControlRangesProperty, new Binding(bindingPath) { Converter = new ParamToMultiRangeConverter<decimal>() });
            factory.SetBinding(UIElement.IsEnabledProperty, new Binding(bindingPath + ".Enable"));
            // Only the range rule gets per-row context here; this editor has no uniqueness rule.
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                DecimalUpDown caller = sender as DecimalUpDown;
                ParamRowView curRowView = (ParamRowView)caller.DataContext;
                if (curRowView == null) return;
                ParamBase curParam = curRowView[index];

                rangeRule.CurrentParamBase = curParam;
                caller.SetValue(InputMethodHelper.InputMethodProperty, false);

                Messenger.Default.Send(curParam, "SetOneDimenParamDoc");
            }));

            dataTemplate.VisualTree = factory;

            dgtc.CellEditingTemplate = dataTemplate;
        }

        /// <summary>
        /// 创建NumeriUpDown整数拖拽模板
        /// </summary>
        public static void CreateIntUpDownColumn(this DataGridTemplateColumn dgtc, ParamBase paramTemplate, int index)
        {
            var bindingPath = $@"ParamRow[{index}]";
            dgtc.MinWidth = 130;
            dgtc.CanUserResize = true;

            var factory = new FrameworkElementFactory(typeof(IntUpDown));

            var dataTemplate = new DataTemplate();

            var binding = new Binding(bindingPath + ".UiValue") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, Mode = BindingMode.TwoWay, NotifyOnValidationError = true };
            var rangeRule = new ParamRangeValidationRule();
            // The int editor is the only numeric editor that also checks uniqueness, using int
            // comparisons.
            var uniqueRule = new ParamUniqueValidationRule<int>(index);
            binding.ValidationRules.Add(rangeRule);
            binding.ValidationRules.Add(uniqueRule);
            factory.SetBinding(NumericUpDown<int>.ValueProperty, binding);
            factory.SetBinding(NumericUpDown<int>.MaxValueProperty, new Binding(bindingPath) { Converter = new ParamToUpDownMaxConverter() });
            factory.SetBinding(NumericUpDown<int>.MinValueProperty, new Binding(bindingPath) { Converter = new ParamToUpDownMinConverter() });
            factory.SetBinding(NumericUpDown<int>.IncrementProperty, new Binding(bindingPath) { Converter = new ParamToUpDownStepConverter() });
            factory.SetBinding(NumericUpDown<int>.ControlRangesProperty, new Binding(bindingPath) { Converter = new ParamToMultiRangeConverter<int>() });
            factory.SetBinding(UIElement.IsEnabledProperty, new Binding(bindingPath + ".Enable"));
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler((sender, e) =>
            {
                IntUpDown caller = sender as IntUpDown;
                ParamRowView curRowView = (ParamRowView)caller.DataContext;
                if (curRowView == null) return;
                ParamBase curParam = curRowView[index];

                rangeRule.CurrentParamBase = curParam;
                uniqueRule.CurrentRowView = curRowView;
                caller.SetValue(InputMethodHelper.InputMethodProperty, false);

                Messenger.Default.Send(curParam, "SetOneDimenParamDoc");
            }));
            // Unlike the combo box handlers, this one does not check e.Action, so it runs for
            // errors being added and removed alike.
            factory.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>((sender, e) =>
            {
                var numericUpDown = sender as IntUpDown;
                var content = e.Error.ErrorContent as string;
                // When the error has no text, the control's RangeTip is shown instead, so the user
                // still sees the allowed range.
                numericUpDown.ErrorMsg = string.IsNullOrWhiteSpace(content) ? numericUpDown.RangeTip : content;
            }));

            dataTemplate.VisualTree = factory;

            dgtc.CellEditingTemplate = dataTemplate;
        }
        #endregion

        /// <summary>
        /// Builds the read-only display cell for one parameter and, when editing is on, the editor
        /// for the same ParamRow index. Sort and reorder stay off because columns are positional.
        /// </summary>
        private static void GenerateBasicColumn(this DataGridTemplateColumn dgtc, ParamBase paramTemplate, int index, bool isEditable)
        {
            var bindingPath = $@"ParamRow[{index}]";
            dgtc.MinWidth = 80;
            dgtc.CanUserSort = false;
            dgtc.CanUserReorder = false;

            var dataTemplate = new DataTemplate();

            var factory = new FrameworkElementFactory(typeof(DGCTextBlock));
            // The display binding has no Mode set, so it uses the TextBlock default and only reads
            // UiValue.
            factory.SetBinding(DGCTextBlock.TextProperty, new Binding(bindingPath + ".UiValue") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            factory.SetBinding(UIElement.IsEnabledProperty, new Binding(bindingPath + ".Enable") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            factory.SetBinding(FrameworkElement.VerticalAlignmentProperty, new Binding("VerticalContentAlignment") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1) });
            // Row selection and hover state are passed to the text block only for editable grids.
            if (isEditable)
            {
                factory.SetBinding(DGCTextBlock.IsRowSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.OneWay, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1) });
                factory.SetBinding(DGCTextBlock.IsRowMouseOverProperty, new Binding("IsMouseOver") { Mode = BindingMode.OneWay, RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(DataGridRow), 1) });
            }

            dataTemplate.VisualTree = factory;

            // CellTemplate must be set before GenerateEditingTemplate runs, because the decimal
            // editor adds a binding to this template's visual tree.
            dgtc.CellTemplate = dataTemplate;

            // 只读情况下无需生成编辑模板
            if (isEditable)
            {
                dgtc.GenerateEditingTemplate(paramTemplate, index);
            }
        }

        /// <summary>
        /// Returns the first control in error found across the row's cells, scanning left to right,
        /// or null when none is found.
        /// </summary>
        public static Control GetErrorChild(this DataGridRow gridRow)
        {
            Control errorChild = null;
            // The cells presenter is found by type alone, since no name is given.
            var dataGridCellsPresenter = ViewHelper.GetChildObject<DataGridCellsPresenter>(gridRow, null);
            for (int i = 0; i < dataGridCellsPresenter.Items.Count; ++i)
            {
                // Cell containers are taken by index from the presenter's generator, and
                // ViewHelper decides what counts as a control in error inside each cell.
                errorChild = ViewHelper.GetErrorChild<Control>((DataGridCell)dataGridCellsPresenter.ItemContainerGenerator.ContainerFromIndex(i));
                if (errorChild != null)
                {
                    break;
                }
            }
            return errorChild;
        }
    }
}
