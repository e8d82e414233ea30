namespace WELRITO.Main
{
    /// <summary>
    /// 定义窗口命令的类型
    /// </summary>
    public enum WindowCommandType
    {
        /// <summary>
        /// 状态发生改变
        /// </summary>
        StateChanged = 1,
        /// <summary>
        /// Loaded
        /// </summary>
        Loaded = 2,
        /// <summary>
        /// Closed
        /// </summary>
        Closed = 3,
        /// <summary>
        /// Setting
        /// </summary>
        Setting = 4,
        /// <summary>
        /// Setting Completed
        /// </summary>
        SettingCompleted = 5
    }
}
