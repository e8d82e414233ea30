/*
 * Base for export converters. Each subclass adds its parameter ids in its constructor and
 * overrides ExportConvert, whose default does nothing. ExportConverterHelper creates the
 * subclasses through their parameterless constructors.
 */
using System.Collections.Generic;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataConvertService
{
    internal abstract class ExportConverterBase
    {
        public ExportConverterBase()
        {
            // The list is created here because this constructor runs before the subclass
            // constructor body, which can then call Add without a null check.
            this.ParamIds = new List<int>();
        }

        /// <summary>
        /// 相关的ParamIds，完整查询
        /// </summary>
        public List<int> ParamIds { get; set; }

        /// <summary>
        /// 数据表BlockId，用于表格合并\删除\添加\删除行\添加行情况
        /// </summary>
        public int? BlockId { get; set; }

        /// <summary>
        /// 对应参数导出转换方法
        /// </summary>
        /// <param name="template"></param>
        /// <param name="businessData"></param>
        public virtual void ExportConvert(TemplateBase template, FileBusinessData businessData)
        { }
    }
}
