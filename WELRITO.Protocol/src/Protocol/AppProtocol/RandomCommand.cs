/*
 * Builds the 0xE1000001 request with an empty payload, answered under 0xE1000002. CheckResonse
 * returns the reply's leading 16-bit result word, and GetRandomValue returns the bytes after the
 * first four.
 */
using System;

using WELRITO.Protocal.Basic;
using WELRITO.Protocol.AppProtocol;
namespace WELRITO.Protocol.AppProtocol
{
    public class RandomCommand : CommandBase
    {
        public override uint GetOpcode()
        {
            return 0xE1000001;
        }

        public override byte[] GetPayload()
        {
            byte[] payload = new byte[0];
            return payload;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0xE1000002;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return (int)CommandResult.ResponseDataError;

            // There is no length check here, so a payload shorter than two bytes makes
            // BitConverter throw.
            ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);
            result = ProtocolCommon.ConvertBig_LittleEnd(result);
            return result;
        }

        public byte[] GetRandomValue(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return null;

            // For example, a 20-byte payload yields 16 bytes. Under four bytes the length goes
            // negative and the allocation throws.
            int len = responseData.RecPayload.Length - 4;
            byte[] data = new byte[len];

            for (int i = 0; i < len; i++)
                data[i] = responseData.RecPayload[4 + i];

            return data;
        }

    }
}
