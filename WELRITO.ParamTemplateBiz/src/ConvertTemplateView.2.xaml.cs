/*
 * Hosts this control in a popup window that it builds itself, and closes that window when a bool
 * message arrives on a fixed messenger token. The constructor creates the window. Loaded registers
 * the close handler, and Unloaded removes it and releases the window. ShowDialog blocks until the
 * window closes, then returns the flag carried by the last close message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using WELRITO.Controls;
using WELRITO.Config;
using WELRITO.Model;
using WELRITO.ParamTemplateBiz;
using GalaSoft.MvvmLight.Messaging;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// 模板转换显示界面
    /// </summary>
    public partial class ConvertTemplateView : UserControl
    {
        /// <summary>
        /// Messenger token for the close message; a sender must use this same number or CloseWindow
        /// never runs.
        /// </summary>
        private const int CloseConvertTemplateMessageId = 1282;

        private PopupWindow currentWindow;

        //保存按钮是否被点击
        private bool _isSaved = false;
        public PopupWindow CurrentWindow
        {
            get { return currentWindow; }
            set { currentWindow = value; }
        }

        public ConvertTemplateView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(SettingMNView_Loaded);
            this.Unloaded += new RoutedEventHandler(SettingMNView_Unloaded);
            // Runs after InitializeComponent so that Height and Width already hold the sizes set
            // in markup.
            ResetWindow();
        }
        void SettingMNView_Loaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Register<bool>(this, CloseConvertTemplateMessageId, (CloseWindow));
        }

        /// <summary>
        /// 关闭命令
        /// </summary>
        /// <param name="isSavced"></param>
        private void CloseWindow(bool isSavced)
        {
            CurrentWindow.Close();
            // The flag is kept so that ShowDialog can hand it back after the modal window has
            // closed.
            _isSaved = isSavced;
        }

        private void ResetWindow()
        {
            CurrentWindow = new PopupWindow();
            // The window is the control's size plus 60 in height and 40 in width, for example
            // 400x300 becomes 460x340.
            CurrentWindow.Height = this.Height + 60;
            CurrentWindow.Width = this.Width + 40;
            CurrentWindow.TitleName = "D <=> P";
            CurrentWindow.SetCommonContent(this);
            CurrentWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        public void Show()
        {
            if (CurrentWindow != null)
                CurrentWindow.Show();
        }

        public bool ShowDialog()
        {
            if (CurrentWindow != null)
            {
                CurrentWindow.ShowDialog();
                // Stays false unless a close message arrived before the window closed.
                return _isSaved;
            }
            else return _isSaved;
        }

        void SettingMNView_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<bool>(this, CloseConvertTemplateMessageId, (CloseWindow));
            // Detaches the content and nulls the window, so a later Show does nothing and
            // ShowDialog just returns the stored flag.
            CurrentWindow.Content = null;
            CurrentWindow = null;
            GC.Collect();
        }
    }
}
