/*
 * Chains nested dialogs through the shared static state in GlobalVraiable. On Loaded, a dialog
 * takes the current dialog, or the main window if none is current, as its owner. It records that
 * owner in EnabledWindowsHandle and becomes the current handle. On Closing, the most recently
 * recorded owner is re-enabled, brought to the foreground, made current again and removed from the
 * list. Every load must be followed by its close in reverse order for the list to unwind
 * correctly.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using WELRITO.Framework.Common;
using WELRITO.Framework.Helpers;
using System.Linq;

namespace WELRITO.Controls
{
    public class BaseDialogWindow : GFramework.BlankWindow.BlankWindow
    {

        public static readonly DependencyProperty TitleNameProperty = DependencyProperty.Register(
            "TitleName",
            typeof (string),
            typeof (PopupWindow));

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr windowHandle);

        public BaseDialogWindow()
        {
            this.Loaded += DialogWindowLoaded;
            this.Closing += DialogWindowClosed;

        }

        public virtual void DialogWindowLoaded(object sender, RoutedEventArgs e)
        {
            DotNet.Log4Net.LogBuilder.Logger.InfoFormat("InitWindow {0}", TitleName);
            // A null TitleName gives an empty caption rather than a null Title.
            this.Title = TitleName ?? string.Empty;

            IntPtr ownerHandle = IntPtr.Zero;
            //如果当前对话框句柄为空，说明当前这个对话框属于最高级别对话框
            if (IntPtr.Zero == GlobalVraiable.CurrentWindowHandle)
                ownerHandle = GlobalVraiable.MainWindowHandle;
            else
                ownerHandle = GlobalVraiable.CurrentWindowHandle;//否则为上一级对话框

            WindowInteropHelper dialogHelper = new WindowInteropHelper(this);
            // The window's native handle is valid once Loaded fires. Storing it here makes this
            // dialog the owner of any dialog opened from it.
            GlobalVraiable.CurrentWindowHandle = dialogHelper.Handle;

            if (IntPtr.Zero != ownerHandle)
            {
                Win32Helper.SetWindowOwner(GlobalVraiable.CurrentWindowHandle, ownerHandle);
                // Nothing is recorded when there is no owner, so closing this dialog then restores
                // an earlier entry if one exists.
                GlobalVraiable.EnabledWindowsHandle.Add(ownerHandle);
            }
        }

        /// <summary>
        /// Subscribed to Closing, so it runs before the window is gone. Example: main M opens A
        /// (records M), and A opens B (records A). Closing B restores A, and closing A restores M.
        /// </summary>
        public virtual void DialogWindowClosed(object sender, EventArgs e)
        {
            IntPtr handle = IntPtr.Zero;
            if (GlobalVraiable.EnabledWindowsHandle != null && GlobalVraiable.EnabledWindowsHandle.Any())
            {
                handle = GlobalVraiable.EnabledWindowsHandle.LastOrDefault();
                if (IntPtr.Zero != handle)
                {
                    Win32Helper.EnableWindowByHandle(handle, true);
                    // SetForegroundWindow is the user32 import declared above.
                    SetForegroundWindow(handle);
                    GlobalVraiable.CurrentWindowHandle = handle;
                    GlobalVraiable.EnabledWindowsHandle.Remove(handle);
                }
            }
        }

        public string TitleName
        {
            get { return (string)GetValue(TitleNameProperty); }
            set { SetValue(TitleNameProperty, value); }
        }
    }
}
