namespace WELRITO.Data
{
    /// <summary>
    /// Invalid uses 255, so it stays apart from the real sizes.
    /// </summary>
    public enum FleetSize
    { 
        /// <summary>
        /// 大规模
        /// </summary>
        Large,
        /// <summary>
        /// 小规模
        /// </summary>
        Small,
        /// <summary>
        /// 无效值
        /// </summary>
        Invalid=255
    }
}
