/*
 * Builds the two 0x01F00002 password requests, answered under 0x11F00002. The read variant starts
 * its payload with 0 and the write variant with 1, and both continue with a length byte and the
 * password as ASCII. Their reply checks are identical and return the 16-bit result word from an
 * exact two-byte reply.
 */
using System;
using System.Collections.Generic;
using System.Text;

using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    public enum SendCPSPasswordResult
    {
        Success = 0,
        Failure = 1
    }

    public class SendReadCPSPasswordCommand : CommandBase
    {
        public SendReadCPSPasswordCommand(string password)
        {
            Password=password;
        }
        public string Password { get; private set; }

        public override uint GetOpcode()
        {
            return 0x01F00002;
        }

        public override byte[] GetPayload()
        {
            // For example, password "1234" gives {0x00, 0x04, 0x31, 0x32, 0x33, 0x34}. The length
            // byte is the char count cast to byte, so it wraps above 255. A null password throws
            // here.
            int len = Password.Length;

            byte[] passwordBytes = new byte[len + 2];
            passwordBytes[0] = (byte)0;
            passwordBytes[1] = (byte)len;
            // Encoding.ASCII writes one byte per ordinary char and substitutes '?' for characters
            // outside 7-bit ASCII.
            byte[] pwdByte = System.Text.Encoding.ASCII.GetBytes(Password);
            pwdByte.CopyTo(passwordBytes, 2);
            return passwordBytes;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x11F00002;
        }

        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length != 2)
                return (int)CommandResult.ResponseDataLengthError;

            ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);

            result = ProtocolCommon.ConvertBig_LittleEnd(result);

            return result;
        }

    }
    /// <summary>
    /// Differs from SendReadCPSPasswordCommand only in the first payload byte, 1 instead of 0. The
    /// opcodes, length byte and reply check are the same.
    /// </summary>
    public class SendWriteCPSPasswordCommand : CommandBase
    {
        public SendWriteCPSPasswordCommand(string password)
        {
            Password = password;
        }
        public string Password { get; private set; }

        public override uint GetOpcode()
        {
            return 0x01F00002;
        }

        public override byte[] GetPayload()
        {
            int len = Password.Length;

            byte[] passwordBytes = new byte[len + 2];

            passwordBytes[0] = (byte)1;
            passwordBytes[1] = (byte)len;

            byte[] pwdByte = System.Text.Encoding.ASCII.GetBytes(Password);
            pwdByte.CopyTo(passwordBytes, 2);
            return passwordBytes;
        }

        public override bool NeedResponse()
        {
            return true;
        }

        public override uint GetReplyOpcode()
        {
            return 0x11F00002;
        }

        /// <summary>
        /// The error codes returned here are above 0xFFFF, so they never overlap a result word from
        /// the radio.
        /// </summary>
        public override int CheckResonse(ResponseData responseData)
        {
            if (responseData == null || responseData.RecPayload == null)
                return (int)CommandResult.ResponseDataError;

            if (responseData.RecPayload.Length != 2)
                return (int)CommandResult.ResponseDataLengthError;

            ushort result = BitConverter.ToUInt16(responseData.RecPayload, 0);

            result = ProtocolCommon.ConvertBig_LittleEnd(result);

            return result;
        }

    }
}
