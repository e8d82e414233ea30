/*
 * Contract for a request/reply command: each subclass supplies its opcode, payload, expected reply
 * opcode and a reply check. A reply is expected unless NeedResponse is overridden.
 */
namespace WELRITO.Protocol.AppProtocol
{
    public abstract class CommandBase
    {
        public abstract byte[] GetPayload();
        public abstract uint GetOpcode();

        public abstract uint GetReplyOpcode();
        public abstract int CheckResonse(ResponseData responseData);

        public virtual bool NeedResponse()
        {
            return true;
        }
    }
}
