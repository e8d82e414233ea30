/*
 * Two group permission kinds, labelled narrowband and broadband groups by their Display
 * attributes.
 */
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 组权限类型
    /// </summary>
    public enum GroupPermissionType
    {
        [Display("窄带组")]
        Nb = 0,
        [Display("宽带组")]
        Ap = 1,
    }
}
