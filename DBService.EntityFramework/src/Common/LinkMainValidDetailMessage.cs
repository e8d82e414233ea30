namespace DBService.Common
{
    /// <summary>
    /// 链接校验未通过详细信息
    /// </summary>
    public static class LinkMainValidDetailMessage
    {
        /// <summary>
        /// 没有主动参数
        /// </summary>
        public const string NoInitialParam = "没有主动参数！";

        /// <summary>
        /// 没有被动参数
        /// </summary>
        public const string NoPassivityParam = "没有被动参数！";
    }
}
