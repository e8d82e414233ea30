/*
 * Reads the radio's alias. The request under opcode 0x30007 carries two zero bytes, and the
 * 34-byte reply under 0x10030007 holds a byte-reversed 16-bit result code followed by sixteen
 * 16-bit character codes.
 */
using System;
using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    /// <summary> GetRadioAliasCommand </summary>
    public class GetRadioAliasCommand : CommandBase
    {
        /// <summary> constructor </summary>
        public GetRadioAliasCommand()
        {
            this.Reserved = new Byte[2];
        }

        /// <summary>
        /// Never written after construction, so it stays two zero bytes; GetPayload returns a copy,
        /// so callers cannot alter it.
        /// </summary>
        private Byte[] Reserved = null;

        /// <summary> GetOpcode </summary>
        public override uint GetOpcode()
        {
            return 0x30007;
        }

        /// <summary> GetPayload </summary>
        public override byte[] GetPayload()
        {
            Byte[] temple = new Byte[2];

            this.Reserved.CopyTo(temple, 0);

            return temple;
        }

        /// <summary> NeedResponse </summary>
        public override bool NeedResponse()
        {
            return true;
        }

        /// <summary> GetReplyOpcode </summary>
        public override uint GetReplyOpcode()
        {
            return 0x10030007;
        }

        /// <summary> CheckResonse </summary>
        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
            {
                return 0x20000002;
            }

            // Exactly 34 bytes are required: two for the result code and 32 for the sixteen
            // characters GetRadioAlias reads.
            if (responseData.RecPayload.Length == 0 || responseData.RecPayload.Length != 34)
            {
                return 0x20000003;
            }

            // Only the result code is returned; the alias itself is read separately with
            // GetRadioAlias.
            UInt16 retValue = BitConverter.ToUInt16(responseData.RecPayload, 0);
            retValue = ProtocolCommon.ConvertBig_LittleEnd(retValue);

            return retValue;
        }

        /// <summary> GetRadioAlias </summary>
        public string GetRadioAlias(ResponseData responseData)
        {
            char[] radioAlias = new char[16];
            // All sixteen codes are kept, so any zero codes appear as '\0' characters in the
            // string, since nothing trims them.
            for (int i = 0; i < 16; i++)
            {
                UInt16 singleWord = BitConverter.ToUInt16(responseData.RecPayload, 2 + i * 2);
                singleWord = ProtocolCommon.ConvertBig_LittleEnd(singleWord);
                radioAlias[i] = Convert.ToChar(singleWord);
            }

            return new string(radioAlias);
        }
    }
}
