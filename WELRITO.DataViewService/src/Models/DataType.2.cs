namespace WELRITO.DataViewService.Models
{
    /// <summary>
    /// DataType
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// 基本型
        /// </summary>
        Basic,
        /// <summary>
        /// 1维表格
        /// </summary>
        Table,
        /// <summary>
        /// 2维表格
        /// </summary>
        Table2D
    }
}
