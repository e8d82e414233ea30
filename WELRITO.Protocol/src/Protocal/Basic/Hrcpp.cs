/*
 * Frames an application opcode and payload behind a fixed header, and takes such frames apart
 * again. Encode fills one reused header struct with the byte-reversed opcode, a running sequence
 * number and the payload length. It then marshals the header and appends the payload. Decode first
 * runs CheckMsgValid, then copies out the bytes after the header and reverses the opcode back. The
 * marker values 10 and 11 set in the constructor are what CheckMsgValid looks for, and the
 * sequence counter is instance state, so each Encode call on the same object advances it.
 */
using System;
using System.Runtime.InteropServices;

namespace WELRITO.Protocal.Basic
{
    /// <summary>
    /// Hrcpp协议类
    /// 该协议格式为： HrcppHead+data
    /// </summary>
    public class Hrcpp
    {        
        /// <summary>
        /// 构造
        /// </summary>
        public Hrcpp()
        {
            // Every encoded header carries these two marker values, and CheckMsgValid rejects any
            // frame whose head0 and head1 differ from them.
            _head.head0 = 10;
            _head.head1 = 11;
        }

        /// <summary>
        /// All Encode calls share this header. Only opcode, sequenceID and payloadLen are rewritten
        /// per call, so the markers set in the constructor persist.
        /// </summary>
        private HrcppHead _head = new HrcppHead();

        //序列号。 客户端向服务器发送的请求和服务端返回的应答中序列号是一致，增加可靠性。取值不能为0
        private uint _sequenceID = 0;


        /// <summary>
        /// 根据具体的操作编码和数据，编码成符合此协议的数据。
        /// </summary>
        /// <param name="opcode"> 操作编码</param>
        /// <param name="data"> 发送数据的buffer</param>
        /// <param name="dataLen"> 发送数据的长度</param>
        /// <returns> 编码后的数据buffer</returns>
        public byte[] Encode(uint opcode, byte[] data, int dataLen)
        {
            // A zero length is allowed and yields a header-only frame; data may then be null
            // because it is neither checked nor copied.
            if (0 > dataLen)
                throw new ArgumentException("length of encode data should not less than 0", "dataLen");

            if (dataLen > 0)
            {
                if (data == null)
                    throw new System.ArgumentException("argument_data is null", "data");
                if (data.Length < dataLen)
                    throw new System.ArgumentException("length of argument_data should not less than argument_len", "len");
            }            

            // 根据输入的具体数据，编码特定的协议头和数据包。
            _head.opcode = ProtocolCommon.ConvertBig_LittleEnd(opcode);        // 此处注意大小端的转换
            // Zero is skipped. The first call sends 1 and leaves the counter at 2, and after
            // 0xFFFFFFFF is sent the increment wraps to 0, which the next call turns back into 1.
            if (_sequenceID == 0)
                _sequenceID = 1;
            _head.sequenceID = ProtocolCommon.ConvertBig_LittleEnd(_sequenceID++);
            // The length field is 16 bits wide, so dataLen is cast to ushort before its bytes are
            // reversed.
            _head.payloadLen = ProtocolCommon.ConvertBig_LittleEnd((ushort)dataLen);


            // 重新创建byte[]包，把协议头和具体数据都塞进去
            byte[] arrayReturn = new byte[Marshal.SizeOf(typeof (HrcppHead)) + dataLen];

            // 拷貝数据到发送缓冲区
            // copy argument's data to send buffer                    
            Array.Copy(ProtocolCommon.StructToByte(_head), 0, arrayReturn, 0, Marshal.SizeOf(_head));
            // The payload goes right after the header bytes; only the first dataLen bytes of data
            // are copied, so a larger buffer may be passed.
            if (dataLen > 0)
                Array.Copy(data, 0, arrayReturn, Marshal.SizeOf(_head), dataLen);

            return arrayReturn;
        }




        /// <summary>
        /// 解码服务器端发送的数据包
        /// </summary>
        /// <param name="receicedData">服务器发送的数据包缓存</param>
        /// <param name="receicedDataLen">服务器发送的数据包数据长度</param>
        /// <param name="decodeData">数据包包含的数据</param>
        /// <param name="opcode">服务器数据的操作编码</param>
        /// <returns>0 genuine message; 1  wrong message</returns>
        public int Decode(byte[] receicedData, int receicedDataLen, out byte[] decodeData, out uint opcode)
        {
            // A length too short for a header, or a buffer smaller than the stated length, is a
            // caller error and throws, whereas malformed content is reported through the return
            // value.
            if (Marshal.SizeOf(typeof(HrcppHead)) > receicedDataLen)
                throw new ArgumentException("length of receicedData should not less than 12", "receicedDataLen");
            if (receicedData.Length < receicedDataLen)
                throw new ArgumentException("length of receicedData should not less than receicedDataLen", "receicedDataLen");

            if (false == CheckMsgValid(receicedData, receicedDataLen))
            {
                decodeData = null;
                opcode = 0;
                return 1;
            }

            // The payload is everything between the header and receicedDataLen; CheckMsgValid has
            // already required this to equal the header's payloadLen.
            decodeData = new byte[receicedDataLen - Marshal.SizeOf(typeof(HrcppHead))];
            Array.Copy(receicedData, Marshal.SizeOf(typeof(HrcppHead)), decodeData, 0, receicedDataLen - Marshal.SizeOf(typeof(HrcppHead)));

            // The header is parsed again here only to recover the opcode, which arrives
            // byte-reversed just as Encode wrote it.
            HrcppHead answerHeard = (HrcppHead)(ProtocolCommon.ByteToStruct(receicedData, typeof(HrcppHead)));
            opcode = ProtocolCommon.ConvertBig_LittleEnd(answerHeard.opcode);
            return 0;
        }

        /// <summary>
        /// 判断是否是Hrcpp消息
        /// </summary>
        /// <param name="data"> 数据包数据buffer</param>
        /// <param name="dataLen"> 数据包大小</param>
        /// <returns>true:是Hrcpp数据包   false:不是Hrcpp数据包</returns>
        public bool CheckMsgValid(byte[] data, int dataLen)
        {
            // Check buffer length is OK
            if (Marshal.SizeOf(typeof(HrcppHead)) > dataLen)                
                return false;
            if (data.Length < dataLen)
                return false;

            // Convert byte[] to struct for check heard.
            HrcppHead heard = (HrcppHead)(ProtocolCommon.ByteToStruct(data, typeof(HrcppHead)));
            // payloadLen is reversed back from the order Encode wrote it before it is compared
            // with the buffer length.
            heard.payloadLen = ProtocolCommon.ConvertBig_LittleEnd(heard.payloadLen);
            // Both marker values and an exact length match are required. dataLen must equal header
            // size plus payloadLen, so a buffer with trailing bytes after the payload, or two
            // frames back to back, is rejected.
            if (10 != heard.head0 || 11 != heard.head1)
                return false;

            // Check data lenght is OK
            if (dataLen != (heard.payloadLen + Marshal.SizeOf(typeof(HrcppHead))))
                return false;

            return true;
        }
    }
}
