/*
 * Wraps user32 calls for finding, enabling, activating and owning native windows. Most imports
 * stay private behind thin public wrappers, while SetForegroundWindow, SendMessage and
 * ReleaseCapture are exposed directly. SetWindowOwner ties a window to an owner and then disables
 * that owner so it stops accepting input.
 */
using System;
using System.Runtime.InteropServices;

namespace WELRITO.Framework.Helpers
{
    /// <summary>
    /// Values match the add and remove actions that ChangeWindowMessageFilter takes for a message
    /// on the process's filter.
    /// </summary>
    public enum ChangeWindowMessageFilterFlags : uint
    {
        Add = 1,
        Remove = 2
    }

    public class Win32Helper
    {
        [DllImport("user32.dll")]
        private static extern bool EnableWindow(IntPtr windowHandle, bool isEnable);

        [DllImport("user32.dll")]
        private static extern bool ChangeWindowMessageFilter(uint msgId, ChangeWindowMessageFilterFlags flag);

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool SwitchToThisWindow(IntPtr windowHandle, bool isAltTable);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr windowHandle);

        [DllImport("user32.dll")]
        public static extern int SendMessage(
                IntPtr hWnd, // 窗口句柄  
                int Msg, // 消息  
                int wParam, // 参数  
                int lParam //参数  
                );

        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// 32-bit user32 exports SetWindowLong rather than SetWindowLongPtr, so both entry points
        /// are declared and one is picked at runtime.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern IntPtr SetWindowLong32(IntPtr handle, int index, IntPtr newHandle);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLong64(IntPtr handle, int index, IntPtr newHandle);

        /// <summary>
        /// A null class name makes FindWindow match top-level windows by title alone, and no match
        /// returns IntPtr.Zero.
        /// </summary>
        public static IntPtr FindWindowByTitle(string lpWindowName)
        {
            return FindWindow(null, lpWindowName);
        }

        public static bool EnableWindowByHandle(IntPtr windowHandle, bool isEnable)
        {
            return EnableWindow(windowHandle, isEnable);
        }

        public static bool ChangeWindowMessageFilterByHandle(uint msgId, ChangeWindowMessageFilterFlags flag)
        {
            return ChangeWindowMessageFilter(msgId, flag);
        }

        public static bool ActiveWindow(IntPtr windowHandle, bool isAltTable)
        {
            return SwitchToThisWindow(windowHandle, isAltTable);
        }

        private static IntPtr SetWindowLongPtr(IntPtr handle, int index, IntPtr newHandle)
        {
            // An 8-byte IntPtr means a 64-bit process.
            if (IntPtr.Size == 8)
                return SetWindowLong64(handle, -8, newHandle);
            else
                return SetWindowLong32(handle, -8, newHandle);
        }

        public static void SetWindowOwner(IntPtr handle, IntPtr parentHandle)
        {
            // A zero parent returns at once and changes nothing.
            if (parentHandle == IntPtr.Zero) return;
            // -8 is GWLP_HWNDPARENT, which for a top-level window sets its owner.
            var setWindowResult = SetWindowLongPtr(handle, -8, parentHandle);
            // The call returns the slot's previous value, and the parent is disabled only when
            // that value is non-zero.
            if (setWindowResult != IntPtr.Zero)
            {
                EnableWindow(parentHandle, false);
            }
        }

    }
}
