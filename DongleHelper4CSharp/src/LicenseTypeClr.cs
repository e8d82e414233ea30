namespace DongleHelper4CSharp
{
    /// <summary>
    /// 授权类型
    /// </summary>
    public enum LicenseTypeClr : int
    {
        /// <summary>
        /// 未知
        /// </summary>
        LicenseTypeUnknow,
        /// <summary>
        /// 永久的
        /// </summary>
        LicenseTypePerpetual,
        /// <summary>
        /// 执行次数
        /// </summary>
        LicenseTypeExecutions,
        /// <summary>
        /// 试用的
        /// </summary>
        LicenseTypeTrial
    }
}
