/*
 * Requests one numbered pack of a file. The payload is the pack index as two bytes, and the reply
 * carries the status, the echoed index and then the pack's data. CheckResonse validates the echo,
 * and GetPackData returns everything from byte 4 on.
 */
using System;
using System.Text;

namespace WELRITO.Protocol.AppProtocol
{
    public class ReadFilePackCommand : CommandBase
    {
        private int _packIndex;

        public int PackIndex
        {
            set { _packIndex = value; }
            get { return _packIndex; }
        }

        public ReadFilePackCommand(int packIndex)
        {
            this._packIndex = packIndex;
        }

        public override uint GetOpcode()
        {
            return 0x41F80008;
        }

        public override byte[] GetPayload()
        {
            // Only the low 16 bits of the index are sent, as a two-byte payload.
            byte[] payload = BitConverter.GetBytes(Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd((UInt16)_packIndex));

            return payload;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x51F80008;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
            {
                return 0x20000002;
            }

            // A payload shorter than the 4-byte status and index header is reported as a length error.
            if (responseData.RecPayload.Length < 4)
            {
                return 0x20000003;
            }

            // The reply must echo the index in bytes 2-3. A mismatch yields 0x20000002, the same
            // code as a missing reply.
            UInt16 dstPackIndex = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(BitConverter.ToUInt16(responseData.RecPayload, 2));

            if (dstPackIndex != _packIndex)
            {
                return 0x20000002;
            }

            UInt16 temp = BitConverter.ToUInt16(responseData.RecPayload, 0);
            temp = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp);

            return temp;
        }

        public byte[] GetPackData(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
            {
                return null;
            }
            // Data starts after the four-byte status and index prefix, so a four-byte reply gives
            // an empty array.
            int dataLen = responseData.RecPayload.Length - 4;

            byte[] data = new byte[dataLen];

            for (int i = 0; i < dataLen; i++)
            {
                data[i] = responseData.RecPayload[4 + i];
            }

            return data;
        }
    }
}
