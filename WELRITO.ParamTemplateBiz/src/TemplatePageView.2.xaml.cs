/*
 * Page view that, once loaded, refreshes its view model's language data and subscribes to
 * messenger requests that open the template editor, task info and create-template windows or
 * toggle a loading indicator. A window request creates the window, forwards the TemplateModel on a
 * second token where there is one, then shows it. The editor and task info views are disposed as
 * soon as their Show returns. Unloaded calls Dispose, which undoes the four registrations, and
 * Ctrl key shortcuts run the commands of the page's buttons.
 */
using DotNet.Utility;
using WELRITO.ParamControls.Helpers;
using WELRITO.Model;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WELRITO.Special;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// TemplatePageView.xaml 的交互逻辑
    /// </summary>
    public partial class TemplatePageView : UserControl, IDisposable
    {
        public TemplatePageView()
        {
            InitializeComponent();
            this.Loaded += TemplatePageView_Loaded;
            this.Unloaded += TemplatePageView_Unloaded;
        }

        /// <summary>
        /// Loaded can fire again after the control is unloaded and re-added, so registering here
        /// pairs each load with the Dispose done on Unloaded.
        /// </summary>
        void TemplatePageView_Loaded(object sender, RoutedEventArgs ex)
        {
            // The control needs focus for PreviewKeyDown shortcuts to reach it.
            Focusable = true;
            Focus();

            InitialDatas();
            MessageRegister();
        }

        void InitialDatas()
        {
            // The view model comes from ParentGrid's DataContext; if it is missing or of another
            // type, the language refresh is skipped.
            var viewModel = this.ParentGrid.DataContext as TemplateViewModel;
            if (viewModel != null)
                viewModel.SwitchLanguageDatas();
        }

        void TemplatePageView_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Dispose();
        }
        /// <summary>
        /// Messenger显示对新建模板进行设置弹出框
        /// </summary>
        /// <param name="e"></param>
        private void MessengerShowTemplateInfoWindow(TemplateModel e)
        {
            // The editor is created before the model is sent on ShowTemplateInfoView, so whatever
            // it sets up at construction exists when the message goes out.
            using (var templateEditor = new TemplateEditorView())
            {
                Messenger.Default.Send(e, (int)TemplatePageViewMessage.ShowTemplateInfoView);
                templateEditor.Show();
                // Runs after Show returns and before the editor is disposed.
                DisplayServer.Instance.ClearCache();
            }
        }
        /// <summary>
        /// Messenger显示编辑模板界面
        /// </summary>
        /// <param name="e"></param>
        private void MessengerShowTaskInfoWindow(TemplateModel e)
        {
            // Constructing TaskInfoView registers its close message and builds its popup. Show
            // then blocks in ShowDialog until the popup closes, and leaving the using block
            // unregisters that message and cleans up the task info view model.
            using (var taskInfo = new TaskInfoView())
            {
                Messenger.Default.Send(e, (int)TemplatePageViewMessage.ShowTaskInfoView);
                taskInfo.Show();
            }
        }
        /// <summary>
        /// Messenger显示新建模板界面
        /// </summary>
        /// <param name="e"></param>
        private void MessengerShowCreateTemplateWindow(TemplateViewModel e)
        {
            // The view and view model pair is registered before LoadView asks for the view; if
            // LoadView returns null, nothing is shown.
            MvvmManager.Instance.AddViewMap(typeof(CreateTemplateViewNew), typeof(CreateTemplateViewModelNew));
            var createView = MvvmManager.Instance.LoadView<CreateTemplateViewNew>();
            createView?.Show();
            DisplayServer.Instance.ClearCache();
        }
        /// <summary>
        /// 注册消息
        /// </summary>
        private void MessageRegister()
        {
            // Each token here pairs with the matching Unregister in Dispose, so a new registration
            // needs its own Unregister there.
            Messenger.Default.Register<TemplateModel>(this, (int)TemplatePageViewMessage.ShowTemplateInfoWindow, MessengerShowTemplateInfoWindow);
            Messenger.Default.Register<TemplateModel>(this, (int)TemplatePageViewMessage.ShowTaskInfoWindow, MessengerShowTaskInfoWindow);
            Messenger.Default.Register<TemplateViewModel>(this, (int)TemplatePageViewMessage.ShowCreateTemplateWindow, MessengerShowCreateTemplateWindow);
            Messenger.Default.Register<Tuple<bool, string>>(this, (int)TemplatePageViewMessage.ShowLoading, ShowLoading);

        }
        /// <summary>
        /// 当viewmodel被一直拿短时概率扑抓不到消息，所以message在view中销毁后，重新申请。
        /// </summary>
        public void Dispose()
        {
            Messenger.Default.Unregister<TemplateModel>(this, (int)TemplatePageViewMessage.ShowTemplateInfoWindow, MessengerShowTemplateInfoWindow);
            Messenger.Default.Unregister<TemplateModel>(this, (int)TemplatePageViewMessage.ShowTaskInfoWindow, MessengerShowTaskInfoWindow);
            Messenger.Default.Unregister<TemplateViewModel>(this, (int)TemplatePageViewMessage.ShowCreateTemplateWindow, MessengerShowCreateTemplateWindow);
            Messenger.Default.Unregister<Tuple<bool, string>>(this, (int)TemplatePageViewMessage.ShowLoading, ShowLoading);
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var modifiers = Keyboard.Modifiers;
            // Only Ctrl combinations are handled. Modifiers is a flag set, so Ctrl+Shift+N also
            // matches.
            if ((modifiers & ModifierKeys.Control) != ModifierKeys.Control)
                return;

            // Focusable is turned off while the command runs and turned back on with Focus
            // afterwards, so keyboard focus returns to the page once the command returns.
            Focusable = false;

            // Other Ctrl keys match no case but still pass through the focus reset below.
            switch (e.Key)
            {
                //Ctrl+N:新建
                case Key.N:
                    this.CreateTemplate.Command.Execute(null);
                    break;
                //Ctrl+I:导入
                case Key.I:
                    this.ImportTemplate.Command.Execute(null);
                    break;
                //Ctrl+R:读频率
                case Key.R:
                    this.ReadFrequency.Command.Execute(null);
                    break;
                //Ctrl+Delete:删除
                case Key.Delete:
                    this.MultiDeleteTemplate.Command.Execute(null);
                    break;

            }

            Focusable = true;
            Focus();
        }


        /// <summary>
        /// Item1 true shows the busy indicator with Item2 as its text; false hides it and leaves
        /// the old text in place.
        /// </summary>
        private void ShowLoading(Tuple<bool, string> message) {
            var isShowLoading = message.Item1;
            var loadTips = message.Item2;
            // Messages may arrive off the UI thread, so the update goes to the UI dispatcher, and
            // it runs inline when already on that thread.
            DispatcherHelper.CheckBeginInvokeOnUI(delegate ()
            {
                if (isShowLoading)
                {
                    loading.IsBusy = true;
                    loading.Text = loadTips;
                }
                else {
                    loading.IsBusy = false;
                }
            });
        }
    }
}
