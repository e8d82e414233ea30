using System;

namespace Ralmevik.Host.Contact
{
    /// <summary>
    /// Fields of one host link packet (see HostContact for the layout).
    /// </summary>
    public class HostPacket
    {
        public byte Header { get; set; } = HostContact.SXS_RMT_START_FRM;

        /// <summary>
        /// Bytes after the length field: type, access type, address, data and check byte.
        /// </summary>
        public UInt16 Length { get; set; }

        public byte DataType { get; set; } = HostContact.SXS_DEBUG_RMC;

        public byte DataAccessType { get; set; }

        public UInt32 WRAddress { get; set; }

        public byte CRCNum { get; set; }
    }
}
