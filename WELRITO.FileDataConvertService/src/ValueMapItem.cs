using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 值映射的项
    /// </summary>
    public class ValueMapItem
    {
        /// <summary>
        /// 原始值
        /// </summary>
        public string SourceValue { get; set; }

        /// <summary>
        /// 目标值
        /// </summary>
        public string DestValue { get; set; }

        /// <summary>
        /// 映射语言设定
        /// </summary>
        public MapLanguageType MapLanguageType { get; set; }
    }
}
