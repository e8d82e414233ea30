/*
 * Base type for export converters: subclasses add the parameter ids they handle to ParamIds and
 * override ExportConvert, whose default does nothing.
 */
using System.Collections.Generic;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataConvertService
{
    abstract class ExportConverterBase
    {
        public ExportConverterBase()
        {
            // ParamIds starts as an empty list so that subclass constructors can call Add on it
            // directly.
            this.ParamIds = new List<int>();
        }

        /// <summary>
        /// 转换参数列表
        /// </summary>
        public List<int> ParamIds
        {
            get;
            set;
        }

        /// <summary>
        /// 块Id
        /// </summary>
        public int? BlockId
        {
            get;
            set;
        }

        /// <summary>
        /// 导出转换
        ///     进行数据处理，将云端数据转为Tmo上数据的样式存储
        /// </summary>
        public virtual void ExportConvert(TemplateBase template, FileBusinessData businessData)
        {
        }
    }
}
