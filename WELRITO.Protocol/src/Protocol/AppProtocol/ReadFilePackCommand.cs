/*
 * Builds the 0x41F80008 request for one numbered pack of a file being read, answered under
 * 0x51F80008. The payload is the pack index, and the reply echoes that index after a result word.
 * CheckResonse verifies the echo, and GetPackData returns the bytes that follow.
 */
using System;
using System.Text;


using WELRITO.Protocal.Basic;
using WELRITO.Protocol.AppProtocol;
namespace WELRITO.Protocol.AppProtocol
{
    public class ReadFilePackCommand : CommandBase
    {
        private Int32 _packIndex = 0;
        public ReadFilePackCommand(Int32 packIndex)
        {
            _packIndex = packIndex;
        }

        /// <summary>
        /// The setter lets one instance be aimed at successive packs. The same value is both sent
        /// and later compared against the echo.
        /// </summary>
        public int PackIndex
        {
            get { return _packIndex; }
            set { _packIndex = value; }
        }

        public override uint GetOpcode()
        {
            return 0x41F80008;
        }

        public override byte[] GetPayload()
        {

            // Only the low 16 bits of the index are sent.
            byte[] payload = BitConverter.GetBytes(ProtocolCommon.ConvertBig_LittleEnd((UInt16)_packIndex));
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
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length < 4)
                return (int)CommandResult.ResponseDataLengthError;

            ushort rcvPackIndex = ProtocolCommon.ConvertBig_LittleEnd(BitConverter.ToUInt16(responseData.RecPayload, 2));

            // The echo is checked before the result word is read, so a mismatched index gives
            // ResponseDataError whatever the word says. Indexes above 65535 are sent truncated but
            // compared in full, so they never match.
            if (rcvPackIndex != _packIndex)
            {
                return (int)CommandResult.ResponseDataError;
            }
            ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);
            result = ProtocolCommon.ConvertBig_LittleEnd(result);
            return result;
        }

        public byte[] GetPackData(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return null;

            // For example, a 1028-byte payload yields 1024 data bytes, and a four-byte payload
            // yields an empty array.
            int len = responseData.RecPayload.Length - 4;
            byte[] data = new byte[len];

            for (int i = 0; i < len; i++)
                data[i] = responseData.RecPayload[4 + i];

            return data;
        }
    }

}
