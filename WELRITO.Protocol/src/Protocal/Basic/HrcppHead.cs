/*
 * Byte-packed header: two head bytes, then a 32-bit opcode, a 32-bit sequence ID and a 16-bit
 * payload length.
 */
using System.Runtime.InteropServices;

namespace WELRITO.Protocal.Basic
{
    [StructLayout(LayoutKind.Sequential, Size = 8, Pack = 1, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    struct HrcppHead
    {
        public byte head0;
        public byte head1;
        public uint opcode;
        public uint sequenceID;
        public ushort payloadLen;
    }
}
