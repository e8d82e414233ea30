namespace CLIWrapperHfcRcdb
{
    /// <summary>
    /// The node type.
    /// </summary>
    public enum NodeType
    {
        /// <summary>
        /// No type.
        /// </summary>
        NO_TYPE = 0x0,
        /// <summary>
        /// Root type.
        /// </summary>
        ROOT = 0x1,
        /// <summary>
        /// Region type.
        /// </summary>
        REGION = 0x2,
        /// <summary>
        /// Block type.
        /// </summary>
        BLOCK = 0x3,
        /// <summary>
        /// D1Block type.
        /// </summary>
        D1_BLOCK = 0x4,
        /// <summary>
        /// D1XBlock type.
        /// </summary>
        D1X_BLOCK = 0x5,
        /// <summary>
        /// D2Block type.
        /// </summary>
        D2_BLOCK = 0x6,
        /// <summary>
        /// OuterElem type.
        /// </summary>
        OUTER_ELEM = 0x7,
        /// <summary>
        /// ImnerElem type.
        /// </summary>
        INNER_ELEM = 0x8,
        /// <summary>
        /// The names GenFile builds with: the file-info node is the region, and the block kinds and
        /// the OE are the kinds above.
        /// </summary>
        CPS_NODE_TYPE_FILE_INFO_NODE = REGION,
        BLOCK_TYPE_INVALID = NO_TYPE,
        BLOCK_TYPE_1D = D1_BLOCK,
        BLOCK_TYPE_ASCII_1D = D1X_BLOCK,
        BLOCK_TYPE_2D = D2_BLOCK,
        BLOCK_TYPE_ASCII_STRING = D2_BLOCK,
        OE_NODE_TYPE = OUTER_ELEM,
    }
}
