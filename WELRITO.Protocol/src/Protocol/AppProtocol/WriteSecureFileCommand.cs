/*
 * The secure-file variants reuse the plain write commands' payload layout and reply checks
 * unchanged. They override only the opcodes: 0xE1000009 and 0xE100000A for the head, 0xE100000B
 * and 0xE100000C for packs.
 */
using WELRITO.Protocol.AppProtocol;
using WELRITO.Protocal.Basic;

namespace WELRITO.Protocol.AppProtocol
{
    public class WriteSecureFileHeadCommand : WriteFileHeadCommand
    {
        public WriteSecureFileHeadCommand( ushort fileID,  uint fileSize, ushort MTU):base(fileID, fileSize, MTU)
        { 
        
        }

        public override uint GetOpcode()
        {
            return 0xE1000009;
        }

        public override uint GetReplyOpcode()
        {
            return 0xE100000A;
        }
    }

    public class WriteSecureFilePackCommand : WriteFilePackCommand
    {
        public override uint GetOpcode()
        {
            return 0xE100000B;
        }

        public override uint GetReplyOpcode()
        {
            return 0xE100000C;
        }
    }

}
