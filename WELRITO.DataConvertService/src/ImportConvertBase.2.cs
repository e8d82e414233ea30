/*
 * Base types for import converters. DependencyBase holds the DependencyItem entries a converter
 * declares. ImportConvertBase adds the parameter ids to convert, an optional table block id and an
 * ImportConvert that does nothing until overridden. Both constructors create their lists, and they
 * run in base-first order before the subclass constructor body. That lets a subclass fill ParamIds
 * and DependencyItems directly.
 */
using System.Collections.Generic;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;

namespace WELRITO.DataConvertService
{
    abstract class DependencyBase
    {
        public DependencyBase()
        {
            this.DependencyItems = new List<DependencyItem>();
        }

        //先转换依赖指标数据
        /// <summary>
        /// 导入配置依赖参数
        /// </summary>
        public List<DependencyItem> DependencyItems { get; set; }
    }

    abstract class ImportConvertBase : DependencyBase
    {
        public ImportConvertBase()
        {
            this.ParamIds = new List<int>();
        }

        /// <summary>
        /// 需要转化的参数Id
        /// </summary>
        public List<int> ParamIds { get; set; } 

        /// <summary>
        /// 需要转化的数据表BlockId
        /// </summary>
        public int? BlockId { get; set; }

        /// <summary>
        /// 转换方法
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="template"></param>
        /// <param name="businessData"></param>
        public virtual void ImportConvert(object sourceData, FileBusinessData businessData, TemplateBase template)
        { }
    }
}
