/*
 * Splits memory reads and writes into bursts of DUMP_BURST_SIZE and sends them as escaped frames
 * through HostWrite, reading the replies through HostRead. A read sends one request frame per
 * four-byte address and then waits PerPacketWaitForDevice. It then collects one reply per request,
 * checks each reply against the expected frame ID with ValidateRxPacket, and appends its data
 * bytes to ReceiveData. A write cuts the input into payload chunks at rising addresses and stops
 * at the first failure. Serial exceptions become HOST_RESULT codes, and the single Instance keeps
 * ReceiveData between calls.
 */
using System;
using System.Linq;
using Ralmevik.Host.Contact;
using System.IO.Ports;
using Ralmevik.Host.HostSerialPort;
using System.IO;
using System.Threading;

namespace Ralmevik.Host
{
    public class HostIO : HostContact
    {
        /// <summary>
        /// A single shared instance. Each successful read replaces ReceiveData, so callers copy it
        /// right after the call.
        /// </summary>
        public static readonly HostIO Instance = new HostIO();

        public byte[] ReceiveData { get; private set; }

        public byte ReadIDGen
        {
            get { return _readIDGen; }
        }
        /// <summary>
        /// This is the starting ID for each burst. Nothing in this class changes it, so every burst
        /// numbers its requests from 0x01.
        /// </summary>
        private byte _readIDGen = 0x01;

        private HostIO()
        { }

        /// <summary>
        /// 从寄存器读取一块数据
        /// </summary>
        /// <param name="serialPort"></param>
        /// <param name="addr"></param>
        public HOST_RESULT ReadAddressMemory(SerialPort serialPort, int len, UInt32 addr, byte dataAccessType = 0x02, int bufferSize = 10)
        {
            try
            {
                if (serialPort == null || !serialPort.IsOpen)
                    return HOST_RESULT.ERROR_DEVICE_NOT_OPENED;

                // len is a count of four-byte addresses, and zero is refused before anything is
                // sent.
                if (len == 0)
                    return HOST_RESULT.ERROR_INVALID_VALUE;

                // Both buffers are cleared so that stale bytes from earlier traffic are not taken
                // as a reply to this request.
                serialPort.DiscardInBuffer();
                serialPort.DiscardOutBuffer();

                int totalLength = len;
                Byte frameID = 0x11;
                Byte readIDGen = this.ReadIDGen;
                Byte[] dataBuff = new Byte[1] { readIDGen };

                HOST_RESULT ret;
                HostWrite hostPacket = new HostWrite(serialPort);
                int thisLength = 0;

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    do
                    {
                        frameID = this.ReadIDGen;
                        readIDGen = this.ReadIDGen;
                        //每轮计算所发次数
                        thisLength = (len > DUMP_BURST_SIZE) ? DUMP_BURST_SIZE : len;
                        len -= thisLength;
                        //按对应的读内存数量发出数据
                        for (int i = 0; i < thisLength; i++, addr += 4)
                        {
                            // Each request carries its one-byte ID as its only payload, and the
                            // reply to it is matched later through frameID.
                            dataBuff[0] = readIDGen;

                            ret = hostPacket.Write(addr, dataBuff, dataAccessType);
                            if (ret != HOST_RESULT.OK)
                                return ret;

                            // IDs step by one. After an ID of 0x00 has been sent, the next one is
                            // 0x02, so the sequence runs 0xFF, 0x00, 0x02.
                            if (readIDGen.Equals(0x0))
                            {
                                readIDGen += 1;
                            }
                            readIDGen += 1;
                        }

                        // Gives the device time to answer the whole burst before any replies are
                        // read.
                        Thread.Sleep(HostContact.PerPacketWaitForDevice);

                        HostRead packetRead = new HostRead(serialPort);
                        for (int i = 0; i < thisLength; i++)
                        {
                            while (true)
                            {
                                // Read blocks until bufferSize decoded bytes of a frame have been
                                // collected. A silent port ends with a TimeoutException, which is
                                // caught below.
                                ret = packetRead.Read(bufferSize);
                                if (ret != HOST_RESULT.OK)
                                    return ret;

                                int dataLen = 0;
                                if (packetRead.ReceiveData != null) dataLen = packetRead.ReceiveData.Length;
                                if (dataLen > 5)
                                {
                                    // A frame whose byte at index 4 is 0x00 does not count as a
                                    // reply, so another frame is read for the same request.
                                    if (packetRead.ReceiveData[4] == 0x00)
                                    {
                                        continue;
                                    }

                                    // A reply that fails validation against the expected ID stops
                                    // the whole read with ERROR_INVALID_VALUE, and the raw frame
                                    // is left in ReceiveData.
                                    if (HostContact.ValidateRxPacket(packetRead.ReceiveData, packetRead.ReceiveData.Length, frameID) == 0)
                                    {
                                        this.ReceiveData = packetRead.ReceiveData;
                                        return HOST_RESULT.ERROR_INVALID_VALUE;
                                    }


                                    // frameID follows the same stepping as readIDGen, so it equals
                                    // the ID that was sent in the request this reply answers.
                                    if (frameID.Equals(0x0))
                                    {
                                        frameID += 1;
                                    }
                                    frameID += 1;

                                    // Copies from index 5 up to, but not including, the last byte.
                                    // With the default bufferSize of 10 that is indexes 5 to 8:
                                    // four bytes per address, which matches addr += 4.
                                    for (int j = 5; j < (dataLen - 1); j++)
                                    {
                                        bw.Write(packetRead.ReceiveData[j]);
                                    }
                                }
                                break;


                            }
                        }
                    } while (len > 0);
                    // Reached only when every burst succeeded, so ReceiveData holds the data for
                    // all requested addresses, in address order.
                    this.ReceiveData = ms.ToArray();
                }
                return HOST_RESULT.OK;
            }
            catch (TimeoutException)
            {
                // This comes from ReadByte or Write exceeding the port timeouts that the caller
                // set.
                return HOST_RESULT.ERROR_READ_TIMEOUT;
            }
            catch (InvalidOperationException)
            {
                return HOST_RESULT.ERROR_DEVICE_NOT_OPENED;
            }
            catch (IOException)
            {
                return HOST_RESULT.ERROR_DEVICE_NOT_OPENED;
            }
            catch
            {
                // Exceptions not mapped above propagate unchanged.
                throw;
            }
        }


