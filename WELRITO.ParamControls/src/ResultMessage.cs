namespace WELRITO.ParamControls
{
    /// <summary>
    /// 返回的结果消息
    /// </summary>
   public class ResultMessage
    {
        /// <summary>
        /// 处理是否成功
        /// </summary>
        public bool Sucesses { get; set; }

        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ResultMessage()
        {
            // A new result reports success with an empty message until a caller records a failure.
            Sucesses = true;
            ErrorMsg = string.Empty;
        }
    }
}
