/*
 * Parent group kinds: basic, one-dimensional and two-dimensional table groups, numbered like the
 * first three GroupType values.
 */
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 父组类型
    /// </summary>
    public enum ParentGroupType
    {
        [Display("基本组")]
        Basic = 0,
        [Display("一维组")]
        Table = 1,
        [Display("二维组")]
        Table2D = 2,
    }
}
