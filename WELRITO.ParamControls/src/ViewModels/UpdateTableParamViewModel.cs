/*
 * Drives the dialog that edits one row of a table parameter. UpdateTable stores the template, the
 * table and the row, keeps a deep clone of the row as it was loaded, filters the row's parameters
 * to those that are editable and listed in a UI group, and builds them into the view's
 * ParentParams panel. OK, Prev and Next read the row back from the panel's DataContext and check
 * it two ways: first with the complex-link before-save check, then with each parameter's stored
 * validation results. Only when both pass does the dialog close or ask the parent TableParamCtl to
 * move to another row. Link handlers hooked in the constructor push changes to linked parameters
 * back into the panel. Focus and left clicks in the panel update the parameter document view.
 * SetUiGroups must run before UpdateTable, which enumerates UiGroups.
 */
using LanguageType = XMLStudio.DBService.DAL.Entities.LanguageType;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonBase.BaseDefine;
using DBService.DBData;
using DotNet.Language;
using WELRITO.ComplexRule;
using WELRITO.Config;
using WELRITO.Controls;
using WELRITO.Controls.Helpers;
using WELRITO.Data.BusinessData;
using WELRITO.Data.Language;
using WELRITO.DataManager;
using WELRITO.Framework.Common;
using WELRITO.ParamControls.Helpers;
using WELRITO.Link.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using WELRITO.ParamControls;
using CommonBase.CommonLib;

namespace WELRITO.ParamControls.ViewModels
{
    /// <summary>
    /// Reaches its view through GetView&lt;UpdateTableParamView&gt;, so the panel and document view
    /// properties return null while no view is attached.
    /// </summary>
    public class UpdateTableParamViewModel : ViewModelBase
    {
        /// <summary>
        /// The S35 blocks the channel check reads, with the ids the add dialog (CustomAddEditViewModel)
        /// and the zone rules of 056 use: the channel table 1, the 2777 mapping table 4, the zone
        /// 2D table 7.
        /// </summary>
        private enum BlockType
        {
            CHANNEL_TABLE = 1,
            MAPPING_2777 = 4,
            ZONE_TABLE = 7,
        }

        /// <summary>
        /// CHType is the zone type the zone rules of 056 read (6908). The id of the zone row's
        /// channel reference stands nowhere in this tree: CHReference takes an id no parameter uses.
        /// </summary>
        private enum ParamIDs
        {
            CHType = 6908,
            CHReference = -1,
        }

        #region Fields

        private bool _isBusy;
        private Visibility _loading_Visibility;
        private string _loading_Text;
        private RowItemParam _currentRowItemParam;
        /// <summary>
        /// Deep clone of the row taken in UpdateTable before any edit. It is passed to the
        /// before-save check and used as a fallback row when a complex link change does not match
        /// the live row.
        /// </summary>
        private RowItemParam _backRowItemTmp;
 
        private PrevNextShowable _showPrevNext;
        private TableParam _currentTableParam;
        /// <summary>
        /// Parameters shown in the panel: usable ones that ComplexRelateAdapter allows to edit and
        /// that appear in some UI group.
        /// </summary>
        private List<ParamBase> paramList;

        #endregion

        #region Properties

