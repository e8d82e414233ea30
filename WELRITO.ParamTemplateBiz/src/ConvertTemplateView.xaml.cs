/*
 * Shows this control inside a popup window and reports whether the user saved. The constructor
 * creates the window and sizes it from the control's own Height and Width. While the control is
 * loaded, it listens for a bool on the ConvertTemplate messenger channel. That message closes the
 * window and records the flag, and ShowDialog returns the flag. Unloading stops the listening and
 * detaches the window.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using WELRITO.Controls;
using WELRITO.Model;

using GalaSoft.MvvmLight.Messaging;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// ConvertTemplateView.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertTemplateView : UserControl
    {
        public PopupWindow CurrentWindow { get; set; }
        private bool _isSaved = false;
        public ConvertTemplateView()
        {
            InitializeComponent();
            this.Loaded += SettingMNView_Loaded;
            this.Unloaded += SettingMNView_Unloaded;
            // ResetWindow runs after InitializeComponent so the XAML Height and Width are already
            // set; a 300 by 400 control gets a 360 by 440 window.
            ResetWindow();
        }

        private void SettingMNView_Loaded(object sender, RoutedEventArgs e)
        {
            // Registering here rather than in the constructor pairs it with the Unregister in the
            // Unloaded handler; a message sent before the control loads is not received.
            Messenger.Default.Register<bool>(this, (int)MessengerDefine.ConvertTemplate, CloseWindow);
        }


        void CloseWindow(bool isSavced)
        {
            this.CurrentWindow.Close();
            _isSaved = isSavced;
        }

        void ResetWindow()
        {
            CurrentWindow = new PopupWindow();
            this.CurrentWindow.Height = this.Height + 60;
            this.CurrentWindow.Width = this.Width + 40;
            this.CurrentWindow.TitleName = "D <=> P";
            this.CurrentWindow.SetCommonContent(this);
            this.CurrentWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        public void Show()
        {
            if (CurrentWindow != null)
                this.CurrentWindow.Show();
        }
        public bool ShowDialog()
        {
            if (CurrentWindow != null)
            {
                // The dialog result is not used; the return value is the flag set by CloseWindow,
                // which stays false if the window was closed any other way.
                var states = CurrentWindow.ShowDialog();
               return _isSaved;
            }

            return _isSaved;
        }

        private void SettingMNView_Unloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<bool>(this, (int)MessengerDefine.ConvertTemplate, CloseWindow);
            // Clearing Content detaches this control from the popup before the reference is
            // dropped.
            this.CurrentWindow.Content = null;
            this.CurrentWindow = null;
            GC.Collect();
        }
    }
}
