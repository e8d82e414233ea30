namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// Restricts which operations a user-created template may add.
    /// </summary>
    public enum TemplateOperatePermission
    {
        All,//无限制
        /// <summary>
        /// 用户创建模板只可增加NB的操作
        /// </summary>
        NB,//Network Block
        /// <summary>
        /// 用户创建模板只可增加AP的操作
        /// </summary>
        AP,//Access Priority
        Inside, NONE, ReadAndWrite, // what 059 gives the templates it imports, converts and reads from a radio
        // the names the parameter editor (045) uses
        ALL = All,
        // with no counterpart above
        TECHNICAL_PERMISSION = 100, CUSTOMER_PERMISSION = 101,
    }
}
