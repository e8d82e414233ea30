/*
 * Shows PassWordWindow modally, in change-password mode or check-password mode, and packages the
 * outcome. Show configures the window on the application dispatcher and then blocks in ShowDialog.
 * After the window closes, it builds a PassWordPopRes from the window's Result, the typed text and
 * CheckResult. SetWindowMode has to run before the title is built, because it sets the title
 * prefix.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using DotNet.Language;
using WELRITO.Service.DeviceService;
using WELRITO.Service.AppService;
using WELRITO.Protocol.AppProtocol;

namespace WELRITO.Controls
{
    public static class PassWordBoxHelper
    {

        /// <summary>
        /// ChangePassWord hides the error label and the forget button, sets a localized title
        /// prefix and leaves the device check off. CheckPassWord shows the forget button, clears
        /// the prefix and turns the device check on. Any other value keeps the window's defaults:
        /// check off and an empty prefix.
        /// </summary>
        private static void SetWindowMode(PassWordWindow window, PopWinFun windowFun)
        {
            if (window == null) return;

            switch (windowFun)
            {
                case PopWinFun.ChangePassWord:
                    window.ErrorLableVisibility = Visibility.Collapsed;
                    window.ForgetButtonVisibility = Visibility.Collapsed;
                    window.preTitle = LanguagePackage.FindKey("ChangePassWordPreTitle");
                    window.isCheckWindow = false;
                    break;
                case PopWinFun.CheckPassWord:
                    window.ForgetButtonVisibility = Visibility.Visible;
                    window.preTitle = "";
                    window.isCheckWindow = true;
                    break;

            }
        }

        public static PassWordPopRes Show(string paramName,PopWinFun popWinFun, DeviceBase dev = null, ModelBasicInfor basicInfor=null,int flag=0)
        {
            PassWordWindow passWordWindow = null;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                passWordWindow = new PassWordWindow();
                SetWindowMode(passWordWindow, popWinFun);
                passWordWindow.SizeToContent = SizeToContent.WidthAndHeight;             
                passWordWindow.ParamName = paramName;
                // The title is the prefix followed by paramName. In check mode the prefix is
                // empty, so the title is just paramName.
                passWordWindow.TitleName = passWordWindow.preTitle+paramName;
                passWordWindow.Device = dev;
                passWordWindow.BasicInfor = basicInfor;
                passWordWindow.Flag = flag;
                // Device, BasicInfor and Flag must be assigned before this call, because the OK
                // handler reads them while the dialog is open.
                passWordWindow.ShowDialog();
            }));
            // The window has already closed at this point. The typed text is returned even when
            // Result is None, for example after Cancel, so callers have to check passWordResult
            // first.
            return new PassWordPopRes(passWordWindow.Result, passWordWindow.UserInpute.Text, passWordWindow.CheckResult);
        }
    }
}
