/*
 * Builds the 0x01F0000B request announcing a file to be written, answered under 0x11F0000B, with
 * file ID, file size and MTU in an eight-byte payload. CheckResonse accepts only a two-byte reply
 * and returns its result word. WriteSecureFileHeadCommand reuses all of this with other opcodes.
 */
using System;
using System.Collections.Generic;
using System.Text;

using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    public class WriteFileHeadCommand : CommandBase
    {
        /// <summary>
        /// The parameter order is ID, size, MTU, unlike ReadFileHeadCommand's ID, MTU.
        /// </summary>
        public WriteFileHeadCommand(ushort fileID,  uint fileSize, ushort MTU)
        {
            _fileID = fileID;
            _MTU = MTU;
            _fileSize = fileSize;
        }

        private ushort _fileID;
        private ushort _MTU;
        private uint _fileSize;


        public override uint GetOpcode()
        {
            return 0x01F0000B;
        }

        public override byte[] GetPayload()
        {
            // The ID goes in bytes 0–1, the 32-bit size in bytes 2–5 and the MTU in bytes 6–7,
            // each through ProtocolCommon.ConvertBig_LittleEnd.
            byte[] data = new byte[8];

            BitConverter.GetBytes(ProtocolCommon.ConvertBig_LittleEnd(_fileID)).CopyTo(data, 0);
            BitConverter.GetBytes(ProtocolCommon.ConvertBig_LittleEnd(_fileSize)).CopyTo(data, 2);
            BitConverter.GetBytes(ProtocolCommon.ConvertBig_LittleEnd(_MTU)).CopyTo(data, 6);

            return data;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x11F0000B;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length == 0 || responseData.RecPayload.Length != 2)
                return (int)CommandResult.ResponseDataLengthError;

            ushort p = BitConverter.ToUInt16(responseData.RecPayload, 0);
            p = ProtocolCommon.ConvertBig_LittleEnd(p);
            return p;
        }

    }
}
