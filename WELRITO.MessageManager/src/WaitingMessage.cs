namespace WELRITO.MessageManager
{
    /// <summary>
    /// 等待消息
    /// </summary>
    public class WaitingMessage
    {
        /// <summary>
        /// 等待消息
        /// </summary>
        public WaitingMessage(bool isBusy, string message)
        {
            // Both values are stored exactly as passed; a null message is kept with no check.
            IsBusy = isBusy;
            Message = message;
        }

        /// <summary>
        /// 通讯是否繁忙
        /// </summary>
        public bool IsBusy { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string Message { get; set; }
    }
}
