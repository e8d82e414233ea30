/*
 * Carries a received reply into CheckResonse; Result stays UnKnownException until something
 * assigns it.
 */
using System;

namespace WELRITO.Protocol.AppProtocol
{
    public class ResponseData
    {
        public UInt32 Opcode;
        public byte[] RecPayload;
        public int Len;
        public int ErrorCode;
        public CommandResult Result = CommandResult.UnKnownException; 
    }
}
