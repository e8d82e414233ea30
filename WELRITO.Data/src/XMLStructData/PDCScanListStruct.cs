namespace WELRITO.Data.XMLStructData
{
    /// <summary>
    /// The PDC scan list has its own block and channel list field, separate from the other scan
    /// lists.
    /// </summary>
    public struct PDCScanListStruct
    {
        /// <summary>
        /// PDC扫描表
        /// </summary>
        public const int BlockId = 835;

        /// <summary>
        /// PDC信道列表
        /// </summary>
        public const int ChannelList = 4312;
    }
}
