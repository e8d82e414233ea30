namespace CommonBase.CommonLinkServer.Defines
{
    /// <summary>
    /// 影响数据类型枚举
    /// </summary>
    public enum DependentDataType
    {
        /// <summary>
        /// 通用参数属性
        /// </summary>
        ParamProperty,

        /// <summary>
        /// 表格参数行属性
        /// </summary>
        TableProperty,

        /// <summary>
        /// 模板参数行属性
        /// </summary>
        TemplateProperty,

    }

    /// <summary>
    /// 参数类型
    /// </summary>
    public enum ParamType
    {
        /// <summary>
        /// Members take the values 0 to 3 in order, so inserting or reordering members changes the
        /// numbers of later ones.
        /// </summary>
        CommonParam,
        TableAttachParam,
        RowParam,
        VirtualParam
    }

}
