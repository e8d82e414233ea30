/*
 * Asks for a file's header by file ID and transfer MTU. The six-byte reply holds a 16-bit status
 * followed by the 32-bit file size, which GetFileSize extracts.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WELRITO.Protocol.AppProtocol
{
    public class ReadFileHeadCommand : CommandBase
    {
        private UInt16 _fileID;
        private UInt16 _MTU;

        public ReadFileHeadCommand(UInt16 fileID, UInt16 MTU)
        {
            this._fileID = fileID;
            this._MTU = MTU;
        }

        public override uint GetOpcode()
        {
            return 0x01F00006;
        }

        public override byte[] GetPayload()
        {
            // Layout: fileID at bytes 0-1 and MTU at bytes 2-3. Each is passed through
            // ConvertBig_LittleEnd before BitConverter writes it.
            byte[] payload = new byte[4];

            BitConverter.GetBytes(Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(_fileID)).CopyTo(payload, 0);
            BitConverter.GetBytes(Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(_MTU)).CopyTo(payload, 2);

            return payload;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x11F00006;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
            {
                return 0x20000002;
            }

            // Exactly six bytes are accepted. Once this check passes, GetFileSize can always read
            // its four bytes starting at offset 2.
            if (responseData.RecPayload.Length == 0 || 6 != responseData.RecPayload.Length)
            {
                return 0x20000003;
            }

            UInt16 temp = BitConverter.ToUInt16(responseData.RecPayload, 0);
            temp = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp);

            return temp;
        }

        public int GetFileSize(ResponseData responseData)
        {
            // Reads bytes 2-5 and converts them like the 16-bit fields. No length check is made
            // here, so this relies on CheckResonse having accepted the reply length.
            UInt32 temp = BitConverter.ToUInt32(responseData.RecPayload, 2);

            return (int)Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp);
        }
    }
}
