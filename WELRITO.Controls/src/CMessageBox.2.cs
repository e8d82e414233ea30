/*
 * Shows a modal message box built from a CMessageBoxWindow and returns the button the user chose.
 * Each shorter Show overload fills in defaults and forwards to the four-argument Show. The caption
 * defaults to the language package key PromptMessage, the buttons to OK and the image to None. The
 * full overload builds and shows the window on the application's UI dispatcher, and
 * SetButtonVisibility picks which of the four buttons appear.
 */
using System;
using System.Windows;

namespace WELRITO.Controls
{
    public static class CMessageBox
    {
        /// <summary>
        /// 设定按钮
        /// </summary>
        private static void SetButtonVisibility(CMessageBoxWindow window, CMessageBoxButton button)
        {
            // A null window is ignored. A button value outside the four cases below leaves every
            // visibility as the window already had it.
            if (window == null)
                return;
            switch (button)
            {
                case CMessageBoxButton.OK:
                    window.OKButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Collapsed;
                    window.NoButtonVisibility = Visibility.Collapsed;
                    window.YesButtonVisibility = Visibility.Collapsed;
                    break;
                case CMessageBoxButton.OKCancel:
                    window.OKButtonVisibility = Visibility.Visible;
                    window.CancelButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Collapsed;
                    window.YesButtonVisibility = Visibility.Collapsed;
                    break;
                // YesNo is an alias of YesNO, so it lands in this case too.
                case CMessageBoxButton.YesNO:
                    window.OKButtonVisibility = Visibility.Collapsed;
                    window.CancelButtonVisibility = Visibility.Collapsed;
                    window.NoButtonVisibility = Visibility.Visible;
                    window.YesButtonVisibility = Visibility.Visible;
                    break;
                case CMessageBoxButton.YesNoCancel:
                    window.OKButtonVisibility = Visibility.Collapsed;
                    window.CancelButtonVisibility = Visibility.Visible;
                    window.NoButtonVisibility = Visibility.Visible;
                    window.YesButtonVisibility = Visibility.Visible;
                    break;
            }
        }
        /// <summary>
        /// 显示弹窗
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public static CMessageBoxResult Show(string message)
        {
            // Example: Show("Saved") becomes Show("Saved", FindKey("PromptMessage"), OK, None),
            // which gives one OK button and no icon.
            return Show(message, DotNet.Language.LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.None);
        }
        /// <summary>
        /// 显示弹窗
        /// </summary>
        public static CMessageBoxResult Show(string message, string caption)
        {
            return Show(message, caption, CMessageBoxButton.OK, CMessageBoxImage.None);
        }
        /// <summary>
        /// 显示带图标的弹窗
        /// </summary>
        public static CMessageBoxResult Show(string message, string caption, CMessageBoxImage CMessageBoxImage)
        {
            return Show(message, caption, CMessageBoxButton.OK, CMessageBoxImage);
        }
        /// <summary>
        /// 显示弹窗
        /// </summary>
        public static CMessageBoxResult Show(string message, CMessageBoxButton CMessageBoxButton)
        {
            return Show(message, DotNet.Language.LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton, CMessageBoxImage.None);
        }
        /// <summary>
        /// 显示弹窗
        /// </summary>
        /// <returns></returns>
        public static CMessageBoxResult Show(string message, string caption, CMessageBoxButton CMessageBoxButton)
        {
            return Show(message, caption, CMessageBoxButton, CMessageBoxImage.None);
        }
        /// <summary>
        /// 显示弹窗
        /// </summary>
        /// <returns></returns>
        public static CMessageBoxResult Show(string message, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage)
        {
            CMessageBoxWindow window = null;
            // Dispatcher.Invoke runs the lambda synchronously on the UI thread, so this can be
            // called from a worker thread and still wait for the user.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                window = new CMessageBoxWindow();
                window.Message = message;
                window.TitleName = caption;
                window.BoxImage = CMessageBoxImage;
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                //设定按钮
                SetButtonVisibility(window, CMessageBoxButton);
                window.SizeToContent = SizeToContent.WidthAndHeight; //根据Message的内容自动调节宽高
                // ShowDialog blocks inside the lambda until the box closes, so Invoke returns only
                // after the user has answered.
                window.ShowDialog();
            }));
            // This is read after Invoke returns; window was assigned inside the lambda, and Result
            // is the value the window exposes once it has closed.
            return window.Result; //为window提供返回值
        }
    }
}
