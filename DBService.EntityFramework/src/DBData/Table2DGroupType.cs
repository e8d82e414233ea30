using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 二维组子组类型
    /// </summary>
    public enum Table2DGroupType
    {
        /// <summary>
        /// 双击弹出
        /// </summary>
        [Display("双击弹出组")]
        Popup = 0,
        /// <summary>
        /// 附属组
        /// </summary>
        [Display("附属组")]
        AttachParams = 1,
        /// <summary>
        /// 表显示组
        /// </summary>
        [Display("表显示组")]
        TableColoum = 2,
        /// <summary>
        /// 双击弹出组 + 表显示组
        /// </summary>
        [Display("双击弹出组 + 表显示组")]
        TablePopupColoum = 3,
    }
}
