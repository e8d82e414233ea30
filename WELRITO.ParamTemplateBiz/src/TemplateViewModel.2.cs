/*
 * Drives a WPF page that lists parameter templates. It pages and filters the template headers held
 * in DataCenter.Instance.TemplateHeaderFiles into the bound Templates collection. Tick state is
 * kept per template Guid in SelectDictionary, so selections survive page changes and searches. Its
 * commands create, delete, copy, paste, clone, import, export and open templates; most file work
 * runs in Task.Factory.StartNew and reports back through bound properties, ShowMessageBox and
 * Messenger tokens. Every change to the header list is followed by
 * TemplateHeaderFile.IntialHeaderXML and a reload of the grid.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using G2CPS.CommonControls;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.Data.ProductDataService;
using WELRITO.DataManager;
using WELRITO.Archives;
using WELRITO.Model;
using WELRITO.Service;
using G2CPSRcdbService;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DotNet.Language;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using DotNet.Utility;
using System.Xml;
using System.Data;
using WELRITO.Config;

namespace WELRITO.ParamTemplateBiz
{
    public class TemplateViewModel : ViewModelBase
    {
        /// <summary>
        /// Name of the header file inside each unzipped .hps folder; GetRcdbPath passes its path to
        /// GetFileTypeFromPsHeader to decide whether that folder's RCDB file is collected.
        /// </summary>
        private const string _psHeaderData = "psHeader.data";
        /// <summary>
        /// Name of the template header entry in an unzipped .tpl; UnzipHPS skips it so it is not
        /// treated as one of the archives to unzip.
        /// </summary>
        private const string _tplHeaderData = "tpHeader.data";
        /// <summary>
        /// Suffix length used by UnzipHPS to turn an archive name into its folder name, e.g.
        /// "abc.hps" becomes folder "abc".
        /// </summary>
        private const string _hpsExtension = ".hps";
        /// <summary>
        /// XPath that selects the last Type element anywhere in the psHeader document; only its
        /// text is parsed.
        /// </summary>
        private const string _xpathType = "//Type[last()]";
        #region INDEX PAGE Properties

        /// <summary>
        /// State of the header check box. RefreshIsSelectedAll and OnCheckDataCommand derive it
        /// from the rows of the current page, and GetCurrentDatas copies it into each newly built
        /// row's IsSelected.
        /// </summary>
        private bool _IsSelectAll;

        public bool IsSelectAll
        {
            get { return _IsSelectAll; }

            set
            {
                Set(() => IsSelectAll, ref _IsSelectAll, value);
            }

        }

        /// <summary>
        /// Shows the busy overlay while copy, paste and clone run. Unlike IsSelectAll, which goes
        /// through Set, it raises a change notice even when the value is unchanged.
        /// </summary>
        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// True only when LanguageSetting.CurrentCpsVersion is 1; set once in InitialDatas.
        /// </summary>
        private bool _isShowInternalTestFunc;
        public bool IsShowInternalTestFunc
        {
            get
            {
                return _isShowInternalTestFunc;
            }
            set
            {
                _isShowInternalTestFunc = value;
                RaisePropertyChanged(() => IsShowInternalTestFunc);
            }
        }


        /// <summary>
        /// Commands bound from the view; the constructor points each one it assigns at the matching
        /// On... handler in the Command region.
        /// </summary>
        public RelayCommand CreateTemplateCommand { get; private set; }
        public RelayCommand RealoadConfigCommand { get; private set; }
        public RelayCommand<string> DeleteTemplateCommand { get; private set; }
        public RelayCommand MultiDeleteTemplateCommand { get; private set; }
        public RelayCommand<string> ShowTemplateInfoCommand { get; private set; }
        public RelayCommand SeachTemplateInfoCommand { get; private set; }
        public RelayCommand ReadFrequencyCommand { get; private set; }
        public RelayCommand<bool> SelectOrUnSelectAllCommand { get; private set; }
        public RelayCommand CheckDataCommand { get; private set; }
        public RelayCommand<string> WriteTemplateCommand { get; private set; }
        public RelayCommand<string> TransformTemplateCommand { get; private set; }
        public ICommand MouseDoubleClickCommand { get; private set; }
        public RelayCommand<string> ExportExeclCommand { get; private set; }
        public RelayCommand<string> ExportTemplateCommand { get; private set; }
        public RelayCommand ImportTemplateCommand { get; private set; }
        public ICommand MouseLeftButtonUpCommand { get; private set; }
        public RelayCommand ConvertTemplateCommand { get; private set; }
        public RelayCommand CopyTemplatesCommand { get; private set; }
        public RelayCommand PasteTemplateCommand { get; private set; }
        public RelayCommand CloneTemplateCommand { get; private set; }
        public ICommand ExportTemplateParamStoreCommand { get; private set; }
        /// <summary>
        /// Rows of the page shown in the grid. Query and paging tasks replace the whole collection,
        /// while delete, paste and clone add or remove rows in place; assigning the same instance
        /// raises no change notice.
        /// </summary>
        private ObservableCollection<TemplateModel> _templates;
        public ObservableCollection<TemplateModel> Templates
        {
            get
            {
                return _templates;
            }
            set
            {
                if (_templates != value)
                {
                    _templates = value;
                    this.RaisePropertyChanged(() => this.Templates);
                }
            }
        }

        /// <summary>
        /// Starts collapsed.
        /// </summary>
        private Visibility _loadingVisibility = Visibility.Collapsed;
        public Visibility LoadingVisibility
        {
            get
            {
                return _loadingVisibility;
            }
            set
            {
                _loadingVisibility = value;
                this.RaisePropertyChanged(() => this.LoadingVisibility);
            }
        }

        /// <summary>
        /// Localized text shown with the busy overlay, set just before each copy, paste or clone
        /// task starts.
        /// </summary>
        private string _loadTips;
        public string LoadTips
        {
            get
            {
                return _loadTips;
            }
            set
            {
                _loadTips = value;
                this.RaisePropertyChanged(() => this.LoadTips);
            }
        }

        /// <summary>
        /// Cleared while paste and clone run so the page cannot be used until the worker task has
        /// finished.
        /// </summary>
        private bool _isTemplatePageEnable = true;
        public bool IsTemplatePageEnable
        {
            get
            {
                return _isTemplatePageEnable;
            }

            set
            {
                _isTemplatePageEnable = value;
                RaisePropertyChanged(() => IsTemplatePageEnable);
            }
        }

        /// <summary>
        /// Number of pages, computed by ceiling division of the total count by PageSize in the
        /// query methods, e.g. 41 templates with PageSize 20 give 3 pages.
        /// </summary>
        private int _totalPage = 0;
        public int TotalPage
        {
            get
            {
                return _totalPage;
            }

            set
            {
                _totalPage = value;
                RaisePropertyChanged(() => TotalPage);
            }
        }

        /// <summary>
        /// 1-based page number. GetCurrentDatas returns an empty page for values below 1, and the
        /// delete handlers pull it back to TotalPage when it runs past the end.
        /// </summary>
        private int _currentPage = 1;
        public int CurrentPage
        {
            get
            {
                return _currentPage;
            }

            set
            {
                _currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
            }
        }

        /// <summary>
        /// Rows per page, default 20. It must stay above zero because the query methods divide by
        /// it and use it as the Take count.
        /// </summary>
        private int _pageSize = 20;
        public int PageSize
        {
            get
            {
                return _pageSize;
            }

            set
            {
                _pageSize = value;
                RaisePropertyChanged(() => PageSize);
            }
        }

        private int _pageIndex;
        public int PageIndex
        {
            get
            {
                return _pageIndex;
            }
            set
            {
                _pageIndex = value;
                RaisePropertyChanged(() => PageIndex);
            }
        }

        /// <summary>
        /// Total number of templates in the list last paged by a query method. When that list is
        /// empty, GetData still reports 1, so TotalCount shows 1 and TotalPage becomes 1.
        /// </summary>
        private int _totalCount;
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                RaisePropertyChanged(() => TotalCount);
            }
        }

        public RelayCommand PageChangedCommand { get; set; }
        /// <summary>
        /// Reloads the current page on a worker task from the filtered list (GetFilterTemplates),
        /// not the raw list. It then restores each row's tick from SelectDictionary, so ticks made
        /// on other pages are kept, and recomputes IsSelectAll. TotalPage and TotalCount are not
        /// recomputed here; they come from the last query.
        /// </summary>
        private void OnPageChangedCommand()
        {
            Task.Factory.StartNew(() =>
            {
                Templates = QueryData(CurrentPage, PageSize);
                foreach (var item in Templates)
                {
                    if (SelectDictionary.ContainsKey(item.Guid))
                        item.IsSelected = SelectDictionary[item.Guid];
                }
                RefreshIsSelectedAll();
            });
        }

        /// <summary>
        /// Set by OnSearchTemplateCommand when a name filter or a product type other than All is
        /// active. OnMultiDeleteTemplateCommand then deletes only the ticked rows of the visible
        /// page instead of every ticked Guid in SelectDictionary.
        /// </summary>
        private bool _isOnSearched = false;
        public RelayCommand<List<TemplateBase>> QueryCommand { get; set; }
        /// <summary>
        /// Requeries page CurrentPage of either the whole header list (null parameter) or the given
        /// list, recomputes the paging totals, restores ticks from SelectDictionary and recomputes
        /// IsSelectAll. The Messenger handlers and SaveImportTemplate call it with null after the
        /// header list changes.
        /// </summary>
        private void OnQueryCommand(List<TemplateBase> parameter)
        {
            Task.Factory.StartNew(() =>
            {
                int total = 0;
                Templates = parameter == null ? GetData(PageSize, out total) : GetData(PageSize, out total, parameter);
                // Ceiling division: 40 templates with PageSize 20 give 2 pages, and 41 give 3
                // pages.
                if (total % PageSize == 0)
                {
                    TotalPage = total / PageSize;
                }
                else
                {
                    TotalPage = (total / PageSize) + 1;
                }
                TotalCount = total;

                foreach (var item in Templates)
                {
                    if (SelectDictionary.ContainsKey(item.Guid))
                        item.IsSelected = SelectDictionary[item.Guid];
                }


                RefreshIsSelectedAll();

                // Runs after the ticks were restored, so any Guid not yet tracked is added as
                // unticked and later page loads find an entry for it.
                AddSelectedRecord(DataCenter.Instance.TemplateHeaderFiles);
            });
        }

        /// <summary>
        /// 從記錄Dictionary中取需要load的模板對象
        /// </summary>
        /// <returns></returns>
        private IEnumerable<TemplateBase> GetSelectedTemplateModels()
        {
            // Keeps the header files whose Guid is ticked in SelectDictionary, across all pages,
            // in the order of TemplateHeaderFiles. The inner query over SelectDictionary is
            // re-evaluated for each header, and ToList fixes the result before the caller deletes.
            var models = DataCenter.Instance.TemplateHeaderFiles.Where(t => SelectDictionary.Where(x => x.Value == true).Select(guid => guid.Key).Contains(t.Guid));
            return models.ToList();
        }

        private Task SyncQuery(List<TemplateBase> parameter)
        {
            // Same steps as OnQueryCommand, but the task is returned so a caller can await it.
            return Task.Factory.StartNew(() =>
            {
                int total = 0;
                Templates = parameter == null ? GetData(PageSize, out total) : GetData(PageSize, out total, parameter);
                if (total % PageSize == 0)
                {
                    TotalPage = total / PageSize;
                }
                else
                {
                    TotalPage = (total / PageSize) + 1;
                }
                TotalCount = total;

                foreach (var item in Templates)
                {
                    if (SelectDictionary.ContainsKey(item.Guid))
                        item.IsSelected = SelectDictionary[item.Guid];
                }


                RefreshIsSelectedAll();

                AddSelectedRecord(DataCenter.Instance.TemplateHeaderFiles);
            });
        }

        private Task RefreshDataGrid(List<TemplateBase> parameter = null)
        {
            // Reloads only the current page and the paging totals. Unlike the query methods it
            // neither restores ticks from SelectDictionary nor recomputes IsSelectAll, so new rows
            // carry the IsSelectAll value copied in by GetCurrentDatas. SearchTemplate blocks on
            // it with Wait.
            return Task.Factory.StartNew(() =>
            {
                int total = 0;
                Templates = parameter == null ? GetData(PageSize, out total) : GetData(PageSize, out total, parameter);
                if (total % PageSize == 0)
                {
                    TotalPage = total / PageSize;
                }
                else
                {
                    TotalPage = (total / PageSize) + 1;
                }
                TotalCount = total;
            });
        }

        private ObservableCollection<TemplateModel> GetData(int pageSize, out int totalCount, List<TemplateBase> templateDatas = null)
        {

            // Pages the given list or, when templateDatas is null, the whole DataCenter header
            // list. For a null or empty list it returns an empty collection but still reports a
            // total of 1, so callers compute one page rather than zero.
            ObservableCollection<TemplateModel> datas = new ObservableCollection<TemplateModel>();
            totalCount = 1;
            List<TemplateBase> allData = templateDatas == null ? DataCenter.Instance.TemplateHeaderFiles : templateDatas;
            if (allData != null && allData.Any())
            {
                totalCount = allData.Count;
                return GetCurrentDatas(CurrentPage, pageSize, allData);
            }
            else
            {
                return datas;
            }

        }

        private int UpdateData()
        {
            // Replaces the rows in place with every header, without paging, and returns the new
            // row count. When there are no headers it returns 0 and leaves Templates as it was.
            List<TemplateBase> allTemplateList = DataCenter.Instance.TemplateHeaderFiles;
            if (allTemplateList != null && allTemplateList.Count > 0)
            {
                Templates.Clear();
                foreach (var t in allTemplateList)
                {
                    Templates.Add(new TemplateModel(t));
                }

                return Templates.Count();
            }

            return 0;

        }

        private ObservableCollection<TemplateModel> QueryData(int pageIndex, int pageSize)
        {
            // Pages the list filtered by product type and name.
            var alltemplates = GetFilterTemplates();

            return GetCurrentDatas(pageIndex, pageSize, alltemplates);
        }

        private ObservableCollection<TemplateModel> GetCurrentDatas(int pageIndex, int pageSize, List<TemplateBase> alldatas)
        {
            // Builds one page of rows. It sorts alldatas in place by CreatedTime ascending, skips
            // (pageIndex - 1) * pageSize items and takes pageSize. Each row's ID is its 1-based
            // position in the sorted list, e.g. page 3 with size 20 numbers its rows 41 to 60, and
            // its IsSelected starts from the current IsSelectAll.
            ObservableCollection<TemplateModel> datas = new ObservableCollection<TemplateModel>();

            // A pageIndex below 1 gives a negative start, e.g. page 0 with size 20 gives -20, and
            // an empty page is returned.
            var start = (pageIndex - 1) * pageSize;
            if (start < 0)
            {
                return datas;
            }
            if (alldatas == null || !alldatas.Any())
            {
                return datas;
            }
            int count = 1;
            // List.Sort reorders the list passed in; when that list is
            // DataCenter.Instance.TemplateHeaderFiles, the shared header list itself is reordered
            // by creation time.
            alldatas.Sort((x, y) => x.CreatedTime.CompareTo(y.CreatedTime));
            var currentPages = alldatas.Skip((pageIndex - 1) * pageSize).Take(pageSize);
            foreach (TemplateBase u in currentPages)
            {
                var model = new TemplateModel(u);
                // count++ yields its value before incrementing, so the first row of page 1 gets ID
                // 0 + 1 = 1.
                model.ID = start + count++;
                model.IsSelected = _IsSelectAll;
                datas.Add(model);
                if (datas.Count > pageSize)
                {
                    break;
                }
            }
            return datas;

        }

        private SubProductType _selectProductType;
        /// <summary>
        /// Product type filter. GetFilterTemplates compares its ToString() with each header's
        /// SubType, and All turns that part of the filter off.
        /// </summary>
        public SubProductType SelectProductType
        {
            get
            {
                return _selectProductType;
            }
            set
            {
                _selectProductType = value;
                RaisePropertyChanged(() => SelectProductType);
            }
        }

        /// <summary>
        /// Items for the type filter, keyed by SubProductType with the text to display.
        /// InitialListSource rebuilds it by writing the field directly, without a change notice.
        /// </summary>
        private Dictionary<SubProductType, string> _productTypes = new Dictionary<SubProductType, string>();
        public Dictionary<SubProductType, string> ProductTypes
        {
            get
            {
                return _productTypes;
            }
            set
            {
                _productTypes = value;
                RaisePropertyChanged(() => ProductTypes);
            }
        }

        private string _filterTemplateName;
        /// <summary>
        /// Name filter, matched case-insensitively as a substring. InitialDatas sets it to empty,
        /// which matches every name.
        /// </summary>
        public string FilterTemplateName
        {
            get
            {
                return _filterTemplateName;
            }
            set
            {
                _filterTemplateName = value;
                RaisePropertyChanged(() => FilterTemplateName);
            }
        }

        /// <summary>
        /// Tick state per template Guid, kept across pages and searches. Loaded rows copy
        /// IsSelected from it, RefreshSelectedRecord writes rows back for Guids already present,
        /// and multi-delete reads it when no search is active. New Guids enter only through
        /// AddSelectedRecord and InitialDatas.
        /// </summary>
        Dictionary<string, bool> SelectDictionary = new Dictionary<string, bool>();

        /// <summary>
        /// Templates with their parameter stores loaded, filled by OnCopyTemplatesCommand and read
        /// by OnPasteTemplateCommand. Paste leaves the list as it is, so the same copy can be
        /// pasted more than once.
        /// </summary>
        List<TemplateModel> _copyedTemplates = new List<TemplateModel>();

        /// <summary>
        /// Working list for a single clone run; cleared at the start of each run.
        /// </summary>
        private List<TemplateBase> _clonedTemplates = new List<TemplateBase>();

        public ICommand SearchTemplateCommand { get; set; }

        /// <summary>
        /// Returns a new list of headers whose Name contains FilterTemplateName, ignoring case,
        /// and, unless the type is All, whose SubType equals the selected type's name. It reads the
        /// backing fields, so it relies on InitialDatas having set _filterTemplateName to a
        /// non-null string.
        /// </summary>
        private List<TemplateBase> GetFilterTemplates()
        {
            List<TemplateBase> templates = null;

            if (_selectProductType != SubProductType.All)
                templates = DataCenter.Instance.TemplateHeaderFiles.Where(t => t.SubType == _selectProductType.ToString() && t.Name.ToLower().Contains(_filterTemplateName.ToLower())).ToList();
            else
                templates = DataCenter.Instance.TemplateHeaderFiles.Where(t => t.Name.ToLower().Contains(_filterTemplateName.ToLower())).ToList();

            return templates;
        }
        #endregion INDEX PAGE Properties


        public TemplateViewModel()
        {
            // Creates the commands, then runs QueryCommand once to fill the first page on a worker
            // task, subscribes to three Messenger tokens and finally calls InitialDatas. Because
            // the query passes null, it pages the unfiltered header list and does not read the
            // filter fields that InitialDatas sets afterwards.
            Templates = new ObservableCollection<TemplateModel>();

            RealoadConfigCommand = new RelayCommand(OnRealoadConfigCommand);
            CreateTemplateCommand = new RelayCommand(OnCreateTemplateCommand);
            DeleteTemplateCommand = new RelayCommand<string>(OnDeleteTemplateCommand);
            MultiDeleteTemplateCommand = new RelayCommand(OnMultiDeleteTemplateCommand);
            ShowTemplateInfoCommand = new RelayCommand<string>(OnShowTemplateInfoCommand);
            SeachTemplateInfoCommand = new RelayCommand(OnSeachTemplateInfoCommand);
            QueryCommand = new RelayCommand<List<TemplateBase>>(OnQueryCommand);
            PageChangedCommand = new RelayCommand(OnPageChangedCommand);
            SelectOrUnSelectAllCommand = new RelayCommand<bool>(OnSelectOrUnSelectAllCommand);
            CheckDataCommand = new RelayCommand(OnCheckDataCommand);
            ReadFrequencyCommand = new RelayCommand(OnReadFrequencyCommand);
            WriteTemplateCommand = new RelayCommand<string>(OnWriteTemplateCommand);
            TransformTemplateCommand = new RelayCommand<string>(OnTransformTemplateCommand);
            MouseDoubleClickCommand = new RelayCommand<MouseButtonEventArgs>(OnMouseDoubleClickCommand);
            ExportExeclCommand = new RelayCommand<string>(OnExportExeclCommand);
            ExportTemplateCommand = new RelayCommand<string>(OnExportTemplateCommand);
            ImportTemplateCommand = new RelayCommand(OnImportTemplateCommand);
            ConvertTemplateCommand = new RelayCommand(OnConvertTemplateCommand);
            CloneTemplateCommand = new RelayCommand(OnCloneTemplateCommand);
            SearchTemplateCommand = new RelayCommand(OnSearchTemplateCommand);
            ExportTemplateParamStoreCommand = new RelayCommand<string>(OnExportTemplateParamStore);
            MouseLeftButtonUpCommand = new RelayCommand<MouseButtonEventArgs>(OnMouseLeftButtonUpCommand);
            QueryCommand.Execute(null);
            // Create and delete messages both lead to a requery, and SendMessage text is shown in
            // an auto-closing window; Cleanup removes these same three registrations.
            Messenger.Default.Register<TemplateModel>(this, BizTokens.CreateTemplate, MessengerNewTemplate);
            Messenger.Default.Register<TemplateBase>(this, BizTokens.DeleteTemplateToDataGrid, MessengerRefreshTemplate);
            Messenger.Default.Register<string>(this, BizTokens.SendMessage, MessengerSendMessage);
            InitialDatas();
        }

        #region Command
        private void OnConvertTemplateCommand()
        {
            // Opens the conversion dialog modally; its result is not acted on here.
            ConvertTemplateView view = new ConvertTemplateView();
            bool b = view.ShowDialog();
            if (b) 
            { 
            }
        }

        private void OnMouseLeftButtonUpCommand(MouseButtonEventArgs e)
        {
            // Hit-tests the point under the mouse inside the parent of the event source and walks
            // up the visual tree until it meets a DataGridRow or reaches the root. It requires the
            // source and its parent to be FrameworkElements.
            var eventRoutedEventArgs = (System.Windows.RoutedEventArgs)e;
            var element = eventRoutedEventArgs.Source as System.Windows.FrameworkElement;
            var parent = element.Parent as System.Windows.FrameworkElement;
            Point pointToWindow = e.GetPosition(parent);
            IInputElement inputElement = parent.InputHitTest(pointToWindow);
            for (DependencyObject d = inputElement as DependencyObject; null != d; d = VisualTreeHelper.GetParent(d))
            {
                if (d is DataGridRow)
                {
                    return;
                }
            }
        }

        private void OnExportTemplateParamStore(string guid)
        {
            // Asks for a target path, creates a directory there, then on a worker task loads the
            // chosen row's parameter stores and writes them as RCDB files through
            // TemplateFile.SaveRCDB. Success is announced on the SendMessage token; a false result
            // or an exception shows a message through the dispatcher, and an exception is also
            // logged.
            string filePath = string.Empty;
            SaveFileDialog dialog = new SaveFileDialog();

            bool? result = dialog.ShowDialog();
            // The export stops here when the dialog is cancelled, before any directory is created.
            if (result == false) return;
            filePath = dialog.FileName;

            // The name picked in the save dialog is used as a folder path; CreateDirectory does
            // nothing when that folder already exists.
            Directory.CreateDirectory(filePath);

            var task = Task.Factory.StartNew(() =>
            {

                try
                {

                    // Only rows of the current page are searched, so the Guid must belong to a
                    // visible row or the TemplateNotExist message is shown.
                    var template = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
                    if (template == null) throw new Exception(LanguagePackage.FindKey("TemplateNotExist"));
                    var templateBase = GetTemplateDetail(template).ToTemplateBase();
                    var result = TemplateFile.SaveRCDB(templateBase, filePath);
                    if (result)
                    {
                        Messenger.Default.Send<string>(LanguagePackage.FindKey("TemplateExportSucc"), BizTokens.SendMessage);
                    }
                    else
                    {
                        ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed"));
                    }
                }
                catch (Exception ex)
                {

                    ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed") + String.Format(":{0}", ex.Message));
                    LogBuilder.Logger.ErrorFormat("Export template exception", ex);
                }

            });


        }

        private void MessengerNewTemplate(TemplateModel e)
        {
            // Requeries the current page of the whole header list; the message payload is not
            // used.
            QueryCommand.Execute(null);
        }

        private void MessengerSendMessage(string e)
        {
            // Handler for the SendMessage token, which export, import and paste use to report
            // success.
            AutoCloseWindow.ShowDialog(e, 100, 300);
        }

        private void MessengerRefreshTemplate(TemplateBase e)
        {
            QueryCommand.Execute(null);
        }

        public void SwitchLanguageDatas()
        {
            // Rebuilds the product-type items so the All entry takes the current language, then
            // raises change notices for both the list and the selection, because InitialListSource
            // writes the backing field without notifying.
            InitialListSource();
            RaisePropertyChanged(() => ProductTypes);
            RaisePropertyChanged(() => SelectProductType);
        }

        private async void OnCopyTemplatesCommand()
        {
            // Copies the ticked rows of the current page into _copyedTemplates. For each row it
            // loads the full parameter stores through GetTemplateDetail and keeps file path, ID,
            // size, SN and TEIorESN from the grid row. Nothing happens when no row is ticked;
            // after the await, IsBusy is cleared and a success message is shown.
            if (Templates != null && Templates.Any(x => x.IsSelected))
            {
                IsBusy = true;
                LoadTips = LanguagePackage.FindKey("CopyingTemplate");
                var task = Task.Factory.StartNew(() =>
                {
                    var models = Templates.Where(x => x.IsSelected).ToList();
                    // Clearing first makes each copy replace, rather than extend, the previous
                    // one.
                    _copyedTemplates.Clear();
                    foreach (var item in models)
                    {

                        TemplateModel copyedTemplate = GetTemplateDetail(item);

                        TemplateModel tm = new TemplateModel(copyedTemplate.ToTemplateBase());
                        tm.FilePath = item.FilePath;
                        tm.ID = item.ID;
                        tm.Size = item.Size;
                        tm.SN = item.SN;
                        tm.TEIorESN = item.TEIorESN;
                        _copyedTemplates.Add(tm);
                    }
                });

                await task;
                IsBusy = false;
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("CopySuccess"), 100, 300);
            }
        }

        private async void OnPasteTemplateCommand()
        {
            // Saves every copied template as a new one: a deep clone with a new Guid, CreatedTime
            // set to now, an ID one above the largest ID now in Templates and a unique name. Each
            // saved file is added to the DataCenter header list and the header XML is rewritten
            // after it. The saved rows are appended to Templates only after the task ends.
            if (_copyedTemplates != null && _copyedTemplates.Any())
            {
                List<TemplateModel> needAddList = new List<TemplateModel>();
                IsBusy = true;
                LoadTips = LanguagePackage.FindKey("PasteingTempte");
                IsTemplatePageEnable = false;
                var task = Task.Factory.StartNew(() =>
                {
                    foreach (var tm in _copyedTemplates)
                    {
                        TemplateBase templateBase = tm.ToTemplateBase().DeepClone();
                        // A fresh CreatedTime places the pasted template last when GetCurrentDatas
                        // sorts by creation time.
                        templateBase.CreatedTime = DateTime.Now;
                        LogBuilder.Logger.Info(String.Format(""));
                        TemplateModel templateModel = new TemplateModel(templateBase);
                        templateModel.FilePath = tm.FilePath;
                        templateModel.Size = tm.Size;
                        templateModel.SN = tm.SN;
                        templateModel.TEIorESN = tm.TEIorESN;
                        // IDs continue from the highest ID among the rows currently in Templates,
                        // or start at 1 when the page is empty.
                        var id = Templates.Any() == false ? 0 : Templates.Max(t => t.ID);
                        templateModel.ID = id + 1;
                        templateModel.Guid = Guid.NewGuid().ToString();
                        // Unique name: the localized copy suffix is appended, and while that name
                        // is taken by a row in Templates a counter starting at 2 is added, e.g.
                        // name + suffix, then name + suffix + 2, then + 3. Only names on the
                        // current page are checked.
                        var copyiedNames = Templates.Select(t => t.Name).ToList();
                        var copyiedName = templateModel.Name + LanguagePackage.FindKey("CopyiedData");
                        int i = 1;
                        var newName = copyiedName;
                        while (copyiedNames.Contains(newName))
                        {
                            i += 1;
                            newName = copyiedName + i;
                        }
                        templateModel.Name = newName;
                        var newTemplateBase = templateModel.ToTemplateBase();
                      

                        var resultSave = TemplateFile.Save(newTemplateBase);
                        if (resultSave)
                        {
                            needAddList.Add(templateModel);
                            //保存之前的文件Size已变，不更新会影响到模板的快速锁定；
                            DataCenter.Instance.AddTemplateHeaderFile(newTemplateBase.SimpleClone());
                            // Rewrites the serialized header list after each saved template.
                            TemplateHeaderFile.IntialHeaderXML();
                        }
                    }
                });
                await task;
                // A null payload on the delete token makes every registered receiver, this view
                // model included, run a requery before the pasted rows are appended here.
                Messenger.Default.Send<TemplateBase>(null,BizTokens.DeleteTemplateToDataGrid);
                needAddList.ForEach(x => Templates.Add(x));
                IsBusy = false;
                IsTemplatePageEnable = true;
            }
        }

        private async void OnCloneTemplateCommand()
        {
            // Clones the ticked rows of the current page at file level: CloneTemplateFile copies
            // the source .tpl and rewrites only its header. Names are made unique against every
            // header in DataCenter, not just the current page, and the ID is the header count plus
            // one. Successful clones are appended to Templates, tracked as unticked in
            // SelectDictionary, and the page is reloaded without changing CurrentPage.
            if (Templates == null || !Templates.Any(x => x.IsSelected))
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("NoSelectTemplateTips"), 100, 300);
                return;
            }

            IsBusy = true;
            LoadTips = LanguagePackage.FindKey("CloningTemplateTips");
            IsTemplatePageEnable = false;
            List<TemplateModel> needAddList = new List<TemplateModel>();
            var task = Task.Factory.StartNew(() =>
            {
                var models = Templates.Where(x => x.IsSelected).ToList();
                _clonedTemplates.Clear();
                foreach (var item in models)
                {
                    _clonedTemplates.Add(item.ToTemplateBase());
                }

                foreach (var sourceTemplate in _clonedTemplates)
                {
                    TemplateBase templateBase = sourceTemplate.SimpleClone();
                    templateBase.CreatedTime = DateTime.Now;
                    TemplateModel templateModel = new TemplateModel(templateBase);
                    // e.g. with 45 headers the next clone gets ID 46; the count grows as each
                    // successful clone is added to DataCenter below.
                    var id = Templates.Any() ? DataCenter.Instance.TemplateHeaderFiles.Count : 0;
                    templateModel.ID = id + 1;
                    templateModel.Guid = Guid.NewGuid().ToString();
                    // Same suffix-and-counter naming as paste, but checked against all stored
                    // header names.
                    var clonedNames = DataCenter.Instance.TemplateHeaderFiles.Select(t => t.Name).ToList();
                    var clonedName = templateModel.Name + LanguagePackage.FindKey("CopyiedData");
                    int i = 1;
                    var newName = clonedName;
                    while (clonedNames.Contains(newName))
                    {
                        i += 1;
                        newName = clonedName + i;
                    }
                    templateModel.Name = newName;
                    var newTemplateBase = templateModel.ToTemplateBase();

                    // The first argument locates the source file by its Guid and the second
                    // supplies the new header written into the copied archive.
                    var resultClone = CloneTemplateFile(templateBase, newTemplateBase);
                    if (resultClone)
                    {
                        needAddList.Add(templateModel);
                        DataCenter.Instance.AddTemplateHeaderFile(newTemplateBase.SimpleClone());
                        TemplateHeaderFile.IntialHeaderXML();
                    }
                }
            });
            await task;
            needAddList.ForEach(x => Templates.Add(x));
            // Registers the new Guids as unticked so later page loads find an entry for them.
            AddSelectedRecord(needAddList);
            // false keeps the current page; SearchTemplate blocks until the reload task has
            // finished.
            SearchTemplate(false);
            IsTemplatePageEnable = true;
            IsBusy = false;
        }

        private void OnImportTemplateCommand()
        {
            string filePath = string.Empty;
            // Imports a .tpl on a worker task. The template's model number must match a known one
            // after dropping one character at index 1 and then three characters at index 11 of the
            // result from both strings; a model number too short for those removals throws and
            // lands in the catch. No existing template may already carry the file's base name. A
            // newer RCDB version than the application's is rejected, an older one is upgraded if
            // the user agrees, and an equal one is saved as is.
            OpenFileDialog dialog = new OpenFileDialog() { Filter = "Import Template(*.tpl)|*.tpl" };
            bool? result = dialog.ShowDialog();
            if (result == false) return;
            filePath = dialog.FileName;

            var task = Task.Factory.StartNew(() =>
            {
                try
                {

                    TemplateBase template = TemplateFile.LoadFromFilePath(filePath);
                    if (!ModelNumberFactory.Instance.ModelNumbers.Select(x => x.ModelNumber.Remove(1, 1).Remove(11, 3)).Contains(template.ModelNumber.Remove(1, 1).Remove(11, 3)))
                    {
                        ShowMessageBox(LanguagePackage.FindKey("ModelNumberMatchedFailure"));
                        return;
                    }
                    var templateFileName = Path.GetFileNameWithoutExtension(filePath);
                    var temp = DataCenter.Instance.TemplateHeaderFiles.FirstOrDefault(x => x.Name == templateFileName);
                    if (temp != null)
                    {
                        ShowMessageBox(LanguagePackage.FindKey("ImportTemplateExist") + temp.Name);
                        return;
                    }
                    if (template == null)
                    {
                        ShowMessageBox(LanguagePackage.FindKey("InvalidTemplate"));
                        return;
                    }

                    // Versions are compared as trimmed strings with string.Compare, which is
                    // culture-sensitive text order rather than numeric order, e.g. "10" sorts
                    // before "9".
                    if (string.Compare(template.RcdbVersion.Trim(), VersionInfo.RCDBVersion.Trim()) > 0)
                    {
                        ShowMessageBox(LanguagePackage.FindKey("RCDBMatchError"));
                        return;
                    }
                    if (string.Compare(template.RcdbVersion.Trim(), VersionInfo.RCDBVersion.Trim()) < 0)
                    {
                        var tplUpgradeResult = CMessageBox.Show(LanguagePackage.FindKey("RCDBUpgradeTips"), CMessageBoxButton.YESNO);

                        if (tplUpgradeResult == CMessageBoxResult.Yes)
                        {
                            // Sets the main window busy; every exit of the upgrade below, the
                            // successful save and the catch all send false on the same token to
                            // clear it.
                            Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(true, LanguagePackage.FindKey("Loading")), BizTokens.SetMainWindowBusy);

                            //计算需要的各种路径

                            string oldJsonPath = string.Empty;
                            string oldRcdbPath = string.Empty;
                            // Shipped RCDB folder under the application directory; CopyFolder
                            // below replaces this path with a temp copy so the merge writes into
                            // the copy.
                            string newRcdbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RCDB", "DMR");


                            //前台语言
                            string frontLanguagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RCDB", "Json", "Description.txt");

                            //解压Json-pack文件,tpl中
                            string tplTempDirectory = UnzipTPL(filePath);
                            // UnzipTPL returns null on failure and Directory.Exists(null) is
                            // false, so a failed unzip is caught by this test.
                            if (!Directory.Exists(tplTempDirectory))
                            {
                                CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") + ": " + LanguagePackage.FindKey("UnzipTPLError"));
                                LogBuilder.Logger.Error("template upgrade:UnzipTPL error...");
                                Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(false, ""), BizTokens.SetMainWindowBusy);
                                return;
                            }

                            //取old-json
                            oldJsonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RcdbJsons", template.RcdbVersion + ".txt");

                            //解压Hps文件，取到Rcdb文件
                            List<string> rcdbFileFolders = new List<string>();
                            // Each non-header member of the unzipped .tpl is unzipped into a
                            // folder named after it; the folder names come back in
                            // rcdbFileFolders.
                            bool hpsUnzipResult = UnzipHPS(tplTempDirectory, out rcdbFileFolders);
                            if (hpsUnzipResult)
                            {
                                // Gathers the RCDB files from those folders into one new temp
                                // folder used as the merge input.
                                oldRcdbPath = GetRcdbPath(tplTempDirectory, rcdbFileFolders);
                            }
                            else
                            {
                                CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") + ": " + LanguagePackage.FindKey("UnzipHPSError"));
                                LogBuilder.Logger.Error("template upgrade:UnzipHPS error...");
                                Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(false, ""), BizTokens.SetMainWindowBusy);
                                return;
                            }

                            //copy模板结构 
                            newRcdbPath = CopyFolder(newRcdbPath);

                            #region file check

                            // The four inputs are checked only after the unzip and copy steps;
                            // each failed check shows a localized error, logs it, clears the busy
                            // state and abandons the import.
                            if (!File.Exists(oldJsonPath))
                            {
                                CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") + ": " + LanguagePackage.FindKey("NotExistsOldJson"));
                                LogBuilder.Logger.Error("template upgrade: Not Exists Old Json...");
                                Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(false, ""), BizTokens.SetMainWindowBusy);
                                return;
                            }
                            if (!File.Exists(frontLanguagePath))
                            {
                                CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") + ": " + LanguagePackage.FindKey("NotExistsNewJson"));
                                LogBuilder.Logger.Error("template upgrade: Not Exists New Json...");
                                Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(false, ""), BizTokens.SetMainWindowBusy);
                                return;
                            }
                            if (!Directory.Exists(oldRcdbPath))
                            {
                                CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") + ": " + LanguagePackage.FindKey("NotExistsOldRcdb"));
                                LogBuilder.Logger.Error("template upgrade: Not Exists Old Rcdb...");
                                Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(false, ""), BizTokens.SetMainWindowBusy);
                                return;
                            }
                            if (!Directory.Exists(newRcdbPath))
                            {
                                CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") + ": " + LanguagePackage.FindKey("NotExistsNewRcdb"));
                                LogBuilder.Logger.Error("template upgrade: Not Exists New Rcdb...");
                                Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(false, ""), BizTokens.SetMainWindowBusy);
                                return;
                            }

                            #endregion file check

                            //将模板版本的RCDB 合并到 CPS 对应产品版本的RCDB 文件中
                            CRcdbMerge merge = new CRcdbMerge();
                            // The merge is told the template's model number before UpgradeRcdb
                            // runs; a nonzero result from UpgradeRcdb is treated as failure.
                            merge.ModelNumber = template.ModelNumber;
                            var mergeResult = merge.UpgradeRcdb(oldRcdbPath, oldJsonPath, newRcdbPath, frontLanguagePath);
                            if (mergeResult != 0)
                            {
                                CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail"));
                                LogBuilder.Logger.Error("template upgrade:Merge RCDB error...");
                                Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(false, ""), BizTokens.SetMainWindowBusy);
                                return;
                            }

                            //重新加载RCDB文件
                            List<ParamStore> paramStores = ParamStoreFile.LoadRCDBFiles(Directory.GetFiles(newRcdbPath).ToList());
                            // The files of the merged folder become the template's parameter
                            // stores, replacing those the .tpl carried.
                            template.ParamStores = new List<ParamStore>(paramStores);
                            // Records which folder is being deleted so that a failure is logged
                            // with the folder that could not be removed.
                            var tempOldPath = "oldRcdbPath-->" + oldRcdbPath;
                            try
                            {
                                // The merge inputs and outputs are deleted before saving, because
                                // the parameter stores were already loaded from the merged files;
                                // a delete error is only logged and the import continues.
                                Directory.Delete(oldRcdbPath, true);

                                tempOldPath = "newRcdbPath-->" + newRcdbPath;
                                Directory.Delete(newRcdbPath, true);
                            }
                            catch (Exception ex)
                            {
                                LogBuilder.Logger.Error("Delete temp file error: " + tempOldPath, ex);
                            }

                            var templateName = Path.GetFileNameWithoutExtension(filePath);
                            // The upgraded template is saved under the file's base name with a new
                            // Guid and the application's RCDB version.
                            SaveImportTemplate(template, templateName);

                            Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(false, ""), BizTokens.SetMainWindowBusy);
                        }
                        else
                        {
                            //导入模板版本低于新建模板版本，且用户选择不升级模板
                            return;
                        }
                    }
                    else
                    {
                        var templateName = Path.GetFileNameWithoutExtension(filePath);
                        SaveImportTemplate(template, templateName);
                    }
                }
                catch (Exception ex)
                {
                    ShowMessageBox(LanguagePackage.FindKey("ImportTempalteFailed"));
                    LogBuilder.Logger.ErrorFormat("Import template exception", ex);
                    Messenger.Default.Send<Tuple<bool, string>>(Tuple.Create<bool, string>(false, ""), BizTokens.SetMainWindowBusy);
                }
            });
        }

        private void OnExportTemplateCommand(string guid)
        {
            string filePath = string.Empty;
            // Writes the chosen row, with its parameter stores loaded from disk, to a .tpl at the
            // picked path on a worker task, then disposes the loaded copy. The Guid is looked up
            // among the rows of the current page only.
            SaveFileDialog dialog = new SaveFileDialog() { Filter = "Export Template(*.tpl)|*.tpl" };
            bool? result = dialog.ShowDialog();
            if (result == false) return;
            filePath = dialog.FileName;

            var task = Task.Factory.StartNew(() =>
            {
                try
                {

                    var template = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
                    if (template == null) throw new Exception(LanguagePackage.FindKey("TemplateNotExist"));
                    var templateBase = GetTemplateDetail(template).ToTemplateBase();
                    var result = TemplateFile.Save(templateBase, filePath);
                    if (result)
                    {
                        Messenger.Default.Send<string>(LanguagePackage.FindKey("TemplateExportSucc"), BizTokens.SendMessage);
                    }
                    else
                    {
                        ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed"));
                    }
                    // Dispose runs only when no exception was thrown before it; otherwise the
                    // catch shows and logs the error.
                    templateBase.Dispose();
                }
                catch (Exception ex)
                {

                    ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed") + String.Format(":{0}", ex.Message));
                    LogBuilder.Logger.ErrorFormat("Export template exception", ex);
                }

            });
        }

        private void OnExportExeclCommand(string guid)
        {
            string filePath = string.Empty;
            // Exports the visible parameters of one template to CSV: ConvertToDataTable builds one
            // row per parameter and CSVFileHelper writes the table. When the Guid is not on the
            // current page the table is null and nothing is written or reported.
            SaveFileDialog dialog = new SaveFileDialog() { Filter = "Export Template(*.csv)|*.csv" };
            bool? result = dialog.ShowDialog();
            if (result == false) return;
            filePath = dialog.FileName;
            var task = Task.Factory.StartNew(() =>
            {

                try
                {

                    DataTable dt = ConvertToDataTable(guid);

                    if (dt != null)
                    {
                        CSVFileHelper.SaveCSV(dt, filePath);
                        Messenger.Default.Send<string>(LanguagePackage.FindKey("TemplateParamsExportSucc"), BizTokens.SendMessage);
                    }

                }
                catch (Exception ex)
                {
                    Messenger.Default.Send<string>(LanguagePackage.FindKey("TemplateParamsExportFailed"), BizTokens.SendMessage);

                    LogBuilder.Logger.ErrorFormat("Export template exception", ex);
                }

            });
        }

        private void OnMouseDoubleClickCommand(MouseButtonEventArgs e)
        {

            // Finds the DataGridRow under the pointer by hit-testing inside the source's parent
            // and walking up the visual tree. If no row is found, or its DataContext is not a
            // TemplateModel, the click is ignored; otherwise the row's template is loaded with its
            // parameter stores and sent under ReadTemplate.
            var eventRoutedEventArgs = (System.Windows.RoutedEventArgs)e;
            var element = eventRoutedEventArgs.Source as System.Windows.FrameworkElement;
            var parent = element.Parent as System.Windows.FrameworkElement;
            Point pointToWindow = e.GetPosition(parent);
            IInputElement inputElement = parent.InputHitTest(pointToWindow);
            DependencyObject d = inputElement as DependencyObject;
            // Placeholder replaced when the walk finds a row; the d == null test below, not this
            // object, decides whether one was found.
            DataGridRow dr = new DataGridRow();
            for (; null != d; d = VisualTreeHelper.GetParent(d))
            {
                if (d is DataGridRow)
                {
                    dr = d as DataGridRow;
                    break;
                }
            }
            if (d == null) return;
            TemplateModel selectTem = dr.DataContext as TemplateModel;
            if (selectTem == null) return;
            TemplateModel detailTem = GetTemplateDetail(selectTem);
            Messenger.Default.Send<TemplateModel>(detailTem, BizTokens.ReadTemplate);

        }

        //核对数据
        private void OnCheckDataCommand()
        {
            // Runs after a row check box changes. The header box is ticked only when no row on the
            // page is unticked, which is also true for an empty page, unlike RefreshIsSelectedAll;
            // then the row states are written into SelectDictionary.
            IsSelectAll = !Templates.Any(x => !x.IsSelected);
            RefreshSelectedRecord();
        }

        private void OnSelectOrUnSelectAllCommand(bool isSelectAll)
        {
            // Ticks or unticks only the rows of the current page and records them; rows on other
            // pages keep their entries in SelectDictionary.
            foreach (var item in Templates)
            {
                item.IsSelected = isSelectAll;
            }
            RefreshSelectedRecord();
        }

        /// <summary>
        /// 写入产品指令
        /// </summary>
        private void OnWriteTemplateCommand(string guid)
        {
            // The Guid must match a row on the current page. The model number is checked the same
            // way as on import, Type and SubType are refreshed from it, and a clone of the header
            // is sent under LoadTemplate; unlike GetTemplateDetail, no parameter stores are loaded
            // here.
            var model = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
            if (!ModelNumberFactory.Instance.ModelNumbers.Select(x => x.ModelNumber.Remove(1, 1).Remove(11, 3)).Contains(model.ModelNumber.Remove(1, 1).Remove(11, 3)))
            {
                CMessageBox.Show(LanguagePackage.FindKey("ModelNumberMatchedFailure"));
                return;
            }
            model.Type = ModelNumberAdapter.Instance.GetModelNumber_ProductType(model.ModelNumber).ToString();
            model.SubType = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(model.ModelNumber).ToString();
            var template = model.ToTemplateBase();
            var workingTemplate = template.SimpleClone();
            var TemplateModelWorking = new TemplateModel(workingTemplate);
            Messenger.Default.Send<TemplateModel>(TemplateModelWorking, BizTokens.LoadTemplate);
        }

        private void OnTransformTemplateCommand(string guid)
        {
            // Loads the row's parameter stores and saves through TemplateFile.Save with the path
            // held in filePath, reporting through the same messages as export; no dialog is shown.
            string filePath = "";
            var task = Task.Factory.StartNew(() =>
            {
                try
                {
                    var template = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
                    if (template == null) throw new Exception(LanguagePackage.FindKey("TemplateNotExist"));
                    var templateBase = GetTemplateDetail(template).ToTemplateBase();
                    var resultSave = TemplateFile.Save(templateBase, filePath);
                    if (resultSave)
                    {
                        Messenger.Default.Send<string>(LanguagePackage.FindKey("TemplateExportSucc"), BizTokens.SendMessage);
                    }
                    else
                    {
                        ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed"));
                    }
                    templateBase.Dispose();
                }
                catch (Exception ex)
                {
                    ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed") + String.Format(":{0}", ex.Message));
                    LogBuilder.Logger.ErrorFormat("Export template exception", ex);
                }
            });
        }

        private void OnCreateTemplateCommand()
        {
            // A receiver of ShowNewTemplatePage shows the creation page; this view model is passed
            // along with the message.
            Messenger.Default.Send<TemplateViewModel>(this, BizTokens.ShowNewTemplatePage);
        }


        private void OnRealoadConfigCommand()
        {
            // Reloads both configuration singletons; the grid data is not touched.
            SerializeConfig.Instance.ReLoadConfig();
            SimpleRuleConfig.Instance.ReLoadConfig();
        }

        private void OnMultiDeleteTemplateCommand()
        {
            // With a search active, deletes only the ticked rows of the current page; otherwise it
            // deletes every template ticked in SelectDictionary, across all pages. Both paths ask
            // for confirmation, remove each header from DataCenter, delete its file, rewrite the
            // header XML after each item, reload the page without changing CurrentPage and drop
            // the Guids from SelectDictionary. CurrentPage is then pulled back if it now lies past
            // TotalPage.
            if (_isOnSearched)
            {
                List<TemplateModel> deleteTmpModelList = Templates.Where(t => t.IsSelected == true).ToList();

                if (!deleteTmpModelList.Any())
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("NoSelectTemplateTips"), 100, 300);
                    return;
                }

                CMessageBoxResult result = CMessageBox.Show(LanguagePackage.FindKey("SureDelSelctedTemplate"), LanguagePackage.FindKey("Warning"), CMessageBoxButton.YESNO, CMessageBoxImage.Exclamation);

                if (result == CMessageBoxResult.Yes)
                {
                    // Works on a separate list, so removing rows from Templates inside the loop
                    // does not disturb the iteration.
                    for (int i = 0, count = deleteTmpModelList.Count; i < count; i++)
                    {
                        DataCenter.Instance.RemoveTemplateHeaderFile(deleteTmpModelList[i].Guid);
                        TemplateFile.Delete(deleteTmpModelList[i].ToTemplateBase());
                        //get all template.对template的header进行序列化
                        TemplateHeaderFile.IntialHeaderXML();
                        Templates.Remove(deleteTmpModelList[i]);
                    }
                    SearchTemplate(false);
                    RemoveSelectedRecord(deleteTmpModelList);
                }
            }
            else
            {
                //依据解析的数据推算来获取当前被选中的模板.
                var deleteRecords = GetSelectedTemplateModels();

                if (!deleteRecords.Any())
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("NoSelectTemplateTips"), 100, 300);
                    return;
                }

                CMessageBoxResult result = CMessageBox.Show(LanguagePackage.FindKey("SureDelSelctedTemplate"), LanguagePackage.FindKey("Warning"), CMessageBoxButton.YESNO, CMessageBoxImage.Exclamation);

                if (result == CMessageBoxResult.Yes)
                {
                    foreach (var item in deleteRecords)
                    {
                        // A ticked template may sit on another page, so its row can be absent;
                        // then only the stored header and the file are deleted.
                        TemplateModel tm = Templates.FirstOrDefault(t => t.Guid == item.Guid);

                        DataCenter.Instance.RemoveTemplateHeaderFile(item.Guid);
                        TemplateFile.Delete(item);
                        if (tm !=null) Templates.Remove(tm);
                        //get all template.对template的header进行序列化
                        TemplateHeaderFile.IntialHeaderXML();
                    }

                    SearchTemplate(false);
                    RemoveSelectedRecord(deleteRecords);
                }
            }

            try
            {
                // e.g. deleting every row of the last of 3 pages leaves TotalPage at 2 and moves
                // CurrentPage from 3 to 2. Setting CurrentPage does not itself reload the rows.
                if (CurrentPage > TotalPage) CurrentPage = TotalPage;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("OnMultiDeleteTemplateCommand error : " + ex.ToString());
            }
        }

        private void OnReadFrequencyCommand()
        {
            // The view is disposed when the using block ends, right after Show returns.
            using (ReadFrequencyView frequencyview = new ReadFrequencyView())
            {
                frequencyview.Show();
            }
        }

        private void OnShowTemplateInfoCommand(string guid)
        {
            // Loads the row with its parameter stores and sends it under ReadTemplate, as a
            // double-click does; a Guid not on the current page reaches GetTemplateDetail as null,
            // which logs and returns null.
            TemplateModel selectTem = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
            TemplateModel detailTem = GetTemplateDetail(selectTem);

            Messenger.Default.Send<TemplateModel>(detailTem, BizTokens.ReadTemplate);
        }

        private void OnSeachTemplateInfoCommand()
        {
        }

        private async void OnDeleteTemplateCommand(string guid)
        {
            // Deletes one template after confirmation: removes the header, the file and the row,
            // rewrites the header XML, then awaits a reload of the current page. If page 1 is left
            // empty the header check box is cleared, and a page number past the end is pulled back
            // to TotalPage. The Guid stays in SelectDictionary.
            CMessageBoxResult result = CMessageBox.Show(LanguagePackage.FindKey("SureDelCurTemplate"), LanguagePackage.FindKey("Warning"), CMessageBoxButton.YESNO, CMessageBoxImage.Exclamation);

            if (result == CMessageBoxResult.Yes)
            {
                TemplateModel template = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
                DataCenter.Instance.RemoveTemplateHeaderFile(template.Guid);
                TemplateFile.Delete(template.ToTemplateBase());
                Templates.Remove(template);
                TemplateHeaderFile.IntialHeaderXML();
                await RefreshDataGrid();

                if (CurrentPage == 1 && (Templates == null || Templates.Count == 0))
                    IsSelectAll = false;
                if (CurrentPage > TotalPage)
                    CurrentPage = TotalPage;
            }
        }
        //搜索模板名称
        private void OnSearchTemplateCommand()
        {
            // Applies the filters from page 1, then records whether a filter is active; that flag
            // decides how multi-delete picks its targets.
            SearchTemplate();
            _isOnSearched = !_filterTemplateName.Equals(string.Empty) || !_selectProductType.Equals(SubProductType.All);

        }

        #endregion

        #region Helper

        public override void Cleanup()
        {
            // Removes the three registrations made in the constructor so Messenger stops calling
            // into this instance.
            Messenger.Default.Unregister<TemplateModel>(this, BizTokens.CreateTemplate, MessengerNewTemplate);
            Messenger.Default.Unregister<TemplateBase>(this, BizTokens.DeleteTemplateToDataGrid, MessengerRefreshTemplate);
            Messenger.Default.Unregister<string>(this, BizTokens.SendMessage, MessengerSendMessage);
            base.Cleanup();
        }

        private void InitialDatas()
        {
            // Sets the filter to all types with an empty name, then adds every known header Guid
            // to SelectDictionary as unticked; existing entries keep their value.
            IsShowInternalTestFunc = LanguageSetting.CurrentCpsVersion == 1;
            InitialListSource();
            _selectProductType = SubProductType.All;
            _filterTemplateName = string.Empty;

            DataCenter.Instance.TemplateHeaderFiles.ForEach(t =>
            {
                if (!SelectDictionary.ContainsKey(t.Guid))
                    SelectDictionary.Add(t.Guid, false);
            });
        }

        private void InitialListSource()
        {
            // Builds a new dictionary without a change notice; only the All entry is localized,
            // the other entries show the enum names.
            _productTypes = new Dictionary<SubProductType, string>();

            _productTypes.Add(SubProductType.All, LanguagePackage.FindKey("All"));

            _productTypes.Add(SubProductType.MobileStation, SubProductType.MobileStation.ToString());

            _productTypes.Add(SubProductType.TerminalStation, SubProductType.TerminalStation.ToString());

            _productTypes.Add(SubProductType.Analog, SubProductType.Analog.ToString());
        }

        private bool CloneTemplateFile(TemplateBase sourceTemplate, TemplateBase targetTemplate)
        {
            // Makes the clone's .tpl by copying the source file to the target Guid's path,
            // unzipping that copy into a fresh temp folder, replacing the header entry with
            // targetTemplate serialized, and zipping the folder's top-level files back over the
            // target path. It returns false when the source file is missing, the unzip fails or
            // serialization fails, and true once the zip step has run.
            string sourcePath = FileManager.GetTemplateFilePath(sourceTemplate.Guid); //getTemplateFile
            string targetPath = FileManager.GetTemplateFilePath(targetTemplate.Guid); //tpl


            // File.Copy without the overwrite flag throws when the target path already exists.
            if (!File.Exists(sourcePath)) return false;
            //文件拷贝
            File.Copy(sourcePath, targetPath);

            //文件解压,获取tpl中的header.data
            string tempUnzipPath = FileManager.TempFolder + "\\{" + Guid.NewGuid().ToString() + "}";
            // The folder name contains a new Guid in braces, so parallel clones do not share a
            // temp folder.
            if (!Directory.Exists(tempUnzipPath))
                Directory.CreateDirectory(tempUnzipPath);

            bool result = ZipFileHelper.UnZipFile(targetPath, tempUnzipPath);
            if (!result)
            {
                Directory.Delete(tempUnzipPath, true);
                return false;
            }

            //修改tpl的内容，对复制后的对象重新进行序列化，覆盖原先解压后的数据。
            string tempSerializeHeaderFile = tempUnzipPath + "\\" + FileNames.TemplateHeaderFile;
            // The header entry is deleted first so the serializer writes a fresh file rather than
            // into the old one.
            if (File.Exists(tempSerializeHeaderFile)) File.Delete(tempSerializeHeaderFile);
            //以tpl的组名形式recreate header.data File；
            var rcResult = TemplateFile.SerialObjectFile(tempSerializeHeaderFile, targetTemplate);
            if (!rcResult)
            {
                LogBuilder.Logger.Error("SerialObjectFile Error.");
                return false;
            }

            //解压得到相应的文件夹路径.recreate tpl .tpl文件需要创建
            List<string> files = Directory.GetFiles(tempUnzipPath).ToList();
            //重新创建tpl.tpl文件需要删除
            if (File.Exists(targetPath)) File.Delete(targetPath);
            // Only the top-level files are zipped, since Directory.GetFiles does not descend into
            // subfolders; the copied target was deleted just before so the archive is rebuilt.
            result = ZipFileHelper.CreateZipFile(files, targetPath);

            if (Directory.Exists(tempUnzipPath)) Directory.Delete(tempUnzipPath, true);
            return true;
        }
        #endregion

        private void ShowMessageBox(string message)
        {
            // Queues the auto-closing message on the UI thread through the dispatcher, so worker
            // tasks can call it; DispatcherHelper must have been initialized.
            DispatcherHelper.CheckBeginInvokeOnUI(() => AutoCloseWindow.ShowDialog(message, 100, 300));
        }

        private DataTable ConvertToDataTable(string guid)
        {
            // Returns null when the Guid is not on the current page; otherwise the row's parameter
            // stores are loaded from disk and flattened into a table.
            var selectTem = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
            if (selectTem == null) return null;

            var template = GetTemplateDetail(selectTem).ToTemplateBase();
            return GetParamBases(template);
        }

        private DataTable GetParamBases(TemplateBase template)
        {
            // One table row per parameter: the ParamStore column holds the store's Seqo, and the
            // other five columns are read by reflection from ParamBase properties with the same
            // names, so renaming one of those properties makes GetProperty return null and the
            // export throw at run time.
            DataTable dt = new DataTable();
            var elements = GetAllParamBase(template);
            List<string> coloumns = new List<string>() { "Id", "AliasCn", "AliasEn", "Value", "UiValue","ParamStore" };
            coloumns.ForEach(x => dt.Columns.Add(new DataColumn(x)));
            elements.ForEach(x =>
            {
                var dr = dt.NewRow();
                coloumns.ForEach(u => { if (u.Equals("ParamStore")) dr[u] = x.Item1; else dr[u] = typeof(ParamBase).GetProperty(u).GetValue(x.Item2, null); });
                dt.Rows.Add(dr);
            });
            return dt;
        }

        private List<Tuple<string, ParamBase>> GetAllParamBase(TemplateBase template)
        {
            // Flattens the parameters in store and file order, each paired with its store's Seqo:
            // first the visible plain params sorted by Index, then the params of every table not
            // marked IsAttached, then every param of the 2D table. Table parameters are not
            // filtered by Visiable.
            List<Tuple<string, ParamBase>> elements = new List<Tuple<string, ParamBase>>();
            template.ParamStores.ForEach(p =>
            {
                p.ProductFiles.ForEach(x =>
                {
                    if (x.Params != null)
                    {
                        var result = x.Params.FindAll(v => v.Visiable == true);
                        // FindAll returns a new list, so this sort does not reorder the file's own
                        // Params.
                        result.Sort((m, n) => m.Index.CompareTo(n.Index));
                        result.ForEach(u => { elements.Add(new Tuple<string, ParamBase>(p.Seqo, u)); });
                    }

                    if (x.Tables != null) x.Tables.ForEach(u => { if (!u.IsAttached)u.RowParams.ForEach(c => c.GetParamList().ForEach(j=>elements.Add(new Tuple<string, ParamBase>(p.Seqo, j)))); });
                    if (x.Table2D != null)
                    {
                        foreach (TableParam itemTableParam in x.Table2D.TableParams)
                        {
                            foreach (RowItemParam itemRowParam in itemTableParam.RowParams)
                            {
                                itemRowParam.GetParamList().ForEach(c =>
                    elements.Add(new Tuple<string, ParamBase>(p.Seqo, c)));
                            }
                        }
                    }
                });
            });
            return elements;
        }

        #region TplSelect page Methods

        private void AddSelectedRecord(IEnumerable<TemplateModel> list, bool state = false)
        {
            // Adds unseen Guids with the given state, unticked by default; existing entries are
            // left as they are, so adding again never overwrites a tick.
            if (list == null) return;
            foreach (var item in list)
            {
                if (!SelectDictionary.ContainsKey(item.Guid))
                    SelectDictionary.Add(item.Guid, state);
            }
        }

        private void AddSelectedRecord(IEnumerable<TemplateBase> list, bool state = false)
        {
            // Same as the overload above, for header objects.
            if (list == null) return;
            foreach (var item in list)
            {
                if (!SelectDictionary.ContainsKey(item.Guid))
                    SelectDictionary.Add(item.Guid, state);
            }
        }

        private void RemoveSelectedRecord(IEnumerable<TemplateModel> list)
        {
            // Drops the Guids of deleted templates so later multi-deletes do not find them ticked.
            if (list == null) return;
            foreach (var item in list)
            {
                if (SelectDictionary.ContainsKey(item.Guid))
                    SelectDictionary.Remove(item.Guid);
            }
        }

        private void RemoveSelectedRecord(IEnumerable<TemplateBase> list)
        {
            // Same as the overload above, for header objects.
            if (list == null) return;
            foreach (var item in list)
            {
                if (SelectDictionary.ContainsKey(item.Guid))
                    SelectDictionary.Remove(item.Guid);
            }
        }

        private void RefreshSelectedRecord()
        {
            // Writes each row's tick into SelectDictionary, but only for Guids already present; a
            // row never registered is skipped.
            foreach (var item in Templates)
            {
                if (SelectDictionary.ContainsKey(item.Guid))
                    SelectDictionary[item.Guid] = item.IsSelected;
            }
        }

        private void RefreshIsSelectedAll()
        {
            // False for an empty page, unlike the test in OnCheckDataCommand.
            IsSelectAll = (Templates.Any() && !Templates.Any(t => t.IsSelected == false));
        }

        private TemplateModel GetTemplateDetail(TemplateModel template)
        {
            // Refreshes Type and SubType on the given row from its model number, then clones the
            // header and loads the parameter stores from the template file into the clone, so the
            // grid row keeps holding only header data. Null input is logged and returns null.
            if (template == null)
            {
                LogBuilder.Logger.Error("Template is None");
                return null;
            }

            template.Type = ModelNumberAdapter.Instance.GetModelNumber_ProductType(template.ModelNumber).ToString();
            template.SubType = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber).ToString();

            var templateBase = template.ToTemplateBase();

            TemplateBase newTemplate = templateBase.SimpleClone();
            TemplateFile.LoadParamStorFromFilePath(newTemplate);
            return new TemplateModel(newTemplate);
        }
        #endregion
        private void SearchTemplate(bool ischangePage = true)
        {
            // Pages the filtered list; with ischangePage true it starts again from page 1. Wait
            // blocks the calling thread until the reload task ends, so callers see the new
            // TotalPage right after it returns.
            var templates = GetFilterTemplates();
            if (ischangePage)
                CurrentPage = 1;
            RefreshDataGrid(templates).Wait(); 
        }

        #region 导入导出模板
        /// <summary>
        /// 解压tpl文件
        /// </summary>
        /// <param name="tpl"></param>
        /// <returns>返回最外层的临时文件目录</returns>
        private string UnzipTPL(string tpl)
        {
            // Unzips into a new temp folder and returns that folder, or null when the unzip fails.
            string tplTempDirectoryPath = GetTempPath();

            if (ZipFileHelper.UnZipFile(tpl, tplTempDirectoryPath))
                return tplTempDirectoryPath;
            else
                return null;
        }

        /// <summary>
        /// 解压hps文件
        /// </summary>
        /// <param name="tplDirectoryPath"></param>
        /// <returns>true:成功,false:失败</returns>
        private bool UnzipHPS(string tplDirectoryPath, out List<string> rcdbFoldersList)
        {
            // Treats every file in the folder other than the template header as an archive: the
            // last four characters of its trimmed name are dropped to form a sibling folder, e.g.
            // "abc.hps" unzips to folder "abc". Names of four characters or fewer are skipped. The
            // first failed unzip or any exception stops the loop and returns false; the folder
            // names gathered so far are still returned.
            bool result = true;
            string sourceFile = string.Empty, unzipTargetPath = string.Empty, rcdbName = string.Empty;
            int len = 0;
            List<string> list = new List<string>();

            try
            {
                DirectoryInfo d = new DirectoryInfo(tplDirectoryPath);
                foreach (var item in d.GetFiles())
                {
                    if (item.Name == _tplHeaderData) continue;

                    len = item.Name.Trim().Length;
                    if (len <= _hpsExtension.Length) continue;
                    // The extension itself is not checked; the last four characters are removed
                    // whatever they are.
                    rcdbName = item.Name.Trim().Remove(len - _hpsExtension.Length, _hpsExtension.Length);

                    sourceFile = Path.Combine(tplDirectoryPath, item.Name);
                    unzipTargetPath = Path.Combine(tplDirectoryPath, rcdbName);

                    if (!ZipFileHelper.UnZipFile(sourceFile, unzipTargetPath))
                    {
                        result = false;
                        break;
                    }
                    list.Add(rcdbName);
                }
            }
            catch (Exception ex)
            {
                result = false;
                LogBuilder.Logger.Error("UnzipHPS error: " + ex.Message);
            }

            rcdbFoldersList = list;
            return result;
        }

        /// <summary>
        /// 复制rcdb file到临时文件夹中
        /// </summary>
        /// <param name="tplTempDirectory">tpl解压的临时路径</param>
        /// <param name="rcdbFileFolders">文件夹列表</param>
        /// <returns></returns>
        private string GetRcdbPath(string tplTempDirectory, List<string> rcdbFileFolders)
        {
            // Collects the RCDB files into one new temp folder. For each unzipped folder, the file
            // inside it that carries the folder's own name is copied unless its psHeader reports
            // type 16; a missing or unreadable psHeader yields 0, so that folder's file is copied.
            // Existing files are overwritten.
            string rcdbTempUrl = GetTempPath();

            string rcdbFolderPath, psHeaderPath, rcdbFilePath, rcdbTempFilePath;
            foreach (var rcdbFolder in rcdbFileFolders)
            {
                rcdbFolderPath = Path.Combine(tplTempDirectory, rcdbFolder);
                psHeaderPath = Path.Combine(rcdbFolderPath, _psHeaderData);
                if (16 != GetFileTypeFromPsHeader(psHeaderPath))//0x0010
                {
                    rcdbFilePath = Path.Combine(rcdbFolderPath, rcdbFolder);
                    if (File.Exists(rcdbFilePath))
                    {
                        rcdbTempFilePath = Path.Combine(rcdbTempUrl, rcdbFolder);
                        File.Copy(rcdbFilePath, rcdbTempFilePath, true);
                    }
                }
            }
            return rcdbTempUrl;
        }

        /// <summary>
        /// 创建一个临时文件夹
        /// </summary>
        /// <returns></returns>
        public String GetTempPath()
        {
            // Builds a folder name from a new Guid under the system temp path and creates it; a
            // folder of that name that already exists is deleted first with its contents.
            String temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (Directory.Exists(temp))
                Directory.Delete(temp, true);

            Directory.CreateDirectory(temp);

            return temp;
        }

        /// <summary>
        /// 从psHeader的xml文件中获取文件类型
        /// </summary>
        /// <param name="path"></param>
        /// <returns>0:无效,未初始化的值,16:RCDB Binary Data</returns>
        public int GetFileTypeFromPsHeader(string path)
        {
            // Loads the XML with XmlResolver set to null, so no external resources are fetched,
            // and parses the text of the last Type element as an integer. A missing file, a
            // missing element, unparsable text or any load error gives 0.
            if (!File.Exists(path)) return 0;

            int type = 0;
            try
            {
                XmlDocument xmd = new XmlDocument();
                xmd.XmlResolver = null;
                XmlElement xe = null;

                xmd.Load(path);
                xe = xmd.DocumentElement;
                if (null != xe)
                {
                    XmlNode xn = xe.SelectSingleNode(_xpathType);
                    if (null != xn)
                    {
                        type = Int32.Parse(xn.InnerText);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("GetFileTypeFromPsHeader error: " + ex.Message);
            }

            return type;
        }

        #region copy template RCDB backup...

        /// <summary>
        /// 复制文件夹，及文件夹下所有子文件夹和文件
        /// </summary>
        /// <param name="srcDir">要复制的文件夹路径</param>
        /// <returns>新生成文件夹路径</returns>
        private string CopyFolder(string srcDir)
        {
            // Copies only the top-level files of srcDir into a new temp folder and returns its
            // path; subfolders are not copied. The CreateDirectory call does nothing, since
            // GetTempPath already made the folder.
            string strNewDirectoryPath = GetTempPath();

            Directory.CreateDirectory(strNewDirectoryPath);

            string[] filePaths = Directory.GetFiles(srcDir);
            string target;
            FileInfo file;
            foreach (string filePath in filePaths)
            {
                file = new FileInfo(filePath);
                target = Path.Combine(strNewDirectoryPath, file.Name);
                File.Copy(filePath, target, true);
            }

            return strNewDirectoryPath;
        }

        #endregion


        private void SaveImportTemplate(TemplateBase template, string templateFileName)
        {
            // Renames the imported template to the file's base name, gives it a new Guid and
            // stamps the application's RCDB version before saving. On success a clone of the
            // header is added to the shared list, the header XML is rewritten, the grid is
            // requeried and the Guid is tracked as unticked; the template is disposed on both
            // paths.
            string templateGuid = Guid.NewGuid().ToString();
            string currentRcdbVersion = VersionInfo.RCDBVersion.Trim();
            template.Name = templateFileName;
            template.Guid = templateGuid;
            //保存的文件中，RcdbVersion升级
            template.RcdbVersion = currentRcdbVersion;

            bool saveTplResult = TemplateFile.Save(template);
            if (saveTplResult)
            {
                DataCenter.Instance.TemplateHeaderFiles.Add(template.SimpleClone());
                TemplateHeaderFile.IntialHeaderXML();
                // The requery runs on its own task, so it may page the list before or after the
                // Guid below is registered; AddSelectedRecord in the query covers either order.
                QueryCommand.Execute(null);
                var templates = new List<TemplateBase>();
                templates.Add(template);
                AddSelectedRecord(templates);

                Messenger.Default.Send<string>(LanguagePackage.FindKey("ImportTempalteSucc"), BizTokens.SendMessage);
            }
            else
            {
                ShowMessageBox(LanguagePackage.FindKey("ImportTempalteFailed"));
            }

            template.Dispose();
        }

        #endregion
    }
}
