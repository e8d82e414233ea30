/*
 * Pairs a template to export with an optional callback to run when the export ends.
 */
using System;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 表示一个导出数据
    /// </summary>
    public class ExportData
    {
        /// <summary>
        /// Delegates with a null callback, so CallBack stays null unless it is assigned later.
        /// </summary>
        public ExportData(TemplateBase template) : this(template, null)
        { }

        public ExportData(TemplateBase template, Action callback)
        {
            this.Template = template;
            this.CallBack = callback;
        }

        /// <summary>
        /// 导出的内容
        /// </summary>
        public TemplateBase Template { get; set; }

        /// <summary>
        /// 导出完毕后的回调，不管成功或者失败，参数需要自己处理
        /// </summary>
        public Action CallBack { get; set; }
    }
}
