namespace CLIWrapperHfcRcdb
{
    /// <summary>
    /// The Check sum.
    /// </summary>
    public enum CheckSum
    {
        /// <summary>
        /// Checksum are off.
        /// </summary>
        CHECKSUM_OFF = 0x0,
        /// <summary>
        /// Checksum are on.
        /// </summary>
        CHECKSUM_ON = 0x1,
    }
}
