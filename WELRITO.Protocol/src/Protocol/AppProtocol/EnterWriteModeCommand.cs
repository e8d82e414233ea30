/*
 * Uses the same request and reply opcodes as EnterReadModeCommand and differs only in payload byte
 * 1. CheckResonse returns ResponseDataError for a missing reply, ResponseDataLengthError for any
 * length other than two, and otherwise the converted 16-bit result word.
 */
using System;


using WELRITO.Protocal.Basic;



namespace WELRITO.Protocol.AppProtocol
{
    public class EnterWriteModeCommand : CommandBase
    {
        public override uint GetOpcode()
        {
            return 0x01F00000;
        }

        public override byte[] GetPayload()
        {

            byte[] payload = new byte[1] { 1 };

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

        /// <summary>
        /// Both error codes lie above 0xFFFF, so callers can tell them apart from any word the
        /// radio returns.
        /// </summary>
        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length != 2)
                return (int)CommandResult.ResponseDataLengthError;

            ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);

            result = ProtocolCommon.ConvertBig_LittleEnd(result);
            return result;
        }

    }
}