        /// <summary>
        /// 写一块数据
        /// </summary>
        /// <param name="serialPort">串口</param>
        /// <param name="bin">bin额数据</param>
        /// <param name="dataAccessType">0x83:R3写访问</param>
        /// <param name="addr">起始数据</param>
        /// <returns></returns>
        public HOST_RESULT WriteAddressSRAM(SerialPort serialPort, byte[] bin, UInt32 addr, byte dataAccessType = 0x83)
        {
            try
            {
                if (serialPort == null || !serialPort.IsOpen)
                    return HOST_RESULT.ERROR_DEVICE_NOT_OPENED;
                serialPort.DiscardOutBuffer();

                //过滤返回值
                HOST_RESULT hostResult = HOST_RESULT.ERROR_INVALID_VALUE;

                HostWrite hostPacket = new HostWrite(serialPort)
                {
                    WRAddress = addr,
                    DataAccessType = dataAccessType
                };

                // A null bin throws here and passes through the final catch. An empty bin gives a
                // loop of 0, and the method returns ERROR_INVALID_VALUE without writing anything.
                int len = bin.Length;
                // This is ceiling division. With a burst size of 64 and 150 bytes, loop is 2 + 1 =
                // 3, giving chunks of 64, 64 and 22 bytes.
                long loop = (len / DUMP_BURST_SIZE) + ((len % DUMP_BURST_SIZE == 0) ? 0 : 1);

                int k = 1;
                for (int i = 0; i < loop; i++)
                {
                    // Only the last chunk can be shorter; its length is whatever remains after the
                    // full chunks.
                    if (i == loop - 1)
                    {
                        using (MemoryStream ms = new MemoryStream())
                        using (BinaryWriter bw = new BinaryWriter(ms))
                        {
                            for (int j = 0; j < (len - (DUMP_BURST_SIZE * i)); j++)
                            {
                                bw.Write(bin[DUMP_BURST_SIZE * i + j]);
                            }

                            // Each chunk address is advanced by the byte count of the earlier
                            // chunks, so the third chunk in the example above goes to addr + 128.
                            hostResult = hostPacket.Write((uint)(addr + (i * DUMP_BURST_SIZE)), ms.ToArray(), dataAccessType);
                        }
                    }
                    else
                    {
                        using (MemoryStream ms = new MemoryStream())
                        using (BinaryWriter bw = new BinaryWriter(ms))
                        {
                            for (int j = 0; j < DUMP_BURST_SIZE; j++)
                            {
                                bw.Write(bin[DUMP_BURST_SIZE * i + j]);
                            }
                            hostResult = hostPacket.Write((uint)(addr + (i * DUMP_BURST_SIZE)), ms.ToArray(), dataAccessType);
                        }
                    }
                    
                    //串口硬件缓存，一次发送数据长度有限制，循环的次数不宜过多，增加延时.
                    if (i % 29 == 0)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                    // Stops at the first chunk whose result is not OK, and that result is
                    // returned.
                    if (hostResult != HOST_RESULT.OK)
                        break;
                }
                return hostResult;
            }
            catch (TimeoutException)
            {
                return HOST_RESULT.ERROR_WRITE_TIMEOUT;
            }
            catch (InvalidOperationException)
            {
                return HOST_RESULT.ERROR_DEVICE_NOT_OPENED;
            }
            catch (ArgumentException)
            {
                return HOST_RESULT.ERROR_INVALID_VALUE;
            }
            catch (IOException)
            {
                return HOST_RESULT.ERROR_DEVICE_NOT_OPENED;
            }
            catch
            {
                throw;
            }
        }
    }
}
