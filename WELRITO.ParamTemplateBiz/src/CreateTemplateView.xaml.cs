/*
 * Hosts a two-step template-creation flow inside a maximized popup window: a model-selection page
 * and an editor page, switched by ShowTemplateMessage. Init wires the view model's view delegate
 * and sizes the popup, and Show displays it modally. Choosing a model reloads plug-ins for the
 * requested database version, builds a default template and hands it to the editor.
 * SaveTemplateMessage checks the name and parameters, saves on a background task, registers the
 * header and broadcasts a refresh, then closes. The popup's Closing handler asks whether to save
 * only while the editor page is shown and the close did not come from Close().
 */
namespace WELRITO.ParamTemplateBiz
{
    using DotNet.Language;
    using DotNet.Log4Net.LogBuilder;
    using WELRITO.Archives;
    using WELRITO.Controls;
    using WELRITO.Data;
    using WELRITO.Data.BusinessData;
    using WELRITO.DataBaseService;
    using WELRITO.DataManager;
    using WELRITO.Model;
    using WELRITO.ParamControls;
    using WELRITO.ParamTemplateBiz.Helpers;
    using WELRITO.ParamTemplateBiz.ViewModel;
    using WELRITO.Service;
    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Threading;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using WELRITO.ComplexRule;
    using CommonBase.BaseDefine;
    using WELRITO.Framework.Helpers;
    using WELRITO.CommonControls.BusyIndicatorCtrl;

    /// <summary>
    /// CreateTemplateView.xaml 的交互逻辑
    /// </summary>
    public partial class CreateTemplateView : UserControl, IDisposable
    {
        /// <summary>
        /// Values accepted by ShowTemplateMessage's pageFlag; any other value leaves the view
        /// unchanged.
        /// </summary>
        private const int PageFlagBack = 0;
        private const int PageFlagSelected = 1;
        /// <summary>
        /// Token on which a successful save sends a null TemplateBase, so only recipients
        /// registered with this same token are notified.
        /// </summary>
        private const int RefreshTemplateManagerToken = 1028;
        /// <summary>
        /// Threshold compared as a string against the template's RcdbVersion, not parsed as a
        /// number.
        /// </summary>
        private const string LanguageCustomVersion = "V1.2.00.000";

        /// <summary>
        /// True while a close would come from the user; Close() sets it false so the Closing
        /// handler skips the save prompt, and nothing here sets it back to true.
        /// </summary>
        private bool isClickClose = true;
        /// <summary>
        /// True only while the editor page is shown; it gates the save prompt on close.
        /// </summary>
        private bool isEditStep = false;

        private PopupWindow _currentPopupWindow = null;

        /// <summary>
        /// Returns the template built by ShowTemplateMessage, or null before a model has been
        /// selected; ValueValidation writes the name and description onto it.
        /// </summary>
        public TemplateBase CurrentTemplate { get { return _template; } }

        private CreateTemplateViewModel vm = null;
        private TemplateBase _template = null;
        public CreateTemplateView()
        {
            InitializeComponent();
            this.Init();
        }

        private void Init()
        {
            // If the grid's DataContext is not a CreateTemplateViewModel, vm stays null and the
            // view delegate is never wired.
            vm = this.ParentGrid.DataContext as CreateTemplateViewModel;
            if (vm != null)
                vm.dlgGetView += this.GetView();
            this.SizeChanged += this.CreateTemplateViewNew_SizeChanged;

            _currentPopupWindow = new PopupWindow();
            // Scales a 650 by 1200 design size to the real screen: a 2160 px high screen with a
            // reference height of 1080 gives 650 * 2160 / 1080 = 1300 px.
            _currentPopupWindow.Height = SystemParameters.PrimaryScreenHeight * 650 / ResolutionHelper.GetInstance.Height;
            _currentPopupWindow.Width = SystemParameters.PrimaryScreenWidth * 1200 / ResolutionHelper.GetInstance.Width;
            _currentPopupWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _currentPopupWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
            _currentPopupWindow.MinHeight = SystemParameters.PrimaryScreenHeight * 650 / ResolutionHelper.GetInstance.Height;
            _currentPopupWindow.MinWidth = SystemParameters.PrimaryScreenWidth * 1200 / ResolutionHelper.GetInstance.Width;
            _currentPopupWindow.Closing += this.CurrentPopupWindow_Closing;
            // Starts maximized; the minimum sizes only matter once the user restores the window.
            _currentPopupWindow.WindowState = System.Windows.WindowState.Maximized;
            Logger.Info("CreateTemplateView - Init...");
        }

