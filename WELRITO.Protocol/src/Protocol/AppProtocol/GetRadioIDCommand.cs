/*
 * Builds the 0x0003001b radio ID request with two zero bytes, answered under 0x1003001b. A valid
 * reply is exactly six bytes: a 16-bit result word, then the 32-bit ID that GetRadioId extracts.
 */
using System;
using System.Collections.Generic;


using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    public class GetRadioIdCommand : CommandBase
    {
        byte[] Reserved;
        public GetRadioIdCommand()
        {
            // The array is zero-filled by new and never written afterwards, so the payload is
            // always two zero bytes.
            Reserved = new byte[2];
        }

        public override uint GetOpcode()
        {
            return 0x0003001b;
        }

        public override byte[] GetPayload()
        {
            byte[] payload = new byte[2];
            Reserved.CopyTo(payload, 0);
            return payload;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x1003001b;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length == 0 || responseData.RecPayload.Length != 6)
            {
                return (int)CommandResult.ResponseDataLengthError;
            }
            else
            {
                ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);
                result = ProtocolCommon.ConvertBig_LittleEnd(result);
                return result;
            }
        }

        /// <summary>
        /// Reads bytes 2–5 without any null or length check, so call it only after CheckResonse has
        /// accepted the six-byte reply.
        /// </summary>
        public UInt32 GetRadioId(ResponseData responseData)
        {
            UInt32 result = BitConverter.ToUInt32(responseData.RecPayload, 2);
            result = ProtocolCommon.ConvertBig_LittleEnd(result);
            return result;
        }
    }
}
