using log4net;
using WELRITO.ErrorService;
using WELRITO.BusinessData;
using System.Xml.Serialization;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 物理参数过滤基类
    /// </summary>
    public abstract class CommonParamFilterBase : MapBase
    {
        /// <summary>
        /// 不同语言数据有一种被过滤则该参数将被过滤
        /// </summary>
        public abstract bool ParamBeFiltered(FileData fileData, FileBusinessData businessData, TemplateBase template, ParamData sourceParam = null);
    }
}
