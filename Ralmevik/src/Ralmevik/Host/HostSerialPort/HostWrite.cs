/*
 * Builds and sends one request frame. Write sets the address, access type and payload, computes an
 * XOR checksum, and lays the frame out with a two-byte length. It then replaces every 0x5C, 0x11
 * and 0x13 byte with a two-byte escape before the bytes go to the serial port. Write fixes the
 * order of these steps: CalCheckSum must run before ToBytes, because ToBytes writes CRCNum into
 * the frame.
 */
using Ralmevik.Host.Contact;
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;

namespace Ralmevik.Host.HostSerialPort
{
    public class HostWrite : HostPacket
    {
        public byte[] DataPay
        {
            protected get { return _dataPay; }
            set { _dataPay = value; }
        }
        private byte[] _dataPay = null;

        /// <summary>
        /// 通过数据pay的长度调整编号
        /// </summary>
        public int DataPayLen
        {
            get { return _dataPayLen; }
            set { _dataPayLen = value; }
        }
        private int _dataPayLen = 0;

        /// <summary>
        /// 目标串口
        /// </summary>
        public SerialPort SerialPort
        {
            get;
            private set;
        }

        public HostWrite(SerialPort serialPort)
        {
            SerialPort = serialPort;
        }


        /// <summary>
        /// 数据组包
        /// </summary>
        /// <returns></returns>
        public byte[] ToBytes()
        {
            if (DataPay != null)
            {
                DataPayLen = DataPay.Length;
            }
            // Length is 6 plus the payload length; for example, it is 7 for the one-byte read
            // requests that HostIO sends.
            Length = (UInt16)(6 + (DataPay != null ? DataPay.Length : 0));

            using (MemoryStream ms = new MemoryStream())
            {
                byte[] bytes;
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    byte[] lengthByte = BitConverter.GetBytes(Length);

                    bw.Write(this.Header);
                    // Writes the length high byte first. On a little-endian host, BitConverter
                    // puts the low byte at index 0, so a length of 7 goes out as 0x00 0x07.
                    bw.Write(lengthByte[1]);
                    bw.Write(lengthByte[0]);
                    bw.Write(this.DataType);
                    bw.Write(this.DataAccessType);
                    bw.Write(this.WRAddress);

                    if (DataPay != null)
                    {
                        bw.Write(DataPay);
                    }

                    bw.Write(this.CRCNum);
                }

                bytes = ms.ToArray();
                UInt16 transPacket = 0;
                using (MemoryStream tms = new MemoryStream())
                {
                    using (BinaryWriter tbw = new BinaryWriter(tms))
                    {
                        // Escaping covers every byte of the laid-out frame, including the header
                        // and the checksum.
                        foreach (byte b in bytes)
                        {
                            //处理帧头处理转移序列
                            switch (b)
                            {
                                case 0x5C:
                                    // BinaryWriter writes a UInt16 low byte first, so 0x5C goes
                                    // out as 0x5C 0xA3, 0x11 as 0x5C 0xEE and 0x13 as 0x5C 0xEC.
                                    // HostRead undoes this by XORing the byte after 0x5C with
                                    // 0xFF.
                                    transPacket = 0xA35C;
                                    break;

                                case 0x11:
                                    transPacket = 0xEE5C;
                                    break;

                                case 0x13:
                                    transPacket = 0xEC5C;
                                    break;

                                default:
                                    transPacket = 0;
                                    break;
                            }

                            if (transPacket != 0)
                                tbw.Write(transPacket);
                            else
                                tbw.Write(b);
                        }
                    }
                    return tms.ToArray();
                }
            }
        }

        /// <summary>
        /// 计算直接CRC的字节数，然后把CRC字节注册到CRC成员
        /// </summary>
        public void CalCheckSum()
        {
            Byte sum = 0;

            byte[] ba_L = BitConverter.GetBytes(WRAddress);
            // XORs the type, the access type and the four address bytes, then each payload byte;
            // the header and length are not included.
            sum = (byte)(DataType ^ DataAccessType ^ ba_L[0] ^ ba_L[1] ^ ba_L[2] ^ ba_L[3]);
            if (DataPay != null)
            {
                for (int i = 0; i < DataPay.Length; i++)
                {
                    sum ^= DataPay[i];
                }
            }
            CRCNum = (byte)sum;
        }

        /// <summary>
        /// 发送数据给USB接口
        /// </summary>
        public HOST_RESULT Write(UInt32 addr, byte[] dataPay, byte dataAccessType)
        {
            this.WRAddress = addr;
            this.DataPay = dataPay;

            this.DataAccessType = dataAccessType;
            CalCheckSum();
            byte[] packet = ToBytes();

            // A serial failure surfaces as an exception from SerialPort.Write, which HostIO
            // catches. Otherwise the result is always OK.
            SerialPort.Write(packet, 0, packet.Length);

            return HOST_RESULT.OK;
        }
    }
}
