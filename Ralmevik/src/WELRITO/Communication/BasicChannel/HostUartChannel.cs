/*
 * A serial channel that exchanges packets with a device by writing into and reading from its
 * memory through HostIO, instead of streaming bytes over the port. Write looks up two device
 * addresses the first time it runs. It then clears a request byte at address 0x05, copies the
 * payload to Addr in 128-byte chunks, and sets that byte to 0xA5. Unless the payload's fourth byte
 * is 0x10, it then polls ReceiveAddr for a reply. Replies are queued under _readLock, and each
 * Read call dequeues one of them. Each failing step of Read and Write returns its own negative
 * code.
 */
using System;
using System.Collections.Generic;
using DotNet.Log4Net.LogBuilder;
using System.IO.Ports;
using Ralmevik.Host;
using System.IO;
using Ralmevik.Host.Contact;
using HostSerialPort = Ralmevik.Host.HostSerialPort;

namespace WELRITO.Communication.BasicChannel
{
    public class HostUartChannel : UartChannel
    {
        public const int DefaultHostBaudRate = 921600;

        /// <summary>
        /// Device memory address that outgoing payload chunks are written to, loaded once by Write.
        /// </summary>
        public uint Addr
        {
            get { return _addr; }
            set { _addr = value; }
        }

        /// <summary>
        /// Device memory address that Write polls for reply packets, loaded once alongside Addr.
        /// </summary>
        public uint ReceiveAddr
        {
            get { return _receiveAddr; }
            set { _receiveAddr = value; }
        }

        uint _addr = 0;
        /// <summary>
        /// Guards _receiveData, which Write enqueues into and Read dequeues from.
        /// </summary>
        object _readLock = new object();
        public uint _receiveAddr = 0;
        private byte[] _readDataBuff = new byte[2000];
        private int _readDataLen = 0;
        private Queue<byte[]> _receiveData = new Queue<byte[]>();
        /// <summary>
        /// Set only after both address lookups succeed, so a failed lookup is attempted again on
        /// the next Write.
        /// </summary>
        private bool _hasReadStartAddr = false;

        public HostUartChannel(string port, int baudRate)
            : base(port, baudRate)
        {
            // The port uses XOnXOff flow control with DTR on and RTS off, and its write timeout is
            // five times the read timeout taken from HostSerialPort.
            SerialPort.Handshake = Handshake.XOnXOff;
            SerialPort.DtrEnable = true;
            SerialPort.RtsEnable = false;
            SerialPort.BaudRate = baudRate;
            SerialPort.ReadTimeout = HostSerialPort.HostPort.WaitMiniSecs;
            SerialPort.WriteTimeout = HostSerialPort.HostPort.WaitMiniSecs*5;
        }

        public HostUartChannel(string port, int baudRate, int dataBits, Parity parity, StopBits stopBits)
            : base(port, baudRate, dataBits, parity, stopBits)
        {
            SerialPort.Handshake = Handshake.XOnXOff;
            SerialPort.DtrEnable = true;
            SerialPort.RtsEnable = false;
            SerialPort.BaudRate = baudRate;
            SerialPort.ReadTimeout = HostSerialPort.HostPort.WaitMiniSecs;
            SerialPort.WriteTimeout = HostSerialPort.HostPort.WaitMiniSecs*5;
        }

        /// <summary>
        /// Returns -1 for a null buffer, -2 when count exceeds the buffer, -3 when the port is
        /// closed, and 0 when no packet is queued. Otherwise it returns the length of the one
        /// packet it dequeues.
        /// </summary>
        public override int Read(byte[] buffer, int count)
        {
            if(buffer == null)
            {
                return -1;
            }
            if(buffer.Length < count)
            {
                return -2;
            }
            if(!SerialPort.IsOpen)
            {
                return -3;
            }

            int n = 0;
            try
            {
                lock(_readLock)
                {
                    if(_receiveData == null || (_receiveData.Count == 0))
                    {
                        return n;
                    }
                    else
                    {
                        byte[] data = _receiveData.Dequeue();
                        // Copies the whole dequeued packet whatever count is; Write sizes queued
                        // packets at 20 bytes or at a header length from 20 to 2000 bytes.
                        Array.Copy(data, buffer, data.Length);
                        n = data.Length;
                    }
                }


                return n;
            }
            catch(TimeoutException)
            {
                n = 0 ;
            }
            catch (Exception e)
            {
                // Any other failure is logged with message, source and stack trace and reported as
                // -5.
                n = -5;
                Logger.Warn(e.Message);
                Logger.Warn(e.Source);
                Logger.Warn(e.StackTrace);
            }
            return n;
        }


