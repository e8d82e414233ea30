/*
 * Builds the 0x01F00001 request that leaves the current mode, answered under 0x11F00001. The two
 * enum values given to the constructor become the two payload bytes. CheckResonse returns the
 * reply's 16-bit result word, or a null or length error.
 */
using System;

using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    public enum ExitModeStatus
    {
        Read = 0,							//读模式
        Write = 1,							//写模式
        ResetDefaultData = 2,				//重置默认参数
        /// <summary>
        /// These aliases share the values 0 and 1, so ModeNormal sends the same byte as Read.
        /// </summary>
        ModeNormal = Read,
        ModeWrite = Write
    }

    public enum ExitModeReason
    {
        Success = 0,						//成功
        FileNameError = 1,					//文件名错误
        FileDataError = 2,					//文件数据错误
        Normal = Success,
        NOACK = FileDataError               // a file read broke off
    }

    public class ExitModeCommand : CommandBase
    {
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
            // Each enum is cast straight to a byte. For example, status Write with reason Success
            // gives the payload {0x01, 0x00}.
            byte[] data = new byte[2];
            data[0] = (byte)_status;
            data[1] = (byte)_reason;
            return data;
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
                return (int)CommandResult.ResponseDataError;

            // Only an exact two-byte reply is accepted here.
            if (responseData.RecPayload.Length != 2)
            {
                return (int)CommandResult.ResponseDataLengthError;
            }
            UInt16 result = BitConverter.ToUInt16(responseData.RecPayload, 0);
            result = ProtocolCommon.ConvertBig_LittleEnd((UInt16)result);
            return result;
        }
        private ExitModeStatus _status;
        private ExitModeReason _reason;
    }
}
