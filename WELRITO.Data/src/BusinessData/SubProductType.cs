namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 子产品类型
    /// </summary>
    public enum SubProductType
    {
        /// <summary>
        /// 无财类型
        /// </summary>
        NONE = 0,

        /// <summary>
        /// 变体1IXSANIX
        /// </summary>
        IXSANIX = 1,
        
        /// <summary>
        /// 变体1QEU
        /// </summary>
        QEU = 2,

        /// <summary>
        /// 变体2:LORBENO
        /// </summary>
        LORBENO = 3,

        /// <summary>
        /// 变体3:RVM
        /// </summary>
        RVM = 4,

        /// <summary>
        /// 变体4:PDC
        /// </summary>
        PDC = 5,

        /// <summary>
        /// The explicit value fixes PT3X at 6.
        /// </summary>
        PT3X = 6
    }
}
