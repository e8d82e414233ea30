/*
 * Frames a payload behind a fixed-size HrcppHead and unframes received frames. Encode fills the
 * shared _head field with the marker bytes set in the constructor, the opcode, a running sequence
 * number and the payload length. It then copies the marshalled header and the payload into one
 * array. Decode first runs CheckMsgValid, which requires both marker bytes and a total length
 * equal to header size plus the header's payloadLen. It then returns the bytes after the header
 * together with the header opcode.
 */
using System;
using System.Runtime.InteropServices;

namespace WELRITO.Protocal.Basic
{
    public class Hrcpp
    {
        public Hrcpp()
        {
            // CheckMsgValid insists on these two marker bytes. _head keeps them across every
            // Encode call, because Encode rewrites only opcode, sequenceID and payloadLen.
            _head.head0 = 0x0A;
            _head.head1 = 0x0B;
        }

        public byte[] Encode(UInt32 opcode, byte[] data, int dataLen)
        {
            if (0 > dataLen)
            {
                throw new ArgumentException("length of encode data should not less than 0", "dataLen");
            }
            // A zero length is allowed with a null data array, and the output is then the header
            // alone.
            if (0 < dataLen)
            {
                if (data == null)
                {
                    throw new ArgumentException("argument_data is null", "data");
                }
                if (data.Length < dataLen)
                {
                    throw new ArgumentException("length of argument_data should not less than argument_len", "len");
                }
            }

            _head.opcode = ProtocolCommon.ConvertBig_LittleEnd(opcode);

            // The post-increment below sends the current value. When the UInt32 counter wraps back
            // to 0 it is bumped to 1 first, so 0 is never sent.
            if (_sequenceID == 0)
                _sequenceID = 1;  // make sure sequenceID always larger than zero            
            _head.sequenceID = ProtocolCommon.ConvertBig_LittleEnd(_sequenceID++);
            _head.payloadLen = ProtocolCommon.ConvertBig_LittleEnd((UInt16)dataLen);

            // The total size is the header plus dataLen. For example, dataLen 5 gives header size
            // + 5 bytes, which is exactly what CheckMsgValid expects on the receiving side.
            byte[] encodeData = new byte[Marshal.SizeOf(typeof(HrcppHead)) + dataLen];

            Array.Copy(ProtocolCommon.StructToByte(_head), 0, encodeData, 0, Marshal.SizeOf(_head));
            if (0 < dataLen)
            {
                Array.Copy(data, 0, encodeData, Marshal.SizeOf(_head), dataLen);
            }
            return encodeData;
        }

        public int Decode(byte[] receicedData, int receicedDataLen, out byte[] decodeData, out UInt32 opcode)
        {
            if (Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrcppHead)) > receicedDataLen)
            {
                throw new System.ArgumentException("length of receicedData should not less than 12", "receicedDataLen");
            }
            if (receicedData.Length < receicedDataLen)
            {
                throw new System.ArgumentException("length of receicedData should not less than receicedDataLen", "receicedDataLen");
            }

            // A frame that passes the argument checks but fails marker or length validation
            // returns 1 with null outputs instead of throwing; success returns 0.
            if (!CheckMsgValid(receicedData, receicedDataLen))
            {
                decodeData = null;
                opcode = 0;
                return (1);
            }
            decodeData = new byte[receicedDataLen - Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrcppHead))];

            Array.Copy(receicedData, Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrcppHead)), decodeData, 0,
                        receicedDataLen - Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrcppHead)));
            // The opcode is read back through ConvertBig_LittleEnd, the same conversion Encode
            // applied when writing it.
            WELRITO.Protocal.Basic.HrcppHead head = (WELRITO.Protocal.Basic.HrcppHead)ProtocolCommon.ByteToStruct(receicedData, typeof(WELRITO.Protocal.Basic.HrcppHead));
            opcode = ProtocolCommon.ConvertBig_LittleEnd(head.opcode);
            return (0);
        }

        public bool CheckMsgValid(byte[] data, int dataLen)
        {
            if (Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrcppHead)) > dataLen) return false;
            if (data.Length < dataLen) return false;

            WELRITO.Protocal.Basic.HrcppHead head = (WELRITO.Protocal.Basic.HrcppHead)ProtocolCommon.ByteToStruct(data, typeof(WELRITO.Protocal.Basic.HrcppHead));
            // payloadLen is converted before the length comparison. The marker bytes are single
            // bytes and need no conversion.
            head.payloadLen = ProtocolCommon.ConvertBig_LittleEnd(head.payloadLen);
            if (head.head0 != 0x0A || head.head1 != 0X0B) return false;
            // Example: payloadLen 5 requires dataLen to be exactly header size + 5, so both
            // trailing bytes and missing bytes fail.
            if (dataLen != head.payloadLen + Marshal.SizeOf(typeof(WELRITO.Protocal.Basic.HrcppHead))) return false;
            return true;
        }


        private UInt32 _sequenceID = 0;
        private HrcppHead _head = new HrcppHead();
    }
}
