/*
 * Hosts a template-creation control inside a modal popup sized for the current screen resolution.
 * The user picks a product model and permission, a default template is built in the background,
 * the user edits it, and then it is saved. Show opens the dialog. ShowTemplateMessage switches
 * between the selection panel and the editor, and keeps the built template in _template so later
 * calls with the same model and permission reuse it. SaveTemplateMessage validates the template,
 * saves it on a worker thread, refreshes header data and notifies listeners. Close then disposes
 * the editor and view model and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using WELRITO.Framework.Helpers;
using WELRITO.DataManager;
using WELRITO.ParamControls;
using GalaSoft.MvvmLight.Threading;
using WELRITO.ComplexRule;
using WELRITO.Archives;
using WELRITO.Data;
using GalaSoft.MvvmLight.Messaging;
using DotNet.Log4Net.LogBuilder;
using DotNet.Language;
using System.Linq;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// Interaction logic for TemplateView.xaml
    /// </summary>
    public partial class CreateTemplateViewNew : UserControl, IDisposable
    {
        /// <summary>
        /// Built once in Init and reused by Show and Close; this control becomes its content.
        /// </summary>
        private PopupWindow _currentPopupWindow = null;
        /// <summary>
        /// The template last built by ShowTemplateMessage; it is disposed and replaced when the
        /// model number or permission changes.
        /// </summary>
        private TemplateBase _template = null;

        public CreateTemplateViewNew()
        {
            InitializeComponent();
            this.SizeChanged += CreateTemplateViewNew_SizeChanged;
            Init();
        }

        void CreateTemplateViewNew_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Scales the inner grid by the ratio of the ResolutionHelper size to the primary
            // screen size; e.g. a helper height of 1080 on a 720-high screen turns a 600-high
            // control into a 900-high grid.
            this.ParentGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            this.ParentGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        private void Init()
        {
            _currentPopupWindow = new PopupWindow();
            // The popup is a 1280x720 base size scaled by the inverse of the grid ratio; e.g. with
            // a 1920-wide screen and a helper width of 1920 the width stays 1280.
            _currentPopupWindow.Height = SystemParameters.PrimaryScreenHeight * 720d / ResolutionHelper.GetInstance.Height;
            _currentPopupWindow.Width = SystemParameters.PrimaryScreenWidth * 1280d / ResolutionHelper.GetInstance.Width;
            _currentPopupWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _currentPopupWindow.ResizeMode = ResizeMode.CanMinimize;
            // The minimum size equals the initial size, and CanMinimize disallows resizing, so the
            // popup keeps its computed size.
            _currentPopupWindow.MinHeight = SystemParameters.PrimaryScreenHeight * 720d / ResolutionHelper.GetInstance.Height;
            _currentPopupWindow.MinWidth = SystemParameters.PrimaryScreenWidth * 1280d / ResolutionHelper.GetInstance.Width;
        }

        /// <summary>
        /// 打开页面
        /// </summary>
        public void Show()
        {
            // Refreshes the permission choices on the view model before the dialog opens.
            UpdatePermissionListSource();
            _currentPopupWindow.SetCommonContent(this);
            _currentPopupWindow.TitleName = LanguagePackage.FindKey("CreateTemplate");
            // Blocks until the popup closes, which happens through Close after a save attempt.
            _currentPopupWindow.ShowDialog();
        }

        #region Control Actions

        /// <summary>
        /// 保存模板
        /// </summary>
        async internal void SaveTemplateMessage()
        {
            // A failed check shows the message, logs it with the template name and returns,
            // leaving the dialog open and nothing saved.
            TemplateSaveResult paramResult = TempalateHelper.CheckParamBase(this.templateEditorCtl.CurrentTemplate);
            if (!paramResult.IsSuccess)
            {
                AutoCloseWindow.ShowDialog(paramResult.Message);
                Logger.Info(string.Format("{0}:{1}", this.templateEditorCtl.CurrentTemplate.Name, paramResult.Message));
                return;
            }
            ShowLoading(true, LanguagePackage.FindKey("TemplateSaving"));
            TemplateBase template = this.templateEditorCtl.CurrentTemplate;
            // Writes the name, the description (blank or whitespace becomes empty), the model
            // number and the parsed product type onto the template before it is saved.
            TemplateFactory.Instance.SetDefaultTemplateBase(template, template.ModelNumber, tbTemplateName.Text, string.IsNullOrWhiteSpace(tbTemplateDescript.Text) ? "" : tbTemplateDescript.Text,
                ProductTypeParse.ProductTypeTryParse(this.selectStructCtl.ProType.ProductType));

            // Linking and the file write run off the UI thread; any exception is logged and
            // reported as false.
            Task<bool> taskSaveTemplate = Task.Factory.StartNew(() =>
            {
                try
                {
                    // Complex-rule links are applied before the file is written.
                    ComplexLinkService.Instance.TryAppliedLink(template, new CommonBase.BaseDefine.TemplateSaveArgs(template));

                    bool result = SaveTemplate(template);
                    if (result)
                    {
                        // On success a simple clone is registered in DataCenter, the header XML is
                        // reinitialised, and a TemplateSaved message is sent with a null payload.
                        DataCenter.Instance.AddTemplateHeaderFile(template.SimpleClone());
                        TemplateHeaderFile.IntialHeaderXML();
                        Messenger.Default.Send<TemplateBase>(null, (int)MessageTypes.TemplateSaved);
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

            // The continuation resumes on the UI context, where loading is hidden and the result
            // dialog shown.
            bool isSaved = await taskSaveTemplate;
            ShowLoading(false);
            if (isSaved)
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("TemplateCreated"));//保存成功
            else
                AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("TemplateCreatedError"));//保存失败
            // Runs after both success and failure, so a failed save also ends the dialog.
            Close();
        }



        /// <summary>
        /// 显示模板信息页面
        /// </summary>
        async internal void ShowTemplateMessage(bool isShow, TemplateOperatePermission permission = TemplateOperatePermission.Private, string templateName = "")
        {
            // 为真显示模板编辑页面，否则显示模板信息页面
            if (isShow)
            {
                // Rejects blank names and names already used by an existing template header.
                bool result = ValueValidation();
                if (result)
                {
                    //初始化
                    Func<bool> taskIntialTemplate = null;
                    // Without a selected model no template can be built, so a warning is shown
                    // before loading starts.
                    if (selectStructCtl.ProType == null)
                    {
                        CMessageBox.Show(LanguagePackage.FindKey("NoSelectModelNumber"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Warning);
                        return;
                    }
                    ShowLoading(true, LanguagePackage.FindKey("TemplatePrearing"));
                    var modelNumber = selectStructCtl.ProType.ModelNumber;
                    var modelName = selectStructCtl.ProType.Model;
                    ICollection<UIPageNodeEntity> nodes = new List<UIPageNodeEntity>();
                    // Rebuilds only when there is no template or the model number or permission
                    // differs; e.g. changing only the permission disposes the old template and
                    // builds a new one.
                    if (_template == null || _template.ModelNumber != modelNumber || _template.OperatePermission != permission)
                    {
                        if (null != _template)
                        {
                            _template.Dispose();
                            _template = null;
                        }
                        string errMsg = null;
                        taskIntialTemplate = () =>
                        {
                            //模型预制
                            try
                            {
                                // Created as Private, then given the requested permission.
                                _template = TemplateFactory.Instance.CreateDefaultTemplate(modelNumber, TemplateOperatePermission.Private);
                                _template.OperatePermission = permission;
                                _template.Name = templateName;
                                _template.Product = modelName;
                                nodes = UIPageNodeEntityFactory.CreateUIPageNodeEntities(_template);
                            }
                            catch (Exception ex)
                            {
                                // On failure the partly built template is released and false is
                                // returned, so the editor is not shown.
                                Logger.ErrorFormat("Intializing Template Eroor : {0}", ex);
                                if (_template != null)
                                {
                                    _template.Dispose();
                                    _template = null;
                                }
                                errMsg = ex.Message;
                                return false;
                            }
                            return true;
                        };
                        // The builder runs on a worker thread; errMsg is set by the closure and
                        // shown if it returns false.
                        bool initialResult = await Task.Factory.StartNew<bool>(taskIntialTemplate);
                        if (!initialResult)
                        {
                            CMessageBox.Show(errMsg, LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Warning);
                            ShowLoading(false);
                            return;
                        }
                    }

                    ShowLoading(false);

                    templateSelected.Visibility = Visibility.Hidden;
                    templateEditor.Visibility = Visibility.Visible;
                    // The editor is re-initialised only when it holds a different template than
                    // _template.
                    if (this.templateEditorCtl.CurrentTemplate == null || this.templateEditorCtl.CurrentTemplate != _template)
                        this.templateEditorCtl.InitTemplateEditor(nodes, _template, true);
                }
            }
            else
            {
                // Only swaps the panels back; _template is kept for reuse on the next show.
                templateSelected.Visibility = Visibility.Visible;
                templateEditor.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 显示加载
        /// </summary>
        /// <param name="isShowLoading"></param>
        /// <param name="loadTips"></param>
        private void ShowLoading(bool isShowLoading, string loadTips = "")
        {
            // Runs at once on the UI thread or queues to it otherwise, so it can be called from
            // worker code.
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

        #endregion

        #region Save Action

        /// <summary>
        /// 保存模板
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public bool SaveTemplate(TemplateBase template)
        {
            // Delegates the write to DataManager.TemplateFile; called from the worker thread in
            // SaveTemplateMessage.
            return DataManager.TemplateFile.Save(template);
        }

        /// <summary>
        /// 值验证
        /// </summary>
        /// <returns></returns>
        private bool ValueValidation()
        {
            // Whitespace-only names are treated as blank; the duplicate check then uses an exact,
            // case-sensitive comparison with existing header names.
            if (String.IsNullOrWhiteSpace(tbTemplateName.Text))
            {
                CMessageBox.Show(LanguagePackage.FindKey("TemplateNameNone"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Warning);
                return false;
            }
            else if (DataCenter.Instance.TemplateHeaderFiles.FirstOrDefault(e => e.Name == tbTemplateName.Text) != null)
            {
                CMessageBox.Show(LanguagePackage.FindKey("NameExisit"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        #endregion


        #region Close

        public void Close()
        {
            // The editor and view model are released first, then the popup closes.
            Dispose();
            _currentPopupWindow.Close();
        }

        public void Dispose()
        {
            this.templateEditorCtl.Dispose();
            // Clears the view model held by the locator, so a new view gets a fresh one.
            TemplateViewModelLocator.CleanupCreateTemplateViewModelNew();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// 更新权限列表数据源
        /// </summary>
        private void UpdatePermissionListSource()
        {
            // If the DataContext is not the expected view model, the refresh is skipped.
            var viewModel = this.ParentGrid.DataContext as CreateTemplateViewModelNew;
            if (viewModel != null)
                viewModel.UpdatePermissionListSource();
        }

        #endregion
    }
}
