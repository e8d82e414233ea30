/*
 * Hosts the parameter-template editor in a maximized popup and drives loading, validating and
 * saving a template through messenger messages registered in Init and removed in Dispose. A load
 * message builds the template and its page nodes on a worker thread and then hands both to the
 * editor control. A save message checks the name, the parameters and the whole template, writes
 * the file on a worker thread, refreshes the shared header list and closes the window on success.
 * The isClickClose flag lets the Closing handler tell a user close, which may prompt to save, from
 * a close started by code, which never prompts.
 */
using WELRITO.Archives;
using WELRITO.ComplexRule;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Framework;
using WELRITO.Framework.Helpers;
using WELRITO.Model;
using WELRITO.ParamControls;
using CommonBase.BaseDefine;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Config;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// TemplateEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class TemplateEditorView : BizControlBase
    {
        /// 记录是否点击右上角关闭
        private bool isClickClose = true;

        public TemplateEditorView()
        {
            InitializeComponent();
            // Init must run after InitializeComponent because it wires handlers on tempName,
            // tempDesc and the window, and the size handler later uses editorGrid.
            Init();
        }

        /// <summary>
        /// 初始化窗口控件及消息
        /// </summary>
        private void Init()
        {
            CurrentPopupWindow.WindowState = WindowState.Maximized;
            this.SizeChanged += TemplateEditorView_SizeChanged;

            tempName.PreviewMouseLeftButtonDown += TempName_PreviewMouseLeftButtonDown;
            tempDesc.PreviewMouseLeftButtonDown += TempDesc_PreviewMouseLeftButtonDown;

            tempName.GotFocus += TempName_GotFocus;
            tempDesc.GotFocus += TempDesc_GotFocus;

            // Each Register here is matched by an Unregister in Dispose with the same message
            // type, token and handler, so a new handler added here needs its counterpart there.
            Messenger.Default.Register<TemplateCloseState>(this, MessageTokens.CloseNodelTemplate, Close);
            Messenger.Default.Register<TemplateModel>(this, MessageTokens.LoadTemplateData, MessengerLoadTemplateData);
            //编辑参数模板后，保存文件
            Messenger.Default.Register<Tuple<TemplateModel,string>>(this, MessageTokens.SaveTemplateData, MessengerSaveTemplate);
            // A program request opens the task info popup and passes it the same template and port
            // tuple.
            Messenger.Default.Register<Tuple<TemplateModel,string>>(this, MessageTokens.ProgramTemplate, MessengerProgram);

            "TemplateEditorView - Init...".Info();
        }

        public override void Dispose()
        {
            this.SizeChanged -= TemplateEditorView_SizeChanged;
            tempName.PreviewMouseLeftButtonDown -= TempName_PreviewMouseLeftButtonDown;
            tempDesc.PreviewMouseLeftButtonDown -= TempDesc_PreviewMouseLeftButtonDown;

            tempName.GotFocus -= TempName_GotFocus;
            tempDesc.GotFocus -= TempDesc_GotFocus;

            Messenger.Default.Unregister<TemplateCloseState>(this, MessageTokens.CloseNodelTemplate, Close);
            Messenger.Default.Unregister<TemplateModel>(this, MessageTokens.LoadTemplateData, MessengerLoadTemplateData);
            //编辑参数模板后，保存文件
            Messenger.Default.Unregister<Tuple<TemplateModel, string>>(this, MessageTokens.SaveTemplateData, MessengerSaveTemplate);
            Messenger.Default.Unregister<Tuple<TemplateModel, string>>(this, MessageTokens.ProgramTemplate, MessengerProgram);
            // The view model is cleaned up only after every message handler is unregistered, so no
            // late message reaches it.
            TemplateViewModelLocator.CleanupTemplateEditorViewModel();

            "TemplateEditorView - Disposed...".Info();
        }

        /// <summary>
        /// 缩放窗口同时缩放界面
        /// </summary>
        private void TemplateEditorView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This scales the grid by the ratio of the reference resolution to the real screen.
            // For example, with a reference height of 1080, a 720 screen and a 433 high window,
            // the grid becomes about 650 high, so the layout keeps its reference size inside a
            // smaller window.
            editorGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            editorGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        /// <summary>
        /// 重置ToolPane中的部分属性
        /// </summary>
        protected override void ResetWindow()
        {
            this.Title = LanguagePackage.FindKey("TemplateEdit");
            // This is the inverse of the size-change ratio: with a reference height of 1080 on a
            // 720 screen, the window starts at about 433 high, which the size handler maps back to
            // a 650 high grid; the width works the same way from 1200.
            CurrentWindowHeight = (SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height) * 650;
            CurrentWindowWidth = (SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width) * 1200;
            CurrentWindowResizeMode = ResizeMode.CanResizeWithGrip;
            CurrentWindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.CurrentPopupWindow.Closing += CurrentPopupWindow_Closing;
        }

        /// <summary>
        /// With port "edit", the prompt appears only when ParamBase.IsParamModified is set, while
        /// any other port always asks whether to save the new template. Yes cancels the close and
        /// starts a save. No lets the window close unsaved. Cancel or a dismissed box keeps it
        /// open. When isClickClose is false, the close was started by code and passes with no
        /// prompt.
        /// </summary>
        void CurrentPopupWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            TemplateEditorViewModel datacontext = (editorGrid.DataContext) as TemplateEditorViewModel;
            if (datacontext != null)
            {
                if (datacontext.CurrentPort == "edit")
                {
                    if (isClickClose)
                    {
                        if (Data.BusinessData.ParamBase.IsParamModified)
                        {
                            var result = CMessageBox.Show(LanguagePackage.FindKey("IsSaveChanged"), LanguagePackage.FindKey("Warning"), CMessageBoxButton.YesNoCancel, CMessageBoxImage.Hand);
                            if (result == CMessageBoxResult.Yes)
                            {
                                // The close is cancelled because the save runs asynchronously and
                                // may fail validation. A successful save closes the window itself
                                // through Close(true) after clearing isClickClose.
                                e.Cancel = true;
                                MessengerSaveTemplate(Tuple.Create(datacontext.CurrentTemplateModel, datacontext.CurrentPort));
                            }
                            else if (result == CMessageBoxResult.Cancel || result == CMessageBoxResult.None)
                            {
                                e.Cancel = true;
                            }
                        }
                    }
                }
                else
                {
                    if (isClickClose)
                    {
                        var result = CMessageBox.Show(LanguagePackage.FindKey("IsSaveTemplate"), LanguagePackage.FindKey("Warning"), CMessageBoxButton.YesNoCancel, CMessageBoxImage.Hand);
                        if (result == CMessageBoxResult.Yes)
                        {
                            e.Cancel = true;
                            MessengerSaveTemplate(Tuple.Create(datacontext.CurrentTemplateModel, datacontext.CurrentPort));
                        }
                        else if (result == CMessageBoxResult.Cancel || result == CMessageBoxResult.None)
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
        }

        #region Event

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="state">TemplateCloseState</param>
        private void Close(TemplateCloseState state)
        {
            // Clearing the flag before closing makes the Closing handler skip its save prompt.
            isClickClose = false; //如果代码中静止右上角关闭
            Close(true);
        }

        /// <summary>
        /// Together with the preview handler below, the first click into the box selects its whole
        /// text.
        /// </summary>
        private void TempDesc_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        /// <summary>
        /// The first click only focuses the box and is marked handled, so the mouse-down can't move
        /// the caret and undo the selection made in GotFocus. Later clicks on the focused box pass
        /// through normally.
        /// </summary>
        private void TempDesc_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!tempDesc.IsFocused)
            {
                tempDesc.Focus();
                e.Handled = true;
            }
        }

        private void TempName_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void TempName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!tempName.IsFocused)
            {
                tempName.Focus();
                e.Handled = true;
            }
        }


        private void MessengerLoadTemplateData(TemplateModel e)
        {
            LoadTemplateData(e);
        }

        /// <summary>
        /// 异步操作
        /// </summary>
        /// <param name="model">Template模型</param>
        private async void LoadTemplateData(TemplateModel model)
        {
            "LoadTemplateData".Info();
            // Both locals are assigned inside the worker lambda and read after the await. If
            // conversion throws, template keeps whatever was assigned before the failure and nodes
            // may still be the empty list, and InitTemplateEditor is called with them in either
            // case.
            TemplateBase template = null;
            ICollection<UIPageNodeEntity> nodes = new List<UIPageNodeEntity>();
            ShowLoading(true, LanguagePackage.FindKey("TemplateLoading"));
            var result = await Task.Factory.StartNew(() =>
            {
                try
                {
                    // Times only the model-to-template conversion and writes the elapsed time to
                    // the console.
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    template = model.ToTemplateBase();
                    sw.Stop();
                    Console.WriteLine(sw.Elapsed.ToString());
                    nodes = UIPageNodeEntityFactory.CreateUIPageNodeEntities(template);
                    this.templateEditorCtl.LoadingData(template, false); //解析树
                    return true;
                }
                catch (Exception ex)
                {
                    "TemplateLoading Error"
                        .ErrorFormat(ex);
                    return false;
                }
            });
            "TemplateEditorView：templateEditorCtl.InitTemplateEditor...".Debug();
            // Runs after the await, once the conversion and node creation are done.
            this.templateEditorCtl.InitTemplateEditor(nodes, template);
            ShowLoading(false);
        }

        private void MessengerProgram(Tuple<TemplateModel, string> tuple)
        {
            // The init message is sent after the popup is constructed and before it is shown, and
            // the popup is disposed when Show returns.
            using (var popup = new TaskInfoView())
            {
                Messenger.Default.Send<Tuple<TemplateModel, string>>(tuple, MessageTokens.InitIAPTaskInfoView);
                popup.Show();
            }
        }

        private void MessengerSaveTemplate(Tuple<TemplateModel,string> tuple)
        {
            SaveTemplateData(tuple);
        }

        /// <summary>
        /// 异步操作
        /// </summary>
        /// <param name="tuple">Template模型</param>
        private async void SaveTemplateData(Tuple<TemplateModel,string> tuple)
        {
            "TemplateEditorView - SaveTemplateData".Info();
            //先验证参数值设置是否正确
            var template = this.templateEditorCtl.CurrentTemplate; //新模板

            // When the editor has no current template, the save does nothing and shows nothing.
            if (template != null)
            {
                #region set name && Desc for template

                // The name and description come from the message's model and are copied onto the
                // editor's template only after the name passes validation.
                var current = tuple.Item1;

                if (TemplateNameValidate(current.Name, template))
                {
                    template.Name = current.Name;
                    template.Description = current.Description;
                }
                else
                {
                    return;
                }

                #endregion

                //验证设置参数内容是否正确
                BlockData bd = templateEditorCtl.GetParentParamsDataContext(); //块包含参数
                if (bd != null)
                {
                    var Params = bd.Params;
                    if (Params != null)
                    {
                        // Stops at the first parameter whose validation failed, showing only that
                        // error, and the template is not saved.
                        foreach (var p in Params)
                        {
                            if (p.ValidationResult.IsCorrect == false)
                            {
                                AutoCloseWindow.ShowDialog(p.ValidationResult.ErrorTypeString);
                                return;
                            }
                        }
                    }
                }

                //验证是否可以保存模板
                var saveresult = TempalateHelper.CheckParamBase(template);     
                // A template-level check failure is shown and logged with the template name, and
                // saving stops.
                if (!saveresult.IsSuccess)
                {
                    AutoCloseWindow.ShowDialog(saveresult.Message);
                    string.Format("{0}:{1}", template.Name, saveresult.Message).Info();
                    return;
                }

                //保存模板
                ShowLoading(true, LanguagePackage.FindKey("TemplateSaving"));
                var result = await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The link service is applied with save arguments before the file is
                        // written, and with saved arguments after the worker ends.
                        ComplexLinkService.Instance.TryAppliedLink(template, new TemplateSaveArgs(template));
                        // A template opened for editing keeps its original creation time; any
                        // other port stamps it with the current time.
                        if (tuple.Item2 != "edit") //编辑除外
                            template.CreatedTime = DateTime.Now;
                        var saveResult = TemplateFile.Save(template);
                        if (saveResult)
                        {
                            // On success a simple clone is added to the shared header list, the
                            // header XML is rebuilt and a reload message with a null payload is
                            // broadcast.
                            DataCenter.Instance.AddTemplateHeaderFile(template.SimpleClone());
                            TemplateHeaderFile.IntialHeaderXML();
                            Messenger.Default.Send<TemplateBase>(null, MessageTokens.ReloadTemplateHeaderFile);
                        }
                        else
                            "Save Template Faile".Warn();
                        return saveResult;
                    }
                    catch (Exception ex)
                    {
                        "Save Template exception"
                            .ErrorFormat(ex);
                    }
                    // Reached only when an exception was logged, so a throwing save counts as a
                    // failed save.
                    return false;
                });
                // This runs whether the save succeeded or failed.
                ComplexLinkService.Instance.TryAppliedLink(template, new TemplateSavedArgs(template));
                ShowLoading(false);
                if (result)
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("TemplateSaveSucc"));
                    "TemplateEditorView - Save Succeed...".Info();
                    // The flag is cleared before closing so the Closing handler does not ask to
                    // save again.
                    isClickClose = false; //代码控制来关闭
                    this.Close(true);
                }
                else
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("TemplateSaveFailed"));
                    "TemplateEditorView - Save failed...".Info();
                }
            }
        }

        #endregion

        /// <summary>
        /// The check rejects a blank or whitespace name and a null template. It also rejects a name
        /// already used by a header with a different Guid. Saving template A under its own name
        /// again passes, because the only match carries A's Guid.
        /// </summary>
        private bool TemplateNameValidate(string name, TemplateBase template)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                CMessageBox.Show(LanguagePackage.FindKey("TemplateNameNone"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Hand);
                return false;
            }
            if (template == null) return false;
            if (DataCenter.Instance.TemplateHeaderFiles.Any(e => e.Name == name && e.Guid != template.Guid))
            {
                CMessageBox.Show(LanguagePackage.FindKey("NameExisit"), LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 启用或关闭忙碌动画
        /// </summary>
        private void ShowLoading(bool isShowLoading, string loadTips = "")
        {
            // CheckBeginInvokeOnUI runs the update at once on the UI thread and queues it
            // otherwise, so this can be called before or after an await. The tip text is set only
            // when showing, and hiding leaves it unchanged.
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
}
