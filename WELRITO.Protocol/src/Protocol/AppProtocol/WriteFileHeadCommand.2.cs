/*
 * Announces a file to be written. It sends an eight-byte payload of file ID, file size and MTU,
 * and expects a two-byte status reply.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WELRITO.Protocol.AppProtocol
{
    public class WriteFileHeadCommand : CommandBase
    {
        private UInt16 _fileID;
        private UInt16 _MTU;
        private UInt32 _fileSize;

        public WriteFileHeadCommand(UInt16 fileID, UInt32 fileSize, UInt16 MTU)
        {
            this._fileID = fileID;
            this._MTU = MTU;
            this._fileSize = fileSize;
        }

        public override uint GetOpcode()
        {
            return 0x01F0000B;
        }

        public override byte[] GetPayload()
        {
            // Layout: fileID at bytes 0-1, fileSize at bytes 2-5, MTU at bytes 6-7. Each is passed
            // through ConvertBig_LittleEnd before being written. The constructor takes them in
            // this same order.
            byte[] payload = new byte[8];

            BitConverter.GetBytes(Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(_fileID)).CopyTo(payload, 0);
            BitConverter.GetBytes(Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(_fileSize)).CopyTo(payload, 2);
            BitConverter.GetBytes(Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(_MTU)).CopyTo(payload, 6);

            return payload;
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
            {
                return 0x20000002;
            }

            // Only a reply of exactly two bytes is read; any other length returns 0x20000003.
            // Those two bytes, after conversion, are returned as the status.
            if (responseData.RecPayload.Length == 0 || 2 != responseData.RecPayload.Length)
            {
                return 0x20000003;
            }

            UInt16 temp = BitConverter.ToUInt16(responseData.RecPayload, 0);
            temp = Protocal.Basic.ProtocolCommon.ConvertBig_LittleEnd(temp);

            return temp;
        }
    }
}
