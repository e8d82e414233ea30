/*
 * Page display modes, labelled narrowband and broadband pages by their Display attributes.
 */
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 页面显示方式
    /// </summary>
    public enum PageDisplayType
    {
        [Display("窄带页面")]
        Nb = 0,
        [Display("宽带页面")]
        Ap = 1,
    }
}
