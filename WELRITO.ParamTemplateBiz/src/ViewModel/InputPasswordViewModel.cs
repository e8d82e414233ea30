/*
 * Backs a password prompt. The Password setter enables OK only when the text is non-empty. Both
 * commands report through the PasswordRecordResult message as a Tuple<bool,string>: OK sends true
 * with the password, and Close sends false with an empty string.
 */
using WELRITO.Config;
using WELRITO.Model;
using WELRITO.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;

namespace WELRITO.ParamTemplateBiz.ViewModel
{
    /// <summary>
    /// 输入密码后，对应的viewModel
    /// </summary>
    public class InputPasswordViewModel : ViewModelBase
    {
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                // Null and empty both disable OK, but whitespace counts as input, so " " enables
                // it.
                if (string.IsNullOrEmpty(_password))
                {
                    IsOKEnable = false;
                }
                else
                {
                    IsOKEnable = true;
                }
                RaisePropertyChanged("Password");
            }
        }

        /// <summary>
        /// Starts empty, which matches OK starting disabled.
        /// </summary>
        private string _password = string.Empty;
        public bool IsOKEnable
        {
            get
            {
                return _isOKEnable;
            }
            set
            {
                _isOKEnable = value;
                RaisePropertyChanged("IsOKEnable");
            }
        }
        private bool _isOKEnable = false;

        public bool HasInputPassword { get; set; }
        #region 构造函数
        public InputPasswordViewModel()
        {
            HasInputPassword = false;
            OKCommand = new RelayCommand(OnOk);
            CloseCommand = new RelayCommand(OnClose);
        }
        #endregion

        #region Command
        public RelayCommand OKCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }
        #endregion

        private void OnClose()
        {
            // False with an empty string lets a listener tell a dismissed prompt from a confirmed
            // one.
            Tuple<bool,string> temp = new Tuple<bool,string>(false,string.Empty);
            Messenger.Default.Send<Tuple<bool, string>>(temp, (int)EventMessageId.PasswordRecordResult);
        }

        private void OnOk()
        {
            // Set before the message is sent, so a handler that reads this property during the
            // send already sees true.
            this.HasInputPassword = true;
            //传出true
            Tuple<bool,string> result = new Tuple<bool,string>(true, Password);
            Messenger.Default.Send<Tuple<bool,string>>(result, (int)EventMessageId.PasswordRecordResult);
        }


        /// <summary>
        /// Adds nothing beyond the base cleanup.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
        }
    }
}
