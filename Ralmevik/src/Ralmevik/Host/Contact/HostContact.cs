namespace Ralmevik.Host.Contact
{
    /// <summary>
    /// The host link's framing: a packet starts with SXS_RMT_START_FRM, then the length (high byte
    /// first), the type SXS_DEBUG_RMC, the access type or frame id, the data, and one XOR check byte.
    /// </summary>
    public class HostContact
    {
        public const byte SXS_RMT_START_FRM = 0xAD;

        public const byte SXS_DEBUG_RMC = 0x99;

        /// <summary>
        /// Largest piece of one request: bytes of a memory write, words of a memory read.
        /// </summary>
        public const int DUMP_BURST_SIZE = 128;

        /// <summary>
        /// Milliseconds the device gets to answer a burst of read requests.
        /// </summary>
        public const int PerPacketWaitForDevice = 10;

        /// <summary>
        /// Returns 1 when the packet starts with the frame marker, has the debug type, carries
        /// frameID at byte 4 and its last byte is the XOR of the bytes from the type on; else 0.
        /// </summary>
        public static int ValidateRxPacket(byte[] packet, int length, byte frameID)
        {
            if (packet == null || length < 6 || packet.Length < length)
                return 0;
            if (packet[0] != SXS_RMT_START_FRM || packet[3] != SXS_DEBUG_RMC || packet[4] != frameID)
                return 0;

            byte sum = 0;
            for (int i = 3; i < length - 1; i++)
                sum ^= packet[i];
            return sum == packet[length - 1] ? 1 : 0;
        }
    }
}
