/*
 * Shows the pages of a Table2D block, found from a template and a UI group, as the tabs of one tab
 * control, each page with its own content control. The tab list is kept alongside the model's
 * TableParams. It is built from them once, and adding or deleting a page changes both and then
 * passes an AddTableArgs or DeleteTableArgs to ComplexLinkService. Adding is checked against
 * MaxPages and deleting against the default page count. When loaded, the control takes the height
 * of the enclosing page editor's element box.
 */
using WELRITO.Controls;
using WELRITO.ParamControls.Helpers;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using DotNet.Log4Net.LogBuilder;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DBService.DBData;
using WELRITO.ComplexRule;
using CommonBase.BaseDefine;
using WELRITO.ParamControls;

namespace WELRITO.ParamControls {
    public partial class Table2dParamCtlNew : UserControl, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
        }

        private Table2dParam _currentTable2dParam;
        private ObservableCollection<DGCTabItem> _tabItems = new ObservableCollection<DGCTabItem>();
        private DGCTabItem _currentTabItem;

        public TemplateBase CurrentTemplate { get; set; }
        public DbUiGroup CurrentDbUiGroup { get; set; }

        public Table2dParam CurrentTable2dParam {
            get { return _currentTable2dParam; }
            set {
                _currentTable2dParam = value;
                OnPropertyChanged("CurrentTable2dParam");
            }
        }

        public ObservableCollection<DGCTabItem> TabItems {
            get { return _tabItems; }
            set {
                _tabItems = value; OnPropertyChanged("TabItems");
            }
        }

        public DGCTabItem CurrentTabItem {
            get {
                return _currentTabItem;
            }
            set {
                _currentTabItem = value;
                OnPropertyChanged("CurrentTabItem");
            }
        }

        public RelayCommand AddTabItemCommand {
            get;
            private set;
        }

        public Table2dParamCtlNew(TemplateBase template, DbUiGroup group) {
            InitializeComponent();
            CurrentTemplate = template;
            CurrentDbUiGroup = group;
            var uiBlockdata = BlockDataFactory.Instance.FindBlockData(CurrentDbUiGroup.BlockId, template, false);
            // A missing or non-Table2D block returns here, leaving the command, bindings, tabs and
            // Loaded handler all unset.
            if (uiBlockdata == null || uiBlockdata.BlockType != DBService.Common.EnumsDefine.BlockType.Table2D) { return; }
            this.AddTabItemCommand = new RelayCommand(OnAddTabItem, CanAddTabItem);
            CurrentTable2dParam = uiBlockdata.Table2D;
            tabControl.SetBinding(DGCTabControl.AllowAddNewProperty, new Binding("CanAddPage") { Source = CurrentTable2dParam });
            tabControl.SetBinding(DGCTabControl.MaxItemCountProperty, new Binding("MaxPages") { Source = CurrentTable2dParam });
            tabControl.SetBinding(DGCTabControl.SelectedItemProperty, new Binding("CurrentTabItem") { Source = this });
            // Selects the first non-null visible page; the index is taken in the full list with
            // hidden pages included, and First throws if no page is visible.
            tabControl.SelectedIndex = CurrentTable2dParam.TableParams.IndexOf(CurrentTable2dParam.TableParams.First(x => x!=null&&x.Visiable));
            tabControl.AddTabItemCommand = AddTabItemCommand;
            GenerateTabItems();
            this.Tag = CurrentTable2dParam;

            this.Loaded += Table2dParamCtlNew_Loaded;
        }

        private void Table2dParamCtlNew_Loaded(object sender,RoutedEventArgs e) {
            var pageCtl = ViewHelper.GetParentObject<UIPageTemplateEditorCtl1>(this);
            var contentCtl = ViewHelper.GetChildObject<Table2dParamContentCtl>(this);

            Logger.Info($"elementBox ActualHeight: {pageCtl.elementBox.ActualHeight}");
            Logger.Info($"this ActualHeight: {this.ActualHeight}");
            Logger.Info($"contentCtl ActualHeight: {contentCtl.ActualHeight}");

            // Matches the height of the element box in the enclosing UIPageTemplateEditorCtl1; the
            // log lines above record the three heights involved.
            if (this.Height != pageCtl.elementBox.ActualHeight ) {
                this.Height = pageCtl.elementBox.ActualHeight;
            }
        }

        #region AddTabItemCommand
        private bool CanAddTabItem() {
            try {
                // TabItems holds hidden pages too, so with MaxPages 5 and five tabs, one of them
                // hidden, no page can be added; any exception also gives false.
                if (CurrentTable2dParam.MaxPages <= TabItems.Count) { return false; }
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        private bool CanDeleteTabItem(object obj) {
            try {
                // Deleting stops once the tab count is down to the default page count, e.g. 3 tabs
                // with a default of 3; an exception gives false.
                if (TabItems.Count <= this.CurrentTable2dParam.GetDefalutPageCount()) { return false; }
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        private void OnAddTabItem() {
            var tableParams = CurrentTable2dParam.TableParams.Where(x => x.Visiable).ToList();
            // The index is computed from the visible pages only, and is 1 when none is visible.
            int nameIndex = tableParams.Count == 0 ? 1 : GenerateNameRule.GenerateNameIndex(tableParams, tableParams.Count, "Name");
            // Read before AddPage, so this is the page that was last before the new one, hidden or
            // not; with no page it is null and NameTemplate is used as the base.
            var lastOne = CurrentTable2dParam.TableParams.LastOrDefault();
            var tableParam = CurrentTable2dParam.AddPage();
            DGCTabItem tabItem = GenerateTabItem(tableParam);
            TabItems.Add(tabItem);
            // The tab is added and selected before the name is set; its header is bound to the
            // page's Name.
            CurrentTabItem = tabItem;
            
            try {
                var tempName = lastOne == null ? CurrentTable2dParam.NameTemplate : lastOne.Name;
                if (!string.IsNullOrEmpty(tempName)) {
                    // Every digit is stripped from the base name and the index appended: a last
                    // page named Tab3 with index 4 gives Tab4.
                    tableParam.Name = Regex.Replace(tempName, @"\d", "") + nameIndex;
                }
                else {
                    tableParam.Name = tableParam.Name + nameIndex;
                }
                var len = CurrentTable2dParam.MaxNameLen;
                if (tableParam.Name.Length > len) {
              
                    // Keeps the last len characters so the number survives: LongName12 with a
                    // limit of 8 becomes ngName12.
                    var index = tableParam.Name.Length - len;
                    tableParam.Name = tableParam.Name.Substring(index, len);
                }
                // CanAddTableParam returns true while the name is taken, so the index keeps rising
                // until a free name is found; each new name is cut to the limit like the first.
                while (ComplexRule.G2SpecialHelper.CanAddTableParam(CurrentTemplate, tableParam.Name, tableParam.BlockID)) {
                    ++nameIndex;
                    tableParam.Name = Regex.Replace(tempName, @"\d", "") + nameIndex;
                    if (tableParam.Name.Length > len) {
                        tableParam.Name = tableParam.Name.Substring(tableParam.Name.Length - len, len);
                    }
                }
                // Runs only once a free name has been found.
                ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new AddTableArgs(tableParam, CurrentTable2dParam));
            }
            catch { }
        }

        private void OnDeleteTabItem(object obj) {
            var tabItem = obj as DGCTabItem;
            TableParam param = tabItem.Tag as TableParam;
            if (CMessageBox.Show(string.Format(DotNet.Language.LanguagePackage.FindKey("SureToDel"), param.Name),
                   DotNet.Language.LanguagePackage.FindKey("Warning"), CMessageBoxButton.OKCancel
                    , CMessageBoxImage.Warning) != CMessageBoxResult.OK) { return; }
            // The index is read before RemoveAt because DeleteTableArgs is given the position the
            // page had.
            var index = CurrentTable2dParam.TableParams.IndexOf(param);
            CurrentTable2dParam.TableParams.RemoveAt(index);
            TabItems.Remove(tabItem);
            ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new DeleteTableArgs(index, param, CurrentTable2dParam));

        }
        #endregion

        #region GenerateTabItem
        private void GenerateTabItems() {
            // Hidden pages get a tab too, which their Visiable binding collapses, so TabItems
            // stays in step with TableParams.
            foreach (TableParam param in CurrentTable2dParam.TableParams) {
                DGCTabItem tabItem = GenerateTabItem(param);
                TabItems.Add(tabItem);
            }
            tabControl.ItemsSource = TabItems;
        }
        
        private DGCTabItem GenerateTabItem(TableParam tableParam) {
            DGCTabItem tabItem = new DGCTabItem();
            tabItem.SetBinding(DGCTabItem.HeaderProperty, new Binding("Name") { Source = tableParam, Mode = System.Windows.Data.BindingMode.TwoWay, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            tabItem.SetBinding(DGCTabItem.MaxNameLengthProperty, new Binding("MaxNameLen") { Source = CurrentTable2dParam });
            tabItem.SetBinding(DGCTabItem.AllowEditProperty, new Binding("IsAllowEdit") { Source = tableParam, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            tabItem.SetBinding(DGCTabItem.AllowDeleteProperty, new Binding("CanDeleteSelf") { Source = tableParam, UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            tabItem.SetBinding(DGCTabItem.VisibilityProperty, new Binding("Visiable") { Source = tableParam, Converter = new BooleanToVisibilityConverter(), UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged });
            // Each page gets its own content control built for the same template and group.
            tabItem.Content = new Table2dParamContentCtl(CurrentTemplate, CurrentDbUiGroup, tableParam);
            tabItem.DeleteTabItemCommand = new RelayCommand<object>(OnDeleteTabItem, CanDeleteTabItem);
            // The tab is its own command parameter, so OnDeleteTabItem reaches the page through
            // the Tag set below.
            tabItem.DeleteTabItemCommandParameter = tabItem;
            tabItem.Tag = tableParam;
            tabItem.Style = (Style)Application.Current.Resources["DGCTabItemStyle"];
            return tabItem;
        }
        #endregion
    }
}
