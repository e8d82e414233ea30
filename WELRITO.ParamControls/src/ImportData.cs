/*
 * Pairs a template to import with the callback to run afterwards; only the constructor can set
 * CallBack, while Template stays writable.
 */
using System;
using WELRITO.Data.BusinessData;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 表示一个导入数据
    /// </summary>
    public class ImportData
    {
        public ImportData(Action callback, TemplateBase template)
        {
            this.CallBack = callback;
            this.Template = template;
        }

        /// <summary>
        /// 导入完毕后的处理
        /// </summary>
        public Action CallBack { get; private set; }
        public TemplateBase Template { get; set; }
    }
}
