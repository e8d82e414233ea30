/*
 * Sends one numbered pack of file data: a two-byte pack index followed by the bytes set through
 * Data. The reply is a two-byte status plus the echoed index, four bytes in all.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WELRITO.Protocol.AppProtocol
{
    public class WriteFilePackCommand:CommandBase
    {
        private int _packIndex;

        public int PackIndex
        {
            set { _packIndex = value; }
            get { return _packIndex; }
        }
      
        /// <summary>
        /// Data is write-only and no constructor sets it, so it must be assigned before GetPayload
        /// reads _data.Length.
        /// </summary>
        private byte[] _data;

        public byte[] Data
        {
            set { _data = value; }
        }

        public override uint GetOpcode()
        {
            return 0x41F80005;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override byte[] GetPayload()
        {
            byte[] payload = new byte[2 + _data.Length];

            // Only the low 16 bits of PackIndex are sent. For example, a 500-byte Data gives a
            // 502-byte payload.
            BitConverter.GetBytes(Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd((UInt16)_packIndex)).CopyTo(payload, 0);
            _data.CopyTo(payload, 2);

            return payload;
        }

        public bool IsExpectReturn()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x51F80005;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
            {
                return 0x20000002;
            }

            // The reply must be exactly four bytes, status then echoed index; any other length
            // returns 0x20000003.
            if (responseData.RecPayload.Length == 0 ||  4 != responseData.RecPayload.Length)
            {
                return 0x20000003;
            }

            // The echoed index must match PackIndex; otherwise 0x20000002 is returned instead of
            // the status.
            UInt16 dstPackIndex = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(BitConverter.ToUInt16(responseData.RecPayload, 2));

            if (dstPackIndex != _packIndex)
            {
                return 0x20000002;
            }

            UInt16 temp = BitConverter.ToUInt16(responseData.RecPayload, 0);
            temp = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp);

            return temp;
        }
    }
}
