/*
 * Process-wide static state: handles for the main window, the current window and a list of window
 * handles, plus the theme and language services that NrmHelper uses.
 */
using System;
using System.Collections.Generic;
using WELRITO.Framework.Interfaces;

namespace WELRITO.Framework.Common
{
    public class GlobalVraiable
    {
        //主界面窗口句柄
        public static IntPtr MainWindowHandle = IntPtr.Zero;
        //当前活动窗口句柄
        public static IntPtr CurrentWindowHandle = IntPtr.Zero;
        //模态框窗口句柄　集合
        public static List<IntPtr> EnabledWindowsHandle = new List<IntPtr>();

        /// <summary>
        /// Both services stay null until assigned, and NrmHelper skips any that are null.
        /// </summary>
        public static INrmThemeService nrmThemes = null;
        public static INrmLanguageService nrmLanguages = null;
    }
}
