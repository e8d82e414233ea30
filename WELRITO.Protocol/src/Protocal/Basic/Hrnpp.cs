/*
 * Splits outgoing data into blocks that fit a 1536-byte MTU, each behind a checksummed HrnppHead.
 * It also builds the header-only connect, disconnect and acknowledgement messages. Every builder
 * writes into the one shared _hrnppHead field, so any field a call does not set keeps the value
 * left by the previous call. Encode stamps all blocks of one message with the same packet number
 * _PN, a block index and the block count, then advances _PN. On the receive side,
 * CheckMsgFormatValid checks markers, length and checksum, Decode joins block payloads, and
 * IsDuplicateData compares each packet number with the last one seen.
 */
using System;
using System.Runtime.InteropServices;

namespace WELRITO.Protocal.Basic
{
    public class Hrnpp
    {
        /// <summary>
        /// Restarts outgoing numbering at 1 and sets the last received number to 65535. The next
        /// IsDuplicateData call then reports a duplicate only if that packet carries 65535.
        /// </summary>
        public void ResetPN()
        {
            _PN = 1;
            _LastRecvPN = 65535;
        }
        /// <summary>
        /// MakeDisconnectData and MakeAckData copy Sid into the header; MakeConnectData ignores it
        /// and writes 0x20 instead.
        /// </summary>
        public byte Sid { get; set; }

        public Hrnpp()
        {
            
            // These are the defaults for the shared header. head0, head1 and version are the exact
            // values CheckMsgFormatValid requires on received messages.
            _hrnppHead.head0 = 0x5E;
            _hrnppHead.head1 = 0x6E;
            _hrnppHead.version = 0x01;
            _hrnppHead.opcode = 0x00;
            _hrnppHead.Sid = 0x20;
            _hrnppHead.Did = 0x10;
            _hrnppHead.PN = 0x01;
            _hrnppHead.BN = 0x00;
            _hrnppHead.BTN = 0x01;
            _hrnppHead.protocolType = 0x01;
            _hrnppHead.reserved0 = 0x00;
            _hrnppHead.reserved1 = 0x00;
            _hrnppHead.reserved2 = 0x00;
            _hrnppHead.msgLen = 0x00;  
            _hrnppHead.checkSum = 0x00;

  
        }

        public HrnppPackage Encode(HrnppOpcode opcode,byte[] data, int dataLen)
        {
            // Unlike Hrcpp, a zero length is rejected here, so every encoded message has at least
            // one block carrying data.
            if (0 >= dataLen)
            {
                throw new System.ArgumentException("length of sending data should not less than 0", "len");
            }
            if (data.Length < dataLen)
            {
                throw new System.ArgumentException("length of argument_data should not less than argument_len", "len");
            }

            // sendLen is the payload room in one block. Example with L = sendLen: dataLen 2L+10
            // gives remainDataLen 10 and sendCnt 3, i.e. blocks of L, L and 10 bytes. dataLen
            // exactly L gives remainDataLen 0 and sendCnt 1, i.e. one full block.
            int sendLen = MTULen - Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrnppHead));
            int remainDataLen = (int)dataLen % sendLen;
            int sendCnt = remainDataLen == 0 ? dataLen / sendLen : dataLen / sendLen + 1;
            int offSet = 0;
            HrnppPackage hrnppPackage = new HrnppPackage();

            for (int i = 0; i < sendCnt; i++)
            {                
                offSet = sendLen * i;
                int divideDataLen = 0;
 
                // Every block but the last is full. The last takes the remainder, or a full
                // sendLen when dataLen divides evenly.
                if (sendCnt != i + 1)
                {
                    divideDataLen = sendLen;
                }
                else
                {
                    divideDataLen = remainDataLen == 0 ? sendLen : remainDataLen;
                }

                byte[] temp = new byte[divideDataLen];
                System.Array.Copy(data, offSet, temp, 0, divideDataLen);
                // Each block carries the same _PN, its zero-based index i as BN, and the block
                // count as BTN. MakeAckData echoes these three back to the sender.
                byte[] sendData = EncodeSingle(opcode,temp, (short)divideDataLen, _PN, (UInt16)i, (UInt16)sendCnt);
                hrnppPackage.AddBlock(sendData);                
            }
            // The packet number advances once per message, not per block, which is why all blocks
            // of this message share it.
            ++_PN;

