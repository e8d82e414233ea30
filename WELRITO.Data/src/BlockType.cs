namespace WELRITO.Data
{
    /// <summary>
    /// Layout of a block: not blocked, blocked in one dimension, or blocked in two.
    /// </summary>
    public enum BlockType
    {
        /// <summary>
        /// normal
        /// </summary>
        Common,
        /// <summary>
        /// one demension blocked
        /// </summary>
        OneDimen,
        /// <summary>
        /// two demension blocked
        /// </summary>
        TwoDimen,
        /// <summary>
        /// Block type codes as an RCDB file gives them (Rcdb2.GetBlockType, read by DataParserService)
        /// and as a DBBlock stores them (read by ProductFile): 0 basic, 1 and 3 one-dimensional, 2 two-dimensional.
        /// </summary>
        BasicBlockType = 0,
        Table1DBlockType = 1,
        Table2DBlockType = 2,
        Table1DVerBlockType = 3,
        TYPE_BASIC = 0,
        TYPE_ONE_DIMEN_TABLE = 1,
        TYPE_TWO_DIMEN_TABLE = 2,
        TYPE_FLAG_ONEDIMENTABLE = 3
    }
}
