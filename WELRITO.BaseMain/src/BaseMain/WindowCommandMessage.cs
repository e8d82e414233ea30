namespace WELRITO.BaseMain
{
    /// <summary>
    /// 窗口命令信息。
    /// </summary>
    public class WindowCommandMessage
    {
        /// <summary>
        /// 命令类型。
        /// </summary>
        /// <value>命令类型。</value>
        public int Type { get; private set; }
        /// <summary>
        /// 初始化窗口命令信息。
        /// </summary>
        /// <param name="type">类型。</param>
        public WindowCommandMessage(int type)
        {
            // Type 1 is sent for a window state change and 2 for window loaded, each on the
            // matching token.
            this.Type = type;
        }

    }
}
