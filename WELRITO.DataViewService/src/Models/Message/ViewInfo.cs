/*
 * The message sent over the Messenger on the ShowContent topic. ViewType picks the view to show in
 * Window, Template and FileBusinessData carry its input, and DataViewServer reads IsSave and
 * Result back afterwards.
 */
using System.Windows;
using WELRITO.Data.BusinessData;
using WELRITO.BusinessData;

namespace WELRITO.DataViewService.Models.Message
{
    enum ViewType
    {
        OpenWait,
        CloseWait,
        ImportView,
        ExportView,
    }

    class ViewInfo{
        /// <summary>
        /// 主体窗口对象
        /// </summary>
        public Window Window { get; set; }
        //视图类型
        public ViewType ViewType { get; set; }
        //模板对象 - 导出使用
        public TemplateBase Template { get; set; }
        //导入界面右侧UerControl
        public FileBusinessData FileBusinessData { get; set; }
        public bool IsSave { get; set; }

        public object Result { get; set; }
    }
}
