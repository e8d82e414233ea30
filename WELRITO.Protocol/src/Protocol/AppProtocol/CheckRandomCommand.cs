/*
 * Builds the 0xE1000003 request that sends a caller-supplied byte block to the radio, answered
 * under 0xE1000004. GetPayload puts a two-byte total length in front of the block, and
 * CheckResonse reduces the reply to its 16-bit result word.
 */
using System;
using System.Linq;
using System.Text;

using WELRITO.Protocal.Basic;
using WELRITO.Protocol.AppProtocol;
namespace WELRITO.Protocol.AppProtocol
{
    public enum RandomCommandResult
    {
        Success = 0,                             //改变成功
        Failure = 1                              //改变失败
    }

    public class CheckRandomCommand : CommandBase
    {
        private byte[] _data;
        private Int32 _dataLen = 0;

        public CheckRandomCommand(byte[] data, Int32 dataLen)
        {
            // Array.Copy throws when data holds fewer than dataLen bytes. Because the bytes are
            // copied, later changes to the caller's array do not reach the payload.
            _dataLen = dataLen;
            _data = new byte[dataLen];
            Array.Copy(data, _data, dataLen);
        }

        public override uint GetOpcode()
        {
            return 0xE1000003;
        }

        public override byte[] GetPayload()
        {
            // The length prefix counts itself. For example, 16 data bytes give len 18, which goes
            // out as 0x00 0x12 on a little-endian host once Array.Reverse has run.
            int len = 2 + _dataLen;
            byte[] lenBytes = BitConverter.GetBytes((UInt16)(len));
            Array.Reverse(lenBytes);

            byte[] sendData = new byte[len];
            Array.Copy(lenBytes, sendData, lenBytes.Length);
            Array.Copy(_data, 0, sendData, lenBytes.Length, _data.Length);

            return sendData;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0xE1000004;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return (int)CommandResult.ResponseDataError;

            // Only an exact two-byte reply is accepted. Both error codes lie above 0xFFFF, so they
            // never collide with a result word read from the radio.
            if (responseData.RecPayload.Length != 2)
                return (int)CommandResult.ResponseDataLengthError;

            ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);
            result = ProtocolCommon.ConvertBig_LittleEnd(result);
            return result;
        }
    }
}
