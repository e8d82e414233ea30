using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 参数值映射基类，完成各种数据项的值映射处理功能
    /// </summary>
    public abstract class ParamValueMapBase
    {
        /// <summary>
        /// 根据当前属性值和语言类型获取执行映射函数后的结果属性值
        /// </summary>
        /// <param name="paramValue">原始属性值</param>
        /// <param name="languageType">语言类型</param>
        /// <returns>当前属性值对应的值</returns>
        public abstract string GetParamValue(string paramValue, LanguageType languageType);
    }
}
