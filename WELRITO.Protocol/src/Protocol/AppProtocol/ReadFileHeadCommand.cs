/*
 * Builds the 0x01F00006 request naming a file ID and an MTU, answered under 0x11F00006. A reply
 * must be exactly six bytes. CheckResonse returns its leading result word, and GetFileSize returns
 * the 32-bit size stored after it.
 */
using System;
using System.Collections.Generic;
using System.Text;

using WELRITO.Protocal.Basic;


namespace WELRITO.Protocol.AppProtocol
{
    public class ReadFileHeadCommand : CommandBase
    {
        public ReadFileHeadCommand(UInt16 fileID, UInt16 MTU)
        {
            _fileID = fileID;
            _MTU = MTU;
        }


        public override uint GetOpcode()
        {
            return 0x01F00006;
        }

        public override byte[] GetPayload()
        {
            // The file ID goes in bytes 0–1 and the MTU in bytes 2–3. Each passes through
            // ProtocolCommon.ConvertBig_LittleEnd before BitConverter writes it.
            byte[] data = new byte[4];

            BitConverter.GetBytes(ProtocolCommon.ConvertBig_LittleEnd(_fileID)).CopyTo(data, 0);
            BitConverter.GetBytes(ProtocolCommon.ConvertBig_LittleEnd(_MTU)).CopyTo(data, 2);

            return data;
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
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length == 0 || responseData.RecPayload.Length != 6)
                return (int)CommandResult.ResponseDataLengthError;

            UInt16 p = BitConverter.ToUInt16(responseData.RecPayload, 0);
            p = ProtocolCommon.ConvertBig_LittleEnd(p);
            return p;
        }

        /// <summary>
        /// Does no checks of its own, so call it after CheckResonse has accepted six bytes. The
        /// unsigned size is cast to Int32.
        /// </summary>
        public Int32 GetFileSize(ResponseData responseData)
        {
            UInt32 p = BitConverter.ToUInt32(responseData.RecPayload, 2);
            return (Int32)ProtocolCommon.ConvertBig_LittleEnd(p);
        }

        private UInt16 _fileID;
        private UInt16 _MTU;
    }
}
