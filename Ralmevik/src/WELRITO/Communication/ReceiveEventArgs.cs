/*
 * Carries an opcode and the bytes received with it as the data of a receive event.
 */
using System;

namespace WELRITO.Communication
{
    /// <summary>
    /// API FRAME event 
    /// </summary>
    public class ReceiveEventArgs:EventArgs
    {
        public UInt32 Opcode
        {
            get;
            set;
        }

        public byte[] ReceivedData
        {
            get;
            set;
        }
    }
}
