namespace CLIWrapperHfcRcdb
{
    /// <summary>
    /// The attribute type.
    /// </summary>
    public enum AttributeType
    {
        /// <summary>
        /// Gets version of this file
        /// </summary>
        RCDB2_LYT_VER = 0,
        /// <summary>
        /// Is this a read or read/write memory mode file
        /// </summary>
        RCDB2_MEMMODE = 1,
        /// <summary>
        /// On read side it does nothing and on write side it turns on check sum.
        /// </summary>
        RCDB2_CS = 2,
        /// <summary>
        /// Check sum of a region.
        /// </summary>
        RGN_CS = 2,
        /// <summary>
        /// Check sum of a block.
        /// </summary>
        BLK_CS = 2,
        /// <summary>
        /// Check sum of an outer element.
        /// </summary>
        OUTELEM_CS = 2,
        /// <summary>
        /// Write mode only, compress sections on write and not read, ignored and is mostly useless.
        /// </summary>
        RGN_CPS_RW = 3,
        /// <summary>
        /// Get or set the name of the region or file
        /// </summary>
        RCDB2_NAME = 4,
        /// <summary>
        /// Get or set the name of a region.
        /// </summary>
        RGN_NAME = 4,
        /// <summary>
        /// Get or set the name of a block.
        /// </summary>
        BLK_NAME = 4,
        /// <summary>
        /// Dimension of a block.
        /// </summary>
        BLK_DIM = 5,
        /// <summary>
        /// Get or set the name of this node
        /// </summary>
        RGN_AP_RW = 6,
        /// <summary>
        /// The name of a block, as GenFile sets it.
        /// </summary>
        POINTER = 4,
        /// <summary>
        /// Read-only flag of a file for the CPS (byte 0 is 1 when set), from its CpsNoReadFlag.
        /// </summary>
        PROG_READONLY_CPS = 7,
        /// <summary>
        /// Read-only flag of a file from its ApNoReadFlag (byte 0 is 1 when set).
        /// </summary>
        PROG_READONLY_AIO = 8
    }
}
