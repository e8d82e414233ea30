/*
 * Seven group kinds numbered 0 to 6, each with a Chinese label in its Display attribute;
 * TablePopupColoum combines the popup and table-column kinds.
 */
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 组类型
    /// </summary>
    public enum GroupType
    {
        [Display("基本组")]
        Basic = 0,
        [Display("一维组")]
        Table = 1,
        [Display("二维组")]
        Table2D = 2,
        [Display("表显示组")]
        TableColoum = 3,
        [Display("双击弹出组")]
        Popup = 4,
        [Display("附属组")]
        AttachParams = 5,
        [Display("双击弹出组 + 表显示组")]
        TablePopupColoum = 6,
    }
}
