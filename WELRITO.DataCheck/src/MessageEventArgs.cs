/*
 * Message payload passed to MessageHandler callbacks; the text is fixed at construction, while the
 * type, simple by default, and IsCancel stay settable.
 */
using System;
namespace WELRITO.DataCheck
{
    public class MessageEventArgs:EventArgs
    {

        public bool IsCancel { get; set; }
        public string Message { get; private set; }
        public MessageTypeEnum MessageType { get; set; }

        public MessageEventArgs(string message, MessageTypeEnum type = MessageTypeEnum.SimpleMessage)
        {
            Message = message;
            MessageType = type;
        }
    }

    public enum MessageTypeEnum
    {
        SimpleMessage,
        DialogMessage
    }
}
