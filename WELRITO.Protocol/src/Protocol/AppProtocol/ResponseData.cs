/*
 * Holds one received reply: opcode, payload, length, a result that stays UnKnownException until
 * set, and an error code.
 */
using System;

namespace WELRITO.Protocol.AppProtocol
{
    public class ResponseData
    {
        public UInt32 Opcode = 0;
        public byte[] RecPayload = null;
        public int Len = 0;
        public CommandResult Result = CommandResult.UnKnownException;
        public int ErrorCode = 0;
    }
}
