namespace WELRITO.DataViewService
{
    /// <summary>
    /// 消息主题
    /// </summary>
    public enum MessageTopic
    {
        /// <summary>
        /// 显示数据
        /// </summary>
        ShowContent,
        /// <summary>
        /// 关闭窗口
        /// </summary>
        CloseWindow,
        /// <summary>
        /// 导出
        /// </summary>
        ExportInfo,
        /// <summary>
        /// 导入
        /// </summary>
        ImportInfo,
        /// <summary>
        /// InitExportViewModel
        /// </summary>
        InitExportViewModel,
        /// <summary>
        /// InitImportViewModel
        /// </summary>
        InitImportViewModel
    }
}
