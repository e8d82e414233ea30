/*
 * Hosts the password-entry control inside a fixed 400 by 260 popup, which Show opens with the
 * translated "Verify" title. Once the control has loaded, it listens for a CloseInputPwd message
 * carrying a Tuple<bool, string>; that message stores the flag in HasInputPwd and the text in
 * Password, then closes the popup. Closing and disposing go together: the popup is closed, the
 * view model is cleaned up, the message registration is removed and the popup reference is
 * cleared.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Controls;
using DotNet.Language;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// InputPassword.xaml 的交互逻辑
    /// </summary>
    public partial class InputPassword : UserControl, IDisposable
    {
        private PopupWindow _currentPopupWindow = null;

        private string _password;

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        private bool _hasInputPwd;
        public bool HasInputPwd
        {
            get { return _hasInputPwd; }
            set { _hasInputPwd = value; }
        }

        public InputPassword()
        {
            InitializeComponent();

            Init();
        }

        private void Init()
        {
            _currentPopupWindow = new PopupWindow();
            _currentPopupWindow.Height = 260;
            _currentPopupWindow.Width = 400;
            _currentPopupWindow.WindowStartupLocation= WindowStartupLocation.CenterScreen;
            _currentPopupWindow.ResizeMode = ResizeMode.NoResize;
            // Minimum size equals the starting size; with NoResize this holds the popup at 400 by
            // 260.
            _currentPopupWindow.MinHeight = _currentPopupWindow.Height;
            _currentPopupWindow.MinWidth = _currentPopupWindow.Width;

            Loaded += InputPassword_Loaded;
            Unloaded += InputPassword_Unloaded;
        }

        private void InputPassword_Unloaded(object sender, RoutedEventArgs e)
        {
            // If the control unloads without a CloseInputPwd message having arrived first, that
            // counts as no password entered.
            HasInputPwd = false;
            Close();
        }


        /// <summary>
        /// Registration waits for Loaded, so a CloseInputPwd sent before the control has loaded
        /// does not reach it.
        /// </summary>
        private void InputPassword_Loaded(object sender, RoutedEventArgs e)
        {
            //注册接受消息
            Messenger.Default.Register<Tuple<bool, string>>(this, TemplateMessageId.CloseInputPwd, CloseWindow);
        }

        private void CloseWindow(Tuple<bool,string> obj)
        {
            HasInputPwd = obj.Item1;
            // The Unloaded handler is detached first so that a later Unloaded event cannot
            // overwrite the HasInputPwd value just taken from the message with false.
            Unloaded -= InputPassword_Unloaded;
            Close();
            // Password is assigned after Close, so callers read it from this object after the
            // popup has been closed.
            Password = obj.Item2;
        }

        public void Show()
        {
            _currentPopupWindow.SetCommonContent(this);
            _currentPopupWindow.TitleName = LanguagePackage.FindKey("Verify");
            _currentPopupWindow.ShowDialog();
        }

        public void Close()
        {
            _currentPopupWindow.Close();
            this.Dispose();
        }

        public void Dispose()
        {
            // Cleanup runs in this order: view model, then the message registration matching the
            // one made in Loaded, then the popup content, which detaches this control from the
            // popup.
            TemplateViewModelLocator.CleanupInputPasswordViewModel();
            //取消注册，释放VM
            Messenger.Default.Unregister<Tuple<bool, string>>(this, TemplateMessageId.CloseInputPwd, CloseWindow);
            _currentPopupWindow.Content = null;
            _currentPopupWindow = null;
            GC.Collect();
        }
    }
}
