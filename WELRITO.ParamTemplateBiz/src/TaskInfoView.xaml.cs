/*
 * Shows this control inside a modal popup window and refuses to close that popup while the view
 * model does not allow cancel. Init runs from the constructor: it creates the popup, sizes it from
 * a 1000x620 layout and registers for the task-info loading token. Show puts this control in the
 * popup and opens it modally. The popup's Closing either cancels the close with a short notice or
 * unregisters the loading subscription. Dispose detaches the size handler, closes the popup and
 * cleans up the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;
using DotNet.Language;
using WELRITO.Data.BusinessData;
using WELRITO.Controls;
using WELRITO.CommonControls.BusyIndicatorCtrl;
using WELRITO.Framework.Helpers;
using GalaSoft.MvvmLight.Messaging;

namespace WELRITO.ParamTemplateBiz
{
    public partial class TaskInfoView : UserControl,IDisposable
    {
        //自定义弹出框窗口实例
        PopupWindow _currentPopupWindow = null;

        public TaskInfoView()
        {
            InitializeComponent();
            this.SizeChanged += TaskInfoView_SizeChanged;

            Init();
        }

        private void TaskInfoView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Converts the actual size into ResolutionHelper units, in the same way the popup size
            // below is converted into screen units.
            this.taskInfoGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            this.taskInfoGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        private void Init()
        {
            _currentPopupWindow = new PopupWindow();
            // Maps the 620x1000 size to the screen; e.g. a 1920-wide screen with a helper width of
            // 1920 keeps the width at 1000.
            _currentPopupWindow.Height = SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height * 620;
            _currentPopupWindow.Width = SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width * 1000;
            _currentPopupWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _currentPopupWindow.Closing += Closing;

            Messenger.Default.Register<Tuple<bool, string>>(this, ParamMessengerToken.MessengerTip.TaskInfoLoadingTip, ShowSaveLoading);
        }

        /// <summary>
        /// 显示PopupWindow自定义窗口
        /// </summary>
        public void Show()
        {
            _currentPopupWindow.SetCommonContent(this);
            _currentPopupWindow.TitleName = LanguagePackage.FindKey("WriteFrequencyTemplate");  //可选择参数，用于设置自定义窗口标题
            // ShowDialog blocks until the popup closes, so the caller resumes only after Closing
            // has allowed the close.
            _currentPopupWindow.ShowDialog();
        }

        /// <summary>
        /// 自定义的PopupWindow关闭事件
        /// </summary>
        public void Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The view model is read from the inner grid's DataContext; if it is missing or of
            // another type, the close is allowed.
            TaskInfoViewModel vm = this.taskInfoGrid.DataContext as TaskInfoViewModel;
            if (vm != null)
            {
                // While IsShowCancel is false, a notice is shown through AutoCloseWindow and the
                // close is cancelled.
                if (!vm.IsShowCancel)
                {
                    AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("CloseForbidden"), 100, 300);
                    e.Cancel = true;
                    return;
                }
            }

            // Reached only when the close goes ahead, so a refused close keeps the overlay
            // subscription.
            Messenger.Default.Unregister<Tuple<bool, string>>(this, ParamMessengerToken.MessengerTip.TaskInfoLoadingTip, ShowSaveLoading);
        }

        private void ShowSaveLoading(Tuple<bool, string> loadTips)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (loadTips.Item1)
                {
                    this.loading.IsBusy = true;
                    this.loading.Visibility = Visibility.Visible;
                    this.loading.Text = loadTips.Item2;
                }
                else
                {
                    this.loading.IsBusy = false;
                    this.loading.Visibility = Visibility.Collapsed;

                    // After the control has been unloaded, a hide message also removes the loading
                    // subscription.
                    if (!this.IsLoaded)
                        Messenger.Default.Unregister<Tuple<bool, string>>(this, ParamMessengerToken.MessengerTip.TaskInfoLoadingTip, ShowSaveLoading);
                }
            });
        }

        /// <summary>
        /// UserControl释放内存
        /// </summary>
        public void Dispose()
        {
            this.SizeChanged -= TaskInfoView_SizeChanged;
            // Close raises the popup's Closing handler, which cancels the close if the view model
            // still forbids it.
            _currentPopupWindow.Close();
            TemplateViewModelLocator.CleanupTaskInfoViewModel();
        }
    }
}
