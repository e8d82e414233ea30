namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 协议类型
    /// </summary>
    public enum ProtocolType
    {
        /// <summary>
        /// ENS协议族
        /// </summary>
        IXSANIX_Protocol = 1,
        
        /// <summary>
        /// QEU协议族
        /// </summary>
        QEU_Protocol = 2,

        /// <summary>
        /// TFTSB协议族
        /// </summary>
        LORBENO_Protocol = 3,

        PT3X_Protocol = 4
    }
}