        public ICommand OKCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand PrevCommand { get; private set; }
        public ICommand NextCommand { get; private set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                }
                // Notification is raised on every set, even when the value did not change; the
                // next two properties behave the same way.
                RaisePropertyChanged("IsBusy");
            }
        }

        public Visibility Loading_Visibility
        {
            get { return _loading_Visibility; }
            set
            {
                if (_loading_Visibility != value)
                {
                    _loading_Visibility = value;
                }
                RaisePropertyChanged("Loading_Visibility");
            }
        }

        public String Loading_Text
        {
            get { return _loading_Text; }
            set
            {
                if (_loading_Text != value)
                {
                    _loading_Text = value;
                }
                RaisePropertyChanged("Loading_Text");
            }
        }

        /// <summary>
        /// Holds the row last accepted by Save, Prev or Next. Those methods assign the field
        /// directly, so no change notification is raised.
        /// </summary>
        public RowItemParam CurrentRowItemParam
        {
            get
            {
                return _currentRowItemParam;
            }
            private set
            {
                _currentRowItemParam = value;
            }
        }

        public PrevNextShowable ShowPrevNext
        {
            get { return _showPrevNext; }
            set
            {
                _showPrevNext = value;

                // ShowPrev and ShowNext are computed from this value, so both are notified, while
                // ShowPrevNext itself is not.
                RaisePropertyChanged("ShowPrev");
                RaisePropertyChanged("ShowNext");
            }
        }

        public bool ShowPrev
        {
            get
            {
                if (ShowPrevNext == PrevNextShowable.Prev || ShowPrevNext == PrevNextShowable.PrevAndNext)
                {
                    return true;
                }
                return false;
            }
        }

        public bool ShowNext
        {
            get
            {
                if (ShowPrevNext == PrevNextShowable.Next || ShowPrevNext == PrevNextShowable.PrevAndNext)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        public UpdateTableParamViewModel()
        {
            OKCommand = new RelayCommand<object>(Save);
            CancelCommand = new RelayCommand(Cancel);
            PrevCommand = new RelayCommand(this.Previous);
            NextCommand = new RelayCommand(this.Next);


            // Link handlers are hooked at construction, so they are live before any row is loaded.
            Init();
        }

        #region Properties

        public ICollection<DbUiGroup> UiGroups { get; private set; }

        #endregion

        public TableParamCtl Parent_TableParamCtl { get; set; }

        public TemplateBase CurrentTemplate { get; private set; }

        public StackPanel ParentParams
        {
            // Null until a view is attached; Save, Prev and Next check it before touching the row.
            get { UpdateTableParamView view = this.GetView<UpdateTableParamView>();
                if (view == null) return null;
                return view.ParentParams;
                }
        }

        /// <summary>
        /// 参数说明控件观察器
        /// </summary>
        public ParameterDocumentView paramDocumentView
        {
            get
            {
                UpdateTableParamView view = this.GetView<UpdateTableParamView>();
                if (view == null) return null;
                return view.paramDocumentView;

            }
        }

        /// <summary>
        /// Reads the row back from the panel's DataContext, which InitParamGroup sets. Each failing
        /// check shows its own message and leaves the dialog open; the dialog closes with true only
        /// after both checks pass.
        /// </summary>
        private void Save(object obj)
        {
            if (ParentParams != null )
            {
                RowItemParam rowItemParam = ParentParams.DataContext as RowItemParam;

                if (!IsValidData(rowItemParam))
                {
                    return;
                }

                if (HasError(rowItemParam))
                {
                    return;
                }
                _currentRowItemParam = rowItemParam;
                this.GetView<UpdateTableParamView>().Close(true);
            }
        }

        /// <summary>
        /// 动态通道号为必填项，但未选中需提示哪个动态通道号必须必选
        /// </summary>
        /// <param name="rowItemParam"></param>
        /// <returns></returns>
        private bool HasS35ChannelError(RowItemParam rowItemParam)
        {
            // Returns true and shows one message when an S35 channel or mapping row has no usable
            // region. Rows of other blocks, other models and rows without the region parameter
            // return false.
            bool errorResult = false;
            //只有S35，并且是通道表和报文映射2777表存在双区域动态通道模式时才进行这项检查
            if (ModelNumberHelper.IsS35(CurrentTemplate.ModelNumber))
            {
                if (rowItemParam.BlockID == (int)BlockType.CHANNEL_TABLE || rowItemParam.BlockID == (int)BlockType.MAPPING_2777)
                {
                    // Parameter 6999 is read for the channel table and 7000 for the mapping table.
                    int regionParamId = rowItemParam.BlockID == (int)BlockType.CHANNEL_TABLE ? 6999 : 7000;
                    ParamBase regionParam = rowItemParam.GetParamByParamId(regionParamId);
                    if (regionParam == null)
                    {
                        return false;
                    }
                    string errorTips = string.Empty;
                    // The string value 65535 is reported with RegionNoneTip, without looking at
                    // the zone table.
                    if (regionParam.Value == "65535")
                    {
                        errorTips = LanguagePackage.FindKey("RegionNoneTip");
                        errorResult = true;
                    }
                    else
                    {
                        Table2dParam zoneTable2D = BlockDataFactory.Instance.FindBlockData((int)BlockType.ZONE_TABLE, CurrentTemplate).Table2D;
                        TableParam currentBlockTable = BlockDataFactory.Instance.FindBlockData(rowItemParam.BlockID, CurrentTemplate).Table;
                        // Compared with each zone's CHType attached value: "0" for the channel
                        // table, "1" for the mapping table.
                        string chType = rowItemParam.BlockID == (int)BlockType.CHANNEL_TABLE ? "0" : "1";
                        // 1-based position of this row in its block's table, as a string; for
                        // example, the third row gives "3".
                        string rowIndex = (currentBlockTable.RowParams.IndexOf(rowItemParam) + 1).ToString();
                        // The region value is used directly as an index into the zone 2D table's
                        // tables, so it has to parse as an integer within range.
                        TableParam currentZoneOneTable = zoneTable2D.TableParams[Convert.ToInt32(regionParam.Value)];
                        // MaxRow minus the zone rows whose channel reference is not this row. For
                        // example, MaxRow 8 with 8 rows pointing elsewhere gives 0, which is
                        // reported with OverMaxCountTip.
                        int maxRowCount = currentZoneOneTable.MaxRow - currentZoneOneTable.RowParams.Where(x => x.GetParamByParamId((int)ParamIDs.CHReference).Value != rowIndex).Count();
                        if (maxRowCount == 0)
                        {
                            errorTips = string.Format(LanguagePackage.FindKey("OverMaxCountTip"), regionParam.UiValue, maxRowCount);
                            errorResult = true;
                        }
                        // Looks for another visible zone that holds exactly one row, where that
                        // row references this channel row and the zone's CHType matches chType. A
                        // zone at the selected region's index is excluded by the index comparison.
                        TableParam zoneReferedTable = zoneTable2D.TableParams.FirstOrDefault(x =>
                            x.RowParams.Count == 1
                            && x.Visiable
                            && x.RowParams.FirstOrDefault().GetParamByParamId((int)ParamIDs.CHReference).Value == rowIndex
                            && regionParam.Value != zoneTable2D.TableParams.IndexOf(x).ToString()
                            && x.AttachedData.First(m => m.Id == (int)ParamIDs.CHType).Value == chType);
                        if (zoneReferedTable != null)
                        {
                            errorTips = string.Format(LanguagePackage.FindKey("ZoneCHEmptyTip"), zoneReferedTable.Name);
                            // Overwrites any OverMaxCountTip text set above, so when both cases
                            // apply only this message is shown.
                            errorResult = true;
                        }
                    }
                    if (errorResult)
                    {
                        AutoCloseWindow.ShowDialog(errorTips);
                    }
                }
            }
            return errorResult;
        }

        /// <summary>
        /// Closes with false, so the caller can tell a cancel from the true passed by Save.
        /// </summary>
        private void Cancel()
        {
            UpdateTableParamView updateTableParamView = this.GetView<UpdateTableParamView>();
            if (updateTableParamView != null)
            {
                updateTableParamView.Close(false);
            }
        }

        #region PrevNext

        /// <summary>
        /// Runs the same checks as Save, but instead of closing it asks the parent table control to
        /// load the previous row through GetUpdateViewSend. Does nothing unless
        /// Parent_TableParamCtl is set.
        /// </summary>
        private void Previous()
        {
            if (ParentParams != null && Parent_TableParamCtl != null)
            {
                RowItemParam rowItemParam = ParentParams.DataContext as RowItemParam;

                if (!IsValidData(rowItemParam))
                {
                    return;
                }

                if (HasError(rowItemParam))
                {
                    return;
                }

                _currentRowItemParam = rowItemParam;
                Parent_TableParamCtl.GetUpdateViewSend(TableParamCtlTopic.Prev);
            }
        }

        /// <summary>
        /// Mirror of Previous that sends the Next topic.
        /// </summary>
        private void Next()
        {
            if (ParentParams != null && Parent_TableParamCtl != null)
            {
                RowItemParam rowItemParam = ParentParams.DataContext as RowItemParam;

                if (!IsValidData(rowItemParam))
                {
                    return;
                }

                if (HasError(rowItemParam))
                {
                    return;
                }

                _currentRowItemParam = rowItemParam;
                Parent_TableParamCtl.GetUpdateViewSend(TableParamCtlTopic.Next);
            }
        }

        #endregion

        public void SetUiGroups(ICollection<DbUiGroup> uiGroups = null)
        {
            this.UiGroups = uiGroups;
        }

        /// <summary>
        /// Loads a row into the dialog and rebuilds the panel, showing the loading overlay
        /// meanwhile. A null row leaves the current state untouched.
        /// </summary>
        public void UpdateTable(RowItemParam rowItem, TableParam tableParam, TemplateBase template = null)
        {
            if (rowItem == null) return;
            ShowLoading(true);

            this.CurrentTemplate = template;
            _currentTableParam = tableParam;
            // The clone keeps the values as loaded; IsValidData and the complex link handler read
            // it later.
            _backRowItemTmp = rowItem.DeepClone(false);
            _currentRowItemParam = rowItem;
            // Ids of every parameter placed in any UI group. The query is deferred and enumerated
            // by Contains on the next statement.
            var uiParams = from item in this.UiGroups from uiParam in item.ChildParams select uiParam.Id;
            List<ParamBase> paramList = ParamFilter.GetUsableParamList(this._currentRowItemParam.GetParamList());

            // The filtered list is stored in the field that InitParamGroup and the window sizing
            // read.
            this.paramList = paramList.FindAll(x => !ComplexRelateAdapter.Instance.IsNotAllowEditParamId(x.Id) && uiParams.Contains(x.Id));

            UpdateTableParamView pageControl = this.GetView<UpdateTableParamView>();
            if (ParentParams == null || pageControl == null)
            {
                return; 
            }
            InitParamGroup();

            // Window sizing and event hookup run only while the view is not yet loaded, so later
            // rows do not attach the panel handlers a second time.
            if (pageControl != null && !pageControl.IsLoaded)
            {
                // The window is sized from the count of visible parameters; blocks listed in
                // MaxWindowSupports pass true as the second argument.
                int maxRowCount = this.paramList.Where(x => x.Visiable).Count();
                if (pageControl != null)
                {
                    if (SerializeConfig.Instance.Config.MaxWindowSupports.Contains(_currentTableParam.BlockID))
                    {
                        pageControl.UpdateWindow(maxRowCount, true);
                    }
                    else
                    {
                        pageControl.UpdateWindow(maxRowCount, false);
                    }
                }

                ParentParams.GotFocus += this.StackPanel_GotFocus;
                ParentParams.MouseLeftButtonDown += this.StackPanel_MouseLeftButtonDown;
            }

            ShowLoading(false);
        }

        #region LinkRelation

        /// <summary>
        /// The complex-link handlers are cleared before this one registers. The LinkService handler
        /// is added with += instead and removed again in Unloaded.
        /// </summary>
        protected void Init()
        {
            ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
            LinkService.Instance.AppliedParamChangesHandler += this.HandleLinkRelationAppliedParamChanges;
            ComplexLinkService.Instance.RegisterAppliedParamChangesHandler(HandleComloexLinkRelationAppliedParamChanges);
        }

        /// <summary>
        /// 执行变更取值以后的复杂联动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleComloexLinkRelationAppliedParamChanges(object sender, EventArgs e)
        {
            // Works out which row the changed parameter belongs to. If a parameter with the same
            // UniqueId is found there, it is the live row. Otherwise, if the pre-edit clone holds
            // that id with an equal value, it is the clone. Failing both, the change is applied to
            // the parameter alone.
            ParamBase appliedParamBase = sender as ParamBase;
            if (appliedParamBase == null)
            {
                return;
            }
            ComplexParamBaseChangedEventArgs args = null;
            if (e is ComplexParamBaseChangedEventArgs)
            {
                args = e as ComplexParamBaseChangedEventArgs;
            }
            if (args == null)
            {
                return;
            }
            List<LinkAffectedCollection> result = new List<LinkAffectedCollection>();

            RowItemParam rowItemParam = null;
            ParamBase currentParam = this.CurrentRowItemParam == null ? null : this.CurrentRowItemParam.GetParamByParamId(appliedParamBase.Id);
            if (currentParam != null && appliedParamBase.UniqueId == currentParam.UniqueId)
            {
                rowItemParam = this.CurrentRowItemParam;
            }
            else
            {
                ParamBase pb = _backRowItemTmp == null ? null : _backRowItemTmp.GetParamByParamId(appliedParamBase.Id);
                if (pb != null && appliedParamBase.Value.Equals(pb.Value))
                {
                    rowItemParam = _backRowItemTmp;
                }
            }
            if (rowItemParam != null)
            {
                // With a row known, link rules run across the whole row
                // (RowValueChangedOperate.All) within the current table.
                result = ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new RowValueChangedArgs(rowItemParam, appliedParamBase.Id, args.ChangedValue,
                    this._currentTableParam, false, RowValueChangedOperate.All));
            }
            else
            {
                result = ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new ValueChangedArgs(appliedParamBase, args.ChangedValue));
            }
            if (result != null && result.Count > 0)
            {
                result.ForEach(x =>
                    {
                        // Each affected set of parameters is pushed into the controls in the
                        // panel.
                        LinkRelationHelper.ApplyLinkRelationUpdates(this.ParentParams, this.CurrentTemplate, x.AffectedParamBases.ToArray());
                    });
            }

        }

        #region Method

        /// <summary>
        /// Marshalled to the UI thread through the dispatcher, so it can be called from any thread.
        /// loadTips is applied only when showing, and the text stays set after hiding.
        /// </summary>
        private void ShowLoading(bool isShowLoading, String loadTips = "")
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (isShowLoading)
                {
                    this.IsBusy = true;
                    this.Loading_Visibility = System.Windows.Visibility.Visible;
                    this.Loading_Text = loadTips;
                }
                else
                {
                    this.IsBusy = false;
                    this.Loading_Visibility = System.Windows.Visibility.Collapsed;
                }
            });
        }
        #endregion

        private void HandleLinkRelationAppliedParamChanges(object sender, EventArgs e)
        {
            var handlerEventArgs = e as WELRITO.Link.Services.AppliedParamChangesEventArgs;
            
            if (handlerEventArgs == null || handlerEventArgs.AffectedParams == null || handlerEventArgs.AffectedParams.Count == 0)
            {
                return;
            }

            // TryHandle decides whether this handler takes the event; when it returns false,
            // nothing is applied.
            if (!handlerEventArgs.TryHandle())
            {
                return;
            }

            LinkRelationHelper.HandleLinkRelationAppliedParamChanges(this.ParentParams, handlerEventArgs, GetAffectedUiDataContexts);
        }

        /// <summary>
        /// Passes the affected parameters through only for controls bound to a RowItemParam; any
        /// other data context gets null.
        /// </summary>
        private static ICollection<ParamBase> GetAffectedUiDataContexts(object datacontext, ICollection<ParamBase> affectedParams)
        {
            if (!(datacontext is RowItemParam) || affectedParams == null)
            { return null; }

            return affectedParams;
        }
        #endregion

        #region mouse event

        protected void StackPanel_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdateDescription(e);
        }

        protected void StackPanel_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            UpdateDescription(e);
        }
        #endregion

        #region Init

        /// <summary>
        /// Replaces the panel content with a single BasicParamCtl. Tag and DataContext both point
        /// at the row, and Save, Prev and Next read the DataContext back.
        /// </summary>
        protected void InitParamGroup()
        {
            // Without UI groups the panel keeps whatever content it had.
            if (this.UiGroups == null) return;

            var group = new BasicParamCtl(this.UiGroups, this.paramList, this.CurrentTemplate, this._currentRowItemParam, 1, false);
            this.ParentParams.Children.Clear();
            this.ParentParams.Tag = this._currentRowItemParam;
            this.ParentParams.DataContext = this._currentRowItemParam;
            this.ParentParams.Children.Add(group);
        }
        #endregion

        #region Validate

        /// <summary>
        /// Only the first entry from the before-save link check decides the result. A null entry,
        /// or one with no affected parameters, counts as valid. Otherwise the first affected
        /// parameter is named in the current language with the ValueError text, and false is
        /// returned. An empty result is valid.
        /// </summary>
        protected bool IsValidData(RowItemParam rowItemParam)
        {
            var errors = ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new CheckCurrentRowBeforeSaveArgs(this._currentTableParam, rowItemParam, this._backRowItemTmp));
            foreach (var error in errors)
            {
                if (error == null) return true;
                ICollection<ParamBase> errorParams = error.AffectedParamBases;
                if (errorParams == null || !errorParams.Any()) return true;
                ParamBase errorParam = errorParams.FirstOrDefault();
                if (errorParam == null)
                {
                    return true;
                }

                string linkTips = LanguagePackage.FindKey("ValueError");
                AutoCloseWindow.ShowDialog(string.Format("{0} {1}", LanguageSetting.CurrentLanguage == LanguageType.Chinese ? errorParam.AliasCn : errorParam.AliasEn, linkTips));

                return false;
            }
            return true;
        }



        /// <summary>
        /// Stops at the first parameter whose stored or UI validation result failed, so only one
        /// message is shown.
        /// </summary>
        protected bool HasError(RowItemParam rowItemParam)
        {
            bool result = false;

            foreach (ParamBase paramBase in rowItemParam.GetParamList())
            {
                ValidateResult validateResult = paramBase.ValidationResult;
                ValidateResult uiValidateResult = paramBase.UIValidateResult;
                
                if (!validateResult.IsCorrect || !uiValidateResult.IsCorrect)
                {
                    // When both results failed, the UI result's error text is the one shown.
                    var error = !uiValidateResult.IsCorrect ? uiValidateResult.ErrorTypeString : validateResult.ErrorTypeString;
                    AutoCloseWindow.ShowDialog(string.Format("{0} {1}", LanguageSetting.CurrentLanguage == LanguageType.Chinese ? paramBase.AliasCn : paramBase.AliasEn, error));
                  
                    result = true;
                    break;
                }
            }

            return result;
        }
        #endregion

        #region Cleanup

        /// <summary>
        /// Drops the table reference and detaches the LinkService handler before the base cleanup
        /// runs.
        /// </summary>
        public override void Cleanup()
        { 
            this._currentTableParam = null;
            Unloaded(); 
            base.Cleanup();
        }

        #endregion

        #region Unloaded

        private void Unloaded()
        {
            LinkService.Instance.AppliedParamChangesHandler -= this.HandleLinkRelationAppliedParamChanges;
        }
        #endregion

        #region UpdateDescription

        /// <summary>
        /// Finds the parameter behind the focused or clicked element, trying in order: its
        /// DataContext, its Tag, the Tag of an enclosing MutyComboBox, the Tag of an enclosing
        /// AutoFillTextBox, then a child found by FindFirstChildContainParamBase.
        /// </summary>
        private void UpdateDescription(RoutedEventArgs e)
        {
            // Events from combo box items are ignored and left unhandled.
            if (e.OriginalSource is ComboBoxItem)
                return;

            FrameworkElement originalSource = e.OriginalSource as FrameworkElement;
            ParamBase paramBase = originalSource.DataContext as ParamBase;
            if (paramBase == null)
            {
                paramBase = originalSource.Tag as ParamBase;
            }
            if (paramBase == null)
            {
                MutyComboBox ctl = originalSource.FindParentControl<MutyComboBox>();
                if (ctl != null)
                {
                    paramBase = ctl.Tag as ParamBase;
                }
            }
            if (paramBase == null)
            {
                AutoFillTextBox ctl = originalSource.FindParentControl<AutoFillTextBox>();
                if (ctl != null)
                {
                    paramBase = ctl.Tag as ParamBase;
                }
            }
            if (paramBase == null)
            {

                FrameworkElement element = FindControlHelper.FindFirstChildContainParamBase(originalSource, e);
                if (element != null)
                {
                    paramBase = element.Tag as ParamBase;
                }
            }

            if (paramDocumentView != null)
            {
                ParameterDocumentViewModel vm = paramDocumentView.DataContext as ParameterDocumentViewModel;
                if (vm != null)
                {
                    // The document view receives the parameter even when it is null, together with
                    // the template's model number when a template is set.
                    vm.SetCurrentParamDoc(paramBase, this.CurrentTemplate == null ? null : this.CurrentTemplate.ModelNumber);
                    // The event is left unhandled only here, when a document view model received a
                    // null parameter; in every other case it is marked handled below.
                    if (paramBase == null) { return; }
                }
            } 
           
            e.Handled = true;
        }
        #endregion
    }
}
