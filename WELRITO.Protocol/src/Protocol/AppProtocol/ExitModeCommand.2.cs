/*
 * Sends a two-byte payload, exit status then reason, both given at construction. It expects
 * exactly a two-byte status reply.
 */
using System;

namespace WELRITO.Protocol.AppProtocol
{
    public class ExitModeCommand : CommandBase
    {
        private ExitModeStatus _status;
        private ExitModeReason _reason;

        public ExitModeCommand(ExitModeStatus status, ExitModeReason reason)
        {
            _status = status;
            _reason = reason;
        }

        public override uint GetOpcode()
        {
            return 0x01F00001;
        }

        public override byte[] GetPayload()
        {
            // Byte 0 carries the status and byte 1 the reason, each cast to a single byte.
            byte[] payload = new byte[2];

            payload[0] = (byte)_status;
            payload[1] = (byte)_reason;

            return payload;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x11F00001;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
            {
                return 0x20000002;
            }

            if (2 != responseData.RecPayload.Length)
            {
                return 0x20000003;
            }
            // Reply bytes 0-1 form the returned status. A missing reply returns 0x20000002, and
            // any other length returns 0x20000003.
            UInt16 temp = BitConverter.ToUInt16(responseData.RecPayload, 0);
            temp = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp);

            return temp;
        }
    }
}
