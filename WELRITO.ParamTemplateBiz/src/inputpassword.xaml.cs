/*
 * Shows a fixed-size modal password prompt in its own popup window and reports the entered
 * password through the Password and HasInputPwd properties. Show blocks in ShowDialog. Once
 * loaded, the control listens for a SendPassword message whose tuple sets the flag and password
 * and closes the window, and unloading calls Close, which disposes the instance.
 */
using WELRITO.Controls;

using DotNet.Language;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// InputPassword.xaml 的交互逻辑
    /// </summary>
    public partial class InputPassword : UserControl, IDisposable
    {
        public InputPassword()
        {
            InitializeComponent();
            Init();
        }

        public string Password { get; set; }


        public bool HasInputPwd { get; set; }


        /// <summary>
        /// 初始化
        /// </summary>
        private void Init()
        {
            _currentPopupWindow = new PopupWindow();
            _currentPopupWindow.Height = 260;
            _currentPopupWindow.Width = 400;
            _currentPopupWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _currentPopupWindow.ResizeMode = ResizeMode.NoResize;
            // Setting the minimum size equal to the size, together with NoResize, fixes the popup
            // at 400 by 260.
            _currentPopupWindow.MinHeight = _currentPopupWindow.Height;
            _currentPopupWindow.MinWidth = _currentPopupWindow.Width;

            this.Loaded += InputPassword_Loaded;
            this.Unloaded += InputPassword_Unloaded;
        }

        private void InputPassword_Unloaded(object sender, RoutedEventArgs e)
        {
            HasInputPwd = false;
            Close();
        }

        private void InputPassword_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler is registered on Loaded, not in the constructor, so it listens only once
            // the control is shown. Dispose removes it.
            Messenger.Default.Register<Tuple<bool, string>>(this, MessageTokens.SendPassword, CloseWindow);
        }

        private void CloseWindow(Tuple<bool, string> obj)
        {
            // The flag is set before the window closes and the password after.
            HasInputPwd = obj.Item1;
            _currentPopupWindow.Close();
            this.Password = obj.Item2;
        }

        private WELRITO.Controls.PopupWindow _currentPopupWindow = null;
        public void Show()
        {
            _currentPopupWindow.SetCommonContent(this);
            _currentPopupWindow.TitleName = LanguagePackage.FindKey("Verify");
            _currentPopupWindow.ShowDialog();
        }

        public void Close()
        {
            _currentPopupWindow.Close();
            Dispose();
        }

        public void Dispose()
        {
            TemplateViewModelLocator.CleanupInputPasswordViewModel();

            Messenger.Default.Unregister<Tuple<bool, string>>(this, MessageTokens.SendPassword, CloseWindow);

            _currentPopupWindow.Content = null;
            // After Dispose the popup reference is null, so an instance can't be shown or closed
            // again and a new InputPassword is needed for each prompt.
            _currentPopupWindow = null;

            GC.Collect(); //关闭后强制垃圾回收 防止异步程序抛错
        }
    }
}
