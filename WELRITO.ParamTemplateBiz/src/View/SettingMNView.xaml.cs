/*
 * Wraps the view in a popup window built once in the constructor and sized from the screen and a
 * reference resolution of 1280 by 900. While loaded, the view listens for CloseSettingMNView, and
 * that message's bool becomes the saved flag ShowDialog returns once the popup closes. Unloaded
 * unregisters, detaches the view from the window and drops the window reference, after which Show
 * does nothing and ShowDialog returns the last flag without showing.
 */
using System.Windows;
using System.Windows.Controls;
using WELRITO.Controls;
using WELRITO.Framework.Helpers;
using WELRITO.Model;
using GalaSoft.MvvmLight.Messaging;

namespace WELRITO.ParamTemplateBiz.View
{
    /// <summary>
    /// SettingMNView.xaml 的交互逻辑
    /// </summary>
    public partial class SettingMNView:UserControl
    {
        /// <summary>
        /// Stays false unless CloseWindow runs, so closing the popup any other way reports not
        /// saved.
        /// </summary>
        private bool _isSaved = false;
        public SettingMNView()
        {
            InitializeComponent();
            this.Loaded += SettingMNView_Loaded;
            this.Unloaded += SettingMNView_Unloaded;
            this.SizeChanged += SettingNMView_SizeChanged;
            ResetWindow();
        }

        public PopupWindow CurrentWindow { get; set; }

        private void SettingNMView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            settingGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            settingGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        void SettingMNView_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<bool>(this, (int)TemplatePageViewMessage.CloseSettingMNView, CloseWindow);
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="isSavced"></param>
        private void CloseWindow(bool isSavced)
        {
            CurrentWindow.Close();
            _isSaved = isSavced;
        }
        /// <summary>
        /// 只执行一次
        /// </summary>
        private void ResetWindow()
        {
            CurrentWindow = new PopupWindow();
            // e.g. on a 1280 by 720 screen with helper size 1920 by 1080, height becomes 720 /
            // 1080 * 900 = 600 and width 1280 / 1920 * 1280 ≈ 853.
            CurrentWindow.Height = SystemParameters.PrimaryScreenHeight / ResolutionHelper.GetInstance.Height * 900;
            CurrentWindow.Width = SystemParameters.PrimaryScreenWidth / ResolutionHelper.GetInstance.Width * 1280;

            // Leaves 60 of the window's height and 40 of its width outside the view.
            this.Height = CurrentWindow.Height - 60;
            this.Width = CurrentWindow.Width - 40;
            // The title comes from the ModelNumbersSetting resource, with empty text when the
            // lookup yields null.
            CurrentWindow.TitleName = FindResource("ModelNumbersSetting") == null ? "" : FindResource("ModelNumbersSetting").ToString();
            CurrentWindow.SetCommonContent(this);
            CurrentWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        /// <summary>
        /// 申请窗口
        /// </summary>
        public void Show()
        {
            if (CurrentWindow != null)
                CurrentWindow.Show();
        }
        /// <summary>
        /// 申请窗口
        /// </summary>
        /// <returns>真:保存 ,假:未保存</returns>
        public bool ShowDialog()
        {
            if (CurrentWindow != null)
            {
                // The dialog result is not used; the answer is the _isSaved value set by
                // CloseWindow.
                bool? result = CurrentWindow.ShowDialog();
                return _isSaved;
            }
            else return _isSaved;
        }
        void SettingMNView_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<bool>(this, (int)TemplatePageViewMessage.CloseSettingMNView, CloseWindow);
            // Once the content is detached and the window reference cleared, the view cannot be
            // shown again.
            CurrentWindow.Content = null;
            CurrentWindow = null;

            // Forces a full garbage collection right after the window reference is dropped.
            System.GC.Collect();
        }
    }
}
