namespace WELRITO.DataViewService.Models.Message
{
    using System.Windows;
    using WELRITO.BusinessData;

    /// <summary>
    /// 查看类型
    /// </summary>
    internal enum ViewType
    {
        /// <summary>
        /// 导出
        /// </summary>
        ExportView,
        /// <summary>
        /// 导入
        /// </summary>
        ImportView,
        /// <summary>
        /// 开启等待进度
        /// </summary>
        OpenWait,
        /// <summary>
        /// 关闭等待进度
        /// </summary>
        CloseWait
    }
}
