namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// Succeed is 0, the default value, so an unset result reads as success.
    /// </summary>
    public enum ErrorTypeEnum
    {
        Succeed,

        /// <summary>
        /// 不能为空；
        /// </summary>
        CannotEmpty,

        /// <summary>
        /// 超出界面允许的上限值；
        /// </summary>
        OverMax,

        /// <summary>
        /// 已经存在的；
        /// </summary>
        Exist,

        /// <summary>
        /// 值超过数据类型的长度；
        /// </summary>
        OverLength,

        /// <summary>
        /// 未知错误
        /// </summary>
        UnknowError,
        /// <summary>
        /// 值错误
        /// </summary>
        ValueError
    }

}
