using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 每个表格组所显示价质类型
    /// </summary>
    public enum TableGroupType
    {
        #region Field

        /// <summary>
        /// 双击弹出组
        /// </summary>
        [Display("双击弹出组")]
        Popup = 0,

        /// <summary>
        /// 作为表格列显示
        /// </summary>
        [Display("表显示组")]
        TableColoum = 1,

        /// <summary>
        /// 同时作为双击弹出组和表格列
        /// </summary>
        [Display("双击弹出组 + 表显示组")]
        TablePopupColoum = 2

        #endregion
    }
}
