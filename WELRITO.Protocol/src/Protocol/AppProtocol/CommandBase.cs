/*
 * Defines the contract every command fills: payload bytes, request opcode, expected reply opcode
 * and a reply check returning an int. A response is expected unless a command overrides
 * NeedResponse.
 */
using WELRITO.Protocol;
using WELRITO.Protocal.Basic;


namespace WELRITO.Protocol.AppProtocol
{
    public abstract class CommandBase
    {
        public abstract byte[] GetPayload();
        public abstract uint GetOpcode();
        public abstract uint GetReplyOpcode();
        public abstract int CheckResonse(ResponseData responseData);
        public virtual bool NeedResponse() { return true; }
    }

}
