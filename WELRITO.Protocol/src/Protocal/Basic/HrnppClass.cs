/*
 * Implements a block-based link protocol. Hrnpp splits outgoing payloads into frames within a
 * 1536-byte limit, builds connect, disconnect and acknowledgement frames, and validates, checksums
 * and deduplicates received frames. Each header carries a message number PN shared by all blocks
 * of one message, a block index BN, a block total BTN, the whole frame length msgLen and a
 * one's-complement checksum; PN, BN, BTN and msgLen are stored byte-reversed. Every frame builder
 * mutates the single _hrnppHead field, so values one call sets persist into the next frame.
 * HrnppPackage collects one message's frames, and ProtocolCommon marshals headers to and from
 * bytes.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;


namespace WELRITO.Protocal.Basic
{
    /// <summary>
    /// Hrnpp协议类
    /// 该协议是一个连接协议分层协议，格式为：HrnppHead+data
    /// 该协议适用与多包消息组合后为切分前消息结构（HrnppHead）
    /// </summary>
    public class Hrnpp
    {
        /// <summary>
        /// Sid is overwritten by the connect, disconnect and ack builders, but Did, version and the
        /// markers 94 and 110 stay as set here; received frames must carry the same markers and
        /// version to pass CheckMsgFormatValid.
        /// </summary>
        public Hrnpp()
        {
            _hrnppHead.head0 = 94;
            _hrnppHead.head1 = 110;
            _hrnppHead.version = 1;
            _hrnppHead.opcode = Convert.ToByte(0);
            _hrnppHead.Sid = 32;
            _hrnppHead.Did = 16;
            _hrnppHead.PN = 1;
            _hrnppHead.BN = 0;
            _hrnppHead.BTN = 1;
            _hrnppHead.protocolType = 1;
            _hrnppHead.reserved0 = 0;
            _hrnppHead.reserved1 = 0;
            _hrnppHead.reserved2 = 0;
            _hrnppHead.msgLen = 0;
            _hrnppHead.checkSum = 0;
        }

        private HrnppHead _hrnppHead = new HrnppHead();
        /// <summary>
        /// This is the upper bound for a whole frame, header included. Encode sizes blocks so
        /// header plus payload never exceeds it, and received frames with a larger msgLen fail with
        /// ERR_LENGTH.
        /// </summary>
        private readonly int MTULen = 1536;   // 1536 - MTU(USB数据包  最大的数据量)
        /// <summary>
        /// 协议序列号
        /// </summary>
        private ushort _PN = 1;
        /// <summary>
        /// These hold the last PN and BN seen by IsDuplicateData, in host order. The first frame
        /// received is compared with PN 65535 and BN 0, the default of _LastRecvBN.
        /// </summary>
        private ushort _LastRecvPN = 65535;
        private ushort _LastRecvBN;

        /// <summary>
        /// 会话Id
        /// </summary>
        public byte Sid { get; set; }

        /// <summary>
        /// 重置，如开启通道时重置PN，否则重启程序后PN无法从1开始
        /// 
        /// BN 是包号，连续包就不能重置
        /// </summary>
        public void ResetPN()
        {
            // Only the send counter and the remembered receive PN are reset; _LastRecvBN keeps its
            // value.
            _PN = 1;
            _LastRecvPN = 65535;
        }

        #region 上位机发送接口
        /// <summary>
        /// 编码数据为Rfnpp数据格式
        /// </summary>
        /// <returns>
        /// 若为多包则返回多个编码后的数据bytes数组
        /// </returns>
        public HrnppPackage Encode(HrnppOpcode opcode, byte[] data, int dataLen)
        {
            // An empty payload throws, so every Encode produces at least one block.
            if (!(0 < dataLen))
                throw new ArgumentException("length of sending data should not less than 0", "len");
            if (data.Length < dataLen)
                throw new ArgumentException("length of argument_data should not less than argument_len", "len");

            // Payload room R per block is the frame limit minus the header. Example: dataLen 2R+10
            // gives lastBlockLen 10 and three blocks of R, R and 10 bytes; dataLen exactly 2R
            // gives lastBlockLen 0 and two full blocks.
            int nominalPackagedLen = MTULen - Marshal.SizeOf(typeof(HrnppHead));
            int lastBlockLen = dataLen % nominalPackagedLen;
            int nominalBlocks = (lastBlockLen == 0) ? dataLen / nominalPackagedLen : dataLen / nominalPackagedLen + 1;

            HrnppPackage hrnppPackage = new HrnppPackage();
            for (int i = 0; i < nominalBlocks; i++)
            {
                byte[] singleBlockData;
                int singleBlockLen = 0;
                // Every block but the last is full. The last takes the remainder, or a full R when
                // dataLen divides evenly.
                if ((i + 1) != nominalBlocks)
                    singleBlockLen = nominalPackagedLen;
                else
                    singleBlockLen = (lastBlockLen == 0) ? nominalPackagedLen : lastBlockLen;

                singleBlockData = new byte[singleBlockLen];
                System.Array.Copy(data, i * nominalPackagedLen, singleBlockData, 0, singleBlockLen);

                // All blocks share the current PN and carry their index as BN and the block count
                // as BTN. The block length always fits in a short because it stays below the frame
                // limit.
                byte[] singlePackData = EncodeSingle(opcode, singleBlockData, (short)singleBlockLen, this._PN, (ushort)i, (ushort)nominalBlocks);
                hrnppPackage.AddBlock(singlePackData);
            }
            
            // PN advances once per message, not once per block, and only after all blocks have
            // been built.
            this._PN++;

            return hrnppPackage;
        }
        /// <summary>
        /// Builds one frame into the shared header. The checkSum field is zeroed before summing, so
        /// the stored value makes the sum over the finished frame come out to 0, which is what the
        /// private CheckMsgFormatValid tests.
        /// </summary>
        private byte[] EncodeSingle(HrnppOpcode opcode, byte[] data, short dataLen, ushort PN, ushort BN, ushort BTN)
        {
            byte[] returnBuffer = new byte[Marshal.SizeOf(typeof(HrnppHead)) + dataLen];

            // base protocol info.
            _hrnppHead.opcode = (byte)opcode;
            // PN, BN and BTN are written byte-reversed. msgLen below is the whole frame length
            // including the header, not just the payload length.
            _hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(PN);
            _hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(BN);
            _hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(BTN);
            // protocolType is set back to 1 here because MakeConnectData and MakeDisconnectData
            // leave 0 in the shared header.
            _hrnppHead.protocolType = 1;

            // data section length.
            _hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(returnBuffer.Length));

            // CheckSum
            _hrnppHead.checkSum = 0;
            ushort checkSum = CalcCheckSum(_hrnppHead, data, dataLen);
            _hrnppHead.checkSum = checkSum;

            // package head+data to buffer for sending.
            byte[] headerArray = ProtocolCommon.StructToByte(_hrnppHead);
            // The checksum is copied as computed, without the byte reversal applied to PN, BN, BTN
            // and msgLen.
            Array.Copy(headerArray, 0, returnBuffer, 0, Marshal.SizeOf(_hrnppHead));
            Array.Copy(data, 0, returnBuffer, Marshal.SizeOf(_hrnppHead), dataLen);

            return returnBuffer;
        }
        #endregion 上位机发送接口

        #region 上位机接收接口
        /// <summary>
        /// Concatenates the payloads of every frame in the package in list order, stripping one
        /// header from each. It makes no checks of its own and always returns 0, so order and
        /// completeness are whatever the package holds, which IsPackageCompleted can verify.
        /// </summary>
        public int Decode(HrnppPackage hrnppPackage, out byte[] decodeData)
        {
            // The first pass sizes the output so the second pass can copy each payload at a
            // running offset. Example: frames of H+100 and H+40 bytes give 140 bytes, with the
            // second payload copied at offset 100.
            int outputDataLen = 0;
            for (int i = 0; i < hrnppPackage.GetCount(); i++)
                outputDataLen += hrnppPackage.GetBlockSize(i) - Marshal.SizeOf(typeof(HrnppHead));

            decodeData = new byte[outputDataLen];
            int offset = 0;
            for (int i = 0; i < hrnppPackage.GetCount(); i++)
            {
                System.Array.Copy(hrnppPackage.GetBlock(i), Marshal.SizeOf(typeof(HrnppHead)), decodeData, offset, hrnppPackage.GetBlockSize(i) - Marshal.SizeOf(typeof(HrnppHead)));
                offset += hrnppPackage.GetBlockSize(i) - Marshal.SizeOf(typeof(HrnppHead));
            }             
            
            return 0;
        }
        #endregion 上位机接收接口

        /// <summary>
        /// Builds a header-only connect request with Sid fixed at 32, PN and BN 0, one block,
        /// protocolType 0, and msgLen equal to the header size. PN and BN are 0 either way, while
        /// BTN 1 is stored reversed like any other BTN.
        /// </summary>
        public byte[] MakeConnectData()
        {
            this._hrnppHead.opcode = Convert.ToByte(HrnppOpcode.CN_REQUEST);
            _hrnppHead.Sid = 32;
            _hrnppHead.PN = 0;
            _hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.PN);
            _hrnppHead.BN = 0;
            _hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.BN);
            _hrnppHead.BTN = 1;
            _hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.BTN);
            _hrnppHead.protocolType = Convert.ToByte(0);

            _hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(Marshal.SizeOf(_hrnppHead)));

            // Computer checksum
            _hrnppHead.checkSum = 0;
            ushort checkSum = CalcCheckSum(_hrnppHead, null, 0);
            _hrnppHead.checkSum = checkSum;

            byte[] returnArray = ProtocolCommon.StructToByte(_hrnppHead);

            return returnArray;
        }
        /// <summary>
        /// Same shape as MakeConnectData, but with CN_CLOSE and the Sid property instead of the
        /// fixed 32.
        /// </summary>
        public byte[] MakeDisconnectData()
        {
            this._hrnppHead.opcode = Convert.ToByte(HrnppOpcode.CN_CLOSE);
            _hrnppHead.Sid = this.Sid;
            _hrnppHead.PN = 0;
            _hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.PN);
            _hrnppHead.BN = 0;
            _hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.BN);
            _hrnppHead.BTN = 1;
            _hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.BTN);
            _hrnppHead.protocolType = Convert.ToByte(0);

            _hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(Marshal.SizeOf(_hrnppHead)));

            // Computer checksum
            _hrnppHead.checkSum = 0;
            ushort checkSum = CalcCheckSum(_hrnppHead, null, 0);
            _hrnppHead.checkSum = checkSum;

            byte[] returnArray = ProtocolCommon.StructToByte(_hrnppHead);

            return returnArray;
        }
        /// <summary>
        /// Acknowledges a received frame by echoing its PN, BN and BTN exactly as received, so they
        /// stay in wire order without conversion. When errCode is ERR_NONE the frame is header
        /// only; otherwise one extra byte after the header holds the code. protocolType is not set
        /// here, so it keeps whatever the previous builder left.
        /// </summary>
        public byte[] MakeAckData(byte[] receivedData, int receivedDataLen, HrnppAckError errCode)
        {
            if (Marshal.SizeOf(typeof(HrnppHead)) > receivedDataLen)
                throw new ArgumentException("length of received data should not less than 20", "receivedDataLen");
            if (receivedData.Length < receivedDataLen)
                throw new System.ArgumentException("length of receivedData should not less than receivedDataLen", "receivedDataLen");

            byte[] returnArray = null;
            if (errCode == HrnppAckError.ERR_NONE)
                returnArray = new byte[Marshal.SizeOf(typeof(HrnppHead))];
            else
                returnArray = new byte[Marshal.SizeOf(typeof(HrnppHead)) + 1];

            // The opcode is ACK_DATA when the code's byte value is 0, and ACK_ERROR otherwise.
            this._hrnppHead.opcode = Convert.ToByte(((byte)errCode == 0) ? HrnppOpcode.ACK_DATA : HrnppOpcode.ACK_ERROR);
            _hrnppHead.Sid = this.Sid;

            HrnppHead recvHrnppHeader = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            _hrnppHead.PN = recvHrnppHeader.PN;
            _hrnppHead.BN = recvHrnppHeader.BN;
            _hrnppHead.BTN = recvHrnppHeader.BTN;            

            _hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(returnArray.Length));            

            // Computer checksum
            _hrnppHead.checkSum = 0;
            ushort checkSum = CalcCheckSum(_hrnppHead, null, 0);
            // When an error byte follows, the header-only sum is replaced, so the stored checksum
            // also covers that byte.
            if ((byte)errCode != 0)
            {
                byte[] temparray = new byte[1];
                temparray[0] = (byte)errCode;
                checkSum = CalcCheckSum(_hrnppHead, temparray, 1);
                returnArray[Marshal.SizeOf(typeof(HrnppHead))] = (byte)errCode;            
            }            
            _hrnppHead.checkSum = checkSum;

            // Copy struct to back data section.
            byte[] headerArray = ProtocolCommon.StructToByte(_hrnppHead);
            Array.Copy(headerArray, 0, returnArray, 0, Marshal.SizeOf(typeof(HrnppHead)));

            return returnArray;
        }


        /// <summary>
        /// 接受到下位机发送过来的数据，首先要进行数据格式的检查
        /// Header、Data_Len是大端模式
        /// 
        /// RFNPP不校验其他包是否到达
        /// </summary>
        /// <param name="receivedData">接收到的数据包</param>
        /// <param name="receivedDataLen">接收到的数据包的长度</param>
        public bool CheckMsgFormatValid(byte[] receivedData, short receivedDataLen, ref HrnppAckError msgErr)
        {
            // Convert into struct for comparation.
            HrnppHead checkHrnppHeader = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            // PN, BN, BTN and msgLen go to host order before the header is handed on. The private
            // overload reverses them again before checksumming, so the re-serialized header
            // matches the received bytes.
            checkHrnppHeader.PN = ProtocolCommon.ConvertBig_LittleEnd(checkHrnppHeader.PN);
            checkHrnppHeader.BN = ProtocolCommon.ConvertBig_LittleEnd(checkHrnppHeader.BN);
            checkHrnppHeader.BTN = ProtocolCommon.ConvertBig_LittleEnd(checkHrnppHeader.BTN);
            checkHrnppHeader.msgLen = ProtocolCommon.ConvertBig_LittleEnd(checkHrnppHeader.msgLen);

            // receivedDataLen must cover at least a full header; a shorter value makes dataLen
            // negative and the array allocation below throws.
            short dataLen = (short)(receivedDataLen - Marshal.SizeOf(typeof(HrnppHead)));
            byte[] payload = new byte[dataLen];
            Array.Copy(receivedData, Marshal.SizeOf(typeof(HrnppHead)), payload, 0, dataLen );

            return CheckMsgFormatValid(checkHrnppHeader, payload, dataLen, ref msgErr);
        }

        /// <summary>
        /// 计算校验和  - 召回状态从下位机获得的数据为原始的校验和. 不需要再次计算, 否则就有麻烦
        /// 
        /// Rfnpp中checkSum字段为实际的受否校验和，应为32位的uint类型（此处参考IEEE文档）
        /// 但是为了方便下位机的开发，此处将原uint类型分为两个uint16类型（即原uint高16位和低16位），
        /// 单独传送计算校验和则只取uint16的部分。
        /// 故而返回长度为4的byte数组，前两位为校验和，后两位为高16位的0。
        /// </summary>
        /// <param name="receivedData"></param>
        public byte[] CalcCheckSum(byte[] receivedData, short receivedDataLen)
        {
            // Recomputes the checksum of a received frame with its checksum field zeroed. PN, BN,
            // BTN and msgLen are back in wire order when the sum is taken here.
            HrnppHead headStruct = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            headStruct.PN = ProtocolCommon.ConvertBig_LittleEnd(headStruct.PN);
            headStruct.BN = ProtocolCommon.ConvertBig_LittleEnd(headStruct.BN);
            headStruct.BTN = ProtocolCommon.ConvertBig_LittleEnd(headStruct.BTN);
            headStruct.msgLen = ProtocolCommon.ConvertBig_LittleEnd(headStruct.msgLen);

            short dataLen = (short)(receivedDataLen - Marshal.SizeOf(typeof(HrnppHead)));
            byte[] payload = new byte[dataLen];
            Array.Copy(receivedData, Marshal.SizeOf(typeof(HrnppHead)), payload, 0, dataLen);

            // With the stored checksum zeroed, the result is the value a sender would compute for
            // this frame, rather than the 0 that a verification sum including the checksum gives.
            headStruct.checkSum = 0;
            headStruct.PN = ProtocolCommon.ConvertBig_LittleEnd(headStruct.PN);
            headStruct.BN = ProtocolCommon.ConvertBig_LittleEnd(headStruct.BN);
            headStruct.BTN = ProtocolCommon.ConvertBig_LittleEnd(headStruct.BTN);
            headStruct.msgLen = ProtocolCommon.ConvertBig_LittleEnd(headStruct.msgLen);
            uint checkSum = CalcCheckSum(headStruct, payload, dataLen);

            // The ushort sum is widened to uint, so BitConverter returns four bytes whose two
            // high-order bytes are zero.
            return BitConverter.GetBytes(checkSum);
        }
        /// <summary>
        /// Checks run in this order: markers and version, msgLen against the limit, msgLen against
        /// the actual size, and finally the checksum. The first failure sets msgErr. Example: a
        /// 30-byte payload needs msgLen equal to the header size plus 30.
        /// </summary>
        private bool CheckMsgFormatValid(HrnppHead hrnppHead, byte[] payload, short dataLen, ref HrnppAckError msgErr)
        {
            // Check heard0, heard1, version(heard must be valid)
            if (!(94 == hrnppHead.head0 && 110 == hrnppHead.head1) ||
                !(1 == hrnppHead.version))
            {
                msgErr = HrnppAckError.ERR_CONTENT;
                return false;
            }

            // msgLen(header's data len filed) must be <= MTULen and equal total data length
            if (MTULen < hrnppHead.msgLen)
            {
                msgErr = HrnppAckError.ERR_LENGTH;
                return false;
            }
            if (!(hrnppHead.msgLen == (dataLen + Marshal.SizeOf(typeof(HrnppHead)))))
            {
                msgErr = HrnppAckError.ERR_LENGTH;
                return false;
            }

            // compute check-sum
            if (hrnppHead.checkSum != 0)
            {
                // A zero checkSum field skips verification entirely. Otherwise the converted
                // fields go back to wire order, and summing the header with its stored checksum
                // plus the payload gives 0 for an intact frame.
                hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.PN);
                hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.BN);
                hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.BTN);
                hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(hrnppHead.msgLen));

                ushort checkSum = CalcCheckSum(hrnppHead, payload, dataLen);

                if (0 != checkSum)
                {
                    msgErr = HrnppAckError.ERR_CHECKSUM;
                    return false;
                }
            }

            msgErr = HrnppAckError.ERR_NONE;
            return true;
        }
        /// <summary>
        /// 计算校验和 - 参考IP包校验和计算方法
        /// </summary>
        /// <param name="hrnppHead"> HrnppHead</param>
        /// <param name="dataLen"> data长度</param>
        /// <param name="data"> 数据</param>
        /// <returns> 校验和 </returns>
        private ushort CalcCheckSum(HrnppHead hrnppHead, byte[] data, short dataLen)
        {
            // The header is summed in the byte form StructToByte produces, the same form that is
            // sent.
            byte[] byteHead = ProtocolCommon.StructToByte(hrnppHead);
            return CalcCheckSum(byteHead, data, dataLen);
        }
        /// <summary>
        /// Computes an IP-style checksum. Payload and header are summed as 16-bit words with the
        /// first byte as the low byte, an odd final payload byte is added on its own, and carries
        /// are folded back twice before the one's complement. Example: a sum of 0x1FFFE folds to
        /// 0x1 + 0xFFFE = 0xFFFF, the second fold keeps 0xFFFF, and the complement returns 0.
        /// </summary>
        private ushort CalcCheckSum(byte[] hrnppHead, byte[] data, short dataLen)
        {
            uint checksum = 0;            
            uint i;
            short w;

            // A non-positive dataLen skips the payload, which lets the frame builders pass null
            // data with length 0. Because dataLen is a short, at most 16383 words of at most
            // 0xFFFF are added, so the payload part of the sum stays below 2^30.
            if (0 < dataLen)
            {
                w = (short)(dataLen >> 1);
                for (i = 0; i < w; i++)
                    checksum += (uint)(data[i * 2] + (data[i * 2 + 1] << 8));
                w <<= 1;
                w = (short)(dataLen - w);
                // w is now 1 for an odd length, and that last byte is added unpaired.
                if (w != 0)
                    checksum += (data[dataLen - 1]);
            }            

            if (null != hrnppHead)
            {
                // Only whole 16-bit words of the header are summed.
                w = (short)(Marshal.SizeOf(typeof(HrnppHead)) >> 1);
                for (i = 0; i < w; i++)
                    checksum += (uint)(hrnppHead[i * 2] + (hrnppHead[i * 2 + 1] << 8));
            }

            uint temp = checksum;
            temp = checksum >> 16;
            checksum = temp + (ushort)(checksum);
            temp = checksum >> 16;
            checksum = temp + (ushort)(checksum);
            return (ushort)(~checksum);
        }

        /// <summary>
        /// Accepts only a frame whose opcode byte is 253 and returns the frame's Did field through
        /// sid. There is no length check here, so a full header is expected.
        /// </summary>
        public bool IsConnectRequestAccepted(byte[] receivedData, ref byte sid)
        {
            HrnppHead rnHeader = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            if (!(253 == rnHeader.opcode))
                return false;

            sid = rnHeader.Did;
            return true;
        }
        /// <summary>
        /// Same as IsConnectRequestAccepted, but for opcode 250.
        /// </summary>
        public bool IsDisonnectRequestAccepted(byte[] receivedData, ref byte sid)
        {
            HrnppHead rnHeader = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            if (!(250 == rnHeader.opcode))
                return false;

            sid = rnHeader.Did;
            return true;
        }
        /// <summary>
        /// 上位机发送数据后由下位机发送的应答情况
        /// </summary>
        /// <param name="receivedData">上位机数据</param>
        /// <param name="ackInfo">应答数据</param>
        public bool CheckAckData(byte[] receivedData, ref HrnppAckInfo ackInfo)
        {
            // Only a bare header, or a header plus one error byte, is a valid acknowledgement
            // length.
            if (!(Marshal.SizeOf(typeof(HrnppHead)) == receivedData.Length) &&
                !(Marshal.SizeOf(typeof(HrnppHead)) + 1 == receivedData.Length))
            {
                ackInfo.error = HrnppAckError.ERR_LENGTH;
                return false;
            }

            // Opcode 16 returns true without touching ackInfo. Every other outcome returns false,
            // and any opcode other than 16 or 255 is reported as ERR_LENGTH.
            HrnppHead receivedHrnppHead = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            receivedHrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(receivedHrnppHead.PN);
            receivedHrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(receivedHrnppHead.BN);
            receivedHrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(receivedHrnppHead.BTN);            

            // Check type
            // 16: ACK正确
            if (16 == receivedHrnppHead.opcode)
                return true;
            else if (255 == receivedHrnppHead.opcode)
            {
                // For opcode 255 the acknowledged PN, BN and BTN are reported in host order. The
                // error byte is read only when present, so a header-only 255 frame leaves
                // ackInfo.error unchanged.
                ackInfo.BN = receivedHrnppHead.BN;
                ackInfo.BTN = receivedHrnppHead.BTN;
                ackInfo.PN = receivedHrnppHead.PN;

                if (Marshal.SizeOf(typeof(HrnppHead)) + 1 == receivedData.Length)
                    ackInfo.error = (HrnppAckError)receivedData[Marshal.SizeOf(typeof(HrnppHead))];
            }
            else
                ackInfo.error = HrnppAckError.ERR_LENGTH;

            return false;
        }        

        /// <summary>
        /// Reads the opcode byte without any format or checksum check; it returns false only when
        /// the buffer is shorter than a header.
        /// </summary>
        public static bool GetHrnppOpcode(byte[] receivedData, ref HrnppOpcode opcode)
        {
            if (receivedData.Length < Marshal.SizeOf(typeof(HrnppHead)))
            {
                return false;
            }
            
            HrnppHead checkHrnppHeader = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            opcode = (HrnppOpcode)checkHrnppHeader.opcode;

            return true;
        }

        /// <summary>
        /// Compares against the PN and BN from the previous call, and every call with a full header
        /// overwrites them. All blocks of one message share a PN, so the block number tells the
        /// next block of a message from a block sent again.
        /// </summary>
        public bool IsDuplicateData(byte[] receivedData)
        {
            if (receivedData.Length < Marshal.SizeOf(typeof(HrnppHead)))
            {
                return false;
            }
            
            bool repeat = false;

            HrnppHead checkHrnppHeader = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            checkHrnppHeader.PN = ProtocolCommon.ConvertBig_LittleEnd(checkHrnppHeader.PN);
            checkHrnppHeader.BN = ProtocolCommon.ConvertBig_LittleEnd(checkHrnppHeader.BN);

            if (checkHrnppHeader.PN == this._LastRecvPN && checkHrnppHeader.BN == this._LastRecvBN)
            {
                repeat = true;
            }
            this._LastRecvPN = checkHrnppHeader.PN;
            this._LastRecvBN = checkHrnppHeader.BN;

            
            return repeat;
        }
    }


    /// <summary>
    /// 多包消息包体
    /// </summary>
    public class HrnppPackage
    {
        /// <summary>
        /// Holds the encoded frames, header included, in the order added; Hrnpp.Decode and
        /// IsPackageCompleted both rely on this order.
        /// </summary>
        private List<byte[]> _packageBlocks = new List<byte[]>();

        /// <summary>
        /// An index at or past Count returns null here and 0 from GetBlockSize. A negative index is
        /// not caught, and the list indexer throws.
        /// </summary>
        public byte[] GetBlock(int index)
        {
            if (!(index < this._packageBlocks.Count))
                return null;

            return this._packageBlocks[index];
        }
        public int GetBlockSize(int index)
        {
            if (!(index < this._packageBlocks.Count))
                return 0;

            return this._packageBlocks[index].Length;
        }
        /// <summary>
        /// Returns the count after adding, which is also the 1-based position of the new block.
        /// </summary>
        public int AddBlock(byte[] data)
        {
            this._packageBlocks.Add(data);

            return this._packageBlocks.Count;
        }
        /// <summary>
        /// Throws on an empty package, since index -1 is passed to RemoveAt.
        /// </summary>
        public void RemoveLast()
        {
            this._packageBlocks.RemoveAt(this._packageBlocks.Count-1);
        }
        public int GetCount()
        {
            return this._packageBlocks.Count;
        }
        public void Clear()
        {
            this._packageBlocks.Clear();
        }
        /// <summary>
        /// Reads the header of one stored frame and returns its PN, BN, BTN and msgLen in host
        /// order.
        /// </summary>
        private HrnppPackageBlockInfo GetPackageInfo(int index)
        {
            if (!(index < this._packageBlocks.Count))
                throw new ArgumentException("index >= _packageBlocks.Count", "index");

            byte[] singleBlock = this.GetBlock(index);
            HrnppHead singleHead = (HrnppHead)ProtocolCommon.ByteToStruct(singleBlock, typeof(HrnppHead));

            HrnppPackageBlockInfo returnPackageInfo = new HrnppPackageBlockInfo();
            returnPackageInfo.PN = ProtocolCommon.ConvertBig_LittleEnd(singleHead.PN);
            returnPackageInfo.BN = ProtocolCommon.ConvertBig_LittleEnd(singleHead.BN);
            returnPackageInfo.BTN = ProtocolCommon.ConvertBig_LittleEnd(singleHead.BTN);
            returnPackageInfo.msgLen = ProtocolCommon.ConvertBig_LittleEnd(singleHead.msgLen);

            return returnPackageInfo;
        }

        /// <summary>
        /// Check package 
        /// 1. every package PN is same
        /// 2. every package BTN is same and is number of blocks
        /// 3. every package BN is sequential.
        /// </summary>
        public bool IsPackageCompleted(ref HrnppPackageError err)
        {
            // Example: three frames, all with PN 7 and BTN 3 and with BN 0, 1, 2, pass; BN in the
            // order 0, 2, 1 fails with BN_Not_Sequential at the second frame. On an empty package
            // the BTN check reads element 0 of an empty list and throws.
            int nBlocks = this._packageBlocks.Count;

            List<HrnppPackageBlockInfo> packageInfoList = new List<HrnppPackageBlockInfo>();
            for (int i = 0; i < nBlocks; i++)
                packageInfoList.Add(this.GetPackageInfo(i));

            // Only PN is compared across blocks; BTN is taken from the first block alone.
            foreach (HrnppPackageBlockInfo packageInfo in packageInfoList)
            {
                if (packageInfo.PN != packageInfoList[0].PN)
                {
                    err = HrnppPackageError.PN_Different;
                    return false;
                }
            }

            // Check that BTN equals the number of blocks.
            if (nBlocks != packageInfoList[0].BTN)
            {
                err = HrnppPackageError.BTN_Different;
                return false;
            }

            for (int i = 0; i < nBlocks; i++)
            {
                // BN must equal the block's position, so blocks have to be added in order starting
                // at 0.
                if (i != packageInfoList[i].BN )
                {
                    err = HrnppPackageError.BN_Not_Sequential;
                    return false;                    
                }
            }

            // Check that whether have last block.
            if (nBlocks != packageInfoList[0].BTN)
            {
                err = HrnppPackageError.Package_NotCompleted;
                return false;
            }

            err = HrnppPackageError.Package_Completed;
            return true;
        }
    }





    /// <summary>
    /// 协议基类，提供协议的解析类，未来对于其他协议，可直接参考Hrcpp和HrnppListenner来编写代码
    /// </summary>
    public class ProtocolCommon
    {
        /// <summary>
        /// Reverses the two bytes whatever the host order, so 0x1234 becomes 0x3412. Applying it
        /// twice restores the value, which is why the same call is used both for writing and for
        /// reading fields.
        /// </summary>
        public static ushort ConvertBig_LittleEnd(ushort value)
        {
            Byte[] dataByte = System.BitConverter.GetBytes(value);
            Array.Reverse(dataByte);
            ushort retValue = System.BitConverter.ToUInt16(dataByte, 0);
            return retValue;
        }
        /// <summary>
        /// The four-byte version works the same way: 0x11223344 becomes 0x44332211.
        /// </summary>
        public static uint ConvertBig_LittleEnd(uint value)
        {
            Byte[] dataByte = System.BitConverter.GetBytes(value);
            Array.Reverse(dataByte);
            uint retValue = System.BitConverter.ToUInt32(dataByte, 0);
            return retValue;
        }

        /// <summary> 结构体转byte数组 </summary>
        public static byte[] StructToByte(object structObj)
        {
            //得到结构体的大小
            int size = System.Runtime.InteropServices.Marshal.SizeOf(structObj);
            //创建byte数组
            byte[] bytes = new byte[size];
            //分配结构体大小的内存空间
            IntPtr structPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            //将结构体拷到分配好的内存空间
            System.Runtime.InteropServices.Marshal.StructureToPtr(structObj, structPtr, false);
            //从内存空间拷到byte数组
            System.Runtime.InteropServices.Marshal.Copy(structPtr, bytes, 0, size);
            //释放内存空间
            System.Runtime.InteropServices.Marshal.FreeHGlobal(structPtr);
            //返回byte数组
            return bytes;
        }
        /// <summary> byte数组转结构体 </summary>
        public static object ByteToStruct(byte[] data, Type type)
        {
            //得到结构体的大小
            int size = System.Runtime.InteropServices.Marshal.SizeOf(type);
            //byte数组长度小于结构体的大小
            if (size > data.Length)
            {
                //返回空
                return null;
            }
            //分配结构体大小的内存空间
            IntPtr structPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            //将byte数组拷到分配好的内存空间
            System.Runtime.InteropServices.Marshal.Copy(data, 0, structPtr, size);
            //将内存空间转换为目标结构体
            object structObj = System.Runtime.InteropServices.Marshal.PtrToStructure(structPtr, type);
            //释放内存空间
            System.Runtime.InteropServices.Marshal.FreeHGlobal(structPtr);
            //返回结构体
            return structObj;
        }
    }
}
