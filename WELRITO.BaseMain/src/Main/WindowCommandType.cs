namespace WELRITO.Main
{
    /// <summary>
    /// 窗口命令类型
    /// </summary>
    public enum WindowCommandType
    {
        /// <summary>
        /// 状态改变
        /// </summary>
        StateChanged = 1,

        /// <summary>
        /// 窗体已加载
        /// </summary>
        Loaded,

        /// <summary>
        /// 关闭
        /// </summary>
        Closed,

        /// <summary>
        /// 设置
        /// </summary>
        Setting,

        /// <summary>
        /// 设置已完成
        /// </summary>
        SettingCompleted,
    }
}
