/*
 * Shows a modal message dialog built on CMessageBoxWindow and returns the button that closed it.
 * Each shorter Show overload fills in defaults and forwards to the full overload. The defaults are
 * the localized "PromptMessage" caption, the OK button set, no image, the default OK colour and no
 * owner. The full overload creates, configures and shows the window on the application dispatcher,
 * then reads the window's Result once ShowDialog has returned. SetButtonVisibility turns the
 * button-set value into the four visibility properties that the window's XAML binds to.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DotNet.Language;

namespace WELRITO.Controls
{
    public static class CMessageBox
    {

        /// <summary>
        /// Each of the four cases sets all four button visibilities, so no button keeps the
        /// window's default of Visible. A null window, or a value outside these cases, leaves the
        /// window unchanged.
        /// </summary>
        private static void SetButtonVisibility(CMessageBoxWindow window, CMessageBoxButton button)
        {
            if (window == null) return;
            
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



        public static CMessageBoxResult Show(string message, bool isEscape=false)
        {
            // The caption comes from the language package, so it follows the current UI language.
            return Show(message, LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton.OK, CMessageBoxImage.None,isEscape,false,null);
        }

        public static CMessageBoxResult Show(string message, string caption, bool isEscape = false)
        {
            return Show(message, caption, CMessageBoxButton.OK, CMessageBoxImage.None,isEscape,false,null);
        }
        public static CMessageBoxResult Show(string message, string caption, CMessageBoxImage CMessageBoxImage, bool isEscape= false, bool isOkRed=false)
        {
            return Show(message, caption, CMessageBoxButton.OK, CMessageBoxImage,isEscape,isOkRed,null);
        }
        public static CMessageBoxResult Show(string message, CMessageBoxButton CMessageBoxButton,  bool isEscape= false)
        {
            return Show(message, LanguagePackage.FindKey("PromptMessage"), CMessageBoxButton, CMessageBoxImage.None, isEscape,false,null);
        }
        public static CMessageBoxResult Show(string message, string caption, CMessageBoxButton CMessageBoxButton, bool isEscape = false)
        {
            return Show(message, caption, CMessageBoxButton, CMessageBoxImage.None, isEscape, false,null);
        }

        /// <summary>
        /// Dispatcher.Invoke blocks the caller until the lambda finishes, and ShowDialog inside the
        /// lambda returns only when the window closes. So Result is read only after the user has
        /// chosen, even when the caller runs on a worker thread.
        /// </summary>
        public static CMessageBoxResult Show(string message, string caption, CMessageBoxButton CMessageBoxButton, CMessageBoxImage CMessageBoxImage, bool isEscape=false, bool isOkRed=false, Window owner=null)
        {
            // With isEscape set, literal backslash-r-backslash-n text in the message becomes a
            // real line break: "a\r\nb" typed as six characters becomes two lines. A null message
            // throws here when isEscape is true.
            if (isEscape) message = message.Replace("\\r\\n", "\r\n");
            CMessageBoxWindow window = null;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                 window = new CMessageBoxWindow();
                 // Replaces the blue default brush from the OKButtonBackGround property metadata
                 // with red.
                 if(isOkRed) window.OKButtonBackGround=new SolidColorBrush(Color.FromRgb(251, 64, 64));
                 window.Message = message;
                 window.TitleName = caption;
                 window.BoxImage =  CMessageBoxImage;
                 window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                 // This must run before ShowDialog, because ShowDialog does not return until the
                 // window closes.
                 SetButtonVisibility(window, CMessageBoxButton);
                 window.SizeToContent = SizeToContent.WidthAndHeight;
                 if (owner != null)
                 {
                     // The code is already on the dispatcher thread, yet this nested Invoke still
                     // waits for the Owner assignment, which runs at Loaded priority, before
                     // ShowDialog is reached.
                     Application.Current.Dispatcher.Invoke(new Action(() =>
                     {
                         window.Owner = owner;
                     }), System.Windows.Threading.DispatcherPriority.Loaded);
                 }
                 window.ShowDialog();
                 
            }));
            // This is None when the window closed through its close button or any other path that
            // skips the OK, Cancel, Yes and No handlers.
            return window.Result;
        }
    }
}