        /// <summary>
        /// Returns 0 on success, whether or not a reply was queued. Each failing step returns its
        /// own code: -4 for the address lookup, -5 to -7 for the request and payload writes, -8 to
        /// -10 for the reply, and -11 to -14 for caught exceptions.
        /// </summary>
        public override int Write(byte[] buffer, int count)
        {
            if(buffer == null)
            {
                return -1;
            }
            if (buffer.Length < count)
            {
                return -2;
            }
            if(!SerialPort.IsOpen)
            {
                return -3;
            }
            // Logs the outgoing bytes before any device access, so they are logged even when a
            // later step fails.
            this.CommunicationLog(false, buffer, 0, count, false);
            int n = 0;
            try
            {
                if (!_hasReadStartAddr)
                {
                    // Reads one 4-byte word at 0x81C00270, and BinaryReader decodes its first four
                    // bytes from HostIO.Instance.ReceiveData as a little-endian uint.
                    bool isRead = ReadAddressMemory(SerialPort, 1, 0x81C00270, 2);
                    if (isRead)
                    {
                        using (MemoryStream ms = new MemoryStream(HostIO.Instance.ReceiveData))
                        {
                            using (BinaryReader br = new BinaryReader(ms))
                            {
                                this.Addr = br.ReadUInt32();
                            }
                        }
                    }
                    else
                    {
                        return -4;
                    }

                    // The second lookup works the same way at 0x81C0026C and supplies the address
                    // that replies are polled from.
                    isRead = ReadAddressMemory(SerialPort, 1, 0x81C0026C, 2);
                    if(isRead)
                    {
                        using (MemoryStream ms = new MemoryStream(HostIO.Instance.ReceiveData))
                        {
                            using (BinaryReader br = new BinaryReader(ms))
                            {
                                this.ReceiveAddr = br.ReadUInt32();
                            }
                        }
                    }
                    else
                    {
                        return -4;
                    }
                  

                    _hasReadStartAddr = true;
                }

                // Clears the request byte at 0x05 with access type 0x84 before any payload bytes
                // are copied to Addr.
                byte[] rxHostRequest = new byte[1] { 0 };
                bool ret = WriteAddressSRAM(SerialPort, rxHostRequest, 0x05, 0x84);
                if (!ret)
                {
                    return -5;
                }

                int dataLen = count;

                // Pads the length up to a multiple of four, with zero bytes because the new array
                // starts zeroed. For example, count 13 gives 13 % 4 = 1, so dataLen = 13 + 3 = 16.
                if (count % 4 != 0)
                {
                    dataLen = count + (4 - count % 4);
                }

                byte[] realData = new byte[dataLen] ;
                Array.Copy(buffer, realData, count);
                bool isWaitForRead = true;
                // A 0x10 at index 3 makes Write return without waiting for a reply. With count 0
                // the array is empty, so this index throws and is reported as -14.
                if(realData[3]==0x10)
                {
                    isWaitForRead = false;
                }
                // Splits the padded data into full 128-byte chunks and a remainder. For example,
                // dataLen 300 writes chunks at Addr and Addr+128, then the last 44 bytes at
                // Addr+256.
                int every_packet_len = 128;
                int count_x = dataLen / every_packet_len;
                int count_y = dataLen % every_packet_len;
                for (int i = 0; i < count_x; i++)
                {
                    byte[] realData1 = new byte[every_packet_len];
                    Array.Copy(realData, i * every_packet_len, realData1, 0, every_packet_len);
                    ret = WriteAddressSRAM(SerialPort, realData1, (uint)(Addr + i * every_packet_len), 0x83);
                    if (!ret)
                    {
                        return -6;
                    }
                }

                if (count_y > 0)
                {
                    byte[] realData1 = new byte[count_y];
                    Array.Copy(realData, count_x * every_packet_len, realData1, 0, count_y);
                    ret = WriteAddressSRAM(SerialPort, realData1, (uint)(Addr + count_x * every_packet_len), 0x83);
                    if (!ret)
                    {
                        return -6;
                    }
                }


                // Only after the whole payload is in place is the request byte at 0x05 set to
                // 0xA5.
                rxHostRequest[0] = 0xA5;
                ret = WriteAddressSRAM(SerialPort, rxHostRequest, 0x05, 0x84);
                if(!ret)
                {
                    return -7;
                }

                if(!isWaitForRead)
                {
                    return n;
                }

                byte[] rxData = null;
                int readLen = 20;
                byte[] packet = null;
                int retry = 0;
                bool isBigDataFinish = false;

                retry = 0;
                // Makes up to five polls of 5 words (20 bytes). A failed read, or data without the
                // 0x5e 0x6e marker, waits one second. A marked header with byte 3 equal to 0x10 is
                // queued as a 20-byte packet, and later reads move to ReceiveAddr+20. Any other
                // marked header ends the loop. Every pass uses up one attempt, queued ones
                // included.
                while (retry < 5)
                {

                    rxData = new byte[20];
                    if (isBigDataFinish)
                    {
                        ret = ReadAddressMemory(SerialPort, 5, ReceiveAddr + 20, 2);
                    }
                    else
                    {
                        ret = ReadAddressMemory(SerialPort, 5, ReceiveAddr, 2);
                    }
                    if (!ret)
                    {

                        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                    }
                    else
                    {
                        if (HostIO.Instance.ReceiveData[0] == 0x5e &&
                            HostIO.Instance.ReceiveData[1] == 0x6e)
                        {
                            if (HostIO.Instance.ReceiveData[3] == (byte)0x10)
                            {

                                this.CommunicationLog(true, HostIO.Instance.ReceiveData, 0, readLen, false);
                                packet = new byte[readLen];
                                Array.Copy(HostIO.Instance.ReceiveData, packet, readLen);

                                lock (_readLock)
                                {
                                    _receiveData.Enqueue(packet);
                                }
                                isBigDataFinish = true;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
                        }


                    }
                    retry++;
                }


                // The loop reaches five only when no attempt broke out, so no final header was
                // found.
                if (retry == 5)
                {
                    return -8;
                }
                Array.Copy(HostIO.Instance.ReceiveData, rxData, 20);
                // The header's bytes 16 and 17 give the total reply length, high byte first. For
                // example, 0x01 and 0x2C give 300.
                readLen = rxData[16] << 8 | rxData[17];
                if (readLen < 20 || readLen > 2000)
                {
                    return -9;
                }


                if (isBigDataFinish)
                {
                    // Reads the whole reply from the offset where its header was found, rounded up
                    // to whole words. For example, 300 bytes gives 75 words and 301 bytes gives
                    // 76.
                    ret = ReadAddressMemory(SerialPort, (int)Math.Ceiling(readLen / (decimal)4), ReceiveAddr + 20, 2);
                }
                else
                {
                    ret = ReadAddressMemory(SerialPort, (int)Math.Ceiling(readLen / (decimal)4), ReceiveAddr, 2);
                }

                if (!ret)
                {
                    return -10;
                }
                else
                {

                    // The queued packet holds the first readLen bytes, header included, so Read
                    // returns exactly readLen bytes for it.
                    this.CommunicationLog(true, HostIO.Instance.ReceiveData, 0, readLen, false);
                    packet = new byte[readLen];
                    Array.Copy(HostIO.Instance.ReceiveData, packet, readLen);

                    lock (_readLock)
                    {
                        _receiveData.Enqueue(packet);
                    }

                }
            }
            catch (TimeoutException)
            {
                // Timeouts from the port are reported as -11.
                n = -11;
                Logger.Error("_serialPort.Write timeout -e");
            }
            
            catch (System.IO.IOException ex)
            {
                // Logs each entry of the exception's Data dictionary to help diagnose port I/O
                // failures, then reports -12.
                Logger.Warn("_serialPort.Write Exception:" + ex.Message);

                if(ex.Data.Keys != null)
                {
                    Logger.Warn("data:");
                    foreach(var item in ex.Data.Keys)
                    {
                        Logger.Warn(item.ToString() + " " + ex.Data[item].ToString());
                    }
                }
                n = -12;
            }
            catch(InvalidOperationException)
            {
                // Arrives here when either helper below sees ERROR_DEVICE_NOT_OPENED, and is
                // reported as -13.
                n = -13;
                Logger.Error("_serialPort open error");
            }
            catch (Exception ex)
            {
                // Any other exception, including an index error from a short payload, is reported
                // as -14.
                n = -14;
                Logger.Error("_serialPort.Write other error -e:" + ex.Message);
            }

            return n;
        }

        /// <summary>
        /// Returns true on OK and false on other errors, but throws InvalidOperationException when
        /// the device is not opened so that Write reports -13. On success the bytes are left in
        /// HostIO.Instance.ReceiveData for the caller to read right away. Write passes len as a
        /// count of 4-byte words, for example 5 for a 20-byte header.
        /// </summary>
        public bool ReadAddressMemory(SerialPort serialPort,
                                      int len,
                                      uint addr,
                                      byte dataAccessType = 0x02,
                                      int bufferSize = 0x000A)
        {
            HOST_RESULT ret = HostIO.Instance.ReadAddressMemory(serialPort,
                                                                  len, 
                                                                  addr,
                                                                  dataAccessType,
                                                                  bufferSize);
            if (ret == HOST_RESULT.OK)
                return true;
            else
            {
                if (ret == HOST_RESULT.ERROR_DEVICE_NOT_OPENED)
                {
                    throw new System.InvalidOperationException();
                }
                return false;
            }
        }


        /// <summary>
        /// Sends through this channel's own SerialPort, since the serialPort argument is not passed
        /// on. Results map the same way as in ReadAddressMemory, with ERROR_DEVICE_NOT_OPENED
        /// raised as InvalidOperationException.
        /// </summary>
        public bool WriteAddressSRAM(SerialPort serialPort,
                                     byte[] bin,
                                     uint addr,
                                     byte dataAccessType = 0x83)
        {
            HOST_RESULT result = HostIO.Instance.WriteAddressSRAM(this.SerialPort,
                                                                          bin,
                                                                          addr,
                                                                          dataAccessType);

            if (result == HOST_RESULT.OK)
                return true;
            else
            {
                if (result == HOST_RESULT.ERROR_DEVICE_NOT_OPENED)
                {
                    throw new System.InvalidOperationException();
                }
                return false;
            }
        }
    }
}
