using System;
using System.Text;
using DotNet.Log4Net.LogBuilder;

namespace WELRITO.Communication.BasicChannel
{
    /// <summary>
    /// The byte link under ApplicationChannel: open, close, read and write raw bytes. Open returns 0
    /// or a negative code (see ApplicationChannel.GetConnectErrorMessage); Read returns the count
    /// read, 0 when nothing came, negative on error; Write returns 0 or a negative code.
    /// </summary>
    public abstract class ChannelBase
    {
        public abstract int Open();

        public abstract int Close();

        public abstract int Read(byte[] buffer, int count);

        public abstract int Write(byte[] buffer, int count);

        public abstract void RegisterReceivedDataHandle(ReceivedDataHandle DataHandle);

        /// <summary>
        /// Logs the bytes sent or received, as hex, or as text when isText is true.
        /// </summary>
        protected void CommunicationLog(bool isReceive, byte[] data, int index, int length, bool isText)
        {
            if (data == null || length <= 0)
                return;

            string body = isText ? Encoding.ASCII.GetString(data, index, length)
                                 : BitConverter.ToString(data, index, length).Replace('-', ' ');
            Logger.Debug(GetType().Name + (isReceive ? " receive " : " send ") + length + " bytes: " + body);
        }
    }
}
