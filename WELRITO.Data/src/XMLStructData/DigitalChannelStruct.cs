namespace WELRITO.Data.XMLStructData
{
   /// <summary>
   /// Block 1 is the digital channel block; field numbers here apply only inside it.
   /// </summary>
   public struct DigitalChannelStruct 
    {
        /// <summary>
        ///数字信道块ID
        /// </summary>
        public const int BlockId = 1;

        /// <summary>
        /// 接收频率(MHz)
        /// </summary>
        public const int RxFrequency = 7;

        /// <summary>
        /// 发射频率(MHz)
        /// </summary>
        public const int TxFrequency = 8;

        /// <summary>
        /// 扫描表/漫游表
        /// </summary>
        public const int ScanListRoamList = 19;

        /// <summary>
        /// 启用扫描表/漫游表
        /// </summary>
        public const int UseScanListRoamList = 29;

        /// <summary>
        /// 信道模式状态
        /// </summary>
        public const int ChannelModeStatus = 31;
    }
}
