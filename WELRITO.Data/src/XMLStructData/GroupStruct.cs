namespace WELRITO.Data.XMLStructData 
{
    /// <summary>
    /// Zone entries point to channels by index, so the channel index field must line up with the
    /// order of the channel table.
    /// </summary>
    public struct ZoneStruct 
    {
        /// <summary>
        /// 区域映射块ID（1A07）
        /// </summary>
        public const int BlockId = 7;

        /// <summary>
        /// 信道索引
        /// </summary>
        public const int ChannelIndex = 135;
    }

    /// <summary>
    /// This scan channel block is 34, which is a different block from ScanListStruct's 619.
    /// </summary>
    public struct ScanChannelList
    {
        /// <summary>
        /// 引用扫描信道块ID（1C31）
        /// </summary>
        public const int BlockId = 34;

        /// <summary>
        /// 频率（即频点）
        /// </summary>
        public const int Frequency = 2112;
    }

    /// <summary>
    /// The narrowband power-on mode is field 984 of block 593.
    /// </summary>
    public struct PoweronOffStruct
    {
        /// <summary>
        /// 开关机设置块ID
        /// </summary>
        public const int BlockId = 593;

        /// <summary>
        /// 窄带开启方式
        /// </summary>
        public const int NBPoweronMode = 984;
    }

    /// <summary>
    /// MPT contacts and MPT groups are stored in two separate blocks, 723 and 724.
    /// </summary>
    public struct MPTContact
    {
        /// <summary>
        /// MPT 联系人块ID（2D43）
        /// </summary>
        public const int PriBlockId = 723;

        /// <summary>
        /// MPT 群组块ID（2D44）
        /// </summary>
        public const int GroupBlockId = 724;
    }

    /// <summary>
    /// 收藏夹编号
    /// </summary>
    public struct FavouriteFolder
    {
        /// <summary>
        /// 收藏夹资料块ID（343）
        /// </summary>
        public const int BlockId = 839;
    }
}
