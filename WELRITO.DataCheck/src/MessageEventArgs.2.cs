/*
 * Carries message text and whether it should be shown simply or as a dialog to the MessageHandler
 * callbacks that rules receive; IsCancel stays writable for the receiver.
 */
using System;
namespace WELRITO.DataCheck
{
    public enum MessageTypeEnum
    {
        SimpleMessage = 0,
        DialogMessage = 1
    }

    public class MessageEventArgs:EventArgs
    {
        public bool IsCancel
        {
            get;
            set;
        }

        public string Message
        {
            get;
            private set;
        }

        public MessageTypeEnum MessageType
        {
            get;
            set;
        }

        public MessageEventArgs(string message, MessageTypeEnum type = MessageTypeEnum.SimpleMessage)
        {
            this.Message = message;
            this.MessageType = type;
        }
    }
}
