/*
 * Builds the 0x41F80005 request that carries one numbered pack of file data, answered under
 * 0x51F80005. The caller sets PackIndex and Data before calling GetPayload. CheckResonse requires
 * a four-byte reply that echoes the same index after its result word. The secure and upgrade pack
 * commands inherit the payload and check and change only the opcodes.
 */
using System;
using System.Collections.Generic;
using System.Text;

using WELRITO.Protocal.Basic;
using WELRITO.Protocol.AppProtocol;


namespace WELRITO.Protocol.AppProtocol
{
    public class WriteFilePackCommand : CommandBase
    {
        private Int32 _packIndex = 0;

        public int PackIndex
        {
            get 
            { 
                return _packIndex; 
            }
            set 
            { 
                _packIndex = value; 
            }
        }
        private byte[] _data = null;

        /// <summary>
        /// Write-only and null until set, so GetPayload throws if it was never assigned.
        /// </summary>
        public byte[] Data
        {
            set { _data = value; }
        }

        public override uint GetOpcode()
        {
            return 0x41F80005;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override byte[] GetPayload()
        {
            byte[] buf = new byte[2 + _data.Length];

            // The index fills bytes 0–1 (low 16 bits only) and the data starts at byte 2. For
            // example, a 512-byte block gives a 514-byte payload.
            BitConverter.GetBytes(ProtocolCommon.ConvertBig_LittleEnd((UInt16)_packIndex)).CopyTo(buf, 0);

            _data.CopyTo(buf, 2);

            return buf;

        }

        /// <summary>
        /// Always true. It is separate from NeedResponse and not part of CommandBase.
        /// </summary>
        public bool IsExpectReturn()
        {
            return true;
        }


        public override uint GetReplyOpcode()
        {
            return 0x51F80005;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length == 0 || responseData.RecPayload.Length != 4)
                return (int)CommandResult.ResponseDataLengthError;
            ushort rcvPackIndex = ProtocolCommon.ConvertBig_LittleEnd( BitConverter.ToUInt16(responseData.RecPayload, 2));

            // A mismatched echo returns ResponseDataError before the result word is read.
            if (rcvPackIndex != _packIndex)
            {
                return (int)CommandResult.ResponseDataError;
            }

            ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);
            result = ProtocolCommon.ConvertBig_LittleEnd(result);
            return result;
        }
    }

}
