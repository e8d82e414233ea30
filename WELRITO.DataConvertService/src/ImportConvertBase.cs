/*
 * Abstract base for import converters. It holds the ids of the parameters a converter handles and
 * an optional block id. Its ImportConvert does nothing, so each subclass overrides it.
 */
using WELRITO.BusinessData;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;

namespace WELRITO.DataConvertService
{
    /// <summary>
    /// 导入转换基类
    /// </summary>
    internal abstract class ImportConvertBase : DependencyBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ImportConvertBase()
        {
            // The list exists before subclass constructors run, so they can add ids at once;
            // BlockId stays null unless a subclass sets it.
            ParamIds = new List<int>();
        }

        /// <summary>
        /// 参数ID
        /// </summary>
        public List<int> ParamIds { get; set; }

        /// <summary>
        /// 块ID
        /// </summary>
        public int? BlockId { get; set; }

        /// <summary>
        /// 转换
        /// </summary>
        public virtual void ImportConvert(Object sourceData, FileBusinessData businessData, TemplateBase template) { }
    }
}
