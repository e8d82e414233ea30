/*
 * A template page whose constructor registers three Messenger handlers and then sets up
 * language-dependent layout. Each handler opens a window when its token arrives: template info,
 * task info or create template. For the first two, the handler forwards the received tuple on a
 * second token after building the window and before showing it. DoUnloaded removes the three
 * registrations, and Dispose calls it before asking the locator to clean up the template view
 * model. Alt shortcuts run button commands, and ShowLoading toggles a busy indicator on the UI
 * thread.
 */
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using WELRITO.Data.Language;
using WELRITO.ParamTemplateBiz.Models;
using WELRITO.Special;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WELRITO.Model;
using WELRITO.CommonControls;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// TemplatePageView.xaml 的交互逻辑
    /// </summary>
    public partial class TemplatePageView : System.Windows.Controls.UserControl, IDisposable
    {
        public TemplatePageView()
        {
            // Must run before Init, which reads OperateCol and ParentGrid, elements created by the
            // XAML.
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Init
        /// </summary>
        private void Init()
        {
            //显示模板信息
            Messenger.Default.Register<Tuple<TemplateModel, string>>(this, MessengerToken.ShowTemplateInfoWindow, MessengerShowTemplateInfoWindow);
            //显示task model
            Messenger.Default.Register<Tuple<TemplateModel, string>>(this, MessengerToken.ShowTaskInfoWindow, MessengerShowTaskInfoWindow);
            //新建模板
            Messenger.Default.Register<TemplateViewModel>(this, MessengerToken.ShowCreateTemplateWindow, MessengerShowCreateTemplateWindow);


            // The English version gets a 500-wide operation column; every other version gets 400.
            OperateCol.Width = LanguageSetting.CurrentCpsVersion == (int)WELRITO.Config.CPS_VERTION.EN ? 500 : 400;

            // If the DataContext is null or not a TemplateViewModel, the language switch is
            // skipped.
            var viewModel = ParentGrid.DataContext as TemplateViewModel;
            if (viewModel != null)
                viewModel.SwitchLanguageDatas();

            DotNet.Log4Net.LogBuilder.Logger.Info("TemplatePageView Loaded...");
        }

        public void DoUnloaded()
        {

            // Each call uses the same token and handler as its registration in Init, so only that
            // registration is removed.
            Messenger.Default.Unregister(this, MessengerToken.ShowTemplateInfoWindow, new Action<Tuple<TemplateModel, string>>(MessengerShowTemplateInfoWindow));
            Messenger.Default.Unregister(this, MessengerToken.ShowTaskInfoWindow, new Action<Tuple<TemplateModel, string>>(MessengerShowTaskInfoWindow));
            Messenger.Default.Unregister(this, MessengerToken.ShowCreateTemplateWindow, new Action<TemplateViewModel>(MessengerShowCreateTemplateWindow));
            DotNet.Log4Net.LogBuilder.Logger.Info("TemplatePageView DoUnloaded...");
        }

        public void Dispose()
        {
            DoUnloaded();
            // Handlers are unregistered first, then the locator cleans up the template view model.
            TemplateViewModelLocator.CleanupTemplateViewModel();
            DotNet.Log4Net.LogBuilder.Logger.Info("TemplatePageView Disposed...");
        }

        /// <summary>
        /// 显示模板详情
        /// </summary>
        /// <param name="tuple"></param>
        private void MessengerShowTemplateInfoWindow(Tuple<TemplateModel, string> tuple)
        {
            // The window is constructed before the tuple is sent, so anything it registers during
            // construction can receive the tuple. Dispose runs once Show returns and the block
            // exits.
            using (var tfWindow = new TemplateEditorView())
            {
                Messenger.Default.Send(tuple, MessengerToken.SendTemplateInfo);
                tfWindow.Show();

                // The display cache is cleared after the editor is shown.
                DisplayServer.Instance.ClearCache();
            }

        }

        /// <summary>
        /// 显示任务详情
        /// </summary>
        /// <param name="tuple"></param>
        private void MessengerShowTaskInfoWindow(Tuple<TemplateModel, string> tuple)
        {
            using (var tfWindow = new TaskInfoView())
            {
                Messenger.Default.Send(tuple, MessengerToken.SendTaskInfo);
                tfWindow.Show();
            }
        }

        /// <summary>
        /// 创建模板
        /// </summary>
        /// <param name="e"></param>
        private void MessengerShowCreateTemplateWindow(TemplateViewModel e)
        {
            using (var createTFWindow = new CreateTemplateView())
            {
                createTFWindow.Show();

                DisplayServer.Instance.ClearCache();
            }
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The mask keeps only the Alt bit, so Alt+Ctrl+9 still passes, while Ctrl+9 alone
            // gives None and returns.
            var modifiers = Keyboard.Modifiers & ModifierKeys.Alt;
            if (ModifierKeys.Alt != modifiers) return;

            // The control is non-focusable while a command runs; focus is restored and reclaimed
            // afterwards.
            Focusable = false;

            switch (e.Key)
            {
                // Alt+9 creates, Alt+4 imports and Alt+Space deletes several templates; other Alt
                // keys only cycle focus.
                case Key.D9:
                    CreateTemplate.Command.Execute(null);
                    break;
                case Key.D4:
                    ImportTemplate.Command.Execute(null);
                    break;
                case Key.Space:
                    MultiDeleteTemplate.Command.Execute(null);
                    break;
            }

            Focusable = true;
            Focus();
        }

        private void ShowLoading(Tuple<bool, string> message)
        {
            // Item1 true shows the busy indicator with Item2 as its text; false hides it and
            // ignores Item2.
            bool isShowLoading = message.Item1;
            string loadTips = message.Item2;
            // Runs the update at once on the UI thread, otherwise queues it to the dispatcher.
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
                    // When hiding after the control has unloaded, the handler removes its own
                    // LoadCurrentTicketStatus registration.
                    if (!this.IsLoaded)
                        Messenger.Default.Unregister(this, MessengerToken.LoadCurrentTicketStatus, new Action<Tuple<bool, string>>(ShowLoading));
                }
            });
        }
    }
}
