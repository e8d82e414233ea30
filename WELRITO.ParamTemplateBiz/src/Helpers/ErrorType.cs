namespace WELRITO.ParamTemplateBiz.Helpers
{
    /// <summary>
    /// Unknown is 0, so a default ErrorType reads as Unknown.
    /// </summary>
    internal enum ErrorType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 读频点
        /// </summary>
        ReadFrequence,
        /// <summary>
        /// 写频点
        /// </summary>
        WriteFrequence,
        /// <summary>
        /// 重置
        /// </summary>
        Resset,
        /// <summary>
        /// 读设备信息
        /// </summary>
        ReadDeviceInfo,
    }
}
