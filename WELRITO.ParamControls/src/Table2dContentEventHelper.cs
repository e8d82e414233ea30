using System;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Tells the open 2D-table contents (Table2dParamContentCtl) to rebuild their rows after a rule
    /// changed the table; each content registers its refresh while it is loaded.
    /// </summary>
    public static class Table2dContentEventHelper
    {
        private static event Action<bool> RefreshContent;

        public static void RegisterRefreshContentEventHandler(Action<bool> handler)
        {
            RefreshContent += handler;
        }

        public static void UnRegisterRefreshContentEventHandler(Action<bool> handler)
        {
            RefreshContent -= handler;
        }

        public static void Invoke(bool isRefresh)
        {
            RefreshContent?.Invoke(isRefresh);
        }
    }
}
