/*
 * Integer tokens that pair Messenger senders with handlers; a handler receives a message only when
 * both sides use the same value and payload type.
 */
namespace WELRITO.BaseMain
{
    public static class MessageId
    {
        public const int StateChanged = 1;// 窗口状态改变消息
        public const int Loaded = 2;// 窗口已加载消息
        public const int Closed = 3;// 窗口关闭消息
        public const int SettingCompleted = 5;// 设置已完成消息
        public const int LanguageSettingCompleted = 6;// 语种设置已完成消息
    }
}
