/*
 * Password prompt dialog. The user types a password, and in check mode OK sends it to the device
 * through CpsServerice.Instance.CheckPassword. A wrong password or a connection error shows an
 * error label and keeps the window open. PassWordBoxHelper sets the mode fields, Device,
 * BasicInfor and Flag before ShowDialog. The button handlers write Result and CheckResult, which
 * the helper reads after the window closes. OK is enabled only while the text is 1 to 8 characters
 * long. A WaitingMessage is broadcast through the MvvmLight messenger before and after the device
 * call, so another view can show a busy state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DotNet.Language;
using WELRITO.MessageManager;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.Service.DeviceService;
using WELRITO.Service.AppService;
using WELRITO.Protocol.AppProtocol;

namespace WELRITO.Controls
{
    /// <summary>
    /// PasswordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PassWordWindow : BaseDialogWindow
    {
        /// <summary>
        /// Set by PassWordBoxHelper.Show before ShowDialog. A null Device makes the check report
        /// CpsChannelNotFound.
        /// </summary>
        public DeviceBase Device;
        public ModelBasicInfor BasicInfor;
        public static readonly DependencyProperty ParamNameProperty
            = DependencyProperty.Register("ParamName", typeof(string), typeof(PassWordWindow), null);
        public static readonly DependencyProperty ForgetButtonVisibilityProperty
            = DependencyProperty.Register("ForgetButtonVisibility", typeof(Visibility), typeof(PassWordWindow), null);
        public static readonly DependencyProperty ErrorLableVisibilityProperty
           = DependencyProperty.Register("ErrorLableVisibility", typeof(Visibility), typeof(PassWordWindow), null);
        
        public static readonly DependencyProperty ErrorMsgProperty
           = DependencyProperty.Register("ErrorMsg", typeof(string), typeof(PassWordWindow), null);
        public  static readonly DependencyProperty OKBtnEnableProperty
          = DependencyProperty.Register("OKBtnEnable", typeof(bool), typeof(PassWordWindow), null);
        /// <summary>
        /// Plain field set by SetWindowMode. PassWordBoxHelper places it in front of ParamName to
        /// form the title.
        /// </summary>
        public string preTitle = "";
        /// <summary>
        /// Chooses what OK does: when true, OK verifies the password against the device; when
        /// false, OK just closes the window.
        /// </summary>
        public bool isCheckWindow=false;
        /// <summary>
        /// Stays None when the window is closed through the close or cancel button.
        /// </summary>
        public PassWordResult Result = PassWordResult.None;
        /// <summary>
        /// Starts at Success, so change mode, or any close before a check, reports Success.
        /// </summary>
        public CommandResult CheckResult = CommandResult.Success;
        /// <summary>
        /// Passed unchanged to CheckPassword.
        /// </summary>
        public int Flag = 0;
     
        public PassWordWindow()
        {
            InitializeComponent();
            this.DataContext = this;
            OKBtnEnable = false;
            ErrorLableVisibility = Visibility.Collapsed;
            ForgetButtonVisibility = Visibility.Collapsed;
            // Preloaded with the wrong-password text. The label stays hidden until a check fails.
            ErrorMsg = LanguagePackage.FindKey("ErrorPassWordLable");
            // Asks for confirmation in an OK/Cancel box with a red OK button. Only OK sets
            // ResultReset and closes the prompt; Cancel leaves the prompt open.
            BtnForget.Click += (s, e) =>{
                 String title = LanguagePackage.FindKey("FogetPassWord");
                 String msg = LanguagePackage.FindKey("ResetTip");
                 CMessageBoxResult res = CMessageBox.Show(msg, title, CMessageBoxButton.OKCancel, CMessageBoxImage.None, false, true);
                 if (res == CMessageBoxResult.OK)
                 {
                     Result = PassWordResult.ResultReset;
                     Close();
                 }              
            };
            btnOK.Click += (s, e) =>
            {
                // Set before the check runs, so a failed check that still closes the window
                // (PortNotExist) reports ResultOk. Callers must also read CheckResult.
                Result = PassWordResult.ResultOk;
                if (isCheckWindow)
                {
                    // No device: nothing is sent, and the window closes with CpsChannelNotFound.
                    if (Device == null)
                    {
                        CheckResult = CommandResult.CpsChannelNotFound;
                        this.Close();
                        return;
                    }
                   
                    // CheckPassword runs synchronously inside the click handler, between the
                    // wait-on and wait-off messages.
                    SendWaitMsg(true);
                    CheckResult = CpsServerice.Instance.CheckPassword(Device, UserInpute.Text, Flag);
                    SendWaitMsg(false);
                    
                    // On success the window closes with the label hidden and the message cleared.
                    if (CheckResult == CommandResult.Success)
                    {
                        ErrorLableVisibility = Visibility.Collapsed;
                        ErrorMsg = "";
                        this.Close();
                    }
                    else
                    {
                        ErrorLableVisibility = Visibility.Visible;
                        // ConnectError and a wrong password keep the window open so the user can
                        // retry. Only PortNotExist closes it.
                        if (CheckResult == CommandResult.ConnectError)
                        {
                            ErrorMsg = LanguagePackage.FindKey("Connect_Error");
                        }
                        else if (CheckResult==CommandResult.PortNotExist)
                        {
                            ErrorMsg = LanguagePackage.FindKey("PortNotExist");
                            // The prompt closes first, and then a separate AutoCloseWindow dialog
                            // shows the same text.
                            this.Close();
                            AutoCloseWindow.ShowDialog(LanguagePackage.FindKey("PortNotExist"), 100, 300);
                        }
                        else
                        {
                            ErrorMsg = LanguagePackage.FindKey("ErrorPassWordLable");
                        }
                    }
                }
                else this.Close();
            };
            btnClose.Click += (s, e) =>
            {
                Result = PassWordResult.None;
                this.Close();
            };
            btnCancel.Click += (s, e) =>
            {
                Result = PassWordResult.None;
                this.Close();
            };
            // BeginInvoke at Loaded priority attaches the TextChanged handler only after the
            // constructor has returned and the dispatcher reaches that work. Text changes before
            // then don't update OKBtnEnable.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {  
                UserInpute.textbox.TextChanged += (s, e) =>
                {
                    int currentLength = UserInpute.Text.Length;
                    // An empty text disables OK, "abcd" enables it, and 9 characters disable it
                    // again. Longer input is not cut off; it only blocks OK.
                    if (currentLength < 1 || currentLength > 8)
                    {
                        OKBtnEnable = false;
                    }
                    else
                    {
                        OKBtnEnable = true;
                    }
                };
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        /// <summary>
        /// The messenger delivers this only to recipients registered for WaitingMessage with the
        /// same token value.
        /// </summary>
        public void SendWaitMsg(bool isLoding)
        {
            Messenger.Default.Send<WaitingMessage>(new WaitingMessage(isLoding, LanguagePackage.FindKey("DealData")), 1048577);
        }


        public String ParamName
        {
            get { return (String)GetValue(ParamNameProperty); }
            set { SetValue(ParamNameProperty, value); }
        }
        public Visibility ForgetButtonVisibility
        {
            get { return (Visibility)GetValue(ForgetButtonVisibilityProperty); }
            set { SetValue(ForgetButtonVisibilityProperty, value); }
        }
        public Visibility ErrorLableVisibility
        {
            get { return (Visibility)GetValue(ErrorLableVisibilityProperty); }
            set { SetValue(ErrorLableVisibilityProperty, value); }
        }

        public String ErrorMsg
        {
            get { return (String)GetValue(ErrorMsgProperty); }
            set { SetValue(ErrorMsgProperty, value); }
        }
        public bool OKBtnEnable
        {
            get { return (bool)GetValue(OKBtnEnableProperty); }
            set { SetValue(OKBtnEnableProperty, value); }
        }
    }
}
