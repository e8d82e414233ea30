using System;

namespace WELRITO.PlugFrame
{
    /// <summary>
    /// 事件参数
    /// </summary>
    public class StarterEventArgs : EventArgs
    {
        /// <summary>
        /// 事件参数
        /// </summary>
        public StarterEventArgs(StarterStatus status)
        {
            // Set only here; the setter is private, so the status cannot change after
            // construction.
            Status = status;
        }
        /// <summary>
        /// 前状态
        /// </summary>
        public StarterStatus Status { get; private set; }
    }
}
