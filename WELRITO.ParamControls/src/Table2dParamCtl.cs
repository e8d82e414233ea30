/*
 * Shows a two-dimensional parameter table as a tab control, with one tab for each visible
 * TableParam of a Table2dParam. Each tab holds a grid made of optional header parameters and a
 * TableParamCtl. The constructors build the tabs through InitTabControl, which copies the paging
 * and editing flags to tbParam and subscribes to its add, close, batch-remove, move, selection and
 * focus events. The handlers check the current page with TempalateHelper.CheckTableParam, ask the
 * user to confirm, and change CurrentTable2dParam.TableParams. They then run
 * ComplexLinkService.TryAppliedLink on a worker task, with WaitingMessage sends on WaitingToken
 * before and after the work. When the control unloads, Dispose detaches several tab control
 * handlers on the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommonBase.BaseDefine;
using DBService.Common;
using DBService.DBData;
using DBService.Services;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Controls;
using WELRITO.Controls.Helpers;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Link.Services;
using WELRITO.MessageManager;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Table2dParamCtl.xaml 的交互逻辑
    /// </summary>
    public partial class Table2dParamCtl : UserControl, IUIData
    {
        #region 成员变量

        /// <summary>
        /// Messenger token for WaitingMessage. Every background link operation sends true with it
        /// before the work and false after, including on failure paths, so receivers registered on
        /// this token see each start matched by an end.
        /// </summary>
        private const int WaitingToken = 0x100001;

        /// <summary>
        /// Messenger token under which TbParam_TabItemGotFocusEvent sends the ParamBase built from
        /// the linked one-dimensional block. It is a string, unlike the int WaitingToken, so
        /// receivers must register with this exact string.
        /// </summary>
        private const string VarBindToken = "0x100002";

        /// <summary>
        /// Guards the chain of database lookups in TbParam_TabItemGotFocusEvent, so overlapping
        /// focus events run them one at a time.
        /// </summary>
        private readonly object _lockObject = new object();

        #endregion

        #region 构造函数

        /// <summary>
        /// Builds the tabs straight from a given table. table2dParam must not be null, because
        /// InitTabControl enumerates its TableParams before anything else reads it.
        /// </summary>
        public Table2dParamCtl(Table2dParam table2dParam, TemplateBase template = null,
            Action registerAppliedParamChangesHandler = null)
        {
            this.InitializeComponent();
            this.CurrentTemplate = template;
            this.RegisterAppliedParamChangesHandler = registerAppliedParamChangesHandler;
            // InitTabControl assigns CurrentTable2dParam from the argument, which is why the
            // following lines can read the property instead of the parameter.
            this.InitTabControl(table2dParam);
            //设置Table标签最大个数
            if (this.CurrentTable2dParam != null)
                this.tbParam.TabItemMaxCount = (uint) this.CurrentTable2dParam.MaxPages;
            //设置二维表参数的编辑权限，整张表允许编辑，则各行独立设置Enable属性
            this.IsEnabled = table2dParam.Enable; ;
        }

        /// <summary>
        /// Resolves the Table2dParam from the block that the UI group points to. When that block is
        /// missing or is not Table2D, it returns right after InitializeComponent:
        /// CurrentTable2dParam stays null, no tabs exist and no handlers are attached.
        /// </summary>
        public Table2dParamCtl(TemplateBase template, DbUiGroup group)
        {
            this.InitializeComponent();
            this.CurrentTemplate = template;
            this.CurrentDbUiGroup = group;
            var blockdata = BlockDataFactory.Instance.FindBlockData(group.BlockId, template, false);
            // Both a missing block and a block of any other type take the early return, so later
            // code in this constructor can rely on blockdata.Table2D.
            if (blockdata == null || blockdata.BlockType != EnumsDefine.BlockType.Table2D)
            {
                return;
            }
            this.CurrentTable2dParam = blockdata.Table2D;
            this.InitTabControl(CurrentTable2dParam);
            //设置Table标签最大个数
            if (this.CurrentTable2dParam != null)
                this.tbParam.TabItemMaxCount = (uint)this.CurrentTable2dParam.MaxPages;
            //设置二维表参数的编辑权限，整张表允许编辑，则各行独立设置Enable属性
            this.IsEnabled = CurrentTable2dParam.Enable; ;
        }

        #endregion

        #region 属性

        /// <summary>
        /// Assigned only by the first constructor and set to null again in Dispose.
        /// </summary>
        public Action RegisterAppliedParamChangesHandler { get; set; }

        /// <summary>
        /// 获取表参数
        /// </summary>
        public Table2dParam CurrentTable2dParam { get; private set; }

        /// <summary>
        /// 当前模板
        /// </summary>
        public TemplateBase CurrentTemplate { get; private set; }

        /// <summary>
        /// Gets the current database UI group.
        /// </summary>
        /// <value>
        /// The current database UI group.
        /// </value>
        public DbUiGroup CurrentDbUiGroup { get; private set; }

        /// <summary>
        /// Gives 1 when the table requires at least one row and 0 otherwise. For example, a
        /// MinRowCount of 3 still gives 1. It throws if no table was resolved.
        /// </summary>
        private int _defaultCount
        {
            get
            {
                if (CurrentTable2dParam.MinRowCount > 0)
                    return 1;
                return 0;
            }
        }

        #endregion

        #region 方法

        #region 基础方法

        /// <summary>
        /// Stores the page on the table. Item_ExpandTabItemHeaderChanged then prefers that page's
        /// NameCn or NameEn over the table alias when it names the table in its empty-name message.
        /// Does nothing when the second constructor found no table.
        /// </summary>
        public void SetUiPage(DbUiPage uipage)
        {
            if (CurrentTable2dParam != null)
            {
                CurrentTable2dParam.curUIPage = uipage;
            }
        }

        /// <summary>
        /// 初始化控件，不挂载任何事件
        /// </summary>
        /// <param name="table2dParam"></param>
        private void InitTabControl(Table2dParam table2dParam)
        {
            // The control's own Tag holds the whole table, while each tab's Tag holds its single
            // TableParam, set in SetExpandTabItem. The handlers go back from a tab to its data
            // through that tab's Tag.
            Tag = table2dParam;
            this.CurrentTable2dParam = table2dParam;
            foreach (TableParam table in this.CurrentTable2dParam.TableParams)
            {
                // Hidden pages get no tab. When any page is hidden, tab positions therefore differ
                // from TableParams indexes, and tbParam_RefreshName pairs tabs only with visible
                // pages, in order.
                if (table.Visiable)//通道可见，才显示
                {
                    ExpandTabItem tabItem = this.CreateTabItem(table);
                    tabItem.MaxNameLength = this.CurrentTable2dParam.MaxNameLen;

                    // For model numbers accepted by IsS35B3, tabs get a fixed width of 160.
                    // tbParam_TabItemAdded gives new tabs the same width, so old and new tabs
                    // match.
                    if (CurrentTemplate != null && ModelNumberHelper.IsS35B3(CurrentTemplate.ModelNumber))
                    {
                        tabItem.Width = 160;
                    }

                    this.tbParam.Items.Add(tabItem);
                }
            }

            #region 上移/下移
            // The single CanMove flag controls both whether tabs can be reordered and whether the
            // up and down buttons are visible.
            this.tbParam.AllowMove = table2dParam.CanMove;
            this.tbParam.UpVisable = table2dParam.CanMove;
            this.tbParam.DownVisable = table2dParam.CanMove;
            #endregion
            
            // Page add and delete rights come from the table, and MaxNameLength is set on both the
            // control and every tab so header editing uses the same limit.
            this.tbParam.AllowAddNew = table2dParam.CanAddPage;
            this.tbParam.AllowDelete = table2dParam.CanDeletePage;

            this.tbParam.AllowEdit = table2dParam.IsAllowEdit;
            this.tbParam.IsShowDropDown = table2dParam.IsShowDropDown;
            this.tbParam.MaxNameLength = this.CurrentTable2dParam.MaxNameLen;

            // The handlers are attached only after the existing pages have their tabs, so none of
            // them, including the add handler that creates a new page through AddPage, runs while
            // the initial tabs are built.
            tbParam.TabItemAdded += this.tbParam_TabItemAdded;
            tbParam.TabItemAdding += this.tbParam_TabItemAdding;
            tbParam.TabItemClosing += tbParam_TabItemClosing;
            tbParam.ShowMessage += tbParam_ShowMessage;
            tbParam.TabItemClosed += this.tbParam_TabItemClosed;
            tbParam.RemoveTabItemsEvent += tbParam_RemoveTabItemsEvent;

            this.tbParam.TabItemGotFocusEvent += TbParam_TabItemGotFocusEvent;
            this.tbParam.GotFocus += this.tbParam_GotFocus;
            this.tbParam.TabItemMove += this.tbParam_TabItemMove;

            tbParam.TabItemMoving += TbParam_TabItemMoving;

            tbParam.SelectionChanged += TbParam_SelectionChanged;
            // Unloading triggers Dispose. Subscription happens only in the constructor, so a
            // control placed back into the tree after unloading does not get the detached handlers
            // back.
            this.Unloaded += Table2dParamCtl_Unloaded;
        }

        /// <summary>
        /// Blocks a tab move while the currently selected page fails CheckTableParam, and shows the
        /// failure message first. When the selected tab has no TableParam, the move goes ahead.
        /// </summary>
        private void TbParam_TabItemMoving(object sender, CancelEventArgs e)
        {
            ExpandTabItem selectedChannel = ((sender as ExpandTabControl).SelectedItem) as ExpandTabItem ;//参数库选中的ExpandTabItem
            if (selectedChannel != null && selectedChannel.Tag != null && selectedChannel.Tag is TableParam)
            {
                TemplateSaveResult result = TempalateHelper.CheckTableParam(selectedChannel.Tag as TableParam);
                if (!result.IsSuccess)
                {
                    AutoCloseWindow.ShowDialog(result.Message, 100, 300);
                    e.Cancel = true;
                } 
            }
        }

        /// <summary>
        /// Cancels an add when the selected page fails CheckTableParam. It does not return after
        /// cancelling, so the model-specific limits below still run and may show a second message.
        /// </summary>
        private void tbParam_TabItemAdding(object sender, CancelEventArgs e)
        {
            ExpandTabItem selectedChannel = ((sender as ExpandTabControl).SelectedItem) as ExpandTabItem;//参数库选中的ExpandTabItem
            if (selectedChannel != null && selectedChannel.Tag != null && selectedChannel.Tag is TableParam)
            {
                TemplateSaveResult result = TempalateHelper.CheckTableParam(selectedChannel.Tag as TableParam);
                if (!result.IsSuccess)
                {
                    AutoCloseWindow.ShowDialog(result.Message, 100, 300);
                    e.Cancel = true;
                }
                // These limits apply only to block 7 on models accepted by IsS35CustomMN, and only
                // when a TableParam tab is selected, because they sit inside that branch.
                if (CurrentTable2dParam.BlockID == 7 && ModelNumberHelper.IsS35CustomMN(CurrentTemplate.ModelNumber))
                {
                    // Reads parameter 6841 of block 928 as the current work mode. Visible pages
                    // whose attached parameter 6908 has the same value count as pages of that
                    // type. The lookups assume that block and both parameters exist.
                    var workMode = BlockDataFactory.Instance.FindBlockData(928, CurrentTemplate, false).Params.FirstOrDefault(x => x.Id == 6841);
                    var typeChannels = CurrentTable2dParam.TableParams.Where(x =>
                          x.AttachedData.FirstOrDefault(m => m.Id == 6908).Value == workMode.Value && x.Visiable);
                    // The defaults are 3 pages per type, 128 rows per type and 256 rows overall.
                    // IsS35U1KR models raise these to 6 pages and 256 rows per type, while the
                    // overall cap stays 256.
                    int typeZoneMax = 3;
                    int chTypeRowMax = 128;
                    int zoneRowMax = 256;
                    if (ModelNumberHelper.IsS35U1KR(CurrentTemplate.ModelNumber))
                    {
                        typeZoneMax = 6;
                        chTypeRowMax = 256;
                    }
                    // The test is equality with the cap. With a cap of 3, an add is refused when
                    // exactly three visible pages of this type exist.
                    if (typeChannels.Count() == typeZoneMax)
                    {
                        // The message is queued through CheckBeginInvokeOnUI, but Cancel is set
                        // right away, so the add is stopped without waiting for the user to close
                        // the message.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            CMessageBox.Show(string.Format(LanguagePackage.FindKey("ZoneQuantityMaxTip"), workMode.UiValue, typeZoneMax), LanguagePackage.FindKey("Warning"), CMessageBoxButton.OK, CMessageBoxImage.Waring);
                        });
                        e.Cancel = true;
                        return;
                    }
                    ObservableCollection<RowItemParam> rows = new ObservableCollection<RowItemParam>();
                    // Takes the first visible page of the current type, which exists here because
                    // the count check above passed with a non-zero cap. This assumes at least one
                    // such page is present.
                    TableParam block = typeChannels.First().DeepClone(false);
                    TemplateBaseService.GetComplexParams(CurrentTemplate, block, ref rows);
                    // Counts rows over all pages, hidden ones included. For example, 256 rows in
                    // total refuse the add even if some of those rows sit in hidden pages.
                    if (CurrentTable2dParam.TableParams.SelectMany(x => x.RowParams).ToList().Count() >= zoneRowMax)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            CMessageBox.Show(string.Format(LanguagePackage.FindKey("ZoneCHMaxTip"), zoneRowMax), LanguagePackage.FindKey("Warning"), CMessageBoxButton.OK, CMessageBoxImage.Waring);
                        });
                        e.Cancel = true;
                        return;
                    }
                    // Counts rows only in pages of the current type, hidden pages included, unlike
                    // typeChannels. It uses First, so every page must carry parameter 6908 or the
                    // query throws.
                    if (CurrentTable2dParam.TableParams.Where(x => x.AttachedData.First(m => m.Id == 6908).Value == workMode.Value).SelectMany(x => x.RowParams).ToList().Count >= chTypeRowMax)
                    {
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            CMessageBox.Show(string.Format(LanguagePackage.FindKey("ZoneTypeCHMaxTip"), workMode.UiValue, chTypeRowMax), LanguagePackage.FindKey("Warning"), CMessageBoxButton.OK, CMessageBoxImage.Waring);
                        });
                        e.Cancel = true;
                        return;
                    }
                } 
            }
        }

        /// <summary>
        /// 企业需求：由于ExpandTabControl暂时不开放任何TabItem可编辑事件，
        ///  在呈现形式不与其他机型统一的情况下，为保证用户体验，
        /// 选中其他TAB选择Table或者表格Table时校验当前TAB数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TbParam_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the user leaves a tab whose page fails CheckTableParam, shows the reason. If
            // the newly selected page passes, it selects the old tab again so the user returns to
            // fix it. If both pages fail, the new selection stays.
            try
            {
                // Only the first removed item is checked. Selection changes that removed nothing,
                // such as the first selection, are ignored.
                if (e.RemovedItems.Count <= 0 || !(e.RemovedItems[0] is ExpandTabItem))
                {
                    return;
                }
                ExpandTabItem removeItem = e.RemovedItems[0] as ExpandTabItem;
                TableParam removeTabTable = removeItem.Tag as TableParam;
                if (removeTabTable == null)
                {
                    return;
                }
                TemplateSaveResult cehckRemoveResult = TempalateHelper.CheckTableParam(removeTabTable);
                if (cehckRemoveResult.IsSuccess)
                {
                    return;
                }
                AutoCloseWindow.ShowDialog(cehckRemoveResult.Message, 100, 300);
                ExpandTabItem selectedItem = ((sender as ExpandTabControl).SelectedItem) as ExpandTabItem;
                TableParam selectedTabTable = selectedItem.Tag as TableParam;
                if (selectedTabTable == null)
                {
                    return;
                }
                TemplateSaveResult cehckSelectedResult = TempalateHelper.CheckTableParam(selectedTabTable);
                if (cehckSelectedResult.IsSuccess)
                {
                    // Setting IsSelected raises SelectionChanged again with the valid tab as the
                    // removed item. That page passes the check, so the nested call returns early
                    // instead of bouncing back.
                    removeItem.IsSelected = true;
                } 
            }
            catch (Exception ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// 检测Table名称Value值是否重复
        /// </summary>
        /// <param name="tabItem"></param>
        /// <param name="name"></param>
        /// <param name="paramsName"></param>
        /// <returns></returns>
        private bool CheckTabName(ExpandTabItem tabItem, string name, ref string paramsName)
        {
            // Returns false when any other tab's trimmed header equals name exactly, compared by
            // ordinal case. The tab itself is skipped by its index. A tab whose parent is not an
            // ExpandTabControl always counts as not repeated.
            paramsName = "";
            bool isNotRepeated = true;
            ExpandTabControl tabControl = tabItem.Parent as ExpandTabControl;
            if (tabControl == null)
            {
                return isNotRepeated;
            }
            Window window = Window.GetWindow(tabControl);
            if (window != null)
            {
                try
                {
                    // Uses dynamic to read Name from the selected item of the window's TreeView.
                    // Any failure, such as no tree, no selection or no Name member, is swallowed
                    // and leaves paramsName empty.
                    dynamic item = window.FindChildControl<TreeView>().SelectedItem;
                    paramsName = item.Name.ToString();
                }
                catch
                {
                }
            }
            //遍历子Tabitem，获取Tab标签Name，如果已存在，则返回false;
            int afterIndex = tabControl.GetTabItemIndex(tabItem);
            int count = tabControl.GetTabsCount();
            for (int i = 0; i < count; i++)
            {
                if (i == afterIndex)
                {
                    continue;
                }
                if (((TabItem)tabControl.GetTabItem(i)).Header.ToString().Trim().Equals(name))
                {
                    return false;
                }
            }
            return isNotRepeated;
        }

        #endregion

        #region 事件

        /// <summary>
        /// Handles inline header edits. An empty name restores the old header and shows a message.
        /// A duplicate name puts the current header back into the edit box. A unique name goes
        /// through SetName, and the tab then shows the name the page stored, not the typed text.
        /// </summary>
        private void Item_ExpandTabItemHeaderChanged(object sender, HeaderChangedEventArgs e)
        {
            if (sender is ExpandTabItem)
            {
                ExpandTabItem expandTabItem = sender as ExpandTabItem;

                string newName = expandTabItem._HeaderEdit.Text.Trim();
                string paramsName = "";
                // The duplicate check runs before the empty check, but its result is used only for
                // a non-empty name. In the empty case its paramsName is overwritten below.
                bool isNotRepeated = CheckTabName(expandTabItem, newName, ref paramsName);
                if (string.IsNullOrEmpty(newName))
                {
                    if (CurrentTable2dParam.curUIPage != null)
                    {
                        // Only "zh-CN" selects the Chinese names. Any other language uses the
                        // English ones.
                        paramsName = LanguagePackage.CurrentLanguageType == "zh-CN" ? CurrentTable2dParam.curUIPage.NameCn : CurrentTable2dParam.curUIPage.NameEn;
                    }
                    else
                    {
                        paramsName = LanguagePackage.CurrentLanguageType == "zh-CN" ? CurrentTable2dParam.AliasCn : CurrentTable2dParam.AliasEn;
                    }
                    AutoCloseWindow.ShowDialog(paramsName + " " + LanguagePackage.FindKey("ListName") + " " + LanguagePackage.FindKey("EmptyValue"), 100, 300);
                    // Both Header and the edit box get the old header string, so the tab shows the
                    // previous name again.
                    expandTabItem.Header = e.OldHeaderString;
                    expandTabItem._HeaderEdit.Text = e.OldHeaderString;
                    return;
                }

                if (isNotRepeated)
                {
                    try
                    {
                        var tableparam = expandTabItem.Tag as TableParam;
                        if (tableparam != null)
                        {
                            tableparam.SetName(expandTabItem._HeaderEdit.Text.Trim(), true);
                            expandTabItem.Header = tableparam.Name;
                            expandTabItem._HeaderEdit.Text = tableparam.Name;
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure in SetName is only logged at Info level, and the tab keeps
                        // whatever header it already has.
                        Logger.Info($"{exc}");
                    }
                }
                else
                {
                    expandTabItem._HeaderEdit.Text = expandTabItem.Header.ToString();
                    // The duplicate message comes from the application resource TabParamNameExist,
                    // formatted with the rejected name.
                    AutoCloseWindow.ShowDialog(string.Format(System.Windows.Application.Current.TryFindResource("TabParamNameExist").ToString(), newName), 100, 300);
                }
                // Runs after both non-empty outcomes, accepted or rejected. The empty case
                // returned earlier.
                if (expandTabItem.Parent is ExpandTabControl)
                {
                    (expandTabItem.Parent as ExpandTabControl).UpdatePopUpItemsSource();
                }
            }
        }

        private void Table2dParamCtl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Unloaded always leads to Dispose, so once a control is unloaded it stops reacting to
            // the detached tab events.
            this.Dispose();
        }

        /// <summary>
        /// 清理资源
        /// </summary>
        private void Dispose()
        {
            // CheckBeginInvokeOnUI runs the work at once when called on the UI thread and queues
            // it on the dispatcher otherwise.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    this.tbParam.TabItemAdded -= this.tbParam_TabItemAdded;
                    this.tbParam.TabItemClosing -= this.tbParam_TabItemClosing;
                    this.tbParam.ShowMessage -= tbParam_ShowMessage;
                    this.tbParam.TabItemClosed -= this.tbParam_TabItemClosed;

                    this.tbParam.RemoveTabItemsEvent -= tbParam_RemoveTabItemsEvent;
                    this.tbParam.TabItemGotFocusEvent -= this.TbParam_TabItemGotFocusEvent;
                    this.tbParam.GotFocus -= this.tbParam_GotFocus;
                    this.tbParam.TabItemMove -= this.tbParam_TabItemMove;
                    // Drops the stored callback along with the event subscriptions.
                    this.RegisterAppliedParamChangesHandler = null;

                    Logger.Debug($"{nameof(Table2dParamCtl)} Disposed : Over~");
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat($"{nameof(Table2dParamCtl)} Disposed :", ex);
                }
            });
        }

        private void tbParam_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Gates a single tab close in order: user confirmation, the minimum page count, and the
        /// last-page-of-a-type rule for custom models. Each refusal sets Cancel and stops. Tabs
        /// without a TableParam close with no checks.
        /// </summary>
        private void tbParam_TabItemClosing(object sender, TabItemCancelEventArgs e)
        {
            ExpandTabItem removedItem = e.TabItem;
            if (removedItem == null)
            {
                return;
            }
            TableParam removedTable = removedItem.Tag as TableParam;
            if (removedTable == null)
            {
                return;
            }
            // The page name fills the SureToDel text. Only a result of OK lets the close continue.
            if (CMessageBox.Show(string.Format(LanguagePackage.FindKey("SureToDel"), removedTable.Name),
                LanguagePackage.FindKey("Warning"), CMessageBoxButton.YesNo,
                CMessageBoxImage.Waring) != CMessageBoxResult.OK)
            {
                e.Cancel = true;
                return;
            }
            // Refuses when GetPageCount is not above GetDefalutPageCount. For example, with a
            // default of 2 and exactly 2 pages, the close is refused and the message shows 2.
            if (this.CurrentTable2dParam.GetPageCount() <= this.CurrentTable2dParam.GetDefalutPageCount())
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("LeastKeep") + " " + this.CurrentTable2dParam.GetDefalutPageCount() + " " +
                                           LanguagePackage.FindKey("PageData"), 100, 300);
                e.Cancel = true;
                return;
            }
            if (ModelNumberHelper.IsS35CustomMN(CurrentTemplate.ModelNumber) && CurrentTable2dParam.BlockID == 7)
            {
                var zoneType = removedTable.AttachedData.First(x => x.Id == 6908);
                // For block 7 on IsS35CustomMN models, counts the visible pages whose parameter
                // 6908 matches the one being closed. A count of 1 means this is the last page of
                // its type, so the close is cancelled.
                if (CurrentTable2dParam.TableParams.Where(x => x.AttachedData.FirstOrDefault(m => m.Id == 6908).Value == zoneType.Value && x.Visiable).Count() == 1)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        CMessageBox.Show(string.Format(LanguagePackage.FindKey("ZoneAtLeastTip"), zoneType.UiValue), LanguagePackage.FindKey("Warning"), CMessageBoxButton.OK, CMessageBoxImage.Waring);
                    });
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs after the tab control has removed the tab. It removes the page from the table, then
        /// applies the complex link on a worker task, and finally renames the tabs.
        /// </summary>
        private async void tbParam_TabItemClosed(object sender, TabItemEventArgs e)
        {
            try
            {
                if (e.TabItem == null || !(e.TabItem.Tag is TableParam))
                {
                    return;
                }
                TableParam deletedTable = e.TabItem.Tag as TableParam;
                // Tabs whose page is no longer in the table are ignored.
                if (!CurrentTable2dParam.TableParams.Contains(deletedTable))
                {
                    return;
                }
                // The index is captured before removal because DeleteTableArgs needs the page's
                // old position.
                int deletedIndex = this.CurrentTable2dParam.TableParams.IndexOf(deletedTable);
                // When CanDeleteFolders refuses, the page stays in the table and the tab is put
                // back at the page's index in TableParams.
                if (!G2SpecialHelper.CanDeleteFolders.Invoke(CurrentTable2dParam, new List<TableParam> { deletedTable }, CurrentTemplate))
                {
                    AutoCloseWindow.ShowDialog(string.Format(LanguagePackage.FindKey("IsDynamicFolder")), 100, 300);
                    //补回删除的channel
                    (sender as ExpandTabControl).Items.Insert(deletedIndex, e.TabItem);
                    return;
                }
                // The page is removed before the link runs, so the link service receives the table
                // without the deleted page.
                this.CurrentTable2dParam.TableParams.Remove(deletedTable);
                Messenger.Default.Send(new WaitingMessage(true, LanguagePackage.FindKey("DealData")), WaitingToken);
                // The await resumes on the UI context, so tbParam_RefreshName touches the tabs on
                // the dispatcher thread.
                await Task.Factory.StartNew(
              () =>
              {
                  ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate,
                      new DeleteTableArgs(deletedIndex, deletedTable, this.CurrentTable2dParam));
              });
                this.tbParam_RefreshName();
                Messenger.Default.Send(new WaitingMessage(false, LanguagePackage.FindKey("DealData")), WaitingToken);
            }
            catch (Exception)
            {
                // On failure only the waiting state is ended. The page stays removed from the
                // table.
                Messenger.Default.Send(new WaitingMessage(false, LanguagePackage.FindKey("DealData")), WaitingToken);
            }
        }

        /// <summary>
        /// 删除之后刷新名称规则
        /// </summary>
        private void tbParam_RefreshName()
        {
            // Gives tab i the name of the i-th visible page. This relies on tab order matching the
            // order of visible pages in TableParams.
            var temp = this.CurrentTable2dParam.TableParams.Where(x => x.Visiable).ToList();
            for (int i = 0; i < temp.Count; i++)
            {
                ((this.tbParam.Items[i]) as ExpandTabItem).Header = temp[i].Name;
            }
            EventHelper.EventHandler(true);
        }

        /// <summary>
        /// Shows the page-limit message built by TableParamOverLimiteMessageHelper. It names the
        /// table by the UI group when one is set, and otherwise by the alias in the current
        /// language.
        /// </summary>
        private void tbParam_ShowMessage(object sender, NewTabItemEventArgs e)
        {
            BlockData blockData = BlockDataFactory.Instance.FindBlockData(this.CurrentTable2dParam.BlockID, this.CurrentTemplate, false);
            string tableName = CurrentDbUiGroup != null
                ? CurrentDbUiGroup.GetName()
                : (LanguagePackage.CurrentLanguageType == "zh-CN" ? CurrentTable2dParam.AliasCn : CurrentTable2dParam.AliasEn);
            AutoCloseWindow.ShowDialog(TableParamOverLimiteMessageHelper.TwoDimenMessage(LanguagePackage.CurrentLanguageType, blockData, this.CurrentTable2dParam.MaxPages, tableName), 100, 300);
        }

        /// <summary>
        /// Batch removal. Returns true only after pages were removed. Refusals set Cancel and
        /// return false, while a sender that is not a tab control or an empty list returns false
        /// without setting Cancel.
        /// </summary>
        private bool tbParam_RemoveTabItemsEvent(object sender, RemoveTabItemEventArgs e)
        {
            if (!(sender is ExpandTabControl))
            {
                return false;
            }
            if (e.RemovingTabItems == null || !e.RemovingTabItems.Any())
            {
                return false;
            }
            // Uses TableParams.Count, hidden pages included. For example, with 5 pages, 4 to
            // remove and a default of 2, 5 - 4 = 1 is below 2, so the removal is refused.
            if (this.CurrentTable2dParam.TableParams.Count - e.RemovingTabItems.Count < this.CurrentTable2dParam.GetDefalutPageCount())
            {
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("LeastKeep") + " " + this.CurrentTable2dParam.GetDefalutPageCount() + " " +
                                           LanguagePackage.FindKey("PageData"), 100, 300);
                e.Cancel = true;
                return false;
            }
            CMessageBoxResult result =
                    CMessageBox.Show(
                        string.Format(LanguagePackage.FindKey("SureToDel"), ""),
                        LanguagePackage.FindKey("Warning"), CMessageBoxButton.YesNo,
                        CMessageBoxImage.Waring);
            // Here only No or Cancel stop the removal, and any other result continues.
            if (result == CMessageBoxResult.No || result==CMessageBoxResult.Cancel)
            {
                e.Cancel = true;
                return false;
            }
            List<int> indexs = new List<int>();
            List<TableParam> tables = new List<TableParam>();
            // Skips tabs without a TableParam and pages no longer in the table. Each index is the
            // page's position before any page is removed.
            foreach (var tabItem in e.RemovingTabItems)
            {
                if (tabItem.Tag is TableParam)
                {
                    TableParam itableParam = tabItem.Tag as TableParam;
                    if (this.CurrentTable2dParam.TableParams.Contains(itableParam))
                    {
                        int deletedIndex = this.CurrentTable2dParam.TableParams.IndexOf(itableParam);
                        indexs.Add(deletedIndex);
                        tables.Add(itableParam);
                    }
                }
            }
            if (!G2SpecialHelper.CanDeleteFolders.Invoke(CurrentTable2dParam, tables, CurrentTemplate))
            {
                AutoCloseWindow.ShowDialog(string.Format(LanguagePackage.FindKey("IsDynamicFolder")), 100, 300);
                e.Cancel = true;
                return false;
            }
            // Pages are removed before the link runs. TryComplexAppliedLink is async void, so this
            // method returns true before the link work finishes.
            foreach (var table in tables)
            {
                this.CurrentTable2dParam.TableParams.Remove(table);
            }
            TryComplexAppliedLink(indexs, tables);
            return true;
        }

        /// <summary>
        /// When a tab gains focus, follows its page to a linked one-dimensional block and sends a
        /// ParamBase for that block's name parameter on VarBindToken. If any step of the chain is
        /// missing, it returns without sending.
        /// </summary>
        private void TbParam_TabItemGotFocusEvent(object sender, TabItemSelectEventArgs e)
        {
            if (e.TabItem == null)
            {
                return;
            }
            TableParam tableParam = e.TabItem.Tag as TableParam;
            if (tableParam == null)
            {
                return;
            }
            ParamBase twodtable = null;
            lock (_lockObject)
            {
                // The chain runs from the page's block to its file, then to the link entry whose
                // TwoDimenFileId equals that file's id, then to the one-dimensional block, and
                // finally to the parameter named by OneDimennameparamid.
                DBFile file = DBDataService.GetDataService().GetFileByBlockId(tableParam.BlockID);
                if (file == null)
                {
                    return;
                }
                List<DBTableTwoDlink> dblist = DataBaseAdapter.Instance.Table2DLinkDatas;
                if (dblist == null || dblist.Count() <= 0)
                {
                    return;
                }
                DBTableTwoDlink item = dblist.FirstOrDefault(x => x.TwoDimenFileId == file.Id);
                if (item == null)
                {
                    return;
                }
                DBBlock onedblock = DBDataService.GetDataService().FindBlock(item.OneDimenBlockId);
                if (onedblock == null)
                {
                    return;
                }
                // Wraps the found parameter in a new ParamBase and sets HadDefaultValue to false
                // on that wrapper.
                twodtable = new ParamBase(onedblock.FindParam(item.OneDimennameparamid));
                if (twodtable != null)
                {
                    twodtable.HadDefaultValue = false;
                }
            }
            // The send happens outside the lock, so receivers run without holding _lockObject.
            Messenger.Default.Send<ParamBase>(twodtable, VarBindToken);
        }

        /// <summary>
        /// Exceptions from the link are logged inside the worker, so the closing false
        /// WaitingMessage is always sent. Callers do not wait for this method to finish.
        /// </summary>
        private async void TryComplexAppliedLink(List<int> indexs, List<TableParam> tables)
        {
            Messenger.Default.Send(new WaitingMessage(true, LanguagePackage.FindKey("DealData")), WaitingToken);
            await Task.Factory.StartNew(
                () =>
                {
                    try
                    {
                        ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate,
                            new BatchDeleteTableArgs(indexs, tables, this.CurrentTable2dParam));
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"{nameof(Table2dParamCtl)}.TryComplexAppliedLink", e);
                    }
                }
            );
            Messenger.Default.Send(new WaitingMessage(false, LanguagePackage.FindKey("DealData")), WaitingToken);
        }

        /// <summary>
        /// The tab control has already created an empty tab. This handler adds a page through
        /// AddPage, names it, adjusts it from the template, makes the name unique, applies the
        /// link, and only then fills the tab. If AddPage returns null, the tab stays without
        /// content.
        /// </summary>
        private async void tbParam_TabItemAdded(object sender, TabItemEventArgs e)
        {
            try
            {
                Messenger.Default.Send(new WaitingMessage(true, LanguagePackage.FindKey("DealData")), WaitingToken);
                // Stays 1 when there are no pages. Otherwise GenerateNameRule picks the index from
                // the visible pages and their count.
                int baseIndex = 1;
                if ((this.CurrentTable2dParam.TableParams.Count > 0))
                {
                    baseIndex = GenerateNameRule.GenerateNameIndex(this.CurrentTable2dParam.TableParams.Where(x => x.Visiable).ToList(), this.CurrentTable2dParam.TableParams.Count(x => x.Visiable), "Name");
                }
                // Read before AddPage, so this is the page that was last before the add, and it
                // may be hidden. Its name is the pattern for the new name.
                TableParam lastTable = this.CurrentTable2dParam.TableParams.LastOrDefault();

                var isS35CustomFan = ModelNumberHelper.IsS35CustomMN(CurrentTemplate.ModelNumber) && CurrentTable2dParam.BlockID == 7;

                TableParam tableParam = this.CurrentTable2dParam.AddPage(isS35CustomFan);
                if (tableParam == null)
                {
                    Messenger.Default.Send(new WaitingMessage(false, LanguagePackage.FindKey("DealData")), WaitingToken);
                    return;
                }
                string defaultName = (lastTable == null ? this.CurrentTable2dParam.NameTemplate : lastTable.Name);
                if (!string.IsNullOrEmpty(defaultName))
                {
                    // Every digit is stripped from the pattern before the index is appended. For
                    // example, "A1B2" with baseIndex 4 becomes "AB4".
                    tableParam.Name = Regex.Replace(defaultName, "\\d", "") + baseIndex;
                }
                else
                {
                    tableParam.Name = tableParam.Name + baseIndex;
                }

                int allowLen = this.CurrentTable2dParam.MaxNameLen;
                // Keeps the last allowLen characters so the index suffix survives. For example,
                // with MaxNameLen 5, "Channel7" has length 8, startIndex is 3, and the result is
                // "nnel7".
                if (tableParam.Name.Length > allowLen)
                {
                    int startIndex = tableParam.Name.Length - allowLen;
                    tableParam.Name = tableParam.Name.Substring(startIndex, allowLen);
                }

                //从特殊需求和模板关联获取默认值
                this.TryAdjustSingleTableParams(CurrentTemplate, tableParam);
                // CanAddTableParam returning true means the name is still taken, so the index is
                // raised until a free name is found. Each attempt rebuilds the name from
                // defaultName with every digit stripped and cuts it to MaxNameLen as above.
                while (G2SpecialHelper.CanAddTableParam.Invoke(CurrentTemplate, tableParam.Name, tableParam.BlockID))
                {
                    baseIndex++;
                    tableParam.Name = Regex.Replace(defaultName, "\\d", "") + baseIndex;
                    if (tableParam.Name.Length > allowLen)
                    {
                        tableParam.Name = tableParam.Name.Substring(tableParam.Name.Length - allowLen, allowLen);
                    }
                }
                
                // Any exception from the link is swallowed. The await resumes on the UI context,
                // so SetExpandTabItem and the width change run on the dispatcher thread.
                await Task.Factory.StartNew(
                  () =>
                  {
                      try
                      {
                          ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate, new AddTableArgs(tableParam, this.CurrentTable2dParam));
                      }
                      catch
                      {
                      }
                  });
                    
                // The tab gets its content, header, Tag and per-item handlers only here. Until the
                // link work ends, its Tag is null and handlers that read the Tag ignore it.
                this.SetExpandTabItem(e.TabItem, tableParam);
                if (ModelNumberHelper.IsS35B3(CurrentTemplate.ModelNumber))
                {
                    e.TabItem.Width = 160;
                }
                
                Messenger.Default.Send(new WaitingMessage(false, LanguagePackage.FindKey("DealData")), WaitingToken);
            }
            catch (Exception)
            {
                // On failure the page already added by AddPage stays in the table.
                Messenger.Default.Send(new WaitingMessage(false, LanguagePackage.FindKey("DealData")), WaitingToken);
            }
        }

        /// <summary>
        /// Accepts MoveToIndex only from 0 to Count - 1 of TableParams, hidden pages included. For
        /// example, with 4 pages it accepts 0 to 3. e.TabItem must not be null.
        /// </summary>
        private void tbParam_TabItemMove(object sender, TabItemMoveEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            TableParam movedTable = e.TabItem.Tag as TableParam;
            // The original index is captured before MovePage so Table2DMoveArgs can describe the
            // move from its old position.
            int originalIndex = this.CurrentTable2dParam.TableParams.IndexOf(movedTable);
            if (e.MoveToIndex < 0 ||
                (e.MoveToIndex + 1) > this.CurrentTable2dParam.TableParams.Count)
            {
                return;
            }
            this.CurrentTable2dParam.MovePage(movedTable, e.MoveToIndex);

            BaseSourceArgs baseSourceArgs = new Table2DMoveArgs(this.CurrentTable2dParam, movedTable, originalIndex);

            this.TryTableMoveComplexAppliedLink(baseSourceArgs);
        }

        /// <summary>
        /// Same pattern as TryComplexAppliedLink, but for any prepared source args. It is async
        /// void, so tbParam_TabItemMove returns before the link finishes.
        /// </summary>
        private async void TryTableMoveComplexAppliedLink(BaseSourceArgs args)
        {
            Messenger.Default.Send(new WaitingMessage(true, LanguagePackage.FindKey("DealData")), WaitingToken);
            await Task.Factory.StartNew(
                () =>
                {
                    try
                    {
                        ComplexLinkService.Instance.TryAppliedLink(this.CurrentTemplate, args);
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"{nameof(Table2dParamCtl)}.TryComplexAppliedLink", e);
                    }
                }
            );
            Messenger.Default.Send(new WaitingMessage(false, LanguagePackage.FindKey("DealData")), WaitingToken);
        }

        #endregion

        private void TryAdjustSingleTableParams(TemplateBase template, TableParam table)
        {
            // The parameter store is looked up by this table's block in CurrentTemplate. At its
            // one call site the template argument is that same CurrentTemplate.
            var store = this.CurrentTemplate.FindParamStoreByBlock(CurrentTable2dParam.BlockID);
            LinkService.Instance.TryAdjustSingleTableParams(template, table, store);
        }

        /// <summary>
        /// 根据一个TableParam配置ExpandTabItem
        /// </summary>
        /// <param name="rowItem"></param>
        /// <returns></returns>
        public ExpandTabItem CreateTabItem(TableParam rowItem)
        {
            // Used by InitTabControl for existing pages. New pages instead fill the tab the
            // control already created, through SetExpandTabItem.
            ExpandTabItem tabItem = new ExpandTabItem();
            this.SetExpandTabItem(tabItem, rowItem);
            return tabItem;
        }

        private void SetExpandTabItem(ExpandTabItem item, TableParam rowItem)
        {
            // A null page yields no content, and the item is then left completely untouched, with
            // no header, Tag or handlers.
            UIElement content = this.CreateTabItemContent(rowItem);
            if (content == null)
            {
                return;
            }
            item.Content = content;
            item.Header = rowItem.Name;
            item.AllowEdit = rowItem.IsAllowEdit;
            // Each filled tab gets its own header-edit and click handlers, and its Tag links the
            // tab back to the page for every other handler.
            item.ExpandTabItemHeaderChanged += Item_ExpandTabItemHeaderChanged;
            item.TabItemMouseLeftButtonDown += this.TabItem_MouseLeftButtonDown;
            item.Tag = rowItem;
        }

        /// <summary>
        /// Opens EditTableParamNameView with the page's name, UniqueId and the table. Only when the
        /// dialog returns true are the header and page name set, and they are assigned directly
        /// rather than through SetName as the inline edit does.
        /// </summary>
        private void TabItem_MouseLeftButtonDown(object sender, EventArgs e)
        {
            ExpandTabItem tabItem = sender as ExpandTabItem;
            if (tabItem == null)
            {
                return;
            }
            TableParam table = tabItem.Tag as TableParam;
            if (table == null)
            {
                return;
            }
            EditTableParamNameView editdlg = new EditTableParamNameView(table.Name, table.UniqueId, this.CurrentTable2dParam);
            if (editdlg.ShowDialog())
            {
                tabItem.Header = editdlg.TableName;
                table.Name = editdlg.TableName;
            }
        }

        /// <summary>
        /// 根据TableParam加载页面,并将TableParam绑定至Grid
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private UIElement CreateTabItemContent(TableParam table)
        {
            if (table != null)
            {
                // Row 0 holds the header parameters, added only when a UI group exists, and row 1
                // holds the TableParamCtl.
                Grid grid = DataUnitControlFactory._Instance.CreateAutoGrid();

                grid.DataContext = table;
                grid.Tag = table;

                bool canValidate = true;
                // Only the usable attached parameters, with validation enabled, can become header
                // fields.
                var sourceParams = ParamFilter.GetUsableParamList(table.AttachedData, canValidate);
                #region 上头参数

                if (CurrentDbUiGroup != null)
                {
                    // Header fields follow the group's id order. Ids not found among the usable
                    // parameters are skipped.
                    var headparamids = CurrentDbUiGroup.GetChildIds(GroupType.TwoDimens_Header);
                    List<ParamBase> headparams = new List<ParamBase>();
                    foreach (var paramid in headparamids)
                    {
                        var tmp = sourceParams.FirstOrDefault(p => p.Id == paramid);
                        if (tmp != null)
                        {
                            headparams.Add(tmp);
                        }
                    }
                    var multirowelement = DataUnitControlFactory._Instance.CreateMultiRowElement(headparams);
                    multirowelement.SetValue(Grid.ColumnProperty, 0);
                    multirowelement.SetValue(Grid.RowProperty, 0);
                    multirowelement.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 2, 2, 2));
                    grid.Children.Add(multirowelement);
                }

                #endregion

                TableParamCtl item = new TableParamCtl(CurrentTemplate, table, CurrentDbUiGroup);
                item.SetValue(Grid.ColumnProperty, 0);
                item.SetValue(Grid.RowProperty, 1);
                item.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 2, 2, 2));
                grid.Children.Add(item);
                return grid;
            }
            return null;
        }

        public int GetSelectedTableItemIndex()
        {
            // Gives the position of the selected tab among the TabItems, or -1 when none is
            // selected.
            return this.tbParam.Items.OfType<TabItem>().ToList().FindIndex(a => a.IsSelected);
        }

        /// <summary>
        /// Reverses GetSelectedTableItemIndex. An index of -1 or one past the end is ignored, so a
        /// stale index from a larger tab set does nothing.
        /// </summary>
        public void SetSelectedTableItemIndex(int selectedIndex)
        {
            if (selectedIndex == -1)
            {
                return;
            }
            IEnumerable<TabItem> tabItems = this.tbParam.Items.OfType<TabItem>();
            if (tabItems.Count() <= selectedIndex)
            {
                return;
            }
            tabItems.ElementAt(selectedIndex).IsSelected = true;
        }

        #endregion
    }
}
