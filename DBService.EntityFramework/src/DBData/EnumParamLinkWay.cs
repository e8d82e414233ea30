namespace DBService.DBData
{
    /// <summary>
    /// 参数链接方式
    /// </summary>
    public enum EnumParamLinkWay
    {
        /// <summary>
        /// Numeric values are set explicitly, so BidirectionalLink equals InitiativeLink |
        /// PassivityLink.
        /// </summary>
        None = 0,                   // 未设置
        InitiativeLink = 1,         // 主动链接
        PassivityLink = 2,          // 被动链接
        BidirectionalLink = 3,      // 主被动
    }
}
