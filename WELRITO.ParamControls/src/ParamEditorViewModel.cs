/*
 * View model behind the parameter editor: it holds the left-hand tree of page nodes and, when a
 * node is chosen, validates the page being left, then rebuilds the right-hand panel from the new
 * page's groups. Those groups can be basic groups, tables, 2D tables, or copy groups shown in
 * left/right pairs. Tree edits raised by the table controls arrive as Messenger messages (add,
 * delete, move, select, rename row nodes). Each edit is applied by a breadth-first search for a
 * node name and ends by refilling the bound Nodes collection. ComplexLinkService callbacks are
 * attached to this instance; UpdateView picks the applied-change handler by whether the page is a
 * row page of a table, and stores the row, its deep clone and its table for the row handlers to
 * read. Search swaps the panel for a search result view that NodeFilterHelper fills.
 */
using WELRITO.Special;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Archives;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.ComplexRule;
using WELRITO.Link.Services;
using WELRITO.MessageManager;
using WELRITO.ModuleManager;
using WELRITO.ParamControls.Behaviors;
using WELRITO.ParamControls.Helpers;
using WELRITO.ParamControls;
using WELRITO.ParamControls.OTAR;
using WELRITO.ParamControls.UIPage.BasicParam;
using WELRITO.ParamControls.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ComplexRule = WELRITO.ComplexRule;
using WELRITO.ParamControls.Extentions;
using CommonBase.BaseDefine;
using CbLink = WELRITO.Link.Services;
using WELRITO.Service;
using DBService.DBData;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// generate message in ParamEditor(collec)
    /// </summary>
    public partial class ParamEditorViewModel : ViewModelBase
    {
        #region generate message in ParamEditor(collec)
        /// <summary>
        /// Backing text of the search box; Search(object) trims it and treats null as an empty
        /// string.
        /// </summary>
        private string _paramFilter;
        /// <summary>
        /// 参数过滤
        /// </summary>
        public string ParamFilter
        {
            get { return _paramFilter; }
            set
            {
                // Notifies only on a real change, so writing the same text again raises nothing.
                if (_paramFilter != value)
                {
                    _paramFilter = value;
                    RaisePropertyChanged(() => this.ParamFilter);
                }
            }
        }

        /// <summary>
        /// 参数搜索命令
        /// </summary>
        public ICommand SearchCommand { get; private set; }

        /// <summary>
        /// Target of SearchCommand; the command argument is ignored and the bound filter text is
        /// used, trimmed, with null turned into an empty string.
        /// </summary>
        private void Search(object obj)
        {
            Search(_paramFilter == null ? string.Empty : _paramFilter.Trim());
        }
        #endregion

        //参数中搜索的功能时(格式D:"SearchMapTitle"才会在filter里携带搜索的参数，否则filter是空）
        string _filter = "";

        /// <summary>
        /// Time of the last tree click, started ten days back so the very first click can never
        /// count as the second half of a double click.
        /// </summary>
        private DateTime _click_dt = DateTime.Now.AddDays(-10);
        /// <summary>
        /// Display name of the table group that owns the row page now shown; IsRowItemNode sets it
        /// and ReNameNodeHandle does nothing while it is empty.
        /// </summary>
        private string _pararentName = string.Empty;
        /// <summary>
        /// Table holding the row item now shown; UpdateView takes it from the block data of that
        /// row's block id, and the row link checks receive it.
        /// </summary>
        private TableParam _curRowNodeTable;
        /// <summary>
        /// Row item of the row page now shown; its parameters are the live values the panel edits.
        /// </summary>
        private RowItemParam _curRowNodeRowItemParam;
        /// <summary>
        /// Deep clone of the row item taken when its page is shown, used as the before-state in row
        /// link rules and to recognise a changed parameter that belongs to the clone.
        /// </summary>
        private RowItemParam _backRowItemTmp;

        /// <summary>
        /// Last view found through MvvmManager; kept so View still answers when the lookup later
        /// returns null, and cleared by Realse.
        /// </summary>
        private UIPageTemplateEditorCtl1 _view;
        private ObservableCollection<UIPageNodeEntity> _nodes;
        private bool _isInitAuthorization;
        private bool _canShowImportExport;
        /// <summary>
        /// UpdateView replaces an entry with the same GroupName instead of adding a second, so this
        /// holds one control per group name.
        /// </summary>
        private List<ParamGroupCtl> AllGroupCtl = new List<ParamGroupCtl>();            //当前页面中包含的所有ParamGroupCtl
        private List<MsgCopyGroupCtl> AllCopyCtl = new List<MsgCopyGroupCtl>(); //当前页面中包含的所有MsgCopyGroupCtl
        /// <summary>
        /// Two copy controls match only when both have left and right controls and both sides have
        /// equal group names; if any side is null they never match.
        /// </summary>
        private Func<MsgCopyGroupCtl, MsgCopyGroupCtl, bool> IsExistedCopyCtl = delegate (MsgCopyGroupCtl Listctl, MsgCopyGroupCtl curCtl)
        {
            return Listctl.LfCtl != null &&
                curCtl.LfCtl != null &&
                Listctl.RtCtl != null &&
                curCtl.RtCtl != null &&
                Listctl.LfCtl.GroupName == curCtl.LfCtl.GroupName &&
                Listctl.RtCtl.GroupName == curCtl.RtCtl.GroupName;
        };                                      //判断MsgCopyCtl中是否存在相同的Ctl
        /// <summary>
        /// Copy controls waiting for their second half: UpdateView creates one when the queue is
        /// empty, fills its left or right side, and dequeues it once IsCompleted is true.
        /// </summary>
        private Queue<MsgCopyGroupCtl> copyCtls = new Queue<MsgCopyGroupCtl>();     //存储需要复制的MsgCopyGroupCtl
        /// <summary>
        /// 左侧树结构ItemSource(上下文环境)
        /// </summary>
        public ObservableCollection<UIPageNodeEntity> Nodes
        {
            // Never returns null: a missing collection, even after Nodes was set to null, is
            // replaced by a new empty one on read.
            get { return _nodes ?? (_nodes = new ObservableCollection<UIPageNodeEntity>()); }
            set
            {
                _nodes = value;
                RaisePropertyChanged("Nodes");
            }
        }

        /// <summary>
        /// 树控件中选中的项
        /// </summary>
        public UIPageNodeEntity SelectItem
        {
            // Changed only inside this class (SelectNodeChanged, UpdateView, Search, Realse), and
            // without any change notification.
            get; private set;
        }

        /// <summary>
        /// Text shown as the current location: either a node path built as parent path, " &gt; ",
        /// name, or the formatted search title while a search result is shown. Search compares with
        /// it to skip repeating the same search.
        /// </summary>
        public string MapPath
        {
            get; set;
        }
        /// <summary>
        /// 此ViewModel绑定的View实例
        /// </summary>
        public UIPageTemplateEditorCtl1 View
        {
            get
            {
                // Prefers the view that MvvmManager currently binds to this view model type, and
                // falls back to the last view found.
                var view = MvvmManager.Instance.GetViewByVM<UIPageTemplateEditorCtl1>(GetType());
                if (view != null)
                {
                    _view = view;
                }

                return _view;
            }
        }

        /// <summary>
        /// 模板参数
        /// </summary>
        public TemplateBase CurrentTemplate
        {
            get
            {
                // Null when no view is bound; ParentParams and ParameterDocView follow the same
                // rule.
                if (View != null)
                {
                    return View.CurrentTemplate;
                }

                return null;
            }
        }

        /// <summary>
        /// 子节点面板
        /// </summary>
        public StackPanel ParentParams
        {
            get
            {
                if (View != null)
                {
                    return View.ParentParams;
                }

                return null;
            }
        }

        /// <summary>
        /// Document panel of the view; Search calls SetCurrentParamDoc on its view model to refresh
        /// the header labels.
        /// </summary>
        public ParameterDocumentView ParameterDocView
        {
            get
            {
                if (View != null)
                {
                    return View.parameterDocView;
                }

                return null;
            }
        }
        /// <summary>
        /// This class only ever sets it to true, in OnAuthorizationRelationHandler when an initial
        /// authorization event arrives.
        /// </summary>
        public bool IsInitAuthorization
        {
            get { return this._isInitAuthorization; }
            set
            {
                this._isInitAuthorization = value;
            }
        }

        /// <summary>
        /// Notifies the view on every set, even when the value is unchanged.
        /// </summary>
        public bool CanShowImportExport
        {
            get { return _canShowImportExport; }
            set
            {
                _canShowImportExport = value;
                this.RaisePropertyChanged(() => this.CanShowImportExport);
            }
        }
        /// <summary>
        /// 当点击tree中具体的节点时执行
        /// </summary>
        public ICommand NodeClickCommand { get; private set; }

        public ICommand ImportCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        /// <summary>
        /// Commands and Messenger registrations are made here, so this instance receives tree
        /// messages from the moment it is built.
        /// </summary>
        public ParamEditorViewModel()
        {
            InitData();
            InitCommand();
        }

        /// <summary>
        /// Starts with import and export hidden.
        /// </summary>
        private void InitData()
        {
            var type = DBService.Services.DBDataService.GetDataService().ProductType;
            CanShowImportExport = false;
        }

        /// <summary>
        /// Messenger registrations pair this instance as recipient with a numeric or named token,
        /// so each message type and token pair reaches only the lambda given here.
        /// </summary>
        private void InitCommand()
        {
            SearchCommand = new RelayCommand<object>(Search);
            NodeClickCommand = new RelayCommand<UIPageNodeEntity>(NodeClick);
            ImportCommand = new RelayCommand(Import);
            ExportCommand = new RelayCommand(Export);
           
            // Message 1048580 re-attaches the link-service callbacks to this instance. The
            // applied-change handlers are cleared before the page-level handler is registered, and
            // the message and authorization handlers are set to null before this instance's
            // handler is added, so each ends up with a single handler.
            Messenger.Default.Register<object>(this, 1048580, o =>
            {
                ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
                ComplexLinkService.Instance.RegisterAppliedParamChangesHandler(HandleComloexLinkRelationAppliedParamChanges);
                ComplexLinkService.Instance.MessageHandler = null;
                ComplexLinkService.Instance.MessageHandler += OnMessageHandler;

                ComplexLinkService.Instance.AuthorizationRelationHandler = null;
                ComplexLinkService.Instance.AuthorizationRelationHandler += OnAuthorizationRelationHandler;
            });
            Messenger.Default.Unregister(MessageId.ImportOTAR);
            // Each ImportOTAR message opens the OTAR password dialog through ImportOTAR.
            Messenger.Default.Register<object>(this, MessageId.ImportOTAR, obj => { ImportOTAR(); });
            // Attached at construction as well, so authorization events are handled before any
            // message 1048580 or page build re-attaches the handler.
            ComplexLinkService.Instance.AuthorizationRelationHandler = null;
            ComplexLinkService.Instance.AuthorizationRelationHandler += OnAuthorizationRelationHandler;

            /***
             * message in uc
             * - UIpageTemplate.cs => LinkRelationSvcMessageHandler => SelectRowItemHander => SelectRowParamItemInUi; AffectUiChange
             * **/
            Messenger.Default.Register<Tuple<DbUiGroup, string, RowItemParam, TableParam>>(
                this, 1048600,
                msg =>
                {
                    // Message 1048600 adds a node, built from the group, row item and table, under
                    // the first node whose name equals the given parent name.
                    AddNewRowItemNode(msg.Item1, msg.Item2, msg.Item3, msg.Item4);
                });
            Messenger.Default.Register<List<Tuple<string, int>>>(
                this, 1048601,
                msg =>
                {
                    // Message 1048601 deletes, in list order, the child at each given index of
                    // each named parent, stopping at the first failure.
                    DeleteRowItemNodes(msg);
                });
            Messenger.Default.Register<Tuple<string, Tuple<int, int>>>(
                this, 1048603,
                msg =>
                {
                    // Message 1048603: Item1 is the parent name, Item2.Item1 the child index and
                    // Item2.Item2 the direction, 1 for up and 0 for down.
                    UpDownNode(msg.Item1, msg.Item2.Item1, msg.Item2.Item2);
                });
            Messenger.Default.Register<Tuple<string, int>>(
                this, 1048602,
                msg =>
                {
                    // Message 1048602 selects the child at the given index of the named parent as
                    // if it were clicked, including validation of the page being left.
                    EditeRowItemNode(msg);
                });
            Messenger.Default.Register<Tuple<Tuple<string, int>, string>>(
                this, 1048604,
                msg =>
                {
                    // Message 1048604 gives a new display name to the child at the given index of
                    // the named parent.
                    ReNameRowItemNode(msg.Item1, msg.Item2);
                });
            // Answers GetTableNameCallBack requests with the name of the tree node that owns the
            // row node of the requested block.
            Messenger.Default.Register<RequestDataMessage<string>>(
                this, "GetTableNameCallBack", GetTableNameCallBack);
        }



        /// <summary>
        /// The request header is read dynamically and must expose an int BlockId. FindNode returns
        /// the first node, breadth-first, whose row item has that block id; the callback gets that
        /// node's parent name, or null when no node matches or the match has no parent.
        /// </summary>
        private void GetTableNameCallBack(RequestDataMessage<string> meesage)
        {
            dynamic o = meesage.RequestHeader;

            int blockId = o.BlockId;

            var rowItem = FindNode(blockId);

            meesage.Callback(rowItem?.ParentNode?.Name);
        }

        /// <summary>
        /// Cleanup runs UnLoadRowNodeHandl, which drops the table-name request handler and the
        /// link-service subscriptions.
        /// </summary>
        public override void Cleanup()
        {
            UnLoadRowNodeHandl();
        }

        /// <summary>
        /// Search text carried from a search into the next page build; CreateGroup_Basic passes it
        /// to the group controls and SetNodeChecked(string) clears it after one use.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }

        /// <summary>
        /// Called by NodeClick when two clicks fall inside the double-click window; it toggles
        /// expansion only.
        /// </summary>
        private void NodeDoubleClick(UIPageNodeEntity node)
        {
            if (node != null)
            {
                node.IsExpand = !node.IsExpand;
            }
        }

        /// <summary>
        /// 当点击tree中具体的节点时执行
        /// </summary>
        /// <param name="node"></param>
        private async void NodeClick(UIPageNodeEntity node)
        {
            // SaveValue is broadcast before anything else, so listeners can store pending input
            // before the old page is validated.
            Messenger.Default.Send<object>(null, "SaveValue");
            var now = DateTime.Now;
            // 2,500,000 ticks is 250 ms, since one tick is 100 ns. A click within 250 ms of the
            // end of the previous click toggles expansion as a double click; the node is still
            // selected afterwards.
            if (now.Ticks - _click_dt.Ticks < 2500000L)
            {
                NodeDoubleClick(node);
            }
            // The waiting overlay is shown, then a 10 ms background sleep is awaited so the UI
            // thread can render it. The page build then runs on the UI thread after the await.
            Messenger.Default.Send(new WaitingMessage(true, LanguagePackage.FindKey("DealData")), MessageId.WaitingMessageId);
            await Task.Factory.StartNew(() => { Thread.Sleep(10); });
            SelectNodeChanged(node, SelectItem);
            Messenger.Default.Send(new WaitingMessage(false, LanguagePackage.FindKey("DealData")), MessageId.WaitingMessageId);
            // Taken after the page build, so the double-click window counts from when the previous
            // click finished, not from when it started.
            _click_dt = DateTime.Now;
        }

        /// <summary>
        /// 设置当前TreeView中的选中项
        /// </summary>
        /// <param name="url"></param>
        internal void SetNodeChecked(string url)
        {
            // The url is a search result path, and the part before its last " > " names the page
            // node. For "Cat > Page > Param", the node with path "Cat > Page" is checked, built
            // with the saved search text, and its ancestors are expanded. The url must contain " >
            // ", otherwise Substring throws ArgumentOutOfRangeException.
            if (Nodes != null)
            {
                string parentNode = url.Substring(0, url.LastIndexOf(" > "));
                var currentNode = SelectNode(Nodes.ToList(), parentNode);
                if (currentNode == null)
                    return;
                SetNodeChecked(Nodes.ToList(), currentNode);
                SelectNodeChanged(currentNode, SelectItem, _filter);
                SetNodeExpanded(Nodes.ToList(), currentNode);
                // The search text is used once and then cleared, so later page builds no longer
                // receive it.
                _filter = "";
            }
        }

        /// <summary>
        ///  选中TreeNode
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="url"></param>
        /// <returns></returns>
        private UIPageNodeEntity SelectNode(List<UIPageNodeEntity> nodes, string url)
        {
            // Depth-first search that returns the first node, in tree order, whose Path equals the
            // url exactly; null when none matches.
            foreach (UIPageNodeEntity node in nodes)
            {
                if (node.Path == url)
                {
                    return node;
                }
                else if (node.Nodes.Count > 0)
                {
                    var foundNode = SelectNode(node.Nodes.ToList(), url);
                    if (foundNode != null)
                        return foundNode;
                }
            }
            return null;
        }

        /// <summary>
        /// check TreeNode
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="node"></param>
        private void SetNodeChecked(List<UIPageNodeEntity> nodes, UIPageNodeEntity node)
        {
            if (nodes.Count < 0)
            {
                return;
            }
            // Checks only the given node and unchecks every other node in the whole subtree, so at
            // most one node stays checked (none if the node is absent).
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] == node)
                {
                    nodes[i].Checked = true;
                }
                else
                {
                    nodes[i].Checked = false;
                }
                if (nodes[i].Nodes.Count > 0)
                {
                    SetNodeChecked(nodes[i].Nodes.ToList(), node);
                }
            }
        }
        /// <summary>
        /// 展开TreeNode
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="node"></param>
        private void SetNodeExpanded(List<UIPageNodeEntity> nodes, UIPageNodeEntity node)
        {
            if (nodes.Count < 0 || node == null)
            {
                return;
            }
            // A node is expanded when its path is contained in the target's path, which covers the
            // target and each of its ancestors, because every child path begins with its parent's
            // path.
            for (int i = 0; i < nodes.Count; i++)
            {
                if (node.Path.Contains(nodes[i].Path))
                {
                    nodes[i].IsExpand = true;
                }
                if (nodes[i].Nodes.Count > 0)
                {
                    SetNodeExpanded(nodes[i].Nodes.ToList(), node);
                }
            }
        }
        /// <summary>
        /// 绑定节点的选择事件
        /// </summary>
        /// <param name="newNode"></param>
        /// <param name="oldNode"></param>
        /// <param name="filter"></param>
        private void SelectNodeChanged(UIPageNodeEntity newNode, UIPageNodeEntity oldNode, string filter = "")
        {
            // A node without a Tag has no page: its expansion is toggled and selection still goes
            // on, after which UpdateView clears the panel and stops.
            if (newNode == null) return;
            if (newNode.Tag == null)
            {
                newNode.IsExpand = !newNode.IsExpand;
            }
            // Re-selecting the current node only refreshes the check marks; no validation runs and
            // the page is not rebuilt.
            if (newNode == SelectItem)
            {
                SetNodeChecked(Nodes.ToList(), newNode);
                return;
            }
            // The page being left must pass its checks; on failure the message is shown and the
            // selection stays on the old node.
            var saveResult = this.ValidateUIPageNode(oldNode);
            if (!saveResult.IsSuccess)
            {
                AutoCloseWindow.ShowDialog(saveResult.Message);
                return;
            }

            SelectItem = newNode;
            SetMapPath(newNode);
            SetNodeChecked(Nodes.ToList(), newNode);

            // A non-empty filter puts the grid columns into search mode with that text; otherwise
            // search mode is turned off, so a search state never carries into a normal page.
            if (!string.IsNullOrEmpty(filter))
            {
                DataGridColumnsBehavior.SetSearchInfo(true, filter);
            }
            else
            {
                DataGridColumnsBehavior.SetSearchInfo(false, filter);
            }

            UpdateView(newNode);
        }

        /// <summary>
        ///  选由选择的TreeNode设置MapPath
        /// </summary>
        /// <param name="node">选择的TreeNode</param>
        private void SetMapPath(UIPageNodeEntity node)
        {
            // Leaves MapPath unchanged for a null node or a node without a path.
            if (node == null || node.Path == null)
            {
                return;
            }
            MapPath = node.Path;
            RaisePropertyChanged("MapPath");
        }

        /// <summary>
        /// Used by Search to show the search title in place of a node path.
        /// </summary>
        private void SetMapPath(string msg)
        {
            MapPath = msg;
            RaisePropertyChanged("MapPath");
        }

        /// <summary>
        /// 配置参数检查不通过则不切换到下一个页面
        /// </summary>
        /// <param name="oldnode"></param>
        private TemplateSaveResult ValidateUIPageNode(UIPageNodeEntity oldnode)
        {
            // Null or tagless nodes have no page to check, so they pass.
            if (oldnode == null)
            {
                return new TemplateSaveResult { IsSuccess = true };
            }
            var tag = oldnode.Tag;
            if (tag == null)
            {
                return new TemplateSaveResult { IsSuccess = true };
            }
            TemplateSaveResult tempalteResult = new TemplateSaveResult();
            // Every group type returns on its first failure. When nothing fails, the value
            // returned comes from the last table group checked.
            foreach (var @group in tag.Groups)
            {
                // Looked up once per group, but only the table branches use it; a missing block or
                // table means that group is skipped.
                var blockdata = BlockDataFactory.Instance.FindBlockData(@group.BlockId, CurrentTemplate, false);
                switch (@group.Type)
                {
                    case DBService.DBData.GroupType.Ordinary:
                        {
                            TemplateSaveResult pbResult = new TemplateSaveResult();
                            // A row page checks the parameters of its own row item; any other page
                            // checks the group's parameters taken from the template.
                            if (oldnode.NodeRowItem == null)
                            {
                                pbResult = TempalateHelper.CheckPBs(@group.GetParamBase(CurrentTemplate).ToList());
                            }
                            else
                            {
                                pbResult = TempalateHelper.CheckPBs(oldnode.NodeRowItem.GetParamList());
                            }
                            // A null result from CheckPBs counts as passing.
                            if (pbResult != null && !pbResult.IsSuccess)
                            {
                                return pbResult;
                            }
                        }
                        break;
                    case DBService.DBData.GroupType.Table:
                        if (blockdata != null && blockdata.Table != null)
                        {
                            tempalteResult = TempalateHelper.CheckTableParam(blockdata.Table);
                            if (tempalteResult != null && !tempalteResult.IsSuccess)
                            {
                                return tempalteResult;
                            }
                        }
                        break;
                    case DBService.DBData.GroupType.Table2D:
                        if (blockdata != null && blockdata.Table2D != null)
                        {
                            tempalteResult = TempalateHelper.CheckTable2DParam(blockdata.Table2D);
                            if (tempalteResult != null && !tempalteResult.IsSuccess)
                            {
                                return tempalteResult;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            // With no table group on the page, this is a default TemplateSaveResult, and its
            // IsSuccess value then decides whether callers go on.
            return tempalteResult;
        }

        /// <summary>
        /// 在所有数据配置界面中搜索参数
        /// </summary>
        /// <param name="filter"></param>
        internal void Search(string filter)
        {
            // The page being left must validate first; a failure shows the message and cancels the
            // search, keeping the current page.
            if (SelectItem != null)
            {
                var saveResult = this.ValidateUIPageNode(SelectItem);
                if (!saveResult.IsSuccess)
                {
                    AutoCloseWindow.ShowDialog(saveResult.Message);
                    return;
                }
            }
            // Cleared even when the filter turns out empty, so afterwards no node counts as
            // selected and the next click on any node rebuilds its page.
            SelectItem = null;
            // filter must not be null; Search(object) already turns null into an empty string.
            if (string.IsNullOrEmpty(filter.Trim()))
            {
                return;
            }
            filter = filter.Trim();
            _filter = filter;
            var title = "";
            // Without a SearchMapTitle language entry the title stays empty.
            if (DotNet.Language.LanguagePackage.FindKey("SearchMapTitle")!=null)
            {
                title = string.Format(DotNet.Language.LanguagePackage.FindKey("SearchMapTitle"), filter);
            }
            /***避免重复点击查询 调用同个界面查询参数 会崩溃***/
            if (title == this.MapPath)
            {
                return;
            }
            SetMapPath(title);

            // The search view comes from MvvmManager; its view model receives back-references to
            // this view and view model before the view replaces the panel content.
            var view = MvvmManager.Instance.GetView<SearchResultView>();
            var viewmodel = view.DataContext as SearchResultViewModel;
            viewmodel.ParentView = this.View;
            viewmodel.ParentViewModel = this;
            ParentParams.Children.Clear();  //清除当前界面上的内容模块
            ParentParams.Children.Add(view);
            // NodeFilterHelper walks the tree and template for the filter and fills the search
            // view model's result list, which is emptied before Start so results of an earlier
            // search do not remain.
            NodeEntitiesFilterHelper.NodeFilterHelper.Init(this.Nodes, CurrentTemplate, filter);
            NodeEntitiesFilterHelper.NodeFilterHelper.View = view;
            NodeEntitiesFilterHelper.NodeFilterHelper.ViewModel = viewmodel;
            NodeEntitiesFilterHelper.NodeFilterHelper.ViewModel.ResultItems.Clear();
            NodeEntitiesFilterHelper.NodeFilterHelper.Start();

            //添加这一句的目的是更新界面右上角显示SDM等相关数据的标签
            (ParameterDocView.DataContext as ParameterDocumentViewModel).SetCurrentParamDoc(null, CurrentTemplate == null ? null : CurrentTemplate.ModelNumber);
        }

        /// <summary>
        /// 重新绑定TreeView的ItemsSouce属性
        /// </summary>
        /// <param name="nodes"></param>
        internal void SetTreeViewItemSource(IEnumerable<UIPageNodeEntity> nodes)
        {
            // Refills the same ObservableCollection instead of replacing it, so the tree binding
            // stays on one instance. Callers pass a copy such as new List(this.Nodes), because
            // Clear runs first and would otherwise empty the very source being enumerated.
            Nodes.Clear();
            nodes.ToList().ForEach(x => Nodes.Add(x));
        }

        internal void Realse()
        {
            // ParentParams is read through View, so the panel is cleared before _view is dropped
            // at the end; the tree, the remembered controls and the selection are released too.
            if (Nodes != null)
            {
                Nodes.Clear();
            }
            if (ParentParams != null)
            {
                ParentParams.Children.Clear();
                ParentParams.DataContext = null;
                ParentParams.Tag = null;
            }
            ClearAllEle();
            SelectItem = null;
            _view = null;
        }

        private void OnMessageHandler(ComplexRule.MessageEventArgs arg)
        {
            // Link-rule messages can arrive off the UI thread. Invoke runs the dialog on the UI
            // thread and blocks until it closes, which Confirm relies on so arg.IsCancel is set
            // before the caller reads it.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                if (arg.MessageType == ComplexRule.MessageTypeEnum.Info)
                {
                    // Info text is measured in a 9-point font on a 1x1 bitmap. Text up to the
                    // fixed width goes to the self-closing dialog; wider text goes to a warning
                    // box that waits for OK.
                    var message = arg.Message;
                    var graphics = Graphics.FromImage(new Bitmap(1, 1));
                    var sf = graphics.MeasureString(message, new Font("宋体", 9));
                    graphics.Dispose();
                    if (sf.Width <= 152.28514099121094)
                    {
                        AutoCloseWindow.ShowDialog(arg.Message);
                    }
                    else
                    {
                        CMessageBox.Show(arg.Message, LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Warning);
                    }
                }
                else if (arg.MessageType == ComplexRule.MessageTypeEnum.Confirm)
                {
                    var result = CMessageBox.Show(arg.Message, LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OKCancel, CMessageBoxImage.Warning);
                    // Anything other than No or Cancel, including OK, leaves IsCancel false so the
                    // rule goes on.
                    arg.IsCancel = result == CMessageBoxResult.No || result == CMessageBoxResult.Cancel;
                }
                else if (arg.MessageType == ComplexRule.MessageTypeEnum.Alert)
                {
                    AutoCloseWindow.ShowDialog(arg.Message);
                }
            });

        }
        /// <summary>
        /// 打开界面时使用
        /// </summary>
        /// <param name="args"></param>
        private void OnAuthorizationRelationHandler(ComplexRule.AuthorizationRelationEventArgs args)
        {

            // Nothing happens without a template, since the visibility keys and the rebuilt tree
            // both come from it.
            if (CurrentTemplate == null)
            {
                return;
            }
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                // 更新左侧机能权鉴
                SetUiVisibility(args);
                // Visibility tables are updated first and the whole tree is then rebuilt from the
                // template so it reflects them; the new node objects carry no checked or expanded
                // state, which the code below restores.
                SetTreeViewItemSource(UIPageNodeEntityFactory.CreateUIPageNodeEntities(CurrentTemplate));

                // After a non-initial change, root nodes are visited in order. A root whose
                // subtree holds a node named by the FeatureControl text has that node expanded,
                // the first such named node found under one of its children checked, and ends the
                // loop. Roots before it instead get the selected node restored by name among their
                // children and grandchildren.
                if (!args.IsInit)
                {
                    foreach (UIPageNodeEntity node in this.Nodes)
                    {
                        UIPageNodeEntity safeSetNode = GetUIPageNodeEntity(node, LanguagePackage.FindKey("FeatureControl"));
                        if (safeSetNode != null)
                        {
                            safeSetNode.IsExpand = true;
                            foreach (UIPageNodeEntity child in safeSetNode.Nodes)
                            {
                                UIPageNodeEntity childNode = GetUIPageNodeEntity(child, LanguagePackage.FindKey("FeatureControl"));
                                if (childNode != null)
                                {
                                    childNode.Checked = true;
                                    break;
                                }
                            }
                            break;
                        }
                        else
                        {
                            foreach (UIPageNodeEntity subNode in node.Nodes)
                            {
                                // With no selection there is nothing to restore, so this root's
                                // children are skipped.
                                if (SelectItem == null) break;
                                if (SelectItem.Name == subNode.Name)
                                {
                                    subNode.Checked = true;
                                    node.IsExpand = true;
                                }
                                else if (subNode.Nodes.Count != 0)
                                {
                                    foreach (UIPageNodeEntity subSubNode in subNode.Nodes)
                                    {
                                        if (SelectItem.Name == subSubNode.Name)
                                        {
                                            subSubNode.Checked = true;
                                            subNode.IsExpand = true;
                                            node.IsExpand = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (args.IsInit)
                {
                    IsInitAuthorization = true;
                }
                //加载权鉴后lazytree状态需再刷新
                DataBaseAdapter.Instance.lazyLoadUiData();
            });
        }

        private void SetUiVisibility(ComplexRule.AuthorizationRelationEventArgs args)
        {
            // The template type is parsed case-insensitively into ProductType to choose the list
            // of UI categories.
            ProductType pt = ProductType.apx800pm;
            Enum.TryParse(CurrentTemplate.Type, true, out pt);
            var categorys = WELRITO.DataManager.UIConfigManager.Instance.GetCategory((int)pt);
            // Visibility key: the model number with its second character removed, then three
            // characters removed at index 11 of the result; a 20-character model number gives a
            // 16-character key. Both dictionaries must already hold the template's RcdbVersion and
            // this key, or the indexers throw KeyNotFoundException.
            var key = CurrentTemplate.ModelNumber.Remove(1, 1).Remove(11, 3);
            var currentPages = DisplayServer.Instance.PageVisibilityDic[CurrentTemplate.RcdbVersion][key];
            var currentCategorys = DisplayServer.Instance.CategoryVisibilityDic[CurrentTemplate.RcdbVersion][key];

            // Page rules: each rule name is matched against Chinese page names in each top
            // category's tree. The first category that contains the page gets the page's
            // visibility set (1 shows, any other value hides), and the search for that rule ends.
            foreach (var setting in args.UiPageVisibilityRelation)
            {
                foreach (var category in categorys)
                {
                    var page = GetDbUiPage(category, setting.Key);
                    if (page == null)
                        continue;
                    currentPages[page.Id] = setting.Value == 1 ? true : false;
                    if (category.Pages == null || category.Pages.Count <= 0)
                        break;
                    // A category is visible only when none of its own pages is recorded as hidden;
                    // pages with no entry count as visible. With pages A and B and A hidden, the
                    // category is hidden; showing A again makes it visible. A category without
                    // pages keeps its recorded visibility.
                    if (category.Pages.Count(x => currentPages.ContainsKey(x.Id) == true && currentPages[x.Id] == false) == 0)
                        currentCategorys[category.Id] = true;
                    else
                        currentCategorys[category.Id] = false;
                    break;
                }
            }

            // Category rules work the same way one level up: the named category's visibility is
            // set, then its direct parent is visible only when none of its child categories is
            // hidden. A match with no DbUiCategory parent changes nothing further.
            foreach (var setting in args.UiCatagoryVisibilityRelation)
            {
                foreach (var category in categorys)
                {
                    var childCategory = GetDbUiCategory(category, setting.Key);
                    if (childCategory == null)
                        continue;
                    currentCategorys[childCategory.Id] = setting.Value == 1 ? true : false;
                    var parentToLookFor = childCategory.Parent as DbUiCategory;
                    if (childCategory.Parent == null || parentToLookFor == null)
                        break;
                    if (parentToLookFor.ChildCategories.Count(x => currentCategorys.ContainsKey(x.Id) == true && currentCategorys[x.Id] == false) == 0)
                        currentCategorys[parentToLookFor.Id] = true;
                    else
                        currentCategorys[parentToLookFor.Id] = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Depth-first, exact NameCn match: a category's own pages are checked before its child
        /// categories, the first match wins, and null means not found.
        /// </summary>
        private DbUiPage GetDbUiPage(DbUiCategory catalog, string pageName)
        {
            if (catalog == null)
            {
                return null;
            }
            if (catalog.Pages == null && catalog.ChildCategories == null)
            {
                return null;
            }
            if (catalog.Pages != null)
            {
                foreach (var page in catalog.Pages)
                {
                    if (page.NameCn == pageName)
                    {
                        return page;
                    }
                }
            }
            if (catalog.ChildCategories == null)
            {
                return null;
            }
            foreach (var child in catalog.ChildCategories)
            {
                var childResult = GetDbUiPage(child, pageName);
                if (childResult != null)
                {
                    return childResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first by exact NameCn, starting with the category itself, so the root can match.
        /// </summary>
        private DbUiCategory GetDbUiCategory(DbUiCategory catalog, string catalogName)
        {
            if (catalog == null)
            {
                return null;
            }
            if (catalog.NameCn == catalogName)
            {
                return catalog;
            }
            if (catalog.ChildCategories == null)
            {
                return null;
            }
            foreach (var child in catalog.ChildCategories)
            {
                var childResult = GetDbUiCategory(child, catalogName);
                if (childResult != null)
                {
                    return childResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first by exact Name, including the starting node; null when no node in the subtree
        /// matches.
        /// </summary>
        private UIPageNodeEntity GetUIPageNodeEntity(UIPageNodeEntity node, string catalogName)
        {
            if (node.Name == catalogName)
            {
                return node;
            }
            if (node.Nodes == null)
            {
                return null;
            }
            foreach (var child in node.Nodes)
            {
                var childResult = GetUIPageNodeEntity(child, catalogName);
                if (childResult != null)
                {
                    return childResult;
                }
            }
            return null;
        }

        /// <summary>
        /// function参数改变效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleComloexLinkRelationAppliedParamChanges(object sender, ComplexParamBaseChangedEventArgs e)
        {
            // Page-level handler used while a page that is not a row page is shown. It re-runs the
            // link rules for the changed parameter and pushes the affected parameters into the
            // panel controls.
            ParamBase affectParam = e.CurrentParamBase;
            if (affectParam == null)
            {
                return;
            }
            // A null link list means no rule fired; then nothing below runs, not even the rebuild
            // for parameter 6805.
            var links = ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new ValueChangedArgs(e.CurrentParamBase, e.ChangedValue));
            if (links == null) { return; }
            // 更新表参数的联动信息
            List<ParamBase> tables = new List<ParamBase>();
            // Affected tables and 2D tables are gathered without duplicates across all links, so
            // each one is refreshed once even when several rules touch it.
            links.ForEach(link =>
                {
                    if (link != null)
                    {
                        if (link.AffectedParamBases != null)
                        {
                            LinkRelationHelper.ApplyLinkRelationUpdates(this.ParentParams, this.CurrentTemplate, link.AffectedParamBases.ToArray());
                        }
                        if (link.AffectedBlockDatas != null)
                        {
                            foreach (var blockData in link.AffectedBlockDatas)
                            {
                                if (blockData.Table != null && !tables.Contains(blockData.Table))
                                {
                                    tables.Add(blockData.Table);
                                }
                                if (blockData.Table2D != null && !tables.Contains(blockData.Table2D))
                                {
                                    tables.Add(blockData.Table2D);
                                }
                            }
                        }
                    }
                });
            if (tables.Any() && SelectItem != null && SelectItem.Tag != null)
            {
                // Only tables on the current page are refreshed, and only when a page is
                // selected. Any group whose parent is a table group lets every collected table
                // through.
                var ts = tables.Where(pb => SelectItem.Tag.Groups.Any(group =>
                 ((group.Type == GroupType.Table && pb is TableParam && group.BlockId == (pb as TableParam).BlockID) ||
                  (group.Type == GroupType.Table2D && pb is Table2dParam && group.BlockId == (pb as Table2dParam).BlockID) ||
                  (group.Parent is DbUiGroup && (group.Parent as DbUiGroup).Type == GroupType.Table))));
                LinkRelationHelper.ApplyLinkRelationUpdates(this.ParentParams, this.CurrentTemplate, ts.ToArray());
            }

            // A change to the parameter with id 6805 rebuilds the whole current page instead of
            // only updating controls.
            if (affectParam.Id == 6805)
            {
                UpdateView(this.SelectItem);
            }

        }

        /// <summary>
        /// 注册
        /// </summary>
        private void RegisterRowNodeHandl()
        {
            // On a row page the row handler replaces the page-level handler, and LinkService's
            // applied changes are also subscribed to.
            ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
            LinkService.Instance.AppliedParamChangesHandler += HandleLinkRelationAppliedParamChanges;
            ComplexLinkService.Instance.RegisterAppliedParamChangesHandler(HandleComloexLinkRelationAppliedParamChanges_RowItemNode);
        }
        /// <summary>
        /// 卸载事件
        /// </summary>
        bool _isUseableRowNode = false;
        /// <summary>
        /// Called from Cleanup. It removes the GetTableNameCallBack registration, unsubscribes from
        /// LinkService and clears ComplexLinkService's applied-change handlers. No applied-change
        /// handler of this view model then runs until UpdateView or message 1048580 registers one
        /// again.
        /// </summary>
        public void UnLoadRowNodeHandl()
        {
            Messenger.Default.Unregister<RequestDataMessage<string>>(this, "GetTableNameCallBack", GetTableNameCallBack);
            Messenger.Default.Unregister<Tuple<DbUiGroup, string, RowItemParam, TableParam>>(
               this, 1048600,
               msg =>
               {
                   AddNewRowItemNode(msg.Item1, msg.Item2, msg.Item3, msg.Item4);
               });
            Messenger.Default.Unregister<List<Tuple<string, int>>>(
                this, 1048601,
                msg =>
                {
                    DeleteRowItemNodes(msg);
                });
            Messenger.Default.Unregister<Tuple<string, Tuple<int, int>>>(
                this, 1048603,
                msg =>
                {
                    UpDownNode(msg.Item1, msg.Item2.Item1, msg.Item2.Item2);
                });
            Messenger.Default.Unregister<Tuple<string, int>>(
                this, 1048602,
                msg =>
                {
                    EditeRowItemNode(msg);
                });
            Messenger.Default.Unregister<Tuple<Tuple<string, int>, string>>(
                this, 1048604,
                msg =>
                {
                    ReNameRowItemNode(msg.Item1, msg.Item2);
                });
            LinkService.Instance.AppliedParamChangesHandler -= HandleLinkRelationAppliedParamChanges;
            ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
        }

        private void HandleLinkRelationAppliedParamChanges(object sender, EventArgs e)
        {
            // Events with no affected parameters are ignored. The changes are applied only when
            // TryHandle returns true, and GetAffectedUiDataContexts limits them to controls whose
            // data context is a row item.
            var param = e as AppliedParamChangesEventArgs;
            if (param == null || param.AffectedParams == null || param.AffectedParams.Count == 0)
            {
                return;
            }

            if (!param.TryHandle())
            {
                return;
            }

            LinkRelationHelper.HandleLinkRelationAppliedParamChanges(this.ParentParams, param, GetAffectedUiDataContexts);
        }

        /// <summary>
        /// Filter for LinkRelationHelper: a row-item data context gets the affected list unchanged;
        /// any other context, or a null list, gets null.
        /// </summary>
        private static ICollection<ParamBase> GetAffectedUiDataContexts(object datacontext, ICollection<ParamBase> affectedParams)
        {
            if (!(datacontext is RowItemParam) || affectedParams == null)
            {
                return null;
            }
            return affectedParams;
        }
        /// <summary>
        ///  处理联动关系改变效果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void HandleComloexLinkRelationAppliedParamChanges_RowItemNode(object sender, EventArgs e)
        {
            // Row-page handler: sender must be the changed parameter and e must be
            // ComplexParamBaseChangedEventArgs, otherwise the call is ignored.
            var affectParam = sender as ParamBase;

            if (affectParam == null)
                return;

            ComplexParamBaseChangedEventArgs args = null;

            if (e is ComplexParamBaseChangedEventArgs)
            {
                args = e as ComplexParamBaseChangedEventArgs;
            }


            if (args == null)
                return;
            var links = new List<LinkAffectedCollection>();
            RowItemParam rowItemParam = null;

            // UpdateView sets the row and its clone before registering this handler. A change is
            // treated as a row change when the parameter has the same UniqueId as the shown row's
            // parameter with that id, or when the clone has that id with an equal value. A row
            // change runs the rules with row context and then tries to save the row; any other
            // change runs as a plain value change.
            if (affectParam.UniqueId == _curRowNodeRowItemParam.GetParamByParamId(affectParam.Id)?.UniqueId)
            {
                rowItemParam = _curRowNodeRowItemParam;
            }
            else
            {
                var back = _backRowItemTmp.GetParamByParamId(affectParam.Id);
                if (back != null && affectParam.Value.Equals(back.Value))
                {
                    rowItemParam = _backRowItemTmp;
                }
            }

            if (rowItemParam != null)
            {

                links = ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new RowValueChangedArgs(rowItemParam, affectParam.Id, args.ChangedValue, this._curRowNodeTable, false));

                OnRowSaveComplex(rowItemParam);
            }
            else
            {
                links = ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new ValueChangedArgs(affectParam, args.ChangedValue));
            }


            // The rename check runs for every change, row change or not.
            ReNameNodeHandle(affectParam);

            // Each returned link's affected parameters are pushed into the panel controls.
            if (links != null && links.Count > 0)
            {
                links.ForEach(x =>
                {
                    LinkRelationHelper.ApplyLinkRelationUpdates(this.ParentParams, this.CurrentTemplate, x.AffectedParamBases.ToArray());

                });
            }

        }

        private void ReNameNodeHandle(ParamBase param)
        {
            // Acts only on a row page, and only when the changed parameter is the alias parameter
            // that RowItemAliesId lists for the row's block.
            if (!_isUseableRowNode || param == null || _curRowNodeRowItemParam == null)
            {
                return;
            }
            if (UIPageNodeEntityFactory.RowItemAliesId.ContainsKey(_curRowNodeRowItemParam.BlockID))
            {
                var aliasId = UIPageNodeEntityFactory.RowItemAliesId[_curRowNodeRowItemParam.BlockID];
                if (param.Id == aliasId)
                {
                    // A row no longer in its table is logged and skipped, since it has no index to
                    // rename by.
                    if (!_curRowNodeTable.RowParams.Contains(_curRowNodeRowItemParam))
                    {
                        var msg = string.Format("ReNameNode ERROR, CurRowNodeTable not Contains CurRowNodeRowItemParam.\r\n ERRORMsg: Param:{0} BlockID:{1}",
                            param.Id, _curRowNodeRowItemParam.BlockID);

                        Logger.Error(msg);
                        return;
                    }
                    if (_pararentName == string.Empty)
                    {
                        return;
                    }
                    // The new name is the row's own alias value. The rename message is sent on the
                    // UI thread and names the node by parent name, row index in the table and
                    // block id.
                    var editIdx = this._curRowNodeTable.GetIndex(_curRowNodeRowItemParam);
                    var curParam = _curRowNodeRowItemParam.GetParamByParamId(param.Id);
                    string newName = curParam.Value;

                    DispatcherHelper.UIDispatcher.Invoke(() =>
                    {
                        UIPageNodeEntityFactory.SendNodeReNameMsg(editIdx, newName, _pararentName, _curRowNodeRowItemParam.BlockID);
                    });
                }
            }
        }

        void OnRowSaveComplex(RowItemParam rowItemParam)
        {

            // Save order: the row rules must accept the row, then every parameter must be free of
            // validation errors, then virtual parameters are saved and the row-changed rules run
            // with the table, the row and the clone as the previous state.
            if (!IsValidData(rowItemParam))
            {
                return;
            }

            if (HasError(rowItemParam))
            {
                return;
            }

            rowItemParam.SaveAllVirtualParams();

            ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate,
                new RowChangedArgs(_curRowNodeTable,
                rowItemParam, _backRowItemTmp));
        }

        protected bool IsValidData(RowItemParam rowItemParam)
        {
            // Runs the before-save row check rules, and only the first link decides. A null link
            // or one with no affected parameters passes. Otherwise its first affected parameter is
            // named in a ValueError dialog (Chinese or English alias by current language) and the
            // row fails. An empty list passes.
            var links = ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate,
                new CheckCurrentRowBeforeSaveArgs(_curRowNodeTable,
                rowItemParam, _backRowItemTmp));

            foreach (var item in links)
            {
                if (item == null)
                    return true;

                var parambases = item.AffectedParamBases;

                if (parambases == null || !(parambases.Any()))
                    return true;

                var data = parambases.FirstOrDefault();
                if (data == null)
                    return true;

                var valueErrorText = LanguagePackage.FindKey("ValueError");
                AutoCloseWindow.ShowDialog(string.Format("{0} {1}", LanguageSetting.CurrentLanguage == Language.CN ? data.AliasCn : data.AliasEn,
                    valueErrorText));

                return false;
            }
            return true;
        }

        protected bool HasError(RowItemParam rowItemParam)
        {
            // Stops at the first parameter whose model or UI validation fails. When both fail the
            // UI error text is shown, since the model text is used only when the UI result is
            // correct.
            var paramList = rowItemParam.GetParamList();
            foreach (ParamBase paramBase in paramList)
            {
                ValidateResult validateResult = paramBase.ValidationResult;
                ValidateResult UIValidateResult = paramBase.UIValidateResult;
                if (!validateResult.IsCorrect || !UIValidateResult.IsCorrect)
                {
                    string errorType = UIValidateResult.IsCorrect ? validateResult.ErrorTypeString : UIValidateResult.ErrorTypeString;
                    AutoCloseWindow.ShowDialog(string.Format("{0} {1}", LanguageSetting.CurrentLanguage == Language.CN ? paramBase.AliasCn : paramBase.AliasEn, errorType));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Applies only to S35 model numbers and to rows of blocks 1 and 4; every other case
        /// returns false without a dialog. The region parameter read is 6999 for block 1 and 7000
        /// for block 4, and a missing one also returns false.
        /// </summary>
        private bool HasS35ChannelError(RowItemParam rowItemParam)
        {
            bool isErr = false;
            if (WELRITO.Data.BusinessData.ModelNumberHelper.IsS35(this.CurrentTemplate.ModelNumber))
            {
                if (rowItemParam.BlockID == 1 || rowItemParam.BlockID == 4)
                {
                    int regionIdx = rowItemParam.BlockID == 1 ? 6999 : 7000;
                    var region = rowItemParam.GetParamByParamId(regionIdx);
                    if (region == null) { return false; }
                    string errInfo = string.Empty;
                    // A region value of "65535" is reported with the RegionNoneTip text.
                    if (region.Value == "65535")
                    {
                        errInfo = LanguagePackage.FindKey("RegionNoneTip");
                        isErr = true;
                    }
                    else
                    {
                        var zoneTable2D = BlockDataFactory.Instance.FindBlockData(7, this.CurrentTemplate).Table2D;
                        var opticalZoneTable = BlockDataFactory.Instance.FindBlockData(rowItemParam.BlockID, this.CurrentTemplate).Table;
                        var region2DtableLimit = rowItemParam.BlockID == 1 ? "0" : "1";//0:数字 1模拟;
                        // itemIdx is the row's 1-based position in its table, as text, and is
                        // compared with parameter 135 of the zone rows; the region value itself is
                        // the index into the 2D table's tables.
                        var itemIdx = (opticalZoneTable.RowParams.IndexOf(rowItemParam) + 1).ToString();
                        var zone = zoneTable2D.TableParams[Convert.ToInt32(region.Value)];
                        // MaxRow minus the number of zone rows that do not carry this row's index;
                        // exactly 0 is an error. For example, MaxRow 4 with four rows of other
                        // items gives 0 and shows OverMaxCountTip.
                        var overMaxCount = zone.MaxRow - zone.RowParams.Where(x => x.GetParamByParamId(135).Value != itemIdx).Count();
                        if (overMaxCount == 0)
                        {
                            errInfo = string.Format(LanguagePackage.FindKey("OverMaxCountTip"), region.UiValue, overMaxCount);
                            isErr = true;
                        }
                        // Also an error when another visible zone table holds this row as its only
                        // row and its attached value 6908 equals the limit chosen above. This
                        // check runs second, so its message replaces the count message when both
                        // apply.
                        var otherHasEmptyChZone = zoneTable2D.TableParams.FirstOrDefault(x =>
                        {
                            if (x.RowParams.Count == 1 && x.Visiable &&
                            x.RowParams.FirstOrDefault().GetParamByParamId(135).Value == itemIdx)
                            {
                                //切换到其他分区  0:数字 1模拟
                                if (region.Value != zoneTable2D.TableParams.IndexOf(x).ToString())
                                {
                                    return x.AttachedData.First(m => m.Id == 6908).Value == region2DtableLimit;
                                }
                            }
                            return false;
                        });
                        if (otherHasEmptyChZone != null)
                        {
                            errInfo = string.Format(LanguagePackage.FindKey("ZoneCHEmptyTip"), otherHasEmptyChZone.Name);
                            isErr = true;
                        }
                    }
                    if (isErr)
                    {
                        AutoCloseWindow.ShowDialog(errInfo);
                    }
                }
            }
            return isErr;
        }



        /// <summary>
        /// 导入数据
        /// </summary>
        private void Import()
        {
            // Import finishes with ImportCallBack, which re-runs the rules and rebuilds the page;
            // export uses the empty completion.
            ModuleHandlerHelper.Send(new ImportData(this.ImportCallBack, this.CurrentTemplate),
                this.NoneCallBack);
        }
        /// <summary>
        /// 导出数据
        /// </summary>
        private void Export()
        {
            ModuleHandlerHelper.Send(new ExportData(this.CurrentTemplate),
                this.NoneCallBack);
        }

        private void ImportOTAR()
        {
            // Registers the refresh reply: when the selected page's tag id is 162, the page is
            // rebuilt and scrolled to the bottom.
            Messenger.Default.Register<object>(this, MessageId.ImportOTARRefresh, o =>
            {
                if (SelectItem != null && SelectItem.Tag != null && SelectItem.Tag.Id == 162)
                {
                    UpdateView(SelectItem);
                    View.elementBox.ScrollToBottom();
                }
            });
            // b_init and l_lockobj are static, so only one password dialog is open at a time
            // across instances. A nested call on the same thread can re-enter the lock, but it
            // finds b_init false and returns. b_init is restored only after ShowDialog returns,
            // when the dialog closes.
            lock (l_lockobj)
            {
                if (b_init)
                {
                    b_init = false;
                    Logger.Info("InputPasswordMainView Show");
                    var otarView = new InputPasswordMainView();
                    // The template is sent before ShowDialog, because ShowDialog does not return
                    // until the dialog closes.
                    Messenger.Default.Send(CurrentTemplate, MessageId.ImportOTARSetData);
                    otarView.ShowDialog();
                    b_init = true;
                    Logger.Info("InputPasswordMainView Close");
                }
            }
        }

        /// <summary>
        /// 根据配置动态添加rownode节点（对应page）
        /// </summary>
        /// <param name="group"></param>
        /// <param name="parentName"></param>
        /// <param name="blockId"></param>
        private void AddNewRowItemNode(DbUiGroup group, string parentName, RowItemParam nodeRowItem, TableParam curTable)
        {
            // Creates the node from the group, row and table, then attaches it by parent name; a
            // missing parent is only logged.
            var addedNode = UIPageNodeEntityFactory.CreatUIpageNode(group, nodeRowItem, curTable);

            var isOk = this.AddNode(addedNode, parentName);

            if (!isOk)
            {
                Logger.Error("File ParamEditorViewModel.cs function AddNode error." +
                    "addedNode:" + addedNode.Name +
                    "ParentName:" + parentName);
                return;
            }
        }

        private void AddNewRowItemNodes(List<Tuple<DbUiGroup, string, RowItemParam>> tuples,
            TableParam curTable)
        {
            // Adds the nodes in list order, all for the same table.
            foreach (var tuple in tuples)
            {
                DbUiGroup group = tuple.Item1;
                string parentName = tuple.Item2;
                RowItemParam nodeRowItem = tuple.Item3;

                AddNewRowItemNode(group, parentName, nodeRowItem, curTable);
            }
        }

        /// <summary>
        /// 为指定的Node增加子节点
        /// </summary>
        /// <param name="addedNode">增加的节点</param>
        /// <param name="parentName">父节点名字</param>
        private bool AddNode(UIPageNodeEntity addedNode, string parentName)
        {
            // Breadth-first from the roots, so the first node named parentName that is nearest the
            // roots and leftmost gets the new child. Its path is the parent's path, " > " and its
            // name, so "Cat > Table" and "3" give "Cat > Table > 3". The parent is expanded and
            // the tree rebound.
            var queue = new Queue<UIPageNodeEntity>(this.Nodes);

            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                if (item.Name == parentName)
                {
                    addedNode.Path = string.Format("{0} > {1}", item.Path, addedNode.Name);
                    addedNode.ParentNode = item;
                    item.Nodes.Add(addedNode);
                    // 更新ItemsSource和DataContext
                    item.IsExpand = true;
                    SetTreeViewItemSource(new List<UIPageNodeEntity>(this.Nodes));        //重绑定左侧树结构
                    return true;
                }
                else
                {
                    foreach (var child in item.Nodes)
                    {
                        queue.Enqueue(child);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 根据blockId 找Node
        /// </summary>
        /// <param name="blockId"></param>
        /// <returns></returns>
        private UIPageNodeEntity FindNode(int blockId)
        {
            // Breadth-first; returns the first node whose row item has the block id. Nodes without
            // a row item are passed over, and among several rows of one block the first one found
            // wins.
            var queue = new Queue<UIPageNodeEntity>(this.Nodes);

            while (queue.Count > 0)
            {
                var item = queue.Dequeue();

                if (item?.NodeRowItem?.BlockID == blockId)
                {
                    return item;
                }

                foreach (var child in item.Nodes)
                {
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        private bool DeleteRowItemNodes(List<Tuple<string, int>> deleteNodenameArr)
        {
            // Stops at the first failed delete and keeps the earlier ones. Indices are applied one
            // after another, so each refers to the children as they are after the previous
            // deletions.
            foreach (var msg in deleteNodenameArr)
            {
                if (!DeleteRowItemNode(msg))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 按名字删除任意位置/级别的Node
        /// </summary>
        /// <param name="nodeMsg"></param>
        /// <returns></returns>
        private bool DeleteRowItemNode(Tuple<string, int> nodeMsg)
        {
            try
            {
                // The parent is found breadth-first by name; an index at or past its child count
                // fails without any change.
                var queue = new Queue<UIPageNodeEntity>(this.Nodes);

                var deteletNodeName = nodeMsg.Item1;

                var deleteNodeIdx = nodeMsg.Item2;
                while (queue.Count > 0)
                {
                    var item = queue.Dequeue();

                    if (item.Name == deteletNodeName)
                    {
                        if (item.Nodes.Count <= deleteNodeIdx)
                        {
                            return false;
                        }
                        item.Nodes.RemoveAt(deleteNodeIdx);

                        //refresh rownodeItem number
                        var blockId = item.Tag.Groups.FirstOrDefault().BlockId;

                        // Blocks without an alias parameter keep their node names; only the tree
                        // is rebound.
                        if (!UIPageNodeEntityFactory.RowItemAliesId.ContainsKey(blockId))
                        {
                            SetTreeViewItemSource(new List<UIPageNodeEntity>(this.Nodes));
                            return true;
                        }

                        var aliasId = UIPageNodeEntityFactory.RowItemAliesId[blockId];

                        // Children after the removed one move up by one, and those with an empty
                        // alias are renumbered by position, 1-based. Removing index 1 of "1", "2",
                        // "3" leaves "1", "2", the former "3" now named "2". Children with an
                        // alias keep it.
                        for (int i = deleteNodeIdx; i < item.Nodes.Count; i++)
                        {
                            var curNode = item.Nodes[i];
                            var param = curNode.NodeRowItem.GetParamByParamId(aliasId);

                            if (param.Value == "")
                            {
                                curNode.Name = (i + 1).ToString();
                            }
                        }

                        //更新TreeView的ItemsSource
                        SetTreeViewItemSource(new List<UIPageNodeEntity>(this.Nodes));
                        return true;
                    }
                    else
                    {
                        foreach (var child in item.Nodes)
                        {
                            queue.Enqueue(child);
                        }
                    }

                }
                return false;
            }
            catch (Exception e)
            {
                // Any exception, such as a parent without a Tag or groups, is logged and reported
                // as a failed delete.
                Logger.Error("File:ParamEditorViewMode Fuc:DeleteRowItemNode Error:" + e.Message);
                return false;
            }
        }

        /// <summary>
        /// 移动节点 上移mode==1 下移mode==0;
        /// </summary>
        /// <param name="parentNodeName"></param>
        /// <param name="moveIdx"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        private bool UpDownNode(string parentNodeName, int moveIdx, int mode)
        {
            try
            {
                // Breadth-first search for the parent by name; the child at moveIdx then swaps
                // places with its neighbour. Mode 1 moves it up, mode 0 down, and any other mode
                // fails.
                var queue = new Queue<UIPageNodeEntity>(this.Nodes);

                while (queue.Count > 0)
                {
                    var item = queue.Dequeue();

                    if (item.Name == parentNodeName)
                    {
                        var blockId = item.Tag.Groups.FirstOrDefault().BlockId;
                        if (mode == 1)
                        {
                            // Moving up: an index past the end is ignored as a success, and the
                            // first child, index 0, cannot move up.
                            if (moveIdx >= item.Nodes.Count)
                            {
                                return true;
                            }
                            if (moveIdx < 1)
                            {
                                return false;
                            }

                            var curNode = item.Nodes[moveIdx];
                            var perNode = item.Nodes[moveIdx - 1];

                            var needNodeAliseProcess = new List<Tuple<UIPageNodeEntity, int>>();
                            // Names are fixed before the move, using the positions the two nodes
                            // will take: the moved node gets moveIdx-1 and its neighbour moveIdx.
                            // Moving "3" at index 2 up past "2" renames them "2" and "3" when both
                            // have empty aliases.
                            needNodeAliseProcess.Add(new Tuple<UIPageNodeEntity, int>(curNode, moveIdx - 1));
                            needNodeAliseProcess.Add(new Tuple<UIPageNodeEntity, int>(perNode, moveIdx));
                            NodeAliseProcess(needNodeAliseProcess, blockId);

                            item.Nodes.Remove(curNode);
                            item.Nodes.Insert(moveIdx - 1, curNode);

                        }
                        else if (mode == 0)
                        {
                            // Moving down: the last child, or any index past it, is ignored as a
                            // success.
                            if (moveIdx >= item.Nodes.Count - 1)
                            {
                                return true;
                            }

                            if (moveIdx >= item.Nodes.Count - 1)
                            {
                                return false;
                            }

                            var curNode = item.Nodes[moveIdx];
                            var laterNode = item.Nodes[moveIdx + 1];

                            var needNodeAliseProcess = new List<Tuple<UIPageNodeEntity, int>>();
                            needNodeAliseProcess.Add(new Tuple<UIPageNodeEntity, int>(curNode, moveIdx + 1));
                            needNodeAliseProcess.Add(new Tuple<UIPageNodeEntity, int>(laterNode, moveIdx));
                            NodeAliseProcess(needNodeAliseProcess, blockId);

                            item.Nodes.Remove(curNode);
                            item.Nodes.Insert(moveIdx + 1, curNode);
                        }
                        else
                        {
                            return false;
                        }

                        // Rebinding the tree makes the new order appear.
                        SetTreeViewItemSource(new List<UIPageNodeEntity>(this.Nodes));
                        return true;
                    }
                    else
                    {
                        foreach (var child in item.Nodes)
                        {
                            queue.Enqueue(child);
                        }
                    }
                }
                return false;
            }
            catch (Exception e)
            {
                Logger.Error("File: ParamEditorViewModel Fuc: UpDownNode Error:" + e.Message);
                return false;
            }
        }

        private void NodeAliseProcess(List<Tuple<UIPageNodeEntity, int>> rowItemAndIdxLists, int blockId)
        {
            // Renames only nodes whose block has an alias parameter and whose alias is empty; the
            // new name is the given 0-based index plus one, and nodes with an alias keep their
            // names.
            if (!UIPageNodeEntityFactory.RowItemAliesId.ContainsKey(blockId))
            {
                return;
            }

            foreach (var rowItemAndIdxList in rowItemAndIdxLists)
            {
                if (rowItemAndIdxList.Item1 != null && rowItemAndIdxList.Item1.NodeRowItem != null)
                {
                    var node = rowItemAndIdxList.Item1;
                    var param = node.NodeRowItem;
                    var idx = rowItemAndIdxList.Item2;

                    var aliasId = UIPageNodeEntityFactory.RowItemAliesId[blockId];
                    var trueAliseParam = param.GetParamByParamId(aliasId);
                    if (trueAliseParam != null && trueAliseParam.Value == "")
                    {
                        node.Name = (idx + 1).ToString();
                    }
                }
            }
        }

        private bool EditeRowItemNode(Tuple<string, int> editeNodeMsg)
        {
            // Finds the parent breadth-first by name and selects its child at idx through
            // SelectNodeChanged, so the page being left must validate. It fails when the parent is
            // missing or idx is out of range.
            var queue = new Queue<UIPageNodeEntity>(this.Nodes);

            var parentNodeName = editeNodeMsg.Item1;

            var idx = editeNodeMsg.Item2;
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();

                if (item.Name == parentNodeName)
                {
                    if (item.Nodes.Count <= idx)
                    {
                        return false;
                    }
                    var selectNode = item.Nodes[idx];

                    SelectNodeChanged(selectNode, this.SelectItem);
                    return true;
                }
                else
                {
                    foreach (var child in item.Nodes)
                    {
                        queue.Enqueue(child);
                    }
                }
            }
            return false;
        }

        private bool ReNameRowItemNode(Tuple<string, int> editeNodeMsg, string newName)
        {
            // Same lookup as EditeRowItemNode, but only the child's name changes and the tree is
            // not rebound.
            var queue = new Queue<UIPageNodeEntity>(this.Nodes);

            var parentNodeName = editeNodeMsg.Item1;

            var idx = editeNodeMsg.Item2;
            while (queue.Count > 0)
            {
                var item = queue.Dequeue();

                if (item.Name == parentNodeName)
                {
                    if (item.Nodes.Count <= idx)
                    {
                        return false;
                    }
                    item.Nodes[idx].Name = newName;

                    return true;
                }
                else
                {
                    foreach (var child in item.Nodes)
                    {
                        queue.Enqueue(child);
                    }
                }
            }
            return false;
        }
        /***************     import      *******************/

        private void ImportCallBack()
        {
            // After an import, all link rules of the template are re-run, then the current page is
            // rebuilt on the UI thread so it shows the imported and linked values.
            ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate);
            Application.Current.Dispatcher.Invoke(() =>
            {
                // 更新界面
                UpdateView(this.SelectItem);
            });
        }
        /// <summary>
        /// Completion for requests where nothing has to follow.
        /// </summary>
        private void NoneCallBack()
        {
        }

        /// <summary>
        /// modelnumber change
        /// </summary>
        private void ClearAllEle()
        {
            // Forgets the remembered group and copy controls; Realse calls it.
            AllGroupCtl.Clear();
            AllCopyCtl.Clear();
        }
        /// <summary>
        /// 更新父节点面板
        /// </summary>
        /// <param name="newNode">当前新节点</param>
        private void UpdateView(UIPageNodeEntity newNode)
        {
            // A null node leaves the panel as it is; a node without a page, or no template, leaves
            // it empty.
            if (newNode == null)
            {
                return;
            }
            ParentParams.Children.Clear();     //清空内容
            var uiPage = newNode.Tag;
            if (uiPage == null || CurrentTemplate == null)
            {
                return;
            }

            // For this one exact model number, each row item under the node gets
            // GetParamByParamIdChangeIncrease for parameters 7, 8, 84 and 85 before the page is
            // built.
            if (CurrentTemplate.ModelNumber == "30P60B00-1L0GGPU1B7D0B00000CB000000000000-00000NN0000000000000000000000000-00010000")
            {
                var increaseIds = new List<int> { 7, 8, 84, 85 };
                if (newNode.Nodes != null)
                {
                    foreach (var child in newNode.Nodes)
                    {
                        child.NodeRowItem?.GetParamByParamIdChangeIncrease(increaseIds);
                    }
                }
            }

            var groups = uiPage.Groups;
            ParentParams.DataContext = uiPage;
            ParentParams.Tag = uiPage;
            // A page made of a single table or 2D table turns off the outer vertical scroll bar;
            // every other page scrolls automatically.
            if (groups.Count == 1 && groups.FirstOrDefault(x => x.Type == GroupType.Table || x.Type == GroupType.Table2D) != null)
            {
                View.elementBox.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            else
            {
                View.elementBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }

            var permission = CurrentTemplate.OperatePermission;
            var showGroupName = Visibility.Visible;
            // A row page is a page whose first group's parent is a table group, shown for a node
            // that has a row item. For it the row, a deep clone of it as before-state, and its
            // table are kept, and the row handlers replace the page handler.
            _isUseableRowNode = IsRowItemNode(uiPage) && newNode.NodeRowItem != null;
            if (_isUseableRowNode)
            {
                _curRowNodeRowItemParam = newNode.NodeRowItem;
                _backRowItemTmp = newNode.NodeRowItem.DeepClone(false);
                var blockData = BlockDataFactory.Instance.FindBlockData(_curRowNodeRowItemParam.BlockID, CurrentTemplate, false);
                if (blockData != null)
                {
                    _curRowNodeTable = blockData.Table;
                }
                RegisterRowNodeHandl();
            }
            else
            {
                ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
                ComplexLinkService.Instance.RegisterAppliedParamChangesHandler(HandleComloexLinkRelationAppliedParamChanges);
            }
            // Set to null before adding, so each rebuild leaves exactly one message handler and
            // one authorization handler of this view model.
            ComplexLinkService.Instance.MessageHandler = null;
            ComplexLinkService.Instance.MessageHandler += OnMessageHandler;
            ComplexLinkService.Instance.AuthorizationRelationHandler = null;
            ComplexLinkService.Instance.AuthorizationRelationHandler += OnAuthorizationRelationHandler;

            foreach (var uiGroup in groups)
            {
                // Groups hidden by the template's permission or by visibility settings are left
                // out.
                if (NodeEntitiesFilterExtend.FilterGroupByPermission(uiGroup, permission) || NodeEntitiesFilterExtend.FilterGroupByVisible(uiGroup))
                {
                    continue;
                }
                // The page id is set on the group and its direct child groups, even for groups
                // skipped just below.
                uiGroup.ParentPageId = uiPage.Id;
                uiGroup.ChildGroups.ToList().ForEach(g => g.ParentPageId = uiPage.Id);
                // Pages 74 and 210 show only the group of block 819.
                if ((uiPage.Id == 74 || uiPage.Id == 210) && uiGroup.BlockId != 819)
                {
                    continue;
                }

                // CreateGroupUi sets showGroupName to Collapsed when it builds a table group.
                // Because the value is shared through ref, groups built later on the same page
                // also hide their names, while earlier ones keep the value they already got.
                var ctl = CreateGroupUi(CurrentTemplate, uiGroup, ref showGroupName, newNode.NodeRowItem);
                if (ctl == null)
                {
                    continue;
                }
                // Each element that implements IUIData is told which page it belongs to.
                ctl.ParamElements.ToList().ForEach(ele =>
                {
                    if (ele is IUIData)
                    {
                        (ele as IUIData).SetUiPage(uiPage);
                    }
                });
                ParamGroupCtl tempCtl = AllGroupCtl.FirstOrDefault(c => c.GroupName == ctl.GroupName);
                if (tempCtl != null)
                {
                    AllGroupCtl.Remove(tempCtl);
                }
                AllGroupCtl.Add(ctl);
                ctl.ShowGroupName = showGroupName;   //是否显示对应的组名

                // Copy groups are shown in pairs: consecutive copy groups fill the left or right
                // side of the pair control at the head of copyCtls. The pair is added to the panel
                // only once both sides are set, in place of the single controls.
                if (SpecialParamCenter.IsCopyGroup(UiPageExtension.GetName(uiGroup)))
                {
                    if (copyCtls.Count == 0)
                    {
                        // A new pair is bound to the panel, the template, the current table and
                        // the node's row item, which fills both of its row arguments.
                        MsgCopyGroupCtl firstMsgCopyGroupCtl = new MsgCopyGroupCtl(this.ParentParams, CurrentTemplate, _curRowNodeTable, newNode.NodeRowItem, newNode.NodeRowItem);
                        copyCtls.Enqueue(firstMsgCopyGroupCtl);
                    }

                    MsgCopyGroupCtl curMsgCopyGroupCtl = copyCtls.Peek();     //当前需要Set的CopyCtl
                    if (SpecialParamCenter.IsLfCopyGroup(UiPageExtension.GetName(uiGroup)))
                    {
                        curMsgCopyGroupCtl.SetParamGroupCtl(ctl, MsgCopyGroupLoc.Lf);
                    }
                    else
                    {
                        curMsgCopyGroupCtl.SetParamGroupCtl(ctl, MsgCopyGroupLoc.Rt);
                    }

                    if (curMsgCopyGroupCtl.IsCompleted)
                    {
                        copyCtls.Dequeue();
                        // A remembered pair with the same left and right group names is replaced
                        // by the new one.
                        MsgCopyGroupCtl existedCopyCtl = AllCopyCtl.FirstOrDefault(c => IsExistedCopyCtl(c, curMsgCopyGroupCtl));
                        if (existedCopyCtl != null)
                        {
                            AllCopyCtl.Remove(existedCopyCtl);
                        }
                        AllCopyCtl.Add(curMsgCopyGroupCtl);
                        this.ParentParams.Children.Add(curMsgCopyGroupCtl);
                    }
                }
                else
                {
                    this.ParentParams.Children.Add(ctl);
                }
            }

            if (SelectItem != newNode)
                SelectItem = newNode;        //当前选中的节点
            // Each rebuild starts at the top of the panel.
            View.elementBox.ScrollToTop();
        }

        /// <summary>
        ///  判断是否是RowItem Group; curpage is rowitem page
        /// </summary>
        /// <param name="nodetag"></param>
        /// <returns></returns>
        private bool IsRowItemNode(DbUiPage nodetag)
        {
            // Only the first group is checked. For a row page, _pararentName is set to the table
            // group's name, which ReNameNodeHandle needs; other pages leave it as it was.
            if (nodetag == null || nodetag.Groups == null || nodetag.Groups.Count == 0)
            {
                return false;
            }
            else
            {
                var parentgroup = nodetag.Groups[0].Parent as DbUiGroup;
                if (parentgroup == null)
                {
                    return false;
                }
                else if (parentgroup.Type == GroupType.Table)
                {
                    _pararentName = UiPageExtension.GetName(parentgroup);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The control of one group of a page, by the group's type: basic groups list their
        /// parameters, table and 2D-table groups get their table controls; a group of another type
        /// gets none. A page of tables shows no group names.
        /// </summary>
        private ParamGroupCtl CreateGroupUi(TemplateBase template, DbUiGroup group, ref Visibility showGroupName, RowItemParam rowNodeParam)
        {
            switch (group.Type)
            {
                case GroupType.Basic:
                    return CreateGroup_Basic(template, group, rowNodeParam);
                case GroupType.Table:
                    showGroupName = Visibility.Collapsed;
                    return CreateGroup_Table(template, group);
                case GroupType.Table2D:
                    showGroupName = Visibility.Collapsed;
                    return CreateGroup_Table2D(template, group);
                default:
                    return null;
            }
        }

        /// <summary>
        /// 创建RowItem Group = basic param
        /// </summary>
        /// <param name="template"></param>
        /// <param name="group"></param>
        /// <param name="rowNodeParam"></param>
        /// <returns></returns>
        private ParamGroupCtl CreateGroup_Basic(TemplateBase template, DbUiGroup group, RowItemParam rowNodeParam = null)
        {
            // Parameter ids come from the group's configuration. On a row page each id is read
            // from the row item, and whatever GetParamByParamId returns, null included, is added;
            // otherwise the parameters come from the template.
            var ids = group.ChildParams.Select(x => x.Id).ToList();
            List<ParamBase> parambases = new List<ParamBase>();
            if (rowNodeParam == null)
            {
                parambases = template.GetParamBase(ids, false).ToList();
            }
            else
            {
                ids.ForEach(x =>
                {
                    var param = rowNodeParam.GetParamByParamId(x);
                    parambases.Add(param);
                });
            }

            var paramValuesBases = WELRITO.ParamControls.ParamFilter.GetUsableParamList(parambases, false);

            var basicCtl = new BasicParamCtl(template);
            ParamGroupCtl ctl = null;

            // Copy groups are built with layout argument 1 and all others with 2; the saved search
            // text is passed to every group as well.
            if (SpecialParamCenter.IsCopyGroup(UiPageExtension.GetName(group)))
            {
                ctl = basicCtl.CreateParamGroupCtl(@group, paramValuesBases, this._filter, 1);
            }
            else
            {
                ctl = basicCtl.CreateParamGroupCtl(@group, paramValuesBases, this._filter, 2);
            }

            return ctl;
        }
        /// <summary>
        /// 创建RowItem Group = table
        /// </summary>
        /// <param name="template"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        private ParamGroupCtl CreateGroup_Table(TemplateBase template, DbUiGroup group)
        {
            // A table group is one EditTableParamCtl wrapped in a ParamGroupCtl that takes the
            // group's name and id and the control's Tag.
            EditTableParamCtl ctl = new EditTableParamCtl(template, group);
            return new ParamGroupCtl
            {
                ParamElements = { ctl },
                GroupName = UiPageExtension.GetName(group),
                GroupId = group.Id,
                Tag = ctl.Tag
            };
        }

        /// <summary>
        /// 创建RowItem Group = table2d(rownode)
        /// </summary>
        /// <param name="template"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        private ParamGroupCtl CreateGroup_Table2D(TemplateBase template, DbUiGroup group)
        {
            // A 2D-table group is one Table2dParamCtlNew, wrapped the same way as a table group.
            Table2dParamCtlNew ctl = new Table2dParamCtlNew(template, group);
            return new ParamGroupCtl
            {
                ParamElements = { ctl },
                GroupName = UiPageExtension.GetName(group),
                GroupId = group.Id,
                Tag = ctl.Tag
            };
        }

        /// <summary>
        /// 注册联动改变改变联动控件的值的事件
        /// </summary>
        private void RegisterAppliedParamChangesHandler()
        {
            // The same switch to the page-level handler that UpdateView makes for pages that are
            // not row pages.
            ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
            ComplexLinkService.Instance.RegisterAppliedParamChangesHandler(HandleComloexLinkRelationAppliedParamChanges);
        }

        /// <summary>
        /// Shared by all instances: true while no OTAR password dialog is open; ImportOTAR flips it
        /// around ShowDialog under l_lockobj.
        /// </summary>
        private static bool b_init = true;
        private static object l_lockobj = new object();
    }
}
