/*
 * ResetCommand reuses the mode-entry opcode 0x01F00000 and its reply 0x11F00000. Only its payload
 * byte 2 sets it apart from EnterReadModeCommand (byte 0) and EnterWriteModeCommand (byte 1). Its
 * reply check is the same two-byte result-word check.
 */
using System;

using WELRITO.Protocol.AppProtocol;
using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    public enum SendResetCommandResult
    {
        Success = 0,                      //发送重置默认命令成功
        Failure = 1                       //发送重置默认命令失败
    }

    public class ResetCommand : CommandBase
    {
        public override uint GetOpcode()
        {
            return 0x01F00000;
        }

        public override byte[] GetPayload()
        {

            byte[] payload = new byte[] { 2 };// full feature command	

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

            // Reached only for an exact two-byte payload, whose word is returned after
            // ProtocolCommon.ConvertBig_LittleEnd.
            ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);
            result = ProtocolCommon.ConvertBig_LittleEnd(result);
            return result;
        }
    }

}
