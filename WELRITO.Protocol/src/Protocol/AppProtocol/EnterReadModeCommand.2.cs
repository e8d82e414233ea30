/*
 * Builds the mode-entry request with a single 0x00 payload byte. The reply must be exactly two
 * bytes, whose converted value is returned as the status.
 */
using System;

namespace WELRITO.Protocol.AppProtocol
{
    public class EnterReadModeCommand : CommandBase
    {
        public override uint GetOpcode()
        {
            return 0x01F00000;
        }

        public override byte[] GetPayload()
        {
            byte[] payload = new byte[1];

            payload[0] = 0x00;

            return payload;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x11F00000;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
            {
                return 0x20000002;
            }

            // A missing reply gives 0x20000002, while a reply of the wrong length gives the
            // separate code 0x20000003.
            if (2 != responseData.RecPayload.Length)
            {
                return 0x20000003;
            }

            UInt16 temp = BitConverter.ToUInt16(responseData.RecPayload, 0);
            temp = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp);

            return temp;
        }
    }
}