        /// <summary>
        /// Answering Yes cancels this close and starts a save, which closes the window again
        /// through Close() if it succeeds; No lets the close proceed, and Cancel or None keeps the
        /// window open.
        /// </summary>
        private void CurrentPopupWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (isClickClose)
            {
                if (isEditStep)
                {
                    CMessageBoxResult res = CMessageBox.Show(LanguagePackage.FindKey("IsSaveTemplate"), LanguagePackage.FindKey("Warning"), CMessageBoxButton.YesNoCancel, CMessageBoxImage.Warning);
                    if (res == CMessageBoxResult.Yes)
                    {
                        e.Cancel = true;
                        this.SaveTemplateMessage();
                    }
                    else if (res == CMessageBoxResult.Cancel || res == CMessageBoxResult.None)
                        e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Clearing the flag first makes the Closing handler let this close through without
        /// prompting.
        /// </summary>
        public void Close()
        {
            isClickClose = false;
            _currentPopupWindow.Close();
            Logger.Info("CreateTemplateView - Closed...");
        }

        /// <summary>
        /// Releases the view model link and the size handler and cleans up the view model; it
        /// neither closes the popup nor disposes _template.
        /// </summary>
        public void Dispose()
        {
            if (vm != null)
                vm.dlgGetView = null;

            this.SizeChanged -= this.CreateTemplateViewNew_SizeChanged;

            TemplateViewModelLocator.CleanupCreateTemplateViewModel();
            Logger.Info("CreateTemplateView - Disposed...");
        }

        public void Show()
        {
            _currentPopupWindow.SetCommonContent(this);
            _currentPopupWindow.TitleName = LanguagePackage.FindKey("CreateTemplate");
            _currentPopupWindow.ShowDialog();
        }

        private Func<CreateTemplateView> GetView()
        {
            return () =>
            {
                return this;
            };
        }

        /// <summary>
        /// Inverse of the popup scaling, mapping the real size back to design units: a new height
        /// of 1080 on a 2160 px screen with reference height 1080 sets the grid to 540.
        /// </summary>
        private void CreateTemplateViewNew_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ParentGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            this.ParentGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        /// <summary>
        /// Checks run in order and the first failure shows a message and stops: name checks, then
        /// each parameter's ValidationResult, then TempalateHelper.CheckParamBase. Only a
        /// successful save closes the window.
        /// </summary>
        internal async void SaveTemplateMessage()
        {
            TemplateBase template = this.templateEditorCtl.CurrentTemplate;
            if (this.ValueValidation())
            {
                // Parameter results are checked only for the block the editor returns; a null
                // block or null parameter list skips this step.
                BlockData blockData = this.templateEditorCtl.GetParentParamsDataContext();
                if (blockData != null)
                {
                    var paramlist = blockData.Params;
                    if (paramlist != null)
                    {
                        foreach (ParamBase param in paramlist)
                        {
                            if (!param.ValidationResult.IsCorrect)
                            {
                                AutoCloseWindow.ShowDialog(param.ValidationResult.ErrorTypeString, 100, 300);
                                return;
                            }
                        }
                    }
                }
                TemplateSaveResult dataCheck = TempalateHelper.CheckParamBase(template);
                if (!dataCheck.IsSuccess)
                {
                    AutoCloseWindow.ShowDialog(dataCheck.Message, 100, 300);
                    Logger.Info(string.Format("{0}:{1}", template.Name, dataCheck.Message));
                    return;
                }
                this.ShowLoading(true, LanguagePackage.FindKey("TemplateSaving"));
                // The save runs on a pool thread; link rules are applied with save arguments
                // before the file is written and with saved arguments after it, whatever the
                // result. Any exception becomes a false result.
                bool bSult = await Task.Factory.StartNew<bool>(() =>
                {
                    try
                    {
                        ComplexLinkService.Instance.TryAppliedLink(template, new TemplateSaveArgs(template));
                        var result = TemplateFile.Save(template);

                        ComplexLinkService.Instance.TryAppliedLink(templateEditorCtl.CurrentTemplate, new TemplateSavedArgs(templateEditorCtl.CurrentTemplate));

                        if (result)
                        {
                            // Registers a header copy of the template, so a later ValueValidation
                            // treats this name as taken.
                            DataCenter.Instance.AddTemplateHeaderFile(template.SimpleClone());//添加模板
                            TemplateHeaderFile.IntialHeaderXML();
                            Messenger.Default.Send<TemplateBase>(null, RefreshTemplateManagerToken);
                            return true;
                        }
                        return false;
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat("Save template exception", ex);
                        return false;
                    }
                });

                this.ShowLoading(false);
                if (bSult)
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("TemplateCreated"), 100, 300);
                    Logger.Info("CreateTemplateView - Saved Success...");
                    this.isClickClose = false;
                    this.Close();
                }
                else
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("TemplateCreatedError"), 100, 300);
                    Logger.Info("CreateTemplateView - Saved Error...");
                }
            }
        }

        /// <summary>
        /// Rejects an empty or whitespace name, then a trimmed name that exactly matches an
        /// existing header: "  Pump " becomes "Pump" and clashes with "Pump", while "pump" does
        /// not. It needs a non-null CurrentTemplate to store the values.
        /// </summary>
        private bool ValueValidation()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                CMessageBox.Show(LanguagePackage.FindKey("TemplateNameNone"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Warning);
                return false;
            }
            else if (DataCenter.Instance.TemplateHeaderFiles.FirstOrDefault(e => e.Name == txtName.Text.Trim()) != null)
            {
                CMessageBox.Show(LanguagePackage.FindKey("NameExisit"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Warning);
                return false;
            }
            this.CurrentTemplate.Name = txtName.Text.Trim();
            this.CurrentTemplate.Description = txtDesc.Text.Trim();
            return true;
        }

        /// <summary>
        /// With the selected flag the template is rebuilt only when there is none, the model number
        /// changed, or the adapter's RcdbVersion differs from rcdbVersion; otherwise the existing
        /// template and its edits are kept.
        /// </summary>
        internal async void ShowTemplateMessage(int pageFlag, G2ModelNumber selectedG2ModelNumber, string rcdbVersion)
        {
            if (pageFlag == PageFlagSelected)
            {
                ShowLoading(true, LanguagePackage.FindKey("LoadingModules"));
                string modelNumber = selectedG2ModelNumber.CurrentModelNumber;
                string modelName = selectedG2ModelNumber.Model;
                ICollection<UIPageNodeEntity> pages = new List<UIPageNodeEntity>();
                if (((_template == null) || (_template.ModelNumber != modelNumber)) || DataBaseAdapter.Instance.RcdbVersion != rcdbVersion)
                {
                    // The old template is disposed before plug-ins are reloaded, so it stays null
                    // if the reload fails.
                    if (_template != null)
                    {
                        _template.Dispose();
                        _template = null;
                    }

                    #region change for load plug 2016-03-08 --start
                    var result = await PlugHelper.ReloadPlug(rcdbVersion, true);
                    if (!result.Result)
                    {
                        CMessageBox.Show(result.errMsg, LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Warning);
                        ShowLoading(false, LanguagePackage.FindKey("LoadingModules"));
                        return;
                    }
                    #endregion
                    try
                    {
                        #region Change for catalog param init 2016-02-26  --start
                        _template = TemplateFactory.Instance.CreateDefaultTemplate(modelNumber, rcdbVersion);
                        _template.OperatePermission = TemplateOperatePermission.All;  
                        // Default name is the model, an underscore and a 14-digit local timestamp
                        // from year down to second; it is copied to txtName, where the user can
                        // change it before saving.
                        _template.Name = selectedG2ModelNumber.Model + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                        txtName.Text = _template.Name;
                        _template.Product = modelName;
                        #endregion
                        #region change for language custom 2016-03-08 --2016-frist add for language custom --start
                        //create template is for the related language package
                        if (_template.RcdbVersion.CompareTo(LanguageCustomVersion) >= 0)
                        {
                            // Device language packages are applied only when the template's
                            // version string compares at or above LanguageCustomVersion.
                            ComponentHelper.Instance.SetLanguages("DeviceLanguagePackages", _template);
                        }
                        #endregion --add 2016-03-08 --end

                        pages = UIPageNodeEntityFactory.CreateUIPageNodeEntities(_template);
                    }
                    catch (Exception ex)
                    {
                        // The partly built template is disposed and cleared so the next selection
                        // starts over.
                        Logger.ErrorFormat("Intializing Template Eroor : {0}", ex);
                        if (_template != null)
                        {
                            _template.Dispose();
                            _template = null;
                        }
                        CMessageBox.Show(ex.Message, LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Warning);
                        ShowLoading(false);
                        return;
                    }
                }
                ShowLoading(false);
                templateSelected.Visibility = Visibility.Collapsed;
                templateEditor.Visibility = Visibility.Visible;
                // The editor is initialised only when it doesn't already hold this template, which
                // keeps edits when the user goes back and returns with the same model.
                if (templateEditorCtl.CurrentTemplate == null || templateEditorCtl.CurrentTemplate != _template)
                    templateEditorCtl.InitTemplateEditor(pages, _template, true);
                this.isEditStep = true;
                Logger.Info("CreateTemplateView - Show EditView Succeed ...");
            }
            else if (pageFlag == PageFlagBack)
            {
                // Leaving the editor clears isEditStep, so closing from the selection page never
                // prompts; the template stays for reuse.
                this.isEditStep = false;
                templateSelected.Visibility = Visibility.Visible;
                templateEditor.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Marshals to the UI thread, so it may be called from any thread; hiding the indicator
        /// leaves its last text unchanged.
        /// </summary>
        private void ShowLoading(bool isShowLoading, string loadTips = "")
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (isShowLoading)
                {
                    loading.IsBusy = true;
                    loading.Text = loadTips;
                }
                else
                {
                    loading.IsBusy = false;
                }
            });
        }
    }

    /// <summary>
    /// Only SelectDictionary is reachable from outside; being a struct, copies share the same
    /// dictionary reference.
    /// </summary>
    public struct PageRecord
    {
        private int Index { get; set; }

        private bool IsSelectAll { get; set; }

        public Dictionary<string, bool> SelectDictionary { get; set; }
    }
}
