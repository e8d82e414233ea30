/*
 * Event data for a message whose text is fixed at construction, whose kind defaults to
 * SimpleMessage, and whose IsCancel flag a handler can set.
 */
using System;

namespace CommonBase.BaseDefine.CommonDefines
{
    public enum MessageTypeEnum
    {
        SimpleMessage,
        DialogMessage
    }

    public class MessageEventArgs : EventArgs
    {
        public bool IsCancel { get; set; }
        public string Message { get; private set; }

        public MessageTypeEnum MessageType { get; set; }

        public MessageEventArgs(string message, MessageTypeEnum type = MessageTypeEnum.SimpleMessage)
        {
            this.Message = message;
            this.MessageType = type;
        }
    }
}
