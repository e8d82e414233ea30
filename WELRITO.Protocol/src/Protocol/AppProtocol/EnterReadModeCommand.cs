/*
 * Builds the 0x01F00000 mode request with payload byte 0, answered under 0x11F00000. The check
 * accepts only a two-byte reply and returns its 16-bit result word after
 * ProtocolCommon.ConvertBig_LittleEnd.
 */
using System;

using WELRITO.Protocal.Basic;
using WELRITO.Protocol.AppProtocol;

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

            // This is mode byte 0. EnterWriteModeCommand sends 1 and ResetCommand sends 2 under
            // the same opcode.
            byte[] payload = new byte[1] { 0 };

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
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length != 2)
                return (int)CommandResult.ResponseDataLengthError;

            ushort p = BitConverter.ToUInt16(responseData.RecPayload, 0);

            p = ProtocolCommon.ConvertBig_LittleEnd(p);
            return p;
        }

    }
}