            return hrnppPackage;
        }

        private byte[] EncodeSingle(HrnppOpcode opcode,byte[] data, short dataLen, UInt16 PN, UInt16 BN, UInt16 BTN)
        {
            // msgLen below is the whole block size with the header included. The header is
            // marshalled only after the checksum is known.
            byte[] encodeData = new byte[Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrnppHead)) + dataLen];
            // EncodeSingle sets opcode, PN, BN, BTN, protocolType, msgLen and checksum, but not
            // Sid or Did. Data blocks therefore carry whatever Sid the constructor or the last
            // Make* call left in _hrnppHead.
            _hrnppHead.opcode = (byte)opcode;
            _hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(PN);
            _hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(BN);
            _hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(BTN);
            _hrnppHead.protocolType = 0x01;
            _hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(encodeData.Length));
            // The checksum field must be zero while the sum is taken. CheckMsgFormatValid later
            // sums the header with the stored checksum in place and expects zero for an intact
            // block.
            _hrnppHead.checkSum = 0;
            UInt16 checkSum = CalcCheckSum(_hrnppHead, data, dataLen);
            _hrnppHead.checkSum = checkSum;

            byte[] pHrnppHead = ProtocolCommon.StructToByte(_hrnppHead);
            Array.Copy(pHrnppHead, 0, encodeData, 0, Marshal.SizeOf(_hrnppHead));
            Array.Copy(data, 0, encodeData, Marshal.SizeOf(_hrnppHead), dataLen);

            return encodeData;
        }

        public int Decode(HrnppPackage hrnppPackage, out byte[] decodeData)
        {
            // The first pass sums payload sizes (block size minus header size) to size the output.
            // The second pass copies each block's payload right after the previous one, in the
            // order the blocks sit in the package. The method always returns 0.
            int decodeDataLen = 0;
            for (int i = 0; i < hrnppPackage.GetCount(); ++i)
            {
                decodeDataLen += hrnppPackage.GetBlockSize(i) - Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrnppHead));
            }
            decodeData = new byte[decodeDataLen];
            int pos = 0;
            for (int i = 0; i < hrnppPackage.GetCount(); ++i)
            {
                Array.Copy(hrnppPackage.GetBlock(i), Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrnppHead)), decodeData, pos, hrnppPackage.GetBlockSize(i) - Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrnppHead)));
                pos = pos + hrnppPackage.GetBlockSize(i) - Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrnppHead));

            }
            return (0);
        }

         public byte[] MakeConnectData()
         {
             
             // The connect request is a header only: msgLen equals the header size, PN 0, BN 0,
             // BTN 1, protocolType 0, and Sid is fixed at 0x20 rather than taken from the Sid
             // property. The checksum covers the header alone.
             _hrnppHead.opcode = Convert.ToByte(HrnppOpcode.CN_REQUEST);
             _hrnppHead.Sid = 0x20;
             _hrnppHead.PN = 0;
             _hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.PN);             
             _hrnppHead.BN = 0;
             _hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.BN);             
             _hrnppHead.BTN = 1;
             _hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.BTN);             
             _hrnppHead.protocolType = 0x00;
             _hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(Marshal.SizeOf(_hrnppHead)));
             _hrnppHead.checkSum = 0;
             UInt16 checkSum = CalcCheckSum(_hrnppHead, null, 0);
             _hrnppHead.checkSum = checkSum;
             
             byte[] dataErr = ProtocolCommon.StructToByte(_hrnppHead);
             return dataErr;
         }

         public byte[] MakeDisconnectData()
         {
             
             // Same header-only layout as MakeConnectData, but with the CN_CLOSE opcode and the
             // session id taken from the Sid property.
             _hrnppHead.opcode = Convert.ToByte(HrnppOpcode.CN_CLOSE);
             _hrnppHead.Sid = Sid;
             _hrnppHead.PN = 0;
             _hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.PN);             
             _hrnppHead.BN = 0;
             _hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.BN);             
             _hrnppHead.BTN = 1;
             _hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(_hrnppHead.BTN);             
             _hrnppHead.protocolType = 0x00;
             _hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(Marshal.SizeOf(_hrnppHead)));
             _hrnppHead.checkSum = 0;
             UInt16 checkSum = CalcCheckSum(_hrnppHead, null, 0);
             _hrnppHead.checkSum = checkSum;
             byte[] dataErr = ProtocolCommon.StructToByte(_hrnppHead);
             return dataErr;
         }

         public byte[] MakeAckData(byte[] receivedData, int receivedDataLen, HrnppAckError errCode)
         {
             // The received header is read below, so at least one header's worth of bytes must be
             // present.
             if (Marshal.SizeOf(typeof(HrnppHead)) > receivedDataLen)
             {
                 throw new System.ArgumentException("length of received data should not less than 20", "receivedDataLen");
             }
             if (receivedData.Length < receivedDataLen)
             {
                throw new System.ArgumentException("length of receivedData should not less than receivedDataLen", "receivedDataLen");
             }

             // An acknowledgement is the header alone for ERR_NONE, and the header plus one
             // trailing error-code byte otherwise.
             byte[] dataErr = null;
             
             if ((byte)errCode == (byte)HrnppAckError.ERR_NONE)
             {
                 dataErr = new byte[Marshal.SizeOf(typeof(HrnppHead))];
             }
             else
             {
                 dataErr = new byte[Marshal.SizeOf(typeof(HrnppHead)) + 1];
             }            

             _hrnppHead.opcode = Convert.ToByte(((byte)errCode == (byte)HrnppAckError.ERR_NONE) ? HrnppOpcode.ACK_DATA : HrnppOpcode.ACK_ERROR);
             _hrnppHead.Sid = Sid;
             // PN, BN and BTN are copied from the received header without conversion, so the
             // acknowledgement echoes them in the byte order they arrived in.
             HrnppHead hrnppHead = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
             _hrnppHead.PN = hrnppHead.PN;
             _hrnppHead.BN = hrnppHead.BN;
             _hrnppHead.BTN = hrnppHead.BTN;
             _hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(dataErr.Length));
             _hrnppHead.checkSum = 0;

             // For an error, the checksum is recomputed over the header plus the error byte,
             // because that byte is part of the message; msgLen above already counts it.
             UInt16 checkSum = CalcCheckSum(_hrnppHead, null, 0);
             if ((byte)errCode != (byte)HrnppAckError.ERR_NONE)
             {
                 byte[] temp = new byte[1];
                 temp[0] = (byte)errCode;
                 checkSum = CalcCheckSum(_hrnppHead, temp, 1);
                 // The error byte sits after the header region. The header copy below covers only
                 // the first header-size bytes, so it leaves this byte in place.
                 dataErr[Marshal.SizeOf(typeof(HrnppHead))] = (byte)errCode;
             }
             
             _hrnppHead.checkSum = checkSum;

             byte[] pHrnppHead = ProtocolCommon.StructToByte(_hrnppHead);

             Array.Copy(pHrnppHead, 0, dataErr, 0, Marshal.SizeOf(_hrnppHead));

             return dataErr;
         }

        public bool CheckMsgFormatValid( byte[] receivedData, short receivedDataLen, ref HrnppAckError msgErr)
        {
            // Converts PN, BN, BTN and msgLen for the length checks, then passes the bytes after
            // the header to the private overload. receivedDataLen is taken as the message length
            // and compared there with msgLen.
            HrnppHead hrnppHead = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.PN);
            hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.BN);
            hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.BTN);
            hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.msgLen);
            short dataLen = (short)(receivedDataLen - Marshal.SizeOf(typeof(HrnppHead)));
            byte[] data = new byte[dataLen];
            System.Array.Copy(receivedData, Marshal.SizeOf(typeof(HrnppHead)), data, 0, dataLen);
            return CheckMsgFormatValid(hrnppHead, data, dataLen, ref msgErr);
        }

        private bool CheckMsgFormatValid(HrnppHead hrnppHead, byte[] payload, short dataLen, ref HrnppAckError msgErr)
        {
            // The checks run in a fixed order: marker and version bytes first, then msgLen against
            // MTULen, then msgLen against the received size. The first failure sets msgErr and
            // returns false.
            if (0x5E != hrnppHead.head0 || 0x6E != hrnppHead.head1 || 0x01 != hrnppHead.version)
            {
                msgErr = HrnppAckError.ERR_CONTENT;
                return false;
            }

            if (MTULen < hrnppHead.msgLen)
            {
                msgErr = HrnppAckError.ERR_LENGTH;
                return false;
            }

            if (hrnppHead.msgLen != dataLen + Marshal.SizeOf(typeof(HrnppHead)))
            {
                msgErr = HrnppAckError.ERR_LENGTH;
                return false;
            }

            // A zero checksum field skips checksum verification entirely.
            if (0 != hrnppHead.checkSum)
            {
                // These fields go through ConvertBig_LittleEnd again, undoing the conversion made
                // by the caller, so the sum runs over the header as it was received. With the
                // stored checksum included, an intact message sums to 0.
                hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.PN);
                hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.BN);
                hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.BTN);
                hrnppHead.msgLen = ProtocolCommon.ConvertBig_LittleEnd(Convert.ToUInt16(hrnppHead.msgLen));
                UInt16 shouldCheckSumis = CalcCheckSum(hrnppHead, payload, dataLen);

                if (0 != shouldCheckSumis)
                {
                    msgErr = HrnppAckError.ERR_CHECKSUM;
                    return false;
                }
            }           

            msgErr = HrnppAckError.ERR_NONE;
            return true;
        }

        private UInt16 CalcCheckSum(HrnppHead hrnppHead, byte[] data, short dataLen)
        {
            byte[] pMsg = ProtocolCommon.StructToByte(hrnppHead);

            return CalcCheckSum(pMsg, data, dataLen);
        }

        private UInt16 CalcCheckSum(byte[] hrnppHead, byte[] data, short dataLen)
        {
            // Payload and header are read as 16-bit words, low byte first and high byte times 256,
            // into a 32-bit accumulator. An odd payload's last byte is added as a low byte.
            // Example: payload {0x01, 0x02, 0x03} adds 0x0201, then 0x03. A payload length of zero
            // skips the payload, so null data is fine there.
            UInt32 cksum = 0;
            UInt32 loops = 0;
            short bytes = 0;
            if (0 < dataLen)
            {
                bytes = (short)(dataLen >> 1);
                for (; loops < bytes; loops++)
                {
                    cksum += (UInt32)data[loops * 2] + (UInt32)(data[loops * 2 + 1] * 256);
                }
                bytes = (short)(bytes << 1);
                bytes = (short)(dataLen - bytes);
                if (0 != bytes)
                {
                    cksum += data[dataLen - 1];
                }
            }
            if (null != hrnppHead)
            {
                // The header is summed over Marshal.SizeOf(HrnppHead) / 2 whole words; a null
                // header array skips this part.
                bytes = (short)(Marshal.SizeOf(typeof(HrnppHead)) >> 1);
                loops = 0;
                for (; loops < bytes; loops++)
                {
                    cksum += (UInt32)hrnppHead[loops * 2] + (UInt32)(hrnppHead[loops * 2 + 1] * 256);
                }
            }           

            // Two folds add the carries above bit 15 back into the low 16 bits; the first fold can
            // produce a new carry, hence the second. Example: 0x1FFFF folds to 0x0001 + 0xFFFF =
            // 0x10000, then to 0x0001, and the complement returned is 0xFFFE.
            UInt32 hTemp = cksum;
            hTemp = (cksum >> 16);
            cksum = hTemp + (UInt16)cksum;
            hTemp = (cksum >> 16);
            cksum = hTemp + (UInt16)cksum;           

            return (UInt16)(~cksum);
        }

        public bool IsConnectRequestAccepted(byte[] receivedData, ref byte sid)
        {
            // Accepts only a CN_ACCEPT reply and hands back the reply's Did through sid; sid is
            // left unchanged otherwise. At least one header's worth of bytes is expected.
            HrnppHead hrnppHead = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));

            if ((byte)HrnppOpcode.CN_ACCEPT != hrnppHead.opcode)
            {
                return false;
            }

            sid = hrnppHead.Did;
            return true;
        }

        public bool IsDisonnectRequestAccepted(byte[] receivedData, ref byte sid)
        {
            HrnppHead hrnppHead = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));

            // Mirrors IsConnectRequestAccepted, but for the CN_ACCEPT_CLOSE opcode.
            if ((byte)HrnppOpcode.CN_ACCEPT_CLOSE != hrnppHead.opcode)
            {
                return false;
            }

            sid = hrnppHead.Did;            
            return true;
        }
        
        public bool CheckAckData(byte[] receivedData, ref HrnppAckInfo ackInfo)
        {
            // Only messages of header size or header size + 1 count as acknowledgements. The extra
            // byte, when present, is the error code that MakeAckData appends.
            if (Marshal.SizeOf(typeof(HrnppHead)) != receivedData.Length && 
                Marshal.SizeOf(typeof(HrnppHead)) + 1 != receivedData.Length)
            {
                ackInfo.error = HrnppAckError.ERR_LENGTH;
                
                return false;
            }
            HrnppHead hrnppHead = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.PN);
            hrnppHead.BN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.BN);
            hrnppHead.BTN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.BTN);

            // ACK_DATA returns true without touching ackInfo. ACK_ERROR fills PN, BN and BTN after
            // conversion, plus the error byte if present, then returns false. Any other opcode is
            // reported as ERR_LENGTH.
            if ((byte)HrnppOpcode.ACK_DATA == hrnppHead.opcode)
            {
                return true;
            }
            else if ((byte)HrnppOpcode.ACK_ERROR == hrnppHead.opcode)
            {
                ackInfo.BN = hrnppHead.BN;
                ackInfo.BTN = hrnppHead.BTN;
                ackInfo.PN = hrnppHead.PN;
                if (Marshal.SizeOf(typeof(HrnppHead)) + 1 == receivedData.Length)
                {
                    ackInfo.error = (HrnppAckError)receivedData[Marshal.SizeOf(typeof(HrnppHead))];
                }
                
                return false;
            }
            else
            {
                ackInfo.error = HrnppAckError.ERR_LENGTH;
            }

            return false;
        }

        /// <summary>
        /// Reads only the received bytes, not instance state. It returns false without touching
        /// opcode when the data is shorter than a header.
        /// </summary>
        static public bool GetHrnppOpcode(byte[] receivedData, ref HrnppOpcode opcode)
        {
            if (receivedData.Length < Marshal.SizeOf(typeof(HrnppHead)))
            {
                return false;
            }
            HrnppHead hrnppHead = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            opcode = (HrnppOpcode)hrnppHead.opcode;

            return true;
        }

        public bool IsDuplicateData(byte[] receivedData)
        {
            if (receivedData.Length < Marshal.SizeOf(typeof(HrnppHead)))
            {
                return false;
            }

            bool resualt = false;

            HrnppHead hrnppHead = (HrnppHead)ProtocolCommon.ByteToStruct(receivedData, typeof(HrnppHead));
            hrnppHead.PN = ProtocolCommon.ConvertBig_LittleEnd(hrnppHead.PN);

            // Only consecutive repeats are detected, because the last PN is overwritten on every
            // call. The sequence A, B, A reports no duplicate, while A, A does.
            if (hrnppHead.PN == _LastRecvPN)
            {
                resualt = true;
            }

            _LastRecvPN = hrnppHead.PN;

            return resualt;
        }

        private HrnppHead _hrnppHead = new HrnppHead();
        /// <summary>
        /// Upper bound on a whole block with the header included. Encode derives the payload room
        /// from it, and CheckMsgFormatValid rejects any msgLen above it.
        /// </summary>
        private readonly int MTULen = 1536;
        /// <summary>
        /// Outgoing packet number, starting at 1; ResetPN restores it to 1.
        /// </summary>
        private UInt16 _PN = 0x01;
        private UInt16 _LastRecvPN = 0xffff;
    }
}
