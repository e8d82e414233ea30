namespace WELRITO.Config
{
    /// <summary>
    /// 触发规则类型
    /// </summary>
    public enum TriggerRuleType
    {
        /// <summary>
        /// Values run 0 to 6 in declaration order; reordering changes them.
        /// </summary>
        Equal = 0, //相等
        NotEqual, //不相等
        Greater, //大于
        Less, //小于
        GreaterOrEqual, //大于或者等于
        LessOrEqual, //小于或者等于
        Contain, //包含字符串
    }
}
