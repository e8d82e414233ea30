/*
 * Hosts the view inside a modal popup window whose size comes from the primary screen and a
 * reference resolution. The constructor builds the popup and subscribes to the CloseTaskInfoView
 * message before Show is called. Show places the view in the popup and blocks in ShowDialog until
 * the popup closes, either by that message or by the window itself. Dispose removes the
 * subscription and has the locator clean up the task info view model, so callers dispose after
 * Show returns.
 */
using DotNet.Language;
using WELRITO.Controls;
using WELRITO.Framework.Helpers;
using WELRITO.ParamControls.Helpers;
using WELRITO.Model;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// TaskInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class TaskInfoView : UserControl, IDisposable
    {
        /// <summary>
        /// Created once in Init and reused by Show and Close, both of which assume Init has already
        /// run.
        /// </summary>
        PopupWindow _currentPopupWindow = null;
        public TaskInfoView()
        {
            InitializeComponent();
            this.SizeChanged += TaskInfoView_SizeChanged;
            Init();
            MessageRegister();
        }

        private void TaskInfoView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scales the grid by the ratio of the ResolutionHelper size to the real screen size;
            // e.g. a view 1000 wide with helper width 1920 on a screen 1280 wide gives a grid 1500
            // wide.
            taskInfoGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            taskInfoGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        /// <summary>
        /// 消息注册
        /// </summary>
        private void MessageRegister()
        {
            // The bool payload reaches Close, which ignores it, so any send on this token closes
            // the popup.
            Messenger.Default.Register<bool>(this, (int)MainPageViewMessage.CloseTaskInfoView, Close);
        }
        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            _currentPopupWindow = new PopupWindow();

            // Maps the 620 by 1000 reference layout onto the current screen; e.g. screen height
            // 720 with helper height 1080 gives 720 / 1080 * 620 ≈ 413.
            _currentPopupWindow.Height = SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height * 620;
            _currentPopupWindow.Width = SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width * 1000;
            _currentPopupWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Sends the window's own close through Close, so both ways of closing share one
            // method.
            _currentPopupWindow.Closed += (s, e) =>
            {
                Close();
            };
        }
        /// <summary>
        /// 显示TaskInfoView
        /// </summary>
        public void Show()
        {
            _currentPopupWindow.SetCommonContent(this);
            _currentPopupWindow.TitleName = LanguagePackage.FindKey("WriteFrequencyTemplate");
            _currentPopupWindow.ShowDialog();
        }
        /// <summary>
        /// 关闭TaskInfoView
        /// </summary>
        public void Close(bool b=true)
        {
            // The flag is not read; the parameter lets the method serve as the Action<bool> the
            // messenger registration needs.
            _currentPopupWindow.Close();           
        }
        /// <summary>
        /// 释放view中的资源
        /// </summary>
        public void Dispose()
        {
            // Token and handler must match MessageRegister exactly, otherwise later
            // CloseTaskInfoView messages still reach this instance while it stays alive.
            Messenger.Default.Unregister<bool>(this, (int)MainPageViewMessage.CloseTaskInfoView, Close);
            TemplateViewModelLocator.CleanupTaskInfoViewModel();
        }
    }
}
