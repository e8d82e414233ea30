/*
 * Decodes one incoming frame from the serial port, byte by byte, into ReceiveData. It waits for
 * the start byte and undoes the 0x5C escaping that HostWrite applies. It starts over if the fourth
 * decoded byte is not SXS_DEBUG_RMC, and stops after bufSize decoded bytes.
 */
using System.Linq;
using Ralmevik.Host.Contact;
using System.IO.Ports;
using System.IO;

namespace Ralmevik.Host.HostSerialPort
{
    public class HostRead : HostPacket
    {
        public byte[] ReceiveData
        {
            get;
            private set;
        }

        public SerialPort SerialPort
        {
            get;
            private set;
        }


        public HostRead(SerialPort serialPort)
        {
            SerialPort = serialPort;
        }

        /// <summary>
        /// 阻塞式的从串口读取
        /// </summary>
        /// <returns></returns>
        public HOST_RESULT Read(int bufSize = 10)
        {
            byte data;
            byte headerFlags = 0;
            byte dataLen = 0;
            bool transLast = false;

            MemoryStream ms = new MemoryStream();
            BinaryWriter bw = new BinaryWriter(ms);

            // There is no timeout of its own here; a silent port ends with the TimeoutException
            // from SerialPort.ReadByte. When OK is returned, ReceiveData is exactly bufSize bytes
            // long, and a bufSize of 0 or less gives an empty array.
            while (dataLen < bufSize)
            {
                data = (byte)SerialPort.ReadByte();

                // Bytes before the start byte are dropped, and the start byte itself is kept as
                // the first byte of the frame.
                if (headerFlags != HostContact.SXS_RMT_START_FRM)
                {
                    //读取包头4字节确认数据
                    if (data != HostContact.SXS_RMT_START_FRM)
                        continue;
                    else
                        headerFlags = HostContact.SXS_RMT_START_FRM;
                }

                //转义后数据
                if (transLast == false && data == 0x5C)
                {
                    // The 0x5C marker is not stored or counted. The byte after it is XORed with
                    // 0xFF, so 0x5C 0xEE decodes to 0x11.
                    transLast = true;
                    continue;
                }
                if (transLast)
                {
                    transLast = false;
                    data = (byte)(data ^ 0xFF);
                }

                bw.Write(data);
 
                dataLen++;
                // A frame whose fourth byte is not SXS_DEBUG_RMC is dropped; headerFlags is
                // cleared, so collection waits for a new start byte.
                if (dataLen == 4 && (data != HostContact.SXS_DEBUG_RMC))
                { 
                    dataLen = 0;
                    headerFlags = 0;
                    bw.Dispose();
                    ms.Dispose();
                    ms = new MemoryStream();
                    bw = new BinaryWriter(ms);
                }
            }

            this.ReceiveData = ms.ToArray();
            bw.Dispose();
            ms.Dispose();

            return HOST_RESULT.OK;
        }
    }
}
