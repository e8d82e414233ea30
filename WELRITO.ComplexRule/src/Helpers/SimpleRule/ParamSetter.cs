namespace WELRITO.ComplexRule.Helpers.SimpleRule
{
    /// <summary>
    /// 条件参数数据
    /// </summary>
    public enum ConditionParamType
    {
        Template,
        Basic,
        Table
    }

    /// <summary>
    /// 设置参数数据
    /// </summary>
    public enum SetterParamType
    {
        Template,
        Basic,
        Table,
        Row
    }

    /// <summary>
    /// 集合源
    /// </summary>
    internal enum SetRangesType
    {
        ItemSource,
        CollectionDatas
    }
}
