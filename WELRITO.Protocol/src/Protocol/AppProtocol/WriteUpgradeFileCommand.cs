/*
 * Builds the two upgrade-write requests. The first is a 64-byte header (0x01F80004) giving MTU,
 * component ID, file size and a checksum over the whole file. The second carries packs
 * (0x01F80005) that reuse WriteFilePackCommand's payload. Reply opcodes are the request opcodes
 * with bit 0x10000000 set, and the header's reply check also confirms the echoed component ID.
 */
using System;
using System.Linq;
using System.Text;

using WELRITO.Protocol.AppProtocol;
using WELRITO.Protocal.Basic;
using System.IO;
using System.Net;


namespace WELRITO.Protocol.AppProtocol
{
    public class WriteUpgradeFileHeadCommand : CommandBase
    {
        private Int16 _componentId;
        private Int32 _fileSize;
        private byte[] _fileData;
        /// <summary>
        /// Written as the header's first byte and equal to its total length: 1+1+20+2+4+2+4+28+2 =
        /// 64.
        /// </summary>
        public const byte HRCPP_UpgradeHead_Length = 64;
        public const byte HRCPP_Verinfo_Length = 20;
        public const UInt16 HRCPP_MTU = 1500;

        public WriteUpgradeFileHeadCommand(Int16 componetId, Int32 fileSize, byte[] fileData)
        {
            _componentId = componetId;
            _fileSize = fileSize;
            _fileData = fileData;
        }

        public override uint GetOpcode()
        {
            return 0x01F80004;
        }

        public override byte[] GetPayload()
        {
            string appVersionStr = "";

            char[] cc = appVersionStr.ToCharArray();

            // A version longer than the 20-byte field makes GetPayload return null instead of a
            // header.
            if (cc.Length > HRCPP_Verinfo_Length)
            {
                return null;
            }

            byte[] ascArray = new byte[HRCPP_Verinfo_Length];

            // whether it's 7 bit ASCII?
            for (int i = 0; i < cc.Length && i < ascArray.Length; i++)
            {
                // Characters at or above 0x80 are replaced by '*', and unused field bytes stay
                // zero.
                if (cc[i] >= 0x80)
                {
                    ascArray[i] = (byte)0x2A;//'*' 
                }
                else
                {
                    ascArray[i] = (byte)cc[i];
                }
            }

            byte len = (byte)appVersionStr.Length;

            MemoryStream memStream = new MemoryStream();

            memStream.WriteByte(HRCPP_UpgradeHead_Length);
            memStream.WriteByte(len);
            memStream.Write(ascArray, 0, ascArray.Length);

            byte[] data;
            // IPAddress.HostToNetworkOrder puts MTU, component ID, file size and checksum in
            // big-endian order whatever the host, so 1500 goes out as 0x05 0xDC.
            data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)HRCPP_MTU));
            memStream.Write(data, 0, data.Length);
            // GetBytes(0) on an int yields four zero reserved bytes.
            data = BitConverter.GetBytes(0);//Reserved
            memStream.Write(data, 0, data.Length);
            data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(_componentId));
            memStream.Write(data, 0, data.Length);
            data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(_fileSize));
            memStream.Write(data, 0, data.Length);
            // Twenty-eight zero bytes pad the header up to the checksum.
            data = new byte[HRCPP_Verinfo_Length + 8];
            memStream.Write(data, 0, data.Length);
            UInt16 sum = GetCheckSum();
            data = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)sum));
            memStream.Write(data, 0, data.Length);


            return memStream.ToArray();
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x01F80004 | 0x10000000;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length == 0)
                return (int)CommandResult.ResponseDataLengthError;

            if (responseData.RecPayload.Length != 4)
            {
                return (int)CommandResult.ResponseDataLengthError;
            }

            ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);
            result = ProtocolCommon.ConvertBig_LittleEnd(result);

            // On success the echoed component ID in bytes 2–3 must match, otherwise 1 is returned
            // in place of the result. A nonzero result word is returned unchanged.
            if (result == (ushort)0)
            {
                ushort componentID = BitConverter.ToUInt16(responseData.RecPayload, 2);
                componentID = ProtocolCommon.ConvertBig_LittleEnd(componentID);
                if (componentID == _componentId)
                {
                    return result;
                }
                else
                {
                    return 1;
                }
            }
            else
                return result;
        }

        /// <summary>
        /// Computes a ones'-complement sum over the file as 16-bit words, low byte first, pairing
        /// an odd last byte with zero. Carries are folded back after each addition and the result
        /// is inverted. For example, {0x01, 0x02, 0x03} sums 0x0201 + 0x0003 = 0x0204, which
        /// returns 0xFDFB.
        /// </summary>
        private UInt16 GetCheckSum()
        {
            int checkSum = 0;
            for (int i = 0; i < _fileData.Length; i += 2)
            {
                byte lowByte = _fileData[i];
                byte highByte;
                if ((i + 1) < _fileData.Length)
                    highByte = _fileData[i + 1];
                else
                    highByte = 0;
                checkSum += (lowByte + highByte * 256);
                // One fold per step is enough: two 16-bit values sum to at most 0x1FFFE, which
                // folds to 0xFFFF.
                checkSum = (checkSum & 0xFFFF) + (checkSum >> 16);
            }
 
            return (UInt16)~checkSum;
        }
    }

    /// <summary>
    /// Only the opcodes differ from WriteFilePackCommand: 0x01F80005, with reply 0x11F80005.
    /// </summary>
    public class WriteUpgradeFilePackCommand : WriteFilePackCommand
    {
        public override uint GetOpcode()
        {
            return 0x01F80005;
        }

        public override uint GetReplyOpcode()
        {
            return 0x01F80005 | 0x10000000;
        }
    }

}
