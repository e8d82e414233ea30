namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 产品类型
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// 变体1：IXSANIX-CPS
        /// </summary>
        IXSANIX = 1,

        /// <summary>
        /// 变体2：LORBENO
        /// </summary>
        LORBENO = 2,

        /// <summary>
        /// 变体3：RVM
        /// </summary>
        RVM = 3,

        /// <summary>
        /// 变体4:PDC
        /// </summary>
        PDC = 4,

        /// <summary>
        /// The explicit values fix each product's number regardless of where it sits in the list.
        /// </summary>
        PT3X = 5
    }
}
