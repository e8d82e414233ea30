namespace DBService.Common
{
    /// <summary>
    /// 检测类型
    /// </summary>
    public enum CheckRangeAndDefaultResultType
    {
        /// <summary>
        /// Zero means success; the later codes each name one reason the range and default check
        /// failed.
        /// </summary>
        Succeed = 0,                    // 成功
        MultiDefault,                   // 多个默认值
        RangeOverlap,                   // 范围重叠
        DefaultOverRange,               // 默认值超出范围
        RangeWithNotDefault,            // 有范围却没有默认值
        /// <summary>
        /// Catch-all code for failures that match none of the specific cases above.
        /// </summary>
        UnKnowError                     // 未知错误
    }
}
