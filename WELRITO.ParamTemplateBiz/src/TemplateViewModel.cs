/*
 * Drives a WPF template list page: it pages and filters the template headers in
 * DataCenter.Instance.TemplateHeaderFiles into the observable Templates collection, and keeps each
 * template's check state across pages in SelectDictionary, keyed by Guid. Commands copy, paste,
 * clone, delete, import, export (as tpl, csv or parameter store), write and upgrade templates.
 * Most of them first call GetTemplateDetail, which reloads the plugin for the template's
 * RcdbVersion and then loads its parameter stores from file. Changes are saved through
 * TemplateFile and TemplateHeaderFile.IntialHeaderXML, and the grid is then rebuilt by
 * QueryCommand or SearchTemplate. MvvmLight Messenger tokens link the page to other views, and
 * many commands run on Task.Factory.StartNew workers that set Templates and the busy flags from
 * there.
 */
using DotNet.Log4Net.LogBuilder;
using DotNet.Language;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataManager;
using WELRITO.Protocol;
using WELRITO.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using WELRITO.Model;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Threading.Tasks;
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using WELRITO.ParamTemplateBiz.Helpers;
using System.Windows.Input;
using System.Data;
using DotNet.Utility;
using G2CPSRcdbService;
using WELRITO.Framework.Helpers;
using WELRITO.Archives;
using System.Text.RegularExpressions;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// One instance per template page. The constructor starts the first query and registers three
    /// messenger handlers, and Cleanup removes the same three.
    /// </summary>
    public class TemplateViewModel : ViewModelBase
    {
        /// <summary>
        /// Name of the header file inside each extracted parameter-store folder; GetRcdbPath reads
        /// its type from it.
        /// </summary>
        private const string _psHeaderData = "psHeader.data";
        /// <summary>
        /// Name of the template header entry in an extracted tpl folder; UnzipHPS skips it so only
        /// the other files are treated as archives.
        /// </summary>
        private const string _tplHeaderData = "tpHeader.data";
        /// <summary>
        /// Only its length is used: UnzipHPS strips that many characters from each archive name to
        /// get its folder, so "store1.hps" unpacks into "store1".
        /// </summary>
        private const string _hpsExtension = ".hps";
        /// <summary>
        /// XPath that matches the last Type child under each parent; SelectSingleNode keeps the
        /// first such match in document order.
        /// </summary>
        private const string _xpathType = "//Type[last()]";
        /// <summary>
        /// Backing field for IsSelectAll; GetCurrentDatas copies it into IsSelected on every new
        /// row before any restore from SelectDictionary.
        /// </summary>
        private bool _IsSelectAll = false;
        /// <summary>
        /// Starts collapsed, so no loading indicator shows until something sets it.
        /// </summary>
        private System.Windows.Visibility _loadingVisibility = System.Windows.Visibility.Collapsed;
        private bool _isTemplatePageEnable = true;
        private bool _isBusy = false;
        
        /// <summary>
        /// Paging state: page numbers are 1-based and a page holds 20 rows by default.
        /// </summary>
        private int _totalPage = 0;
        private int _currentPage = 1;
        private int _pageSize = 20;
        /// <summary>
        /// Maps a template name with any trailing "(n)" removed to the next suffix number to use;
        /// RefreshUpdataTemplateNameIndexDic rebuilds it from scratch.
        /// </summary>
        public Dictionary<string, int> UpdataTemplateNameIndexDic;
        /// <summary>
        /// Set by OnSearchTemplateCommand; true while a name or type filter is active.
        /// </summary>
        private bool _isOnSearched = false;
        /// <summary>
        /// Backing field for IsShowInternalTestFunc, set once in InitialDatas.
        /// </summary>
        private bool _isShowInternalTestFunc = false;
        /// <summary>
        /// Check state per template Guid that outlives page changes and re-queries. Rows only take
        /// a value from here when their Guid is already a key; new keys are added unchecked by
        /// AddSelectedRecord and InitialDatas.
        /// </summary>
        private Dictionary<string, bool> SelectDictionary = new Dictionary<string, bool>();
        /// <summary>
        /// Filled by copy with fully loaded detail models and read by paste; it is not cleared by
        /// paste, so pasting again makes further copies.
        /// </summary>
        private List<TemplateModel> _copyedTemplates = new List<TemplateModel>();
        /// <summary>
        /// Cleared and refilled by each clone run; holds the header data of the checked templates
        /// being cloned.
        /// </summary>
        private List<TemplateBase> _clonedTemplates = new List<TemplateBase>();

        /// <summary>
        /// Header check box state. Set raises a change only when the value differs, and
        /// RefreshIsSelectedAll derives it from SelectDictionary.
        /// </summary>
        public bool IsSelectAll
        {
            get { return _IsSelectAll;}
            set { Set(() => IsSelectAll, ref _IsSelectAll, value); }
        }

        /// <summary>
        /// Busy overlay flag; unlike IsSelectAll it raises PropertyChanged on every assignment,
        /// even when the value does not change.
        /// </summary>
        public bool IsBusy
        {
            get
            { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment; InitialDatas sets it from the CPS version.
        /// </summary>
        public bool IsShowInternalTestFunc
        {
            get
            { return _isShowInternalTestFunc; }
            set
            {
                _isShowInternalTestFunc = value;
                RaisePropertyChanged(() => IsShowInternalTestFunc);
            }
        }

        #region Command
        /// <summary>
        /// 重新加载配置命令
        /// </summary>
        public RelayCommand RealoadConfigCommand { get; private set; }

        /// <summary>
        /// 新建模板命令
        /// </summary>
        public RelayCommand CreateTemplateCommand { get; private set; }

        /// <summary>
        /// 删除模板命令
        /// </summary>
        public RelayCommand<string> DeleteTemplateCommand { get; private set; }

        /// <summary>
        /// Deletes every checked template on all pages after the user confirms.
        /// </summary>
        public RelayCommand MultiDeleteTemplateCommand { get; private set; }

        /// <summary>
        /// 编辑模板参数命令
        /// </summary>
        public RelayCommand<string> ShowTemplateInfoCommand { get; private set; }

        /// <summary>
        /// 查询模板命令
        /// </summary>
        public RelayCommand SeachTemplateInfoCommand { get; private set; }

        /// <summary>
        /// 读取通信频点命令
        /// </summary>
        public RelayCommand ReadFrequencyCommand { get; private set; }

        /// <summary>
        /// A true argument checks every Guid known to SelectDictionary, false clears them, and then
        /// the visible rows are refreshed.
        /// </summary>
        public RelayCommand<bool> SelectOrUnSelectAllCommand { get; private set; }

        /// <summary>
        /// Its argument is the TemplateModel row whose check box changed.
        /// </summary>
        public RelayCommand<object> CheckDataCommand { get; private set; }

        /// <summary>
        /// 写模板命令
        /// </summary>
        public RelayCommand<string> WriteTemplateCommand { get; private set; }

        
        /// <summary>
        /// 转码模板命令
        /// </summary>
        public RelayCommand<string> TransformTemplateCommand { get; private set; }

        /// <summary>
        /// 鼠标双击
        /// </summary>
        public ICommand MouseDoubleClickCommand { get; private set; }

        /// <summary>
        /// 导出模板(Excel或者spd)
        /// </summary>
        public RelayCommand<string> ExportExeclCommand { get; private set; }

        /// <summary>
        /// Its argument is a row Guid; the template is written to a .tpl file chosen by the user.
        /// </summary>
        public RelayCommand<string> ExportTemplateCommand { get; private set; }

        /// <summary>
        /// 导入模板
        /// </summary>
        public RelayCommand ImportTemplateCommand { get; private set; }
        /// <summary>
        /// 模板升级
        /// </summary>
        public RelayCommand<string> UpgradeTemplateCommand { get; private set; }

        /// <summary>
        /// 鼠标单击
        /// </summary>
        public ICommand MouseLeftButtonUpCommand { get; private set; }

        /// <summary>
        /// Opens the template conversion dialog.
        /// </summary>
        public RelayCommand ConvertTemplateCommand { get; private set; }

        /// <summary>
        /// 批量复制
        /// </summary>
        public RelayCommand CopyTemplatesCommand { get; private set; }

        /// <summary>
        /// 批量粘贴
        /// </summary>
        public RelayCommand PasteTemplateCommand { get; private set; }

        /// <summary>
        /// 批量克隆
        /// </summary>
        public RelayCommand CloneTemplateCommand { get; private set; }
        /// <summary>
        /// Typed as ICommand but built as a RelayCommand&lt;string&gt;; its argument is a row Guid,
        /// and the template's parameter stores are saved to a chosen folder.
        /// </summary>
        public ICommand ExportTemplateParamStoreCommand { get; private set; }

        #endregion Command

        #region Properties
        /// <summary>
        /// Rows of the current page only, not the whole template set.
        /// </summary>
        private ObservableCollection<TemplateModel> _templates;
        /// <summary>
        /// 模板列表
        /// </summary>
        public ObservableCollection<TemplateModel> Templates
        {
            get { return _templates; }
            set
            {
                // A change is raised only when a new collection instance is assigned; the query
                // methods replace the whole collection from worker threads.
                if (_templates != value)
                {
                    _templates = value;
                    RaisePropertyChanged(() => Templates);
                }
            }
        }

        /// <summary>
        /// 查询中状态
        /// </summary>
        public Visibility LoadingVisibility
        {
            get { return _loadingVisibility; }
            set
            {
                _loadingVisibility = value;
                RaisePropertyChanged(() => LoadingVisibility);
            }
        }

        /// <summary>
        /// Sub-title shown under the busy indicator; each long command sets it just before setting
        /// IsBusy or before loading.
        /// </summary>
        private string _loadTips;
        /// <summary>
        /// 忙碌时候副标题
        /// </summary>
        public string LoadTips
        {
            get { return _loadTips; }
            set
            {
                _loadTips = value;
                RaisePropertyChanged(() => LoadTips);
            }
        }

        /// <summary>
        /// 模块页面是否启用  (在复制、粘贴时过度使用，最优先级)
        /// </summary>
        public bool IsTemplatePageEnable
        {
            get { return _isTemplatePageEnable; }
            set
            {
                _isTemplatePageEnable = value;
                RaisePropertyChanged(() => IsTemplatePageEnable);
            }
        }


        /// <summary>
        /// Set by the query methods as the ceiling of TotalCount / PageSize.
        /// </summary>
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
        /// 1-based page number; GetData and GetCurrentDatas read it to choose which rows to show.
        /// </summary>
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
        /// Divisor in the page-count sums, so it must stay above zero.
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                RaisePropertyChanged(() => PageSize);
            }
        }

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
        private int _pageIndex;

        /// <summary>
        /// Size of the whole set being paged, not of the current page.
        /// </summary>
        public int TotalCount
        {
            get
            {
                return _totalCount;
            }
            set
            {
                _totalCount = value;
                RaisePropertyChanged(() => TotalCount);
            }
        }
        private int _totalCount;

        /// <summary>
        /// 分页命令
        /// </summary>
        public RelayCommand PageChangedCommand { get; set; }

        //分页事件
        private void OnPageChangedCommand()
        {
            // Rebuilds the current page from the filtered set on a worker thread, so paging keeps
            // the name and type filter. It then puts back the saved check marks.
            Task.Factory.StartNew(() =>
            {
                Templates = QueryData(CurrentPage, PageSize);
                foreach (var templateModel in Templates)
                {
                    // GetCurrentDatas has already set IsSelected from IsSelectAll; a saved value
                    // for a known Guid overrides that.
                    if (SelectDictionary.ContainsKey(templateModel.Guid))
                        templateModel.IsSelected = SelectDictionary[templateModel.Guid];
                }
            });
        }
        
        /// <summary>
        /// 模板查询
        /// </summary>
        public RelayCommand<List<TemplateBase>> QueryCommand { get; set; }

        /// <summary>
        /// A null parameter pages the full header list and a list pages that list. Either way the
        /// row count drives the page count, check marks are restored, and any header Guid not yet
        /// tracked is added to SelectDictionary unchecked.
        /// </summary>
        private void OnQueryCommand(List<TemplateBase> parameter)
        {
            Task.Factory.StartNew(() =>
            {
                int totalCount = 0;
                Templates = parameter == null ? GetData(PageSize, out totalCount) : GetData(PageSize, out totalCount, parameter);

                //计算页数
                if (totalCount % PageSize == 0)
                {
                    // An even split: 40 templates at 20 per page give 40 % 20 = 0, so TotalPage =
                    // 2.
                    TotalPage = totalCount / PageSize;
                }
                else
                {
                    // 45 templates at 20 per page leave 45 % 20 = 5, so TotalPage = 45 / 20 + 1 =
                    // 3.
                    TotalPage = totalCount / PageSize + 1;
                }
                // With no templates GetData leaves totalCount at 1, so TotalCount shows 1 and
                // TotalPage is 1.
                TotalCount = totalCount;

                foreach (var templateModel in Templates)
                {
                    if (SelectDictionary.ContainsKey(templateModel.Guid))
                        templateModel.IsSelected = SelectDictionary[templateModel.Guid];
                }
                // IsSelectAll is recomputed only after the rows have their saved state.
                RefreshIsSelectedAll();
                // Templates added elsewhere since the last query join the selection map here,
                // unchecked; this overload takes the lock on SelectDictionary.
                AddSelectedRecord(DataCenter.Instance.TemplateHeaderFiles);
            });
        }

        /// <summary>
        /// Returns the headers on every page whose Guid is checked, in TemplateHeaderFiles order.
        /// The inner query over SelectDictionary runs again for each header, so the cost grows with
        /// both counts.
        /// </summary>
        private IEnumerable<TemplateBase> GetSelectedTemplateModels()
        {
            var temps = DataCenter.Instance.TemplateHeaderFiles.Where(t => SelectDictionary.Where(x => x.Value).Select(x => x.Key).Contains(t.Guid));
            return temps.ToList();
        }

        /// <summary>
        /// 数据查询
        /// </summary>
        /// <returns></returns>
        private Task SyncQuery(List<TemplateBase> parameter)
        {
            // Same steps as OnQueryCommand, but the task is returned so a caller can wait for it.
            return Task.Factory.StartNew(() =>
            {
                int totalCount = 0;
                Templates = parameter == null ? GetData(PageSize, out totalCount) : GetData(PageSize, out totalCount, parameter);

                //计算页数
                if (totalCount % PageSize == 0)
                {
                    TotalPage = totalCount / PageSize;
                }
                else
                {
                    TotalPage = totalCount / PageSize + 1;
                }
                TotalCount = totalCount;

                foreach (var templateModel in Templates)
                {
                    if (SelectDictionary.ContainsKey(templateModel.Guid))
                        templateModel.IsSelected = SelectDictionary[templateModel.Guid];
                }
                RefreshIsSelectedAll();
                AddSelectedRecord(DataCenter.Instance.TemplateHeaderFiles);
            });
        }

        private Task RefreshDataGrid(List<TemplateBase> parameter = null)
        {
            // Only rebuilds the rows and page counts. It neither restores check marks nor touches
            // SelectDictionary, so new rows take IsSelected from IsSelectAll. SearchTemplate
            // blocks on this task.
            return Task.Factory.StartNew(() =>
            {
                int totalCount = 0;
                Templates = parameter == null ? GetData(PageSize, out totalCount) : GetData(PageSize, out totalCount, parameter);

                //计算页数
                if (totalCount % PageSize == 0)
                {
                    TotalPage = totalCount / PageSize;
                }
                else
                {
                    TotalPage = totalCount / PageSize + 1;
                }
                TotalCount = totalCount;
            });
        }

        private ObservableCollection<TemplateModel> GetData(int pageSize, out int totalCount, List<TemplateBase> templateDatas = null)
        {
            // totalCount starts at 1, so an empty or null source returns an empty page while still
            // reporting one row.
            var models = new ObservableCollection<TemplateModel>();
            totalCount = 1;
            List<TemplateBase> allDatas = templateDatas == null ? DataCenter.Instance.TemplateHeaderFiles : templateDatas;

            if (allDatas == null || !allDatas.Any())
                return models;
            else
                totalCount = allDatas.Count();

            // The page comes from CurrentPage rather than a parameter; if CurrentPage is beyond
            // the last page, Skip yields an empty page.
            return GetCurrentDatas(CurrentPage, pageSize, allDatas);
        }

        private int UpdateData()
        {
            // Replaces the rows with every header, with no paging, sorting or IDs. It returns 0
            // and leaves Templates as it was when there are no headers.
            var allDatas = DataCenter.Instance.TemplateHeaderFiles;

            if (allDatas == null || allDatas.Count <= 0)
                return 0;

            Templates.Clear();
            foreach (var item in allDatas)
            {
                Templates.Add(new TemplateModel(item));
            }
            return Templates.Count();
        }

        /// <summary>
        /// 根据页索引和页面大小返回显示集合
        /// </summary>
        /// <param name="pageIndex" ></param>
        /// <param name="pageSize" ></param>
        /// <returns></returns>
        private ObservableCollection<TemplateModel> QueryData(int pageIndex, int pageSize)//页面索引从一开始
        {
            // Applies the name and type filter before paging, so the page index counts filtered
            // rows only.
            var alldatas = GetFilterTemplates();

            return GetCurrentDatas(pageIndex, pageSize, alldatas);
        }

        private ObservableCollection<TemplateModel> GetCurrentDatas(int pageIndex, int pageSize, List<TemplateBase> alldatas)
        {
            // Sorts newest first by CreatedTime, takes one page and numbers the rows across all
            // pages. For page 3 at size 20, beginNumber is 40 and the rows get IDs 41 to 60.
            var currentEntries = new ObservableCollection<TemplateModel>();
            var beginNumber = (pageIndex - 1) * pageSize;

            // A page index of 0 or less gives a negative start, and the result is an empty page.
            if (beginNumber < 0)
                return currentEntries;

            if (alldatas == null || !alldatas.Any())
                return currentEntries;

            var index = 1;
            // Each call sorts a new list; the caller's list keeps its order.
            alldatas = alldatas.OrderByDescending(x => x.CreatedTime).ToList();
            var ds = alldatas.Skip((pageIndex - 1) * pageSize).Take(pageSize);
            foreach (var template in ds)
            {
                var deviceModel = new TemplateModel(template);
                deviceModel.ID = beginNumber + index;
                // New rows inherit the header check state; callers that restore from
                // SelectDictionary override it afterwards.
                deviceModel.IsSelected = _IsSelectAll;
                currentEntries.Add(deviceModel);
                index++;
                if (currentEntries.Count > pageSize)
                {
                    break;
                }
            }

            return currentEntries;
        }

        /// <summary>
        /// 获取装置设备基本信息模型(根据查询条件)
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<TemplateModel> GetAllTemplateModels()
        {
            // Builds rows for every filtered template, not one page, in header order rather than
            // by date. Check state comes from SelectDictionary; clone uses this so it sees checked
            // templates on other pages.
            var dataList = GetFilterTemplates();

            var oldIndex = 0;
            var index = 1;
            var addedModels = new ObservableCollection<TemplateModel>();

            foreach (var template in dataList)
            {
                var model = new TemplateModel(template);
                // oldIndex stays 0, so IDs run 1, 2, 3 in list order.
                model.ID = oldIndex + index;
                index++;
                if (SelectDictionary.ContainsKey(model.Guid))
                    model.IsSelected = SelectDictionary[model.Guid];

                addedModels.Add(model);
            }

            return addedModels;
        }
        #endregion Properties

        #region 模型查询模块
        /// <summary>
        /// Type filter. GetFilterTemplates compares it with zero, and any non-zero value restricts
        /// results to headers whose SubType string equals the enum name.
        /// </summary>
        private SubProductType _selectProductType;
        public SubProductType SelectProductType
        {
            get { return _selectProductType; }
            set
            {
                _selectProductType = value;
                RaisePropertyChanged(() => SelectProductType);
            }
        }

        /// <summary>
        /// Choices for the type combo; InitialListSource rebuilds it and a language switch raises
        /// its change.
        /// </summary>
        private Dictionary<SubProductType, string> _productTypes = new Dictionary<SubProductType, string>();
        public Dictionary<SubProductType, string> ProductTypes
        {
            get { return _productTypes; }
            set
            {
                _productTypes = value;
                RaisePropertyChanged(() => ProductTypes);
            }
        }

        /// <summary>
        /// Case-insensitive substring filter on Name. InitialDatas sets it to empty, which matches
        /// every name, and it must not be null when GetFilterTemplates runs.
        /// </summary>
        private string _filterTemplateName;
        public string FilterTemplateName
        {
            get { return _filterTemplateName; }
            set
            {
                _filterTemplateName = value;
                RaisePropertyChanged(() => FilterTemplateName);
            }
        }

        /// <summary>
        /// 筛选模板命令
        /// </summary>
        public ICommand SearchTemplateCommand { get; set; }

        private List<TemplateBase> GetFilterTemplates()
        {
            List<TemplateBase> filterResult = null;
            // Example: with type P and filter "ab", a header named "Cab1" with SubType "P" passes
            // because "cab1" contains "ab".
            if (_selectProductType != 0)
                filterResult = DataCenter.Instance.TemplateHeaderFiles.Where(t => t.SubType == _selectProductType.ToString() && t.Name.ToLower().Contains(_filterTemplateName.ToLower())).ToList();
            else
                filterResult = DataCenter.Instance.TemplateHeaderFiles.Where(t => t.Name.ToLower().Contains(_filterTemplateName.ToLower())).ToList();

            // A new list in header order; paging sorts its own copy.
            return filterResult;
        }
        #endregion 模型查询模块

        public TemplateViewModel()
        {
            // The collection and the name index map exist before any query can set or read them.
            Templates = new ObservableCollection<TemplateModel>();
            UpdataTemplateNameIndexDic = new Dictionary<string, int>();

            RealoadConfigCommand = new RelayCommand(OnRealoadConfigCommand);
            CreateTemplateCommand = new RelayCommand(OnCreateTemplateCommand);
            DeleteTemplateCommand = new RelayCommand<string>(OnDeleteTemplateCommand);
            MultiDeleteTemplateCommand = new RelayCommand(OnMultiDeleteTemplateCommand);
            ShowTemplateInfoCommand = new RelayCommand<string>(OnShowTemplateInfoCommand);
            SeachTemplateInfoCommand = new RelayCommand(OnSeachTemplateInfoCommand);

            QueryCommand = new RelayCommand<List<TemplateBase>>(OnQueryCommand);

            PageChangedCommand = new RelayCommand(OnPageChangedCommand);

            SelectOrUnSelectAllCommand = new RelayCommand<bool>(OnSelectOrUnSelectAllCommand);
            CheckDataCommand = new RelayCommand<object>(OnCheckDataCommand);
            ReadFrequencyCommand = new RelayCommand(OnReadFrequencyCommand);
            WriteTemplateCommand = new RelayCommand<string>(OnWriteTemplateCommand);
            TransformTemplateCommand = new RelayCommand<string>(OnTransformTemplateCommand);

            MouseDoubleClickCommand = new RelayCommand<MouseButtonEventArgs>(OnMouseDoubleClickCommand);

            ExportExeclCommand = new RelayCommand<string>(OnExportExeclCommand);
            ExportTemplateCommand = new RelayCommand<string>(OnExportTemplateCommand);
            ImportTemplateCommand = new RelayCommand(OnImportTemplateCommand);

            ConvertTemplateCommand = new RelayCommand(OnConvertTemplateCommand);
            CopyTemplatesCommand = new RelayCommand(OnCopyTemplatesCommand);
            PasteTemplateCommand = new RelayCommand(OnPasteTemplateCommand);
            CloneTemplateCommand = new RelayCommand(OnCloneTemplateCommand);
           
            SearchTemplateCommand = new RelayCommand(OnSearchTemplateCommand);
            ExportTemplateParamStoreCommand = new RelayCommand<string>(OnExportTemplateParamStore);
            UpgradeTemplateCommand = new RelayCommand<string>(OnUpgradeTemplateCommand);

            // Starts the first load on a worker thread. It pages the unfiltered header list, so
            // the filter fields set later in InitialDatas are not needed yet.
            QueryCommand.Execute(null);

            // New-template and grid-invalid messages both re-run the unfiltered query;
            // show-message strings become auto-closing popups.
            Messenger.Default.Register<TemplateModel>(this, ModelMessengerTokens.NewModelToken, MessengerNewTemplate);
            Messenger.Default.Register<TemplateBase>(this, ModelMessengerTokens.DataGridInvalidToken, MessengerRefreshTemplate);
            Messenger.Default.Register<string>(this, ModelMessengerTokens.ShowMessageToken, MessengerSendMessage);

            // Seeds SelectDictionary with every known Guid. This may overlap the query just
            // started, and both take the lock on SelectDictionary for that reason.
            InitialDatas();
        }

        /// <summary>
        /// 转换模板
        /// </summary>
        private void OnConvertTemplateCommand()
        {
            // Shows the conversion dialog modally; this method does nothing more with its result.
            var converView = new ConvertTemplateView();
            var dialogResult = converView.ShowDialog();

            if (dialogResult == true)
            {
            }
        }
        private void OnExportTemplateParamStore(string guid)
        {
            // The chosen file name is used as a directory: CreateDirectory makes a folder with
            // that name, and SaveRCDB writes into it.
            string filePath = string.Empty;
            var dialog = new Microsoft.Win32.SaveFileDialog();
            if (!dialog.ShowDialog().Value)
                return;
            filePath = dialog.FileName;
            Directory.CreateDirectory(filePath);
            // StartNew with an async lambda returns a Task<Task> that is not awaited, so the
            // method returns at once and the export finishes in the background.
            Task saveTask = Task.Factory.StartNew(async () =>
            {
                try
                {
                    var template = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
                    if (template == null)
                        throw new Exception(LanguagePackage.FindKey("TemplateNotExist"));
                    var model = await GetTemplateDetail(template);

                    if (model == null)
                    {
                        Logger.Debug("GetTemplateDetail：template is null");
                        return;
                    }
                    var tempTemplate = model.ToTemplateBase();
                    var bOk = TemplateFile.SaveRCDB(tempTemplate, filePath);
                    if (bOk)
                    {
                        // Success goes through the messenger, and MessengerSendMessage turns it
                        // into an auto-closing popup; failures use ShowMessageBox, which marshals
                        // to the UI thread.
                        Messenger.Default.Send(LanguagePackage.FindKey("TemplateExportSucc"), ModelMessengerTokens.ShowMessageToken);
                    }
                    else
                        ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed"));
                }
                catch (Exception e)
                {
                    // The exception message is added to the localized failure text in the popup
                    // and also logged.
                    ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed") + string.Format(":{0}", e.Message));
                    Logger.ErrorFormat("Export template exception", e);
                }
            });
            return;
        }

        /// <summary>
        /// 模板升级
        /// </summary>
        /// <param name="guid"></param>
        private void OnUpgradeTemplateCommand(string guid)
        {
            // Any exception in the lookup, version parsing or dialog is caught below and ignored,
            // so the command then does nothing.
            try
            {
                var data = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
                // The first character of RcdbVersion is dropped before parsing, so a value such as
                // "x1.2.3" becomes Version 1.2.3.
                var dataVersion = new Version(data.RcdbVersion.Substring(1));
                using (InformationListView subWindow = new InformationListView())
                {
                    subWindow.ItemClickTip = LanguagePackage.FindKey("UpgradeTip");
                    // The window is scaled by the ratio of the real screen size to the size
                    // ResolutionHelper reports; with both at 1920 wide the width is 400.
                    subWindow.Height = SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height * 315;
                    subWindow.Width = SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width * 400;
                    subWindow.infoGrid.Height = 315;
                    subWindow.infoGrid.Width = 400;
                    subWindow.txtTitle.Text = LanguagePackage.FindKey("SelectVersion");
                    subWindow.infoDesc1.Text = LanguagePackage.FindKey("ModelName") + ": " + data.Product;
                    subWindow.infoDesc2.Visibility = Visibility.Collapsed;
                    // Offers each version key whose model number matches this template and is
                    // strictly newer, compared as System.Version so 1.10 ranks above 1.9;
                    // duplicate keys are removed.
                    subWindow.infoList.ItemsSource = ModelNumberFactory.Instance.ModelNumbers.SelectMany(x => x.VersionModelNumberDic).Where(x => ModelNumberHelper.IsMatchModelNumber(x.Value, data.ModelNumber) && new Version(x.Key.Substring(1)) > dataVersion).Select(x => x.Key).Distinct().ToList();
                    if (subWindow.infoList.Items.Count == 0)
                    {
                        // With no newer version there is nothing to pick, so a popup is shown and
                        // the dialog never opens.
                        AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("NoHigherVersionFound"), 100, 300);
                        return;
                    }
                    // The first open window becomes the owner so the dialog stays on top of the
                    // application.
                    Window mainWindow = Application.Current.Windows.OfType<Window>().FirstOrDefault();
                    subWindow.Owner = mainWindow;
                    subWindow.ShowDialog();
                    // SelectedItem is null when the dialog closes with nothing picked, and then no
                    // upgrade runs.
                    var rcdbVersion = subWindow.infoList.SelectedItem as string;
                    if (rcdbVersion != null)
                    {
                        // The row Guid is passed as the source file name; UpgradeTemplate opens
                        // Templates\<guid>.tpl.
                        UpgradeTemplate(data.ToTemplateBase(), data.Guid, rcdbVersion);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void MessengerNewTemplate(TemplateModel e)
        {
            // The message content is ignored; any new template triggers a full unfiltered
            // re-query.
            QueryCommand.Execute(null);
        }

        private void MessengerSendMessage(string e)
        {
            // Messages sent on ShowMessageToken from any thread end up here.
            AutoCloseWindow.ShowDialog(e, 100, 300);
        }

        private void MessengerRefreshTemplate(TemplateBase e)
        {
            // Receives the null sent by paste as well as messages from other views, and re-queries
            // unfiltered each time.
            QueryCommand.Execute(null);
        }

        public void SwitchLanguageDatas()
        {
            // Rebuilds the type choices so the "All" entry gets the text of the new language;
            // raising SelectProductType afterwards makes the combo select again from the new
            // dictionary.
            InitialListSource();
            RaisePropertyChanged(() => ProductTypes);
            RaisePropertyChanged(() => SelectProductType);
        }


        /// <summary>
        /// 复制命令
        /// </summary>
        private async void OnCopyTemplatesCommand()
        {
            // Copies only the checked rows of the current page, not SelectDictionary. Each row's
            // details are loaded through GetTemplateDetail and replace whatever was copied before.
            if (Templates != null && Templates.Any(x => x.IsSelected))
            {
                IsBusy = true;
                LoadTips = LanguagePackage.FindKey("CopyingTemplate");

                var task = Task.Factory.StartNew(async () =>
                {
                    var selectedModels = Templates.Where(x => x.IsSelected).ToList();
                    _copyedTemplates.Clear();
                    foreach (var sm in selectedModels)
                    {
                        var detailModel = await GetTemplateDetail(sm);
                        if (detailModel == null)
                        {
                            Logger.Debug("GetTemplateDetail：template is null");
                            // A failed detail load ends the whole loop, keeping the templates
                            // copied so far; the success popup still follows.
                            return;
                        }

                        var copyModel = new TemplateModel(detailModel.ToTemplateBase());
                        // File path, ID, size, SN and TEIorESN are carried over from the list row
                        // onto the copy.
                        copyModel.FilePath = sm.FilePath;
                        copyModel.ID = sm.ID;
                        copyModel.Size = sm.Size;
                        copyModel.SN = sm.SN;
                        copyModel.TEIorESN = sm.TEIorESN;
                        _copyedTemplates.Add(copyModel);
                    }
                });
                // The lambda is async: Unwrap waits until the copy is done, not only started.
                await task.Unwrap();

                // Reached only after every selected template has been loaded, thanks to the Unwrap
                // above.
                IsBusy = false;
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("CopySuccess"), 100, 300);
            }
        }

        /// <summary>
        /// 粘贴命令
        /// </summary>
        private async void OnPasteTemplateCommand()
        {
            // Each copied template gets a deep clone, a new CreatedTime, a new Guid and a unique
            // name, and is saved as its own file before the list changes.
            if (_copyedTemplates != null && _copyedTemplates.Any())
            {
                IsBusy = true;
                LoadTips = LanguagePackage.FindKey("PasteingTempte");
                IsTemplatePageEnable = false;

                var needAddList = new List<TemplateModel>();
                var task = Task.Factory.StartNew(() =>
                {
                    foreach (var ct in _copyedTemplates)
                    {
                        TemplateBase ctTemplate = ct.ToTemplateBase().DeepClone();
                        ctTemplate.CreatedTime = DateTime.Now;
                        DotNet.Log4Net.LogBuilder.Logger.Info(string.Format(""));

                        var model = new TemplateModel(ctTemplate);
                        model.FilePath = ct.FilePath;
                        model.Size = ct.Size;
                        model.SN = ct.SN;
                        model.TEIorESN = ct.TEIorESN;
                        // The new ID is one above the highest ID on the current page, or 1 if the
                        // page is empty.
                        int maxModelId = Templates.Any() ? Templates.Max(x => x.ID) : 0;
                        model.ID = maxModelId + 1;
                        model.Guid = Guid.NewGuid().ToString();
                        List<string> names = Templates.Select(x => x.Name).ToList();
                        // The localized copy suffix is added, then 2, 3 and so on until the name
                        // is unused among the current page's names: with suffix S and "MeterS"
                        // taken, "Meter" becomes "MeterS2".
                        string nameTmp = model.Name + LanguagePackage.FindKey("CopyiedData");
                        int copyIndex = 1;
                        string targetName = nameTmp;
                        while (names.Contains(targetName))
                        {
                            copyIndex++;
                            targetName = nameTmp + copyIndex.ToString();
                        }
                        model.Name = targetName;

                        var tempClone = model.ToTemplateBase();
                        // Only templates that saved are kept; a failed save is skipped with no
                        // message.
                        var bOk = TemplateFile.Save(tempClone);
                        if (bOk)
                        {
                            needAddList.Add(model);
                            // The header cache gains the saved template, and the header XML is
                            // rewritten after each one.
                            DataCenter.Instance.AddTemplateHeaderFile(tempClone.SimpleClone());
                            TemplateHeaderFile.IntialHeaderXML();
                        }
                    }
                });
                await task;

                // This view model is itself registered for this token, so the send also queues a
                // fresh unfiltered query on a worker thread.
                Messenger.Default.Send<TemplateBase>(null, ModelMessengerTokens.DataGridInvalidToken);

                // Runs after the await, on the thread that started the command, and appends the
                // new rows to the current collection.
                needAddList.ForEach(x => Templates.Add(x));

                IsBusy = false;
                IsTemplatePageEnable = true;
            }
        }

        /// <summary>
        /// 克隆命令
        /// </summary>
        private async void OnCloneTemplateCommand()
        {
            // Unlike paste, clone works on checked templates across all filtered pages and copies
            // each stored template file rather than reloading details. Only the header inside the
            // copied archive is rewritten.
            var templates = GetAllTemplateModels();
            if (templates == null || !templates.Any(x => x.IsSelected))
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("NoSelectTemplateTips"), 100, 300);
                return;
            }

            IsBusy = true;
            LoadTips = LanguagePackage.FindKey("CloningTemplateTips");
            IsTemplatePageEnable = false;

            // Names whose suffixed form is longer than this are skipped and listed afterwards; a
            // 60-character name with a five-character suffix gives 65 and is skipped.
            int maxLength = 64;
            var needAddList = new List<TemplateModel>();
            List<string> nameList = new List<string>();

            var task = Task.Factory.StartNew(() =>
            {
                var selectTemplates = templates.Where(x => x.IsSelected).ToList();
                _clonedTemplates.Clear();
                foreach (var st in selectTemplates)
                {
                    _clonedTemplates.Add(st.ToTemplateBase());
                }

                foreach (var ct in _clonedTemplates)
                {
                    TemplateBase ctTemplate = ct.SimpleClone();
                    ctTemplate.CreatedTime = DateTime.Now;

                    var model = new TemplateModel(ctTemplate);
                    // The earlier check guarantees templates is not empty, so the ID is the header
                    // count plus one.
                    int maxModelId = templates.Any() ? DataCenter.Instance.TemplateHeaderFiles.Count : 0;
                    model.ID = maxModelId + 1;
                    model.Guid = Guid.NewGuid().ToString();
                    // Unlike paste, the name is checked against every header, not only the current
                    // page.
                    List<string> names = DataCenter.Instance.TemplateHeaderFiles.Select(x => x.Name).ToList();
                    string nameTmp = model.Name + LanguagePackage.FindKey("CopyiedData");

                    if (nameTmp.Length > maxLength)
                    {
                        nameList.Add(model.Name);
                        continue;
                    }

                    int copyIndex = 1;
                    string targetName = nameTmp;
                    while (names.Contains(targetName))
                    {
                        copyIndex++;
                        targetName = nameTmp + copyIndex.ToString();
                    }
                    model.Name = targetName;

                    var tempClone = model.ToTemplateBase();
                    // The copied file is stored under the new Guid; a failed clone is skipped with
                    // no message.
                    var bOk = CloneTemplateFile(ctTemplate, tempClone);
                    if (!bOk)
                    {
                        continue;
                    }
                    needAddList.Add(model);
                    DataCenter.Instance.AddTemplateHeaderFile(tempClone.SimpleClone());
                    TemplateHeaderFile.IntialHeaderXML();
                }
            });
            await task;

            // Records the last stage reached, so a failure while refreshing the grid is logged as
            // errorCode:300.
            int step = 100;
            try
            {
                // Each row is inserted at the top, so the last template cloned ends up first.
                needAddList.ForEach(x => Templates.Insert(0, x));

                step = 200;
                // New Guids are tracked unchecked so later page loads can restore them.
                AddSelectedRecord(needAddList);
                step = 300;
                // Reloads the filtered page without going back to page 1, and blocks this thread
                // until the grid task finishes.
                SearchTemplate(false);
                step = 400;
                IsTemplatePageEnable = true;
                IsBusy = false;

                //提示重命名模板
                if (nameList.Count > 0)
                {
                    // Lists the skipped names one per line, with no line break after the last.
                    string message = string.Format(LanguagePackage.FindKey("CloneNameToLong"), maxLength.ToString()) + " :\r\n";
                    for (int i = 0; i < nameList.Count; i++)
                    {
                        if(i < nameList.Count - 1)
                            message += nameList[i] + "\r\n";
                        else
                            message += nameList[i];
                    }
                    CMessageBox.Show(message, true);
                }

            }
            catch (Exception e)
            {
                Logger.Error("CloneTemplate：[errorCode:" + step + "]" + e.Message);
            }
        }

        /// <summary>
        /// 克隆模板文件，替换guid
        /// </summary>
        /// <returns>克隆是否成功</returns>
        private bool CloneTemplateFile(TemplateBase sourceTemplate, TemplateBase targetTemplate)
        {
            // Copies the source archive to the target Guid's path, unpacks it into a new temp
            // folder, and replaces the header file with the serialized target template. It then
            // repacks the folder over the target path and deletes the temp folder. It returns
            // false when the source is missing, unpacking or serialization fails, or any step
            // throws.
            var sourcePath = FileManager.GetTemplateFilePath(sourceTemplate.Guid);
            var targetPath = FileManager.GetTemplateFilePath(targetTemplate.Guid);

            try
            {
                if (!File.Exists(sourcePath))
                    return false;

                // File.Copy without overwrite throws if the target already exists, and the outer
                // catch turns that into false.
                File.Copy(sourcePath, targetPath);

                var temDir = FileManager.TempFolder + @"\{" + Guid.NewGuid().ToString() + "}";
                if (!Directory.Exists(temDir))
                    Directory.CreateDirectory(temDir);

                bool unzipTplOk = ZipFileHelper.UnZipFile(targetPath, temDir);
                if (!unzipTplOk)
                {
                    // The temp folder is removed when unpacking fails.
                    Directory.Delete(temDir, true);
                    return false;
                }

                //修改guid
                var newHeaderTplPath = temDir + @"\" + FileNames.TemplateHeaderFile;
                if (File.Exists(newHeaderTplPath))
                    File.Delete(newHeaderTplPath);
                bool serialOk = TemplateFile.SerialObjectFile(newHeaderTplPath, targetTemplate);
                if (!serialOk)
                {
                    Logger.Error("SerialObjectFile Error.");
                    return false;
                }

                //重新打包
                var files = Directory.GetFiles(temDir).ToList();
                // The copied archive is deleted so the repacked zip is written to the same path.
                if (File.Exists(targetPath))
                    File.Delete(targetPath);
                var packOk = ZipFileHelper.CreateZipFile(files, targetPath);
                
                // Errors while removing the temp folder are ignored so they cannot turn a finished
                // clone into a failure.
                try
                {
                    if (Directory.Exists(temDir))
                        Directory.Delete(temDir, true);
                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                Logger.Info("CloneTemplateFile" + e.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 功能 ：用户界面导出模板
        /// 参数 ：guid模板
        /// </summary>
        private void OnExportTemplateCommand(string guid)
        {
            // The row is checked before any dialog opens, so a missing row gives an error without
            // asking for a path.
            var filePath = string.Empty;
            var data = this.Templates.FirstOrDefault(x => x.Guid.Equals(guid));
            if (data == null)
            {
                ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed") + string.Format(":{0}", LanguagePackage.FindKey("TemplateNotExist")));
                Logger.Error("Export template exception:" + LanguagePackage.FindKey("TemplateNotExist"));
                return;
            }
            // The file name defaults to the template name and the filter limits the choice to
            // .tpl.
            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "Export Template(*.tpl)|*.tpl",
                FileName = data.Name
            };
            if (!dialog.ShowDialog().Value)
                return;
            filePath = dialog.FileName;
            // Not awaited: the method returns at once and the export runs in the background with
            // its own error popup.
            Task saveTask = Task.Factory.StartNew(async () =>
            {
                try
                {
                    var model = await GetTemplateDetail(data);
                    if (model == null)
                    {
                        Logger.Debug("GetTemplateDetail：template is null");
                        return;
                    }
                    var templateBase = model.ToTemplateBase();
                    var bOk = TemplateFile.Save(templateBase, filePath);
                    if (bOk)
                    {
                        Messenger.Default.Send(LanguagePackage.FindKey("TemplateExportSucc"), ModelMessengerTokens.ShowMessageToken);
                    }
                    else
                        ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed"));
                    // The exported template object is disposed whether or not the save succeeded.
                    templateBase.Dispose();
                }
                catch (Exception e)
                {
                    ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed") + string.Format(":{0}", e.Message));
                    Logger.ErrorFormat("Export template exception", e);
                }
            });
            return;
        }

       
        /// <summary>
        /// 功能 ：用户界面导出参数表格
        /// 参数 ：guid模板
        /// </summary>
        private void OnExportExeclCommand( string guid)
        {
            // Writes the template's parameters as CSV through CSVFileHelper.
            var filePath = string.Empty;

            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "Export Template(*.csv)|*.csv"
            };
            if (!dialog.ShowDialog().Value)
                return;
            filePath = dialog.FileName;
            // Like the other exports, this is not awaited and the method returns at once.
            Task saveTask = Task.Factory.StartNew(async () =>
            {
                try
                {
                    var dataTable = await ConvertToDataTable(guid);
                    // A null table, from a missing row or a failed detail load, writes nothing and
                    // shows no message.
                    if (dataTable != null)
                    {
                        CSVFileHelper.SaveCSV(dataTable, filePath);
                        Messenger.Default.Send(LanguagePackage.FindKey("TemplateParamsExportSucc"), ModelMessengerTokens.ShowMessageToken);
                    }
                }
                catch (Exception e)
                {
                    // Failures are reported through the messenger instead of ShowMessageBox.
                    Messenger.Default.Send(LanguagePackage.FindKey("TemplateParamsExportFailed"), ModelMessengerTokens.ShowMessageToken);
                    Logger.ErrorFormat("Export template exception", e);
                }
            });
            return;
        }

        /// <summary>
        /// 鼠标双击命令
        /// </summary>
        /// <param name="e"></param>
        private async void OnMouseDoubleClickCommand(MouseButtonEventArgs e)
        {
            // Double-clicks outside a DataGrid do nothing.
            var dataGrid = e.Source as DataGrid;

            if (dataGrid != null)
            {
                // The hit element is walked up the visual tree until a DataGridCell is found.
                Point curPoint = e.GetPosition(dataGrid as IInputElement);
                var element = dataGrid.InputHitTest(curPoint) as DependencyObject;
                // cell starts as a placeholder instance and is never null, so the exit below
                // relies on element instead.
                var cell = new DataGridCell();


                while (element != null)
                {
                    if (element is DataGridCell)
                    {
                        cell = element as DataGridCell;
                        break;
                    }

                    element = VisualTreeHelper.GetParent(element);
                }

                //不在tableview中时退出
                if (element == null)
                    return;

                //点击模板复选框时不打开模板
                if (cell != null && cell.Column.DisplayIndex == 0)
                    return;


                // The cell's DataContext is the row item; anything other than a TemplateModel is
                // ignored.
                var model = cell.DataContext as TemplateModel;
                if (model == null)
                    return;

                // Loads the full template with its plugin and parameter stores before asking the
                // editor to open it.
                var newModel = await GetTemplateDetail(model);
                if (newModel == null)
                {
                    Logger.Debug("GetTemplateDetail：template is null");
                    return;
                }

                Logger.Debug("编辑模板：双击模板启动");
                // The "edit" tag tells the receiver to open the loaded model for editing.
                Messenger.Default.Send(Tuple.Create(newModel, "edit"), ModelMessengerTokens.ModelMessengerToken);

            }
        }

        /// <summary>
        /// 勾选模板Check
        /// </summary>
        /// <param name="objModel"></param>
        private void OnCheckDataCommand(object objModel)
        {
            // The cast throws for anything other than a TemplateModel. Only Guids already tracked
            // are updated; an unknown Guid is ignored, but IsSelectAll is still recomputed.
            var model = (TemplateModel)objModel;
            if (SelectDictionary.ContainsKey(model.Guid))
                SelectDictionary[model.Guid] = model.IsSelected;

            RefreshIsSelectedAll();
        }

        /// <summary>
        /// 全选/全取消
        /// </summary>
        /// <param name="isSelectAll"></param>
        private void OnSelectOrUnSelectAllCommand(bool isSelectAll)
        {
            // ElementAt enumerates from the start each time, so this loop is quadratic in the
            // number of tracked templates.
            for (int index = 0; index < SelectDictionary.Count; index++)
            {
                var guid = SelectDictionary.ElementAt(index).Key;
                SelectDictionary[guid] = isSelectAll;
            }

            // Only the visible rows are updated now; rows on other pages take the new state when
            // their page loads.
            RefreshSelectedRecord();
        }

        private async void OnWriteTemplateCommand(string guid)
        {
            // Uses the same plugin reload as GetTemplateDetail but does not load parameter stores
            // from file; a clone of the header goes to the write view with an empty tag.
            var tempModel = Templates.FirstOrDefault(x => x.Guid.Equals(guid));

            IsBusy = true;
            LoadTips = LanguagePackage.FindKey("LoadingModules");
            var result = await PlugHelper.ReloadPlug(tempModel.RcdbVersion);
            if (!result.Result)
            {
                ShowMessageBox(result.errMsg);
                IsBusy = false;
                return;
            }
            IsBusy = false;

            // Type and SubType are recomputed from the model number and written back into the list
            // row itself.
            tempModel.Type = ModelNumberAdapter.Instance.GetModelNumber_ProductType(tempModel.ModelNumber).ToString();
            tempModel.SubType = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(tempModel.ModelNumber).ToString();
            var tempBase = tempModel.ToTemplateBase();

            var tempModeClone = tempBase.SimpleClone();

            var newModel = new TemplateModel(tempModeClone);

            Messenger.Default.Send(Tuple.Create(newModel, ""), ModelMessengerTokens.WriteModelMessengerToken);
        }

        /// <summary>
        /// 功能 ：用户界面转码模板 
        /// 参数 ：guid模板
        /// </summary>
        private void OnTransformTemplateCommand(string guid)
        {
            string filePath = string.Empty;
            // No dialog is shown; the path passed to TemplateFile.Save is the empty string set
            // above.
            Task saveTask = Task.Factory.StartNew(async () =>
            {
                try
                {
                    var template = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
                    if (template == null)
                        throw new Exception(LanguagePackage.FindKey("TemplateNotExist"));
                    var model = await GetTemplateDetail(template);

                    if (model == null)
                    {
                        Logger.Debug("GetTemplateDetail：template is null");
                        return;
                    }

                    var templateBase = model.ToTemplateBase();
                    var bOk = TemplateFile.Save(templateBase, filePath);
                    if (bOk)
                    {
                        Messenger.Default.Send(LanguagePackage.FindKey("TemplateExportSucc"), ModelMessengerTokens.ShowMessageToken);
                    }
                    else
                        ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed"));
                    templateBase.Dispose();
                }
                catch (Exception e)
                {
                    ShowMessageBox(LanguagePackage.FindKey("TemplateExportFailed") + string.Format(":{0}", e.Message));
                    Logger.ErrorFormat("Export template exception", e);
                }
            });
            return;
        }

        private void OnCreateTemplateCommand()
        {
            // Passes this view model on PageSwitchToken; the receiver decides which page to show.
            Messenger.Default.Send(this, ModelMessengerTokens.PageSwitchToken);
        }

        private void OnRealoadConfigCommand()
        {
            // Reloads both configuration singletons, serialization first and then rules.
            SerializeConfig.Instance.ReLoadConfig();
            SimpleRuleConfig.Instance.ReLoadConfig();
        }

        private void OnMultiDeleteTemplateCommand()
        {
            // Uses the checked templates on every page, not only the visible rows.
            var selectedItems = GetSelectedTemplateModels();
            if (!selectedItems.Any())
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("NoSelectTemplateTips"), 100, 300);
                return;
            }

            var result = CMessageBox.Show(LanguagePackage.FindKey("SureDelSelctedTemplate"), LanguagePackage.FindKey("Warning"), CMessageBoxButton.OKCancel,
                        CMessageBoxImage.Exclamation, false, false);

            if (result == CMessageBoxResult.OK)
            {
                foreach (var item in selectedItems)
                {
                    // For each template, in order: remove the cached header, delete the file,
                    // remove the row if it is on this page, then rewrite the header XML.
                    DataCenter.Instance.RemoveTemplateHeaderFile(item.Guid);
                    TemplateFile.Delete(item);
                    var delObject = Templates.FirstOrDefault(x => x.Guid == item.Guid);
                    if (delObject != null) Templates.Remove(delObject);
                    TemplateHeaderFile.IntialHeaderXML();
                }

                // Keeps the current page but recomputes TotalPage from the filtered set before the
                // Guids leave SelectDictionary.
                SearchTemplate(false);
                // Deleted Guids are dropped from SelectDictionary, so they no longer block
                // IsSelectAll from becoming true.
                RemoveSelectedRecord(selectedItems);
                RefreshIsSelectedAll();
            }

            // This clamp runs even when the user cancels. After deleting the only row on page 3 of
            // 41, 40 remain, TotalPage becomes 2 and CurrentPage moves to 2.
            try
            {
                if (CurrentPage > TotalPage)
                    CurrentPage = TotalPage;
            }
            catch (Exception e)
            {
                Logger.Error("OnMultiDeleteTemplateCommand error : " + e.ToString());
            }
        }


        private void OnReadFrequencyCommand()
        {
            using (ReadFrequencyView frequencyview = new ReadFrequencyView())
            {
                frequencyview.Show();
            }
        }

        //读取执行命令
        private async void OnShowTemplateInfoCommand(string guid)
        {
            // Same edit path as a double-click; a missing row reaches GetTemplateDetail as null,
            // which logs and returns null.
            var data = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
            var model = await GetTemplateDetail(data);
            if (model == null)
            {
                Logger.Debug("GetTemplateDetail：template is null");
                return;
            }

            Logger.Debug("编辑模板：单击编辑模板按钮启动");
            Messenger.Default.Send(Tuple.Create(model, "edit"), ModelMessengerTokens.ModelMessengerToken);
        }

        private void OnSeachTemplateInfoCommand()
        {
        }

        /// <summary>
        /// 删除单条记录
        /// </summary>
        /// <param name="guid"></param>
        private async void OnDeleteTemplateCommand(string guid)
        {
            // After confirmation the template is removed from the cache, its file, the rows and
            // the header XML.
            var dione = CMessageBox.Show(LanguagePackage.FindKey("SureDelCurTemplate"), LanguagePackage.FindKey("Warning"), CMessageBoxButton.OKCancel, CMessageBoxImage.Exclamation,false,false);

            if (dione == CMessageBoxResult.OK)
            {
                var templateModel = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
                DataCenter.Instance.RemoveTemplateHeaderFile(templateModel.Guid);
                TemplateFile.Delete(templateModel.ToTemplateBase());
                Templates.Remove(templateModel);
                TemplateHeaderFile.IntialHeaderXML();

                // This refresh pages the unfiltered header list, unlike multi-delete, which keeps
                // the filter.
                await RefreshDataGrid();
                // An empty first page means no templates are left, so the header check box is
                // cleared.
                if (CurrentPage == 1 && (Templates == null || Templates.Count == 0)) IsSelectAll = false;
                if (CurrentPage > TotalPage) CurrentPage = TotalPage;
            }
        }

        private void OnSearchTemplateCommand()
        {
            // Uses the current filter and goes back to page 1.
            SearchTemplate();
            // The search counts as active unless the name is empty and the type is NONE.
            _isOnSearched = _filterTemplateName == String.Empty && _selectProductType == SubProductType.NONE ? false : true;
        }

        public override void Cleanup()
        {
            base.Cleanup();

            // Removes exactly the three registrations made in the constructor.
            Messenger.Default.Unregister<TemplateModel>(this, ModelMessengerTokens.NewModelToken, MessengerNewTemplate);
            Messenger.Default.Unregister<TemplateBase>(this, ModelMessengerTokens.DataGridInvalidToken, MessengerRefreshTemplate);
            Messenger.Default.Unregister<string>(this, ModelMessengerTokens.ShowMessageToken, MessengerSendMessage);
            Logger.Info("TemplatePageViewModel Disposed...");
        }

        private void InitialDatas()
        {
            // The internal test functions show only when the current CPS version is 1.
            IsShowInternalTestFunc = LanguageSetting.CurrentCpsVersion == 1;
            InitialListSource();

            // The fields are set directly, so no PropertyChanged is raised for them here.
            _selectProductType = SubProductType.NONE;
            _filterTemplateName = string.Empty;

            // Locks the same object as AddSelectedRecord for TemplateBase lists, because the
            // constructor's query may be adding Guids on a worker thread.
            lock (SelectDictionary)
            {
                DataCenter.Instance.TemplateHeaderFiles.ForEach(t =>
                {
                    if (!SelectDictionary.ContainsKey(t.Guid))
                        SelectDictionary.Add(t.Guid, false);
                });
            }
        }

        private void InitialListSource()
        {
            // A new dictionary is assigned to the field without a change notification;
            // SwitchLanguageDatas raises it afterwards. The non-NONE labels are the enum names,
            // the same strings the filter compares with SubType.
            _productTypes = new Dictionary<SubProductType, string>();
            _productTypes.Add(SubProductType.NONE, LanguagePackage.FindKey("All"));
            _productTypes.Add(SubProductType.P, SubProductType.P.ToString());
            _productTypes.Add(SubProductType.S, SubProductType.S.ToString());
            _productTypes.Add(SubProductType.M, SubProductType.M.ToString());
        }

        #region 业务逻辑

        //分割带有括号的字符串,返回内容与括号数组,添加了v2,v3新增的类型
        private System.Tuple<bool, System.Tuple<string,string>> SplitStringWithNumberInParentheses(string input)
        {
            // Lazy match anchored at the end: "Cat(3)" gives ("Cat", "3"), and "A(1)(2)" gives
            // base "A(1)" and number "2".
            Regex regex = new Regex(@"^(.*?)\((\d+)\)$"); // v4,v3,v2,10~99
            Match match = regex.Match(input);

            if (match.Success)
            {
                string baseName = match.Groups[1].Value;
                string number = match.Groups[2].Value;
                return new System.Tuple<bool, System.Tuple<string,string>>(true, new System.Tuple<string,string>(baseName, number));
            }
            else
                return new System.Tuple<bool, System.Tuple<string, string>>(false, new System.Tuple<string,string>(input, "2"));
        }

        private void RefreshUpdataTemplateNameIndexDic()
        {
            // Sorting by name usually puts a plain name before its suffixed forms. Suffixed names
            // only update keys that already exist: "Cat", "Cat(2)", "Cat(5)" give Cat = 2, then 3,
            // then 6.
            UpdataTemplateNameIndexDic.Clear();
            List<TemplateBase> templatemodels = DataCenter.Instance.TemplateHeaderFiles.OrderBy(x => x.Name).ToList();
            templatemodels.ForEach(t =>
            {
                //分割括号类型字符串, 从这里修改括号数量标识
                System.Tuple<bool, System.Tuple<string,string>> result = SplitStringWithNumberInParentheses(t.Name);
                string name = result.Item2.Item1;
                // A digit run too large for int makes Convert.ToInt32 throw OverflowException,
                // which nothing here catches.
                int number = Convert.ToInt32(result.Item2.Item2);

                if (result.Item1)
                {
                    if (UpdataTemplateNameIndexDic.ContainsKey(name))
                    {
                        //分割括号类型字符串  添加到字典,  key中是去除括号以后的名字，如猫(2) 猫猫(3)， key中是猫和猫猫
                        int nextIndex = number + 1;  //括号之前到的最大数  +1
                        // Keeps the larger of the stored value and number + 1, so the entry is one
                        // past the highest suffix seen.
                        UpdataTemplateNameIndexDic[name] = nextIndex > UpdataTemplateNameIndexDic[name] ? nextIndex : UpdataTemplateNameIndexDic[name];
                    }
                }
                else
                {
                    // A plain name starts at 2; if it is already there from an earlier entry, its
                    // value is kept.
                    if (!UpdataTemplateNameIndexDic.ContainsKey(name))
                    {
                        UpdataTemplateNameIndexDic.Add(name, 2);
                    }
                }
            });
        }

        private void ShowMessageBox(string message)
        {
            // Marshals the popup to the UI thread so the worker tasks above can call it.
            DispatcherHelper.CheckBeginInvokeOnUI(() => { AutoCloseWindow.ShowDialog(message, 100, 300); });
        }
        #region 导出参数表格

        private async Task<System.Data.DataTable> ConvertToDataTable(string guid)
        {
            // Returns null when the row is missing or its details fail to load; callers then write
            // nothing.
            var template = Templates.FirstOrDefault(x => x.Guid.Equals(guid));
            if (template == null)
                return null;
            var model = await GetTemplateDetail(template);

            if (model == null)
            {
                Logger.Debug("GetTemplateDetail：template is null");
                return null;
            }

            var tempTemplate = model.ToTemplateBase();
            return GetParamBases(tempTemplate);
        }

        private System.Data.DataTable GetParamBases(TemplateBase template)
        {
            // Ten text columns. ParamStore, TableIndex, Index, BlockID and BlockName come from the
            // tuple; the rest are read by reflection from ParamBase properties with the same
            // names, and a missing property makes GetProperty return null.
            System.Data.DataTable dt = new System.Data.DataTable();
            var list = GetAllParamBase(template);
            var coloumns = new List<string>() { "Id", "AliasCn", "AliasEn", "Value", "UiValue", "ParamStore", "TableIndex", "Index", "BlockID", "BlockName" };
            coloumns.ForEach(x => dt.Columns.Add(new DataColumn(x)));

            list.ForEach(x =>
            {
                var dr = dt.NewRow();
                coloumns.ForEach(u =>
                {
                    if (u.Equals("ParamStore"))
                        dr[u] = x.Item1;
                    else if (u.Equals("TableIndex"))
                        dr[u] = x.Item3;
                    else if (u.Equals("Index"))
                        dr[u] = x.Item4;
                    else if (u.Equals("BlockID"))
                        dr[u] = x.Item5;
                    else if (u.Equals("BlockName"))
                        dr[u] = x.Item6;
                    else
                        dr[u] = typeof(ParamBase).GetProperty(u).GetValue(x.Item2, null);
                });
                dt.Rows.Add(dr);
            });
            return dt;
        }

        private List<Tuple<string, ParamBase, int, int, int, string>> GetAllParamBase(TemplateBase template)
        {
            // Flattens every parameter into a tuple of (store Seqo, parameter, table index, row
            // index, block ID, block alias), using -1 where there is no table or row.
            var elements = new List<Tuple<string, ParamBase, int, int, int, string>>();

            template.ParamStores.ForEach(p =>
            {
                p.ProductFiles.ForEach(x =>
                {
                    if (x.Params != null)
                    {
                        // Only visible plain parameters are exported, sorted by Index; List.Sort
                        // is not stable, so equal indexes may change order.
                        var list = x.Params.FindAll(v => v.Visiable == true);
                        list.Sort((m, n) => m.Index.CompareTo(n.Index));
                        list.ForEach(u =>
                        {
                            // The block alias is looked up for each parameter, which supplies the
                            // BlockName column.
                            string blockAlias = BlockDataFactory.Instance.FindBlockData(u.BlockID, template).AliasCn;
                            elements.Add(new Tuple<string, ParamBase, int, int, int, string>(p.Seqo, u, -1, -1, u.BlockID, blockAlias));
                        });
                    }
                    if (x.Tables != null)
                    {
                        x.Tables.ForEach(u =>
                        {
                            // Attached tables are skipped, and the rest have no table index, only
                            // row numbers from 0.
                            if (!u.IsAttached)
                            {
                                int index = 0;
                                foreach (RowItemParam i in u.RowParams)
                                {
                                    string blockAlias = BlockDataFactory.Instance.FindBlockData(u.BlockID, template).AliasCn;
                                    i.GetParamList().ForEach(c => elements.Add(new Tuple<string, ParamBase, int, int, int, string>(p.Seqo, c, -1, index, u.BlockID, blockAlias)));
                                    index++;
                                }                        
                            }
                        });
                    }
                    if (x.Table2D != null)
                    {
                        // tableIndex counts the 2D tables of one product file and starts at 0
                        // again for the next file.
                        int tableIndex = 0;
                        foreach (TableParam table in x.Table2D.TableParams)
                        {
                            int index = 0;
                            foreach (RowItemParam rowParam in table.RowParams)
                            {
                                string blockAlias = BlockDataFactory.Instance.FindBlockData(table.BlockID, template).AliasCn;
                                rowParam.GetParamList().ForEach(c => elements.Add(new Tuple<string, ParamBase, int, int, int, string>(p.Seqo, c, tableIndex, index, table.BlockID, blockAlias)));
                                index++;
                            }
                            tableIndex++;
                        }
                    }
                });
            });
            return elements;
        }

        #endregion

        #region CheckData logic

        /// <summary>
        /// Only adds missing Guids with the given state; existing entries keep their value.
        /// </summary>
        private void AddSelectedRecord(IEnumerable<TemplateModel> list, bool state = false)
        {
            if (list == null)
                return;

            foreach (var item in list)
            {
                if (!SelectDictionary.ContainsKey(item.Guid))
                    SelectDictionary.Add(item.Guid, state);
            }
        }

        /// <summary>
        /// Same rule as the TemplateModel overload, but under the lock on SelectDictionary because
        /// the query tasks call it.
        /// </summary>
        private void AddSelectedRecord(IEnumerable<TemplateBase> list, bool state = false)
        {
            if (list == null)
                return;

            lock (SelectDictionary)
            {
                foreach (var item in list)
                {
                    if (!SelectDictionary.ContainsKey(item.Guid))
                        SelectDictionary.Add(item.Guid, state);
                }
            }
        }

        /// <summary>
        /// Drops the given Guids; Guids that are not tracked are ignored.
        /// </summary>
        private void RemoveSelectedRecord(IEnumerable<TemplateModel> list)
        {
            if (list == null)
                return;

            foreach (var item in list)
            {
                if (SelectDictionary.ContainsKey(item.Guid))
                    SelectDictionary.Remove(item.Guid);
            }
        }

        private void RemoveSelectedRecord(IEnumerable<TemplateBase> list)
        {
            if (list == null)
                return;

            foreach (var item in list)
            {
                if (SelectDictionary.ContainsKey(item.Guid))
                    SelectDictionary.Remove(item.Guid);
            }
        }

        /// <summary>
        /// Copies the saved state onto the visible rows whose Guid is tracked.
        /// </summary>
        private void RefreshSelectedRecord()
        {
            foreach (var templateModel in Templates)
            {
                if (SelectDictionary.ContainsKey(templateModel.Guid))
                    templateModel.IsSelected = SelectDictionary[templateModel.Guid];
            }
        }

        private void RefreshIsSelectedAll()
        {
            // True only when at least one Guid is tracked and none is unchecked, counted over all
            // pages; with nothing tracked it is false. The non-short-circuit & evaluates both
            // sides.
            IsSelectAll = SelectDictionary.Any() & !SelectDictionary.Any(x => x.Value == false);
        }

        #endregion


        /// <summary>
        /// 获取模块详情
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        private async Task<TemplateModel> GetTemplateDetail(TemplateModel template)
        {
            // Reloads the plugin for the template's RcdbVersion, writes Type and SubType back into
            // the given row, clones its header and loads the parameter stores from file into the
            // clone. It returns a new model separate from the list row, or null for a null row or
            // a failed reload, after showing the error.
            if (template == null)
            {
                Logger.Error("Template is None");
                return null;
            }

            // IsBusy and LoadTips are set from whatever thread calls this, including worker tasks.
            IsBusy = true;
            LoadTips = LanguagePackage.FindKey("LoadingModules");
            var result = await PlugHelper.ReloadPlug(template.RcdbVersion);
            if (!result.Result)
            {
                ShowMessageBox(result.errMsg);
                IsBusy = false;
                return null;
            }
            IsBusy = false;

            // Both values are derived from the model number through ModelNumberAdapter.
            template.Type = ModelNumberAdapter.Instance.GetModelNumber_ProductType(template.ModelNumber).ToString();
            template.SubType = ModelNumberAdapter.Instance.GetModelNumber_NbProtocolStandard(template.ModelNumber).ToString();

            var tempBase = template.ToTemplateBase();
            var tempModeClone = tempBase.SimpleClone();

            TemplateFile.LoadParamStorFromFilePath(tempModeClone);
            var newModel = new TemplateModel(tempModeClone);

            return newModel;
        }

        private void SearchTemplate(bool ischangePage = true)
        {
            // ischangePage true goes back to page 1 before the grid is rebuilt.
            var templateDatas = GetFilterTemplates();
            if (ischangePage) CurrentPage = 1;
            // Wait blocks the caller until Templates and the page counts have been replaced.
            RefreshDataGrid(templateDatas).Wait();
        }

        private string UnzipTPL(string tpl)
        {
            // Each call unpacks into a new temp folder; on failure null is returned and that
            // folder is left behind.
            var temDir = GetTempPath();
            bool unzipTplOk = ZipFileHelper.UnZipFile(tpl, temDir);
            if (unzipTplOk == true)
                return temDir;
            else
                return null;
        }

        private bool UnzipHPS(string tplDirectoryPath, out List<string> rcdbFoldersList)
        {
            // Every file other than the template header whose trimmed name is longer than the
            // extension is treated as an archive. The loop stops at the first failed unpack, and
            // the folder list holds only the archives that unpacked.
            bool bRet = true;
            string rcdbZipfile = string.Empty;
            string rcdbUnzipFileTempDir = string.Empty;
            string rcdbZipfilePath = string.Empty;
            int hpsfileNameLength = 0;
            List<string> unzipfolders = new List<string>();
            try
            {
                DirectoryInfo root = new DirectoryInfo(tplDirectoryPath);
                foreach (FileInfo file in root.GetFiles())
                {
                    if (file.Name == _tplHeaderData)
                    {
                        continue;
                    }
                    hpsfileNameLength = file.Name.Trim().Length;
                    if (hpsfileNameLength > _hpsExtension.Length)
                    {
                        // Removes the last characters whatever they are, so "store1.hps" becomes
                        // folder "store1".
                        rcdbZipfile = file.Name.Trim().Remove(hpsfileNameLength - _hpsExtension.Length, _hpsExtension.Length);
                        rcdbZipfilePath = Path.Combine(tplDirectoryPath, file.Name);
                        rcdbUnzipFileTempDir = Path.Combine(tplDirectoryPath, rcdbZipfile);
                        if (!ZipFileHelper.UnZipFile(rcdbZipfilePath, rcdbUnzipFileTempDir))
                        {
                            bRet = false;
                            break;
                        }
                        else
                            unzipfolders.Add(rcdbZipfile);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception also reports failure; rcdbFoldersList still receives the folders
                // unpacked before it.
                bRet = false;
                Logger.Error("UnzipHPS error: " + ex.Message);
            }
            rcdbFoldersList = unzipfolders;
            return bRet;
        }

        private string GetRcdbPath(string tplTempDirectory, List<string> rcdbFileFolders)
        {
            // Collects data files into a new temp folder that is returned even when nothing is
            // copied.
            string retpath = GetTempPath();

            string rcdbFolder = string.Empty;
            string rcdbDataFilepath = string.Empty;
            string rcebTempFilePath = string.Empty;
            string psheaderData = string.Empty;

            foreach (var rcdbfiledir in rcdbFileFolders)
            {
                rcdbFolder = Path.Combine(tplTempDirectory, rcdbfiledir);
                psheaderData = Path.Combine(rcdbFolder, _psHeaderData);
                // For every type other than 16, the file named like its folder, store1\store1 for
                // example, is copied; a missing header reads as 0 and is copied too.
                if (16 != this.GetFileTypeFromPsHeader(psheaderData))
                {
                    rcdbDataFilepath = Path.Combine(rcdbFolder, rcdbfiledir);
                    if (File.Exists(rcdbDataFilepath))
                    {
                        rcebTempFilePath = Path.Combine(retpath, rcdbfiledir);
                        File.Copy(rcdbDataFilepath, rcebTempFilePath, true);
                    }
                }
            }
            return retpath;
        }

        public string GetTempPath()
        {
            // A new Guid folder under the system temp path; the delete branch runs only if that
            // folder already exists.
            string strRet = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (Directory.Exists(strRet))
                Directory.Delete(strRet, true);
            Directory.CreateDirectory(strRet);

            return strRet;
        }

        public int GetFileTypeFromPsHeader(string path)
        {
            // Returns 0 for a missing file, no root, no Type node, unparsable text or any XML
            // error.
            if (!File.Exists(path))
                return 0;

            int nRet = 0;
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external resources such as DTDs referenced by the file are not
                // fetched.
                xmlDoc.XmlResolver = null;
                XmlElement xmlRoot = null;

                xmlDoc.Load(path);
                xmlRoot = xmlDoc.DocumentElement;

                if (null != xmlRoot)
                {
                    XmlNode node = xmlRoot.SelectSingleNode(_xpathType);
                    if (null != node)
                    {
                        nRet = int.Parse(node.InnerText);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("GetFileTypeFromPsHeader error: " + ex.Message);
            }
            return nRet;
        }

        //拷贝整个目录文件
        private string CopyFolder(string srcDir)
        {
            // Copies the top-level files of srcDir into a new temp folder, overwriting by name;
            // subfolders are not copied. The CreateDirectory call changes nothing because
            // GetTempPath already made the folder.
            string dstFile = string.Empty;
            string newRcdbfolder = GetTempPath();
            Directory.CreateDirectory(newRcdbfolder);
            string[] filenames = Directory.GetFiles(srcDir);
            FileInfo fileInfo;
            foreach (var file in filenames)
            {
                fileInfo = new FileInfo(file);
                dstFile = Path.Combine(newRcdbfolder, fileInfo.Name);
                File.Copy(file, dstFile, true);
            }
            return newRcdbfolder;
        }


        /// <summary>
        /// 保存从外部导入模板
        /// </summary>
        /// <param name="template">模块</param>
        /// <param name="templateFileName">模块文件名</param>
        /// <param name="isUpgrade">是否为模板升级</param>
        /// <param name="tip">升级模板成功的提示</param>
        private void SaveImportTemplate(TemplateBase template, string templateFileName, bool isUpgrade = false, string tip = "")
        {
            // Every saved template gets a new Guid, the current RCDB version and the given name;
            // CreatedTime is reset only for upgrades, so imports keep theirs.
            var guid = System.Guid.NewGuid().ToString();
            var rcdbVersion = WELRITO.Service.VersionInfo.RCDBVersion.Trim();
            template.Name = templateFileName;
            template.Guid = guid;
            template.RcdbVersion = rcdbVersion;
            if (isUpgrade)
                template.CreatedTime = DateTime.Now;

            var bOk = TemplateFile.Save(template);
            if (bOk)
            {
                // After a successful save the header is cached, the header XML rewritten and the
                // list re-queried before the Guid is tracked; both query and this call add Guids
                // under the lock.
                DataCenter.Instance.TemplateHeaderFiles.Add(template.SimpleClone());
                TemplateHeaderFile.IntialHeaderXML();
                QueryCommand.Execute(null);

                AddSelectedRecord(new List<TemplateBase>() { template });
                // An empty tip falls back to the localized import success text.
                if (string.IsNullOrWhiteSpace(tip)) tip = LanguagePackage.FindKey("ImportTempalteSucc");
                Messenger.Default.Send(tip, ModelMessengerTokens.ShowMessageToken);
            }
            else
            {
                ShowMessageBox(LanguagePackage.FindKey("ImportTempalteFailed"));
            }
            // The template is disposed whether or not the save succeeded.
            template.Dispose();
        }
 
        private async void OnImportTemplateCommand()
        {
            string filePath = string.Empty;
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "Import Template(*.tpl)|*.tpl"
            };
            var result = dialog.ShowDialog();
            if (!result.Value)
                return;

            filePath = dialog.FileName;
            IsBusy = true;
            LoadTips = LanguagePackage.FindKey("CopyingTemplate");
            // Awaiting StartNew with an async lambda waits only until the lambda reaches its first
            // incomplete await; the finally clause is what clears IsBusy when the import ends.
            await Task.Factory.StartNew(async () =>
            {
                try
                {
                    // Reads only the header first, to check the model number and plugin version
                    // before loading everything.
                    TemplateBase template = TemplateHeaderFile.LoadHeadFileFromFilePath(filePath);

                    // The model number must match a known one for some version, or the import
                    // stops with a message.
                    var modelNumber = ModelNumberFactory.Instance.ModelNumbers.SelectMany(x => x.VersionModelNumberDic.Values).FirstOrDefault(x => ModelNumberHelper.IsMatchModelNumber(x, template.ModelNumber));
                    if (modelNumber == null)
                    {
                        CMessageBox.Show(LanguagePackage.FindKey("ModelNumberMatchedFailure"), false);
                        return;
                    }
                    // The plugin folder for the template's version must exist under CPSPlugins
                    // before a reload is tried.
                    var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPSPlugins", template.RcdbVersion);
                    if (!Directory.Exists(path))
                    {
                        CMessageBox.Show(LanguagePackage.FindKey("TemplatePlugNotFound") + "：" + template.RcdbVersion, false);
                        return;
                    }

                    var result = await PlugHelper.ReloadPlug(template.RcdbVersion);

                    if (!result.Result)
                    {
                        ShowMessageBox(result.errMsg);
                        IsBusy = false;
                        return;
                    }

                    // The full template is loaded only after the plugin for its version has been
                    // reloaded.
                    template = TemplateFile.LoadFromFilePath(filePath, TemplateOperatePermission.Inside);
                    string templateFileName = Path.GetFileNameWithoutExtension(filePath);
                    // The file name without extension becomes the template name, and an exact
                    // match with an existing header stops the import.
                    var existingHeader = DataCenter.Instance.TemplateHeaderFiles.FirstOrDefault(x => x.Name == templateFileName);
                    if (existingHeader != null)
                    {
                        ShowMessageBox(LanguagePackage.FindKey("ImportTemplateExist") + existingHeader.Name);
                        return;
                    }

                    if (template == null)
                    {
                        ShowMessageBox(LanguagePackage.FindKey("InvalidTemplate"));
                        return;
                    }

                    SaveImportTemplate(template, templateFileName);
                }
                catch (Exception e)
                {
                    ShowMessageBox(LanguagePackage.FindKey("ImportTempalteFailed"));
                    Logger.ErrorFormat("Import template exception", e);
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }
        
        #region 模板升级

        /// <summary>
        /// Builds a new template at the target version, leaving the original in place. The steps
        /// unpack the source tpl and its hps archives, gather the old data files, copy the target
        /// DMR folder and check every input. The RCDB data are then merged, the target plugin
        /// reloaded and the stores loaded from the merged files before saving under a numbered
        /// name.
        /// </summary>
        private async void UpgradeTemplate(TemplateBase sourceTemplate, string sourceFileName, string targetRcdbVersion)
        {
            try
            {
                IsBusy = true;
                LoadTips = LanguagePackage.FindKey("TemplateUpgrading");

                string oldRcdbPath = string.Empty;//老Rcdb文件解压后路径
                // The old and new JSON files are looked up under RcdbJsons by version, the DMR
                // folder under CPSPlugins.
                string oldDmrPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RcdbJsons", sourceTemplate.RcdbVersion + ".txt");
                string newDmrPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CPSPlugins", targetRcdbVersion, @"DMR");
                string newRcdbJsonPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RcdbJsons", targetRcdbVersion + ".txt");
                // sourceFileName is the template Guid, so the source is Templates\<guid>.tpl.
                string srcTplTempPath = UnzipTPL(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", sourceFileName + ".tpl"));

                // UnzipTPL returns null on failure, and Directory.Exists(null) is false, so that
                // case ends here.
                if (!Directory.Exists(srcTplTempPath))
                {
                    CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail")+": "+ LanguagePackage.FindKey("UnzipTPLError"), false);
                    Logger.Error("template upgrade:UnzipTPL error...");
                    IsBusy = false;
                    return;
                }

                List<string> rcdbFolders = new List<string>();
                bool bRet = UnzipHPS(srcTplTempPath, out rcdbFolders);
                if (bRet)
                    oldRcdbPath = GetRcdbPath(srcTplTempPath, rcdbFolders);
                else
                {
                    CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") +": " + LanguagePackage.FindKey("UnzipHPSError"), false);
                    Logger.Error("template upgrade:UnzipHPS error...");
                    IsBusy = false;
                    return;
                }
                // The path now points to a temp copy of the target plugin's DMR folder; that copy
                // goes to the merge, supplies the stores and is deleted afterwards.
                newDmrPath = CopyFolder(newDmrPath);

                if (!File.Exists(oldDmrPath))
                {
                    CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") +": " + LanguagePackage.FindKey("NotExistsOldJson"), false);
                    Logger.Error("template upgrade: Not Exists Old Json...");
                    IsBusy = false;
                    return;
                }
                if (!File.Exists(newRcdbJsonPath))
                {
                    CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") + ": " + LanguagePackage.FindKey("NotExistsNewJson"), false);
                    Logger.Error("template upgrade: Not Exists New Json...");
                    IsBusy = false;
                    return;
                }

                if (!Directory.Exists(oldRcdbPath))
                {
                    CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") + ": " + LanguagePackage.FindKey("NotExistsOldRcdb"), false);
                    Logger.Error("template upgrade: Not Exists Old Rcdb...");
                    IsBusy = false;
                    return;
                }

                if (!Directory.Exists(newDmrPath))
                {
                    CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail") + ": " + LanguagePackage.FindKey("NotExistsNewRcdb"), false);
                    Logger.Error("template upgrade: Not Exists New Rcdb...");
                    IsBusy = false;
                    return;
                }

                CRcdbMerge mergeTool = new CRcdbMerge();
                mergeTool.ModelNumber = sourceTemplate.ModelNumber;

                // Any non-zero result from the merge is treated as failure.
                int nRet = mergeTool.UpgradeRcdb(oldRcdbPath, oldDmrPath, newDmrPath, newRcdbJsonPath);
                if (nRet != 0)
                {
                    CMessageBox.Show(LanguagePackage.FindKey("DataUpgradeFail")  , false);
                    Logger.Error("template upgrade:Merge RCDB error...");
                    IsBusy = false;
                    return;
                }

                //合并完成必须加载一遍插件文件
                var result = await PlugHelper.ReloadPlug(targetRcdbVersion);
                if (!result.Result)
                {
                    ShowMessageBox(result.errMsg);
                    IsBusy = false;
                    return;
                }

                // The template's stores are replaced with those loaded from the merged files.
                var paramStores = ParamStoreFile.LoadRCDBFiles(Directory.GetFiles(newDmrPath).ToList());
                sourceTemplate.ParamStores = new List<ParamStore>(paramStores);

                //替换sourceTemplate的product
                var g2ModelNumber = ModelNumberFactory.Instance.ModelNumbers.FirstOrDefault(x => x != null && x.VersionModelNumberDic != null && x.VersionModelNumberDic.ContainsKey(targetRcdbVersion) && x.VersionModelNumberDic[targetRcdbVersion] == sourceTemplate?.ModelNumber);
                // Names the folder being deleted so a failed delete is logged with the right path.
                string tempPath = "oldRcdbPath-->" + oldRcdbPath;
                if (g2ModelNumber != null && g2ModelNumber.Model != null && g2ModelNumber.Model != String.Empty)
                    sourceTemplate.Product = g2ModelNumber.Model;

                //删除合并前后临时文件
                try
                {
                    Directory.Delete(oldRcdbPath, true);
                    tempPath = "newRcdbPath-->" + newDmrPath;
                    Directory.Delete(newDmrPath, true);
                }
                catch (Exception ee)
                {
                    Logger.Error("Delete temp file error: " + tempPath, ee);
                }

                string targetName = string.Empty;
                // Starts at "(2)"; if other names begin with the source name, the first free "(i)"
                // from 2 is used. With "Cat" and "Cat(2)" present, the upgrade is saved as
                // "Cat(3)".
                var aheadTemplate =  DataCenter.Instance.TemplateHeaderFiles.Where(x => x.Name.StartsWith(sourceTemplate.Name) && x.Name != sourceTemplate.Name).ToList();
                targetName = sourceTemplate.Name + "(2)";
                if (null != aheadTemplate && aheadTemplate.Count > 0)
                {                    
                    for (int i = 2; i < 99999; i++)
                    {
                       targetName = sourceTemplate.Name + "(" + i.ToString() + ")";
                       if (!aheadTemplate.Exists(t => t.Name == targetName))
                       {
                           break;
                       }
                    }
                }
                if (targetRcdbVersion.CompareTo("1.2.01.001") >= 0)
                {
                    ComponentHelper.Instance.SetLanguages("DeviceLanguagePackages", sourceTemplate);
                }

                // Saved under a new Guid and name, so the source template and its file stay as
                // they were.
                SaveImportTemplate(sourceTemplate, targetName, true, LanguagePackage.FindKey("TemplateUpgradSucceeded"));
                IsBusy = false;
            }
            catch (Exception e)
            {
                // Any failure not handled above shows a generic failure popup, is logged and
                // clears the busy state.
                ShowMessageBox(LanguagePackage.FindKey("UpgradeTemplateFailed"));
                Logger.ErrorFormat("Upgrade tempalte exception", e);
                IsBusy = false;
            }
        }

        #endregion

        #endregion
    }
}
