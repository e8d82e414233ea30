/*
 * Declares template operation permissions (All 0, NB 1, AP 2) and two operation modes,
 * Professional and Simple.
 */
namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 模板操作权限
    /// </summary>
    public enum TemplateOperatePermission
    {
        All = 0,
        NB = 1,
        AP = 2
    }

    /// <summary>
    /// 模板操作类型
    /// </summary>
    public enum TemplateOperateType
    {
        Professional = 0,
        Simple = 1
    }
}
