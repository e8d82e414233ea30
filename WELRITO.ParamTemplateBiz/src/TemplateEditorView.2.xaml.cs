/*
 * Drives the template editor window through MVVM Light messages. LoadTemplateData shows a busy
 * indicator, converts the TemplateModel to a TemplateBase, builds its page nodes on a background
 * task, then hands both to templateEditor. TemplateSave validates the editor's current template
 * and writes it to file on a background task, and ClosedTemplateInfoWindow closes the view. Grid
 * and window sizes are scaled by the ratio between the primary screen and the size
 * ResolutionHelper reports. _isPreSaveComplete is the state shared between save requests, and
 * Dispose, run on Unloaded, removes all three registrations and the editor view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using WELRITO.Controls;
using WELRITO.CommonControls.BusyIndicatorCtrl;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using DotNet.Language;
using WELRITO.DataManager;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Model;
using WELRITO.ParamControls;
using WELRITO.Archives;
using CommonBase.BaseDefine;
using WELRITO.Archives.Translate;
using WELRITO.ComplexRule;
using WELRITO.PlugFrame.PluginFramework;
using WELRITO.Config;
using WELRITO.Framework.Helpers;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 模板编辑界面
    /// </summary>
    public partial class TemplateEditorView : BizControlBase
    {
        /// <summary>
        /// False while a save is running; SaveTemplateData ignores new requests until it is true
        /// again, and every return path in that method sets it back to true.
        /// </summary>
        private bool _isPreSaveComplete = true;
        public TemplateEditorView()
        {
            InitializeComponent();

            Loaded += TemplateEditorView_Loaded;
            // Disposing on Unloaded means the three handlers registered in MessageRegister stop
            // receiving once the view leaves the tree.
            Unloaded += (s, e) => this.Dispose();
            SizeChanged += TemplateEditorView_SizeChanged;
        }

        /// <summary>
        /// loading通知，显示等待
        /// </summary>
        private void TemplateEditorView_Loaded(object sender, RoutedEventArgs e)
        {
            ShowLoading(true, LanguagePackage.FindKey("TemplateLoading"));
        }

        /// <summary>
        /// 模板编辑器部分随窗口大小改变而改变，本身适配分辨率了
        /// </summary>
        private void TemplateEditorView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The grid shrinks or grows by the helper-to-screen ratio, e.g. a 630 high view, a
            // helper height of 1080 and a 1440 screen give 630 * 1080 / 1440 = 472.5.
            editorGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            editorGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        #region 重写基类方法
        /// <summary>
        /// 重置窗体屏幕位置大小
        /// </summary>
        protected override void ResetWindow()
        {
            Title = LanguagePackage.FindKey("TemplateEdit");
            //获取电脑的分辨率的大小
            CurrentWindowHeight = SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height * 630;
            CurrentWindowWidth = SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width * 1200;

            CurrentWindowResizeMode = ResizeMode.CanResizeWithGrip;
            CurrentWindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// 消息注册
        /// </summary>
        protected override void MessageRegister()
        {
            LogBuilder.Logger.Info("TemplateEditorView - MessageRegister");
            // Each registration has a matching Unregister in Dispose with the same payload type,
            // token and method.
            Messenger.Default.Register<bool>(this, TemplateMessageId.ClosedTemplateInfoWindow, Close);
            Messenger.Default.Register<TemplateModel>(this, TemplateMessageId.LoadTemplateData, MessengerLoadTemplateData);
            Messenger.Default.Register<TemplateModel>(this, TemplateMessageId.TemplateSave, MessengerSaveTemplate);
        }
        private void MessengerSaveTemplate(TemplateModel e)
        {
            
            // The link service sees the template with TemplateSaveArgs here, before any
            // validation, and again with TemplateSavedArgs after the file write; this first call
            // runs even when the save is later rejected or skipped.
            ComplexLinkService.Instance.TryAppliedLink(templateEditor.CurrentTemplate, new TemplateSaveArgs(templateEditor.CurrentTemplate));
            SaveTemplateData(e);
        }

        private void MessengerLoadTemplateData(TemplateModel e)
        {
            ShowLoading(true, LanguagePackage.FindKey("TemplateLoading"));
            LoadTemplateData(e);
        }
        /// <summary>
        /// 保存模板
        /// </summary>
        private async void SaveTemplateData(TemplateModel model)
        {
            
            LogBuilder.Logger.Info("TemplateEditorView - SaveTemplateData");

            // A request that arrives while another save is still running is dropped without any
            // message.
            if (_isPreSaveComplete)
            {
                _isPreSaveComplete = false;
                //保存前验证
                BlockData blockData = this.templateEditor.GetParentParamsDataContext();
                if (blockData != null)
                {
                    var paramBases = blockData.Params;
                    if (paramBases != null)
                    {
                        // The first parameter that fails validation stops the save and shows its
                        // error; the parameters after it are not checked.
                        foreach (ParamBase paramBase in paramBases)
                        {
                            if (!paramBase.ValidationResult.IsCorrect)
                            {
                                AutoCloseWindow.ShowDialog(paramBase.ValidationResult.ErrorTypeString);

                                _isPreSaveComplete = true;
                                return;
                            }
                        }
                    }
                }
               

                var template = this.templateEditor.CurrentTemplate;
                if (template == null)
                {
                    _isPreSaveComplete = true;
                    return;
                }
                // A template-wide check that follows the per-parameter one; its message is both
                // shown to the user and logged with the template name.
                var result = TempalateHelper.CheckParamBase(template);
                if (!result.IsSuccess)
                {
                    AutoCloseWindow.ShowDialog(result.Message);
                    LogBuilder.Logger.Info(string.Format("{0}:{1}", template.Name, result.Message));
                    _isPreSaveComplete = true;
                    return;
                }
                // 如果model不为null，说明是编辑info窗口点击保存按钮过来的
                if (model != null)
                {
                    // 验证名称是否为空
                    bool b = TemplateNameValidate(model.Name, template);
                    // TemplateNameValidate has already shown its own message box on failure. Name
                    // and Description are copied only after the name passes, so a rejected name
                    // leaves the template unchanged.
                    if (!b)
                    {
                        _isPreSaveComplete = true;
                        return;
                    }
                    // 模板info赋值
                    template.Name = model.Name;
                    template.Description = model.Description;
                }

                //保存的Loading
                ShowLoading(true, LanguagePackage.FindKey("TemplateSaving"));

                //保存,使用task类存储
                var task = Task.Factory.StartNew(new Func<bool>(() =>
                {
                    try
                    {
                        //模板存储为文件
                        bool r = TemplateFile.Save(template);
                        // The data center, the header file and the refresh message are updated
                        // only when the file write succeeded, in that order; RefreshTemplate is
                        // sent with a null TemplateBase payload.
                        if (r)
                        {
                            //更新模板头到数据中心
                            DataCenter.Instance.AddTemplateHeaderFile(template.SimpleClone());
                            //更新模板头信息文件
                            TemplateHeaderFile.IntialHeaderXML();
                            //刷新模板选择树
                            Messenger.Default.Send<TemplateBase>(null, TemplateMessageId.RefreshTemplate);
                        }
                        else
                        {
                            LogBuilder.Logger.Warn("Save Template Faile");
                        }
                        return r;
                    }
                    catch (Exception ex)//捕获保存模板的错误
                    {
                        // Exceptions are caught inside the task, so awaiting it yields false
                        // instead of rethrowing.
                        LogBuilder.Logger.ErrorFormat("Save Template exception", ex);
                        return false;
                    }
                }));

                // The busy indicator stays up while the file write runs on the task; the
                // saved-link call, indicator shutdown and result dialog follow the await.
                var success = await task;
                // 应用复合规则
                ComplexLinkService.Instance.TryAppliedLink(this.templateEditor.CurrentTemplate, new TemplateSavedArgs(this.templateEditor.CurrentTemplate));

                // 保存完成关于"保存中"的loading
                ShowLoading(false);
                // 保存成功、失败提示
                if (!success)
                {
                    //失败弹窗显示
                    CMessageBox.Show(LanguagePackage.FindKey("TemplateSaveFailed"), LanguagePackage.FindKey("ErrorMessage"), CMessageBoxButton.OK);
                }
                else
                {
                    //成功弹窗显示
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("TemplateSaveSucc"));
                }
                // Reached after either outcome, so the next save request is accepted.
                _isPreSaveComplete = true;
            }
        }
        /// <summary>
        /// 名字校验，去掉自己，看名字重名没有
        /// </summary>
        private bool TemplateNameValidate(string name,TemplateBase template)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                CMessageBox.Show(LanguagePackage.FindKey("TemplateNameNone"), LanguagePackage.FindKey("PromptMessage"),
                   CMessageBoxButton.OK, CMessageBoxImage.Warning);
                return false;
            }
            // A null template is rejected silently, unlike an empty or whitespace name, which
            // shows a message box.
            if (template == null)
            {
                return false;
            }

            // The template's own header is excluded by Guid: if a header named A has Guid g1,
            // saving template g1 as A passes, while saving template g2 as A is rejected.
            bool isCanCreate = !DataCenter.Instance.TemplateHeaderFiles.Any(e => e.Name == name && e.Guid != template.Guid);

            if (!isCanCreate)
            {
                CMessageBox.Show(LanguagePackage.FindKey("NameExisit"), LanguagePackage.FindKey("PromptMessage"), 
                    CMessageBoxButton.OK, CMessageBoxImage.Warning);
            }

            return isCanCreate;
        }
        /// <summary>
        /// 加载模板数据
        /// </summary>
        private async void LoadTemplateData(TemplateModel model)
        {
            LogBuilder.Logger.Info("LoadTemplateData");

            TemplateBase template = null;
            // Starts as an empty list, so if the background work throws before the factory assigns
            // it, InitTemplateEditor receives an empty collection.
            ICollection<UIPageNodeEntity> nodes = new List<UIPageNodeEntity>();
            //加载loading
            ShowLoading(true, LanguagePackage.FindKey("TemplateLoading"));            

            //加载模板数据
            var task = Task.Factory.StartNew(new Func<bool>(() =>
            {
                try
                {
                    // Times only the ToTemplateBase conversion and writes the elapsed time to the
                    // console.
                    var stopWatch1 = new System.Diagnostics.Stopwatch();
                    stopWatch1.Start();

                    //将TemplateModel 转Template类型
                    template = model.ToTemplateBase();

                    stopWatch1.Stop();
                    Console.WriteLine( stopWatch1.Elapsed.ToString());

                    //创建UIPageNodeEntity类型(用于左侧树形结构，界面布局、内容的管理)，赋值
                    nodes = UIPageNodeEntityFactory.CreateUIPageNodeEntities(template);

                    //template, nodes赋值给具体模板管理UI显示
                    this.templateEditor.LoadingData(template, false);

                    // True only when the conversion, node creation and LoadingData all complete
                    // without throwing.
                    return true;
                }
                catch (Exception e)
                {
                    LogBuilder.Logger.ErrorFormat("TemplateLoading Error", e);
                    return false;
                }
            }));
            // InitTemplateEditor and hiding the indicator run after either outcome; if
            // ToTemplateBase threw, template is still null and nodes is the empty list.
            var isLoaded = await task;

            //初始化模板编辑器UI，显示，传UIPageNodeEntities给树结构
            this.templateEditor.InitTemplateEditor(nodes, template, false);
            //加载完毕，关闭loading
            ShowLoading(false);
        }
        /// <summary>
        /// 显示loading
        /// </summary>
        private void ShowLoading(bool isShowLoading, string loadTips = "")
        {
            // CheckBeginInvokeOnUI runs the change at once on the UI thread and queues it there
            // from any other thread, which lets the background load and save paths call this
            // method.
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
        /// <summary>
        /// 释放资源
        /// </summary>
        public override void Dispose()
        {
            // Runs on Unloaded and removes exactly the three registrations made in
            // MessageRegister.
            LogBuilder.Logger.Info("TemplateEditorView - Dispose");

            //取消注册
            Messenger.Default.Unregister<bool>(this, TemplateMessageId.ClosedTemplateInfoWindow, Close);
            Messenger.Default.Unregister<TemplateModel>(this, TemplateMessageId.LoadTemplateData, MessengerLoadTemplateData);
            Messenger.Default.Unregister<TemplateModel>(this, TemplateMessageId.TemplateSave, MessengerSaveTemplate);
            //释放模板编辑器VM
            TemplateViewModelLocator.CleanupTemplateEditorViewModel();
        }
        #endregion
    }

}
