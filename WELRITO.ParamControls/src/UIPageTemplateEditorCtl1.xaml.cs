/*
 * A WPF user control that edits one parameter template: it binds a TemplateBase, applies
 * model-number rules, table link data and link services to it, and fills the view model's page
 * tree. It also keeps the parameter documentation panel in step with the parameter the user clicks
 * or focuses, and writes the template to file on Save. Expected order is CreateTemplateEditor,
 * then InitTemplateEditor (which calls LoadingData), then Save. Unloaded calls Dispose. State is
 * shared through CurrentTemplate, static ParamBase flags, the static LinkUIHelper hook, and
 * Messenger registrations that Dispose undoes.
 */
using CommonBase.BaseDefine;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Controls;
using WELRITO.Controls.Control;
using WELRITO.Controls.Helpers;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.Data.ProductDataService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using WELRITO.Link;
using WELRITO.MessageManager;
using WELRITO.ParamControls.Helpers;
using WELRITO.Special;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.ParamControls
{
    public partial class UIPageTemplateEditorCtl1 : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// Link handler given the template, the reset flag and the parameter panel at the end of
        /// LoadingData, and disposed first in Dispose.
        /// </summary>
        private readonly LinkUIHandler LinkUIHandle;

        /// <summary>
        /// Set only by the string overload of InitTemplateEditor, after the template is loaded.
        /// Save passes it to getProductType, so it is null when only the other overload was used.
        /// </summary>
        private string _modelNumber;

        private bool _canSave = true;

        /// <summary>
        ///  当前界面上绑定的模板
        /// </summary>
        public TemplateBase CurrentTemplate { get; private set; }

        /// <summary>
        /// Wires size handlers and two Messenger channels. The busy channel uses an int token and
        /// the document channel a string token, and MvvmLight matches tokens by equality, so
        /// senders must use the same token type and value to reach these handlers.
        /// </summary>
        public UIPageTemplateEditorCtl1()
        {
            InitializeComponent();

            this.LinkUIHandle = new LinkUIHandler();
            // The hook is static, so the most recently constructed editor receives complex-link
            // changes. Dispose sets it back to null when it still points at this editor.
            LinkUIHelper.HandleComplexLinkAppliedParamChanges = this.HandleComplexLinkAppliedParamChanges;

            this.Unloaded += UIPageTemplateEditorCtl1_Unloaded;

            elementBox.SizeChanged += ElementBox_SizeChanged;
            gridPannel.SizeChanged += GridPannel_SizeChanged;

            Messenger.Default.Register<WaitingMessage>(this, 0x100001, IsBusy);
            Messenger.Default.Register<ParamBase>(this, "0x100002", UpdateParamDocument);

            // With the as cast, a null is passed here when the DataContext is not a
            // ParamEditorViewModel at this point.
            MvvmManager.Instance.AddSingleMap(this, DataContext as ParamEditorViewModel);
            //语言切换
            SetCulture();
        }

        /// <summary>
        /// Caps the lower row at 40% of the panel height and keeps the expander 5 units inside it.
        /// A 600-high panel gives a row maximum of 240 and an expander maximum of 235.
        /// </summary>
        private void GridPannel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            rightRow.MaxHeight = gridPannel.ActualHeight * 0.4;
            expander.MaxHeight = rightRow.MaxHeight - 5;
        }

        #region UI事件

        /// <summary>
        /// Raises the same static flag that LoadingData sets; Unloaded clears it again.
        /// </summary>
        private void UIPageTemplateEditorCtl1_Loaded(object sender, RoutedEventArgs e)
        {
            ParamBase.IsUILoaded = true;
        }

        /// <summary>
        /// Stretches a hosted 2D table or edit table to the box's actual height. Comparing first
        /// avoids writing the same height again on every size change.
        /// </summary>
        private void ElementBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Table2dParamCtlNew table2DCtl = elementBox.GetChildObject<Table2dParamCtlNew>();
            if (table2DCtl != null && table2DCtl.Height != elementBox.ActualHeight)
            {
                table2DCtl.Height = elementBox.ActualHeight;
            }
            EditTableParamCtl tableParamCtl = elementBox.GetChildObject<EditTableParamCtl>();
            if (tableParamCtl != null && tableParamCtl.Height != elementBox.ActualHeight)
            {
                tableParamCtl.Height = elementBox.ActualHeight;
            }
        }

        /// <summary>
        /// After collapsing, the top row takes all star space and the bottom row shrinks to its
        /// content, so the space the expander used is freed.
        /// </summary>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            leftRow.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            rightRow.Height = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto);
        }

        /// <summary>
        /// Uses zh-CN or en-US from the app language but forces the invariant decimal separator, so
        /// numbers are written with a dot in both languages. It runs on the UI thread, directly or
        /// queued, and logs the separator before and after the change.
        /// </summary>
        private void SetCulture()
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    Logger.Info(string.Format("Set Lanaguage CurrentCulture.NumberFormat.NumberDecimalSeparator:{0}", System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                    System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(Data.Language.LanguageSetting.CurrentLanguage == Data.Language.Language.CN ? "zh-CN" : "en-US");
                    culture.NumberFormat.NumberDecimalSeparator = System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator;
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                    Logger.Info(string.Format("Set Lanaguage CurrentCulture.NumberFormat.NumberDecimalSeparator:{0}", System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("SetCulture is error:", ex);
                }
            });
        }

        /// <summary>
        /// Marking the request handled stops the tree view from scrolling an item into view when it
        /// is selected or focused.
        /// </summary>
        private void TreeViewItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Resets the static load and modified flags so the next editor starts clean. The collect,
        /// wait, collect sequence lets objects whose finalizers ran in the first pass be reclaimed
        /// in the second.
        /// </summary>
        private void UIPageTemplateEditorCtl1_Unloaded(object sender, RoutedEventArgs e)
        {
            elementBox.SizeChanged -= ElementBox_SizeChanged;
            gridPannel.SizeChanged -= GridPannel_SizeChanged;
            ParamBase.IsUILoaded = false;
            ParamBase.IsParamModified = false;
            this.Dispose();
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
        }

        #endregion

        /// <summary>
        /// Busy messages drive both the loading indicator's text and its visibility.
        /// </summary>
        private void IsBusy(WaitingMessage msg)
        {
            this.loading.Text = msg.Message;
            this.loading.IsBusy = msg.IsBusy;
        }

        #region 公共方法

        /// <summary>
        /// Releases link handlers, clears the static hook only while it still targets this
        /// instance, drops the template from DataCenter and disposes it. Nulling CurrentTemplate
        /// makes a repeated call skip the template step. Messenger unregistration is queued on the
        /// UI thread.
        /// </summary>
        public void Dispose()
        {
            this.LinkUIHandle.Dispose();
            ComplexLinkService.Instance.ClearAppliedParamChangesHandler();
            ComplexLinkService.Instance.MessageHandler = null;
            // Target is the instance the delegate was bound to, so another editor's handler is
            // left in place.
            if (LinkUIHelper.HandleComplexLinkAppliedParamChanges != null && LinkUIHelper.HandleComplexLinkAppliedParamChanges.Target == this)
            {
                LinkUIHelper.HandleComplexLinkAppliedParamChanges = null;
            }
            if (CurrentTemplate != null)
            {
                DataCenter.Instance.RemoveTemplateData(CurrentTemplate.Guid);
                CurrentTemplate.Dispose();
                CurrentTemplate = null;
            }
            if (this.DataContext != null && this.DataContext is ParamEditorViewModel)
            {
                (this.DataContext as ParamEditorViewModel).Realse();
            }
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                try
                {
                    Messenger.Default.Unregister<WaitingMessage>(this, 0x100001, IsBusy);
                    Messenger.Default.Unregister<ParamBase>(this, "0x100002", UpdateParamDocument);
                    Logger.Debug("UIPageTemplateEditorCtl1 Disposed : Over~");
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("UIPageTemplateEditorCtl1 Disposed :", ex);
                }
            });
        }

        /// <summary>
        /// 初始化模板编辑器
        /// </summary>
        /// <param name="uiPageNodes"></param>
        /// <param name="template"></param>
        /// <param name="isNewTemplate"></param>
        public void InitTemplateEditor(IEnumerable<UIPageNodeEntity> uiPageNodes, TemplateBase template, bool isNewTemplate = false)
        {
            // A null template returns before anything is cleared. A new template is registered in
            // DataCenter before it is loaded. The parameter panel is emptied on every call with a
            // non-null template.
            Logger.Info("InitTemplateEditor");

            if (template == null)
            {
                return;
            }
            if (isNewTemplate)
            {
                DataCenter.Instance.AddTemplateData(template);
            }
            ParentParams.Children.Clear();
            bool parseTemplate = false;
            // The template is reloaded only when it differs from the bound one. A repeated call
            // with the same template keeps its link state and uses the caller's nodes.
            if (template != CurrentTemplate)
            {
                Logger.Debug("template != CurrentTemplate");
                LoadingData(template, isNewTemplate);
                // Replaces the nodes argument, so for a changed template the tree always comes
                // from the template itself.
                uiPageNodes = UIPageNodeEntityFactory.CreateUIPageNodeEntities(template);
                parseTemplate = true;
            }
            if (this.DataContext == null)
            {
                Logger.Debug("this.DataContex is null...");
            }
            if (this.DataContext != null && this.DataContext is ParamEditorViewModel)
            {

                ParamEditorViewModel vModel = this.DataContext as ParamEditorViewModel;
                // The tree source is set on the first pass, before authorization is initialized,
                // or whenever a new template was parsed. Otherwise the existing tree is kept.
                if (!vModel.IsInitAuthorization || parseTemplate)
                {
                    vModel.SetTreeViewItemSource(uiPageNodes);
                }
            }
            else
            {
                Logger.Debug("this.DataContext is ParamEditorViewModel==false");
            }
        }

        /// <summary>
        /// 向界面上绑定模板
        /// </summary>
        /// <param name="template"></param>
        public void LoadingData(TemplateBase template, bool isNewTemplate = false)
        {
            // Binds the template and runs translation, model-number rules, 2D table link data,
            // template links and complex links in that order. The link handler is configured only
            // after all of them.
            CurrentTemplate = template;
            //初始化基础数据
            TranslateFactory.Instance.Thranslate(template);
            //机型不一样时候,把不合适的ModelNumber排除掉
            Stopwatch timer = new Stopwatch();
            timer.Start();
            ParamBase.ModelNumber = template.ModelNumber;
            ModelNumberAdapter.Instance.ApplyModelNumberRule(template, isNewTemplate);
            // Lazy id sequences, enumerated again for each Contains check below.
            IEnumerable<int> oneDimenFileIds = DataBaseAdapter.Instance.Table2DLinkDatas.Select(x => x.OneDimenFileId);
            IEnumerable<int> twoDimenFileIds = DataBaseAdapter.Instance.Table2DLinkDatas.Select(x => x.TwoDimenFileId);
            List<ProductFile> curProductFiles = template.ParamStores.SelectMany(x => x.ProductFiles).ToList();
            // Keeps only files referenced by some table link as a one- or two-dimensional file.
            // With links (3, 7) and template files 3, 5 and 7, files 3 and 7 pass.
            curProductFiles = curProductFiles.Where(x => oneDimenFileIds.Contains(x.Id) || twoDimenFileIds.Contains(x.Id)).ToList();
            WELRITO.Data.DataParseService.DataParserService.Instance.UpdateTable2DLinkData(curProductFiles, true);
            timer.Stop();
            Logger.InfoFormat("--------------------------------------------------ApplyModelNumberRule:" + timer.Elapsed);
            // Each phase restarts the timer, so every log line reports that phase alone.
            timer.Restart();
            LinkRelationHelper.TryApplytTemplateLink(template);
            timer.Stop();
            Logger.InfoFormat("--------------------------------------------------TryApplytTemplateLink:" + timer.Elapsed);
            
            timer.Restart();
            ComplexLinkService.Instance.TryAppliedLink(template);
            timer.Stop();
            Logger.InfoFormat("--------------------------------------------------TryAppliedLink:" + timer.Elapsed);
            LinkUIHandle.Template = this.CurrentTemplate;
            LinkUIHandle.IsContainsResetFunction = true;
            LinkUIHandle.ParamPanel = this.ParentParams;
            ParamBase.IsUILoaded = true;
        }

        /// <summary>
        /// Receives complex-link results through the static LinkUIHelper hook and reapplies them to
        /// the panel. It iterates over a copy of the collection and skips null entries and entries
        /// without affected parameters.
        /// </summary>
        private void HandleComplexLinkAppliedParamChanges(ICollection<LinkAffectedCollection> linkCollection, bool refreshTable)
        {
            if (linkCollection == null)
            {
                return;
            }
            linkCollection.ToList().ForEach(link =>
            {
                if (link != null && link.AffectedParamBases != null)
                {
                    // With refreshTable false, Table2dParam and TableParam entries are filtered
                    // out, so only non-table controls are refreshed.
                    if (refreshTable)
                    {
                        LinkRelationHelper.ApplyLinkRelationUpdates(this.ParentParams, this.CurrentTemplate, link.AffectedParamBases.ToArray());
                    }
                    else
                    {
                        var noTableParams = link.AffectedParamBases.Where(x => !(x is Table2dParam) && !(x is TableParam));
                        if (noTableParams != null)
                        {
                            LinkRelationHelper.ApplyLinkRelationUpdates(this.ParentParams, this.CurrentTemplate, noTableParams.ToArray());
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Reached through the string-token Messenger channel. It shows the parameter's
        /// documentation, passing the model number only when a template is bound.
        /// </summary>
        private void UpdateParamDocument(ParamBase paramBase)
        {
            if (paramBase == null)
            {
                return;
            }
            var viewModel = this.parameterDocView.DataContext as ParameterDocumentViewModel;
            if (viewModel != null)
            {
                viewModel.SetCurrentParamDoc(paramBase
                    , CurrentTemplate == null ? null : CurrentTemplate.ModelNumber);
            }
        }

        /// <summary>
        /// Focus changes update the documentation the same way clicks do; for focus events the
        /// child-grid hit test in ChangeDescription is skipped.
        /// </summary>
        private void StackPanel_GotFocus(object sender, RoutedEventArgs e)
        {
            ChangeDescription(e);
        }

        #endregion 公共方法

        #region 生成TemplateEditor实例

        /// <summary>
        /// 初始化模板编辑器
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="template"></param>
        public void InitTemplateEditor(string modelNumber, TemplateBase template, bool isNewTemplate)
        {
            // Builds nodes from the template, though the inner call rebuilds them when the
            // template is not the bound one. The model number is stored after loading.
            var uiPageNodes = UIPageNodeEntityFactory.CreateUIPageNodeEntities(template);
            this.InitTemplateEditor(uiPageNodes, template, isNewTemplate);
            this._modelNumber = modelNumber;
        }


        /// <summary>
        /// 保存模板
        /// </summary>
        /// <returns>保存后的模板，失败时为null</returns>
        [STAThread]
        public TemplateBase Save(string name = "")
        {
            // Returns the saved template, or null when validation, the file write or any step
            // inside the try fails.
            Logger.Info("TemplateBase Saving");
            // An empty name or one equal to the Guid names the template after its Guid; anything
            // else is used as given. Save("ABC") sets Name to "ABC", and Save() sets it to the
            // Guid.
            if (String.IsNullOrEmpty(name) || (!String.IsNullOrEmpty(name) && name.Equals(CurrentTemplate.Guid)))
            {
                CurrentTemplate.Name = CurrentTemplate.Guid;
            }
            else //从界面传过来的名字，打开新模板模式。
            {
                CurrentTemplate.Name = name;
            }

            // Closes open drop-downs on 2D table controls, queued when called off the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                foreach (object tab in ParentParams.Children)
                {
                    if (tab is Table2dParamCtl)
                    {
                        Logger.InfoFormat("Change IsDropDownOpen to false");
                        (tab as Table2dParamCtl).tbParam.IsDropDownOpen = false;
                    }
                }
            });
            // Reapplies template defaults using the product type looked up from the stored model
            // number.
            TemplateFactory.Instance.SetDefaultTemplateBase(CurrentTemplate, CurrentTemplate.ModelNumber, CurrentTemplate.Guid, CurrentTemplate.Description, getProductType(_modelNumber));
            try
            {
                //强制去掉横向表格中情报未被焦点时未保存的情况
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Messenger.Default.Send<Object>(null, "SaveValue");
                }));


                // A failed check logs the template name with the message and returns null before
                // anything is written.
                TemplateSaveResult result = TempalateHelper.CheckParamBase(this.CurrentTemplate);
                if (!result.IsSuccess)
                {
                    Logger.Info(string.Format("{0}:{1}", CurrentTemplate.Name, result.Message));
                    return null;
                }
                // The template folder is deleted recursively before the links are reapplied with
                // save arguments and the file is written.
                if (Directory.Exists(FileManager.TemplateFolder))
                {
                    Directory.Delete(FileManager.TemplateFolder, true);
                }
                ComplexLinkService.Instance.TryAppliedLink(CurrentTemplate, new TemplateSaveArgs(CurrentTemplate));
                if (!TemplateFile.Save(CurrentTemplate))
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                Logger.Error("Save Template error : " + ex.Message + ex.StackTrace);
                return null;
            }

            return CurrentTemplate;
        }

        /// <summary>
        /// Maps a model number to its product type through ModelNumberAdapter.
        /// </summary>
        private ProductType getProductType(string modeNumber)
        {
            return DataManager.ModelNumberAdapter.Instance.GetModelNumber_ProductType(modeNumber);
        }

        // 在子领域创建模板编辑器
        public static UIPageTemplateEditorCtl1 CreateTemplateEditor(out Func<TemplateBase> saveFuc)
        {
            // The returned delegate calls Save with no name, so the saved template is named after
            // its Guid.
            var editor = new UIPageTemplateEditorCtl1();
            saveFuc = () => editor.Save();

            // Merges the package's Generic.xaml styles into application resources once, matching
            // on the source string so repeated calls do not stack copies. With no resource
            // collection, the dictionary becomes the application's resources.
            ResourceDictionary paramResource = new ResourceDictionary();
            string uriString = "pack://application:,,,/WELRITO.ParamControls;component/Style/Generic.xaml";
            paramResource.Source = new Uri(uriString);
            if (Application.Current.Resources != null)
            {
                if (!Application.Current.Resources.MergedDictionaries.Any(x => x.Source != null && x.Source.OriginalString.Equals(uriString)))
                {
                    Application.Current.Resources.MergedDictionaries.Add(paramResource);
                }
            }
            else
            {
                Application.Current.Resources = paramResource;
            }

            return editor;
        }

        /// <summary>
        /// Returns null when the panel's DataContext is not a BlockData.
        /// </summary>
        public BlockData GetParentParamsDataContext()
        {
            return ParentParams.DataContext as BlockData;
        }
        #endregion

        /// <summary>
        /// Clicks on the panel update the documentation through ChangeDescription.
        /// </summary>
        private void ParentParams_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChangeDescription(e);

        }

        /// <summary>
        /// Finds the ParamBase behind the clicked or focused element and shows its documentation.
        /// Combo items and tab items are ignored, as are sources that are not FrameworkElements.
        /// The element's DataContext is tried first.
        /// </summary>
        private void ChangeDescription(RoutedEventArgs e)
        {
            if (e.OriginalSource is ComboBoxItem || e.OriginalSource is ExpandTabItem)
            {
                return;
            }
            if (!(e.OriginalSource is FrameworkElement))
            {
                return;
            }
            ParamBase parambase = (e.OriginalSource as FrameworkElement).DataContext as ParamBase;

            // For a Grid source, a mouse position strictly inside a child Grid picks that child's
            // ParamBase; if several children contain it, the last one wins.
            if (e.OriginalSource is Grid)
            {
                foreach (var child in (e.OriginalSource as Grid).Children)
                {
                    if (child is Grid && e is MouseButtonEventArgs)
                    {
                        Grid childGrid = child as Grid;

                        Point point = (e as MouseButtonEventArgs).GetPosition(childGrid);

                        double x = childGrid.ActualWidth;
                        double y = childGrid.ActualHeight;
                        if (point.X > 0 && point.Y > 0 && point.X < x && point.Y < y)
                        {
                            parambase = childGrid.DataContext as ParamBase;
                        }
                    }
                }
            }

            //当只是选中图标时候
            if (parambase == null)
            {
                MutyComboBox mutyComboBox = (e.OriginalSource as FrameworkElement).FindParentControl<MutyComboBox>();
                if (mutyComboBox != null)
                {
                    parambase = mutyComboBox.Tag as ParamBase;
                }
            }

            //当只是选中图标时候
            if (parambase == null)
            {
                AutoFillTextBox txtBox = (e.OriginalSource as FrameworkElement).FindParentControl<AutoFillTextBox>();
                if (txtBox != null)
                {
                    parambase = txtBox.Tag as ParamBase;
                }
            }
            //当只是选中图标时候
            if (parambase == null)
            {
                RadioCheckBox rbcCheckBox = (e.OriginalSource as FrameworkElement).FindParentControl<RadioCheckBox>();
                if (rbcCheckBox != null)
                {
                    parambase = rbcCheckBox.Tag as ParamBase;
                }
            }

            try
            {

                if (parambase == null)
                {
                    // Reads Tag late-bound; a DataContext without a Tag member throws a runtime
                    // binder exception, which is caught and written to the console.
                    dynamic t = (e.OriginalSource as FrameworkElement).DataContext;
                    parambase = ((t == null) ? parambase : t.Tag as ParamBase);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            ParameterDocumentViewModel viewModel = this.parameterDocView.DataContext as ParameterDocumentViewModel;
            // Without a documentation entry already shown, nothing changes, so clicks only switch
            // or clear an open entry and never open one.
            if (viewModel == null || viewModel.CurrentParamDoc == null)
            {
                return;
            }

            // A missing or hidden parameter clears the entry. The same id, where id 12 matches
            // "12", or an id of 0 keeps the current entry.
            if (parambase == null)
            {
                viewModel.SetCurrentParamDoc(null, null);
            }
            else if (!parambase.Visiable)
            {
                viewModel.SetCurrentParamDoc(null, null);
            }
            else
            {
                if (viewModel.CurrentParamDoc.ParamId == parambase.Id.ToString())
                {
                    return;
                }
                if (parambase.Id == 0)
                {
                    return;
                }
            }
            viewModel.SetCurrentParamDoc(parambase, CurrentTemplate == null ? null : CurrentTemplate.ModelNumber);
        }

        /// <summary>
        /// The preview pass also runs ChangeDescription, so it happens even when a child control
        /// handles the click.
        /// </summary>
        private void ParentParams_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ChangeDescription(e); ;
        }
    }
}
