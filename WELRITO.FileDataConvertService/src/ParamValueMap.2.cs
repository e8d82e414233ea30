/*
 * Translates a parameter value through a list of value items, and falls back to a per-language
 * default or to the unchanged value. The first item whose SourceValue equals the input and whose
 * language setting suits the current language supplies the result. When no item supplies it, the
 * Chinese or English default is used if it is not empty; otherwise the original value is returned.
 */
using WELRITO.FileDataDefine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    /// <summary>
    /// 参数值映射类
    /// 当前属性值是字符串的情况下的映射函数
    /// </summary>
    public class ParamValueMap : ParamValueMapBase
    {
        /// <summary>
        /// 值映射属性
        /// </summary>
        [XmlArrayItemAttribute(ElementName = "ValueMapItem", Type = typeof(ValueMapItem))]
        public List<ValueMapItem> ValueMapItems { get; set; }

        /// <summary>
        /// 中文值映射为空的情况下，默认结果值
        /// </summary>
        /// <remarks>
        /// 如果默认值为空，则取原始值
        /// </remarks>
        public string DefaultValueCn { get; set; }

        /// <summary>
        /// 英文值映射为空的情况下，默认结果值
        /// </summary>
        /// <remarks>
        /// 如果默认值为空，则取原始值
        /// </remarks>
        public string DefaultValueEn { get; set; }

        /// <summary>
        /// 根据当前属性值和语言类型获取执行映射函数后的结果属性值
        /// </summary>
        /// <param name="paramValue">原始属性值</param>
        /// <param name="languageType">语言类型</param>
        /// <returns>当前属性值对应的值</returns>
        public override string GetParamValue(string paramValue, LanguageType languageType)
        {
            if (this.ValueMapItems != null && this.ValueMapItems.Any())
            {
                // Matching is exact and case-sensitive. A null input only matches items whose
                // SourceValue is null.
                var mapItems = this.ValueMapItems.Where(p => p.SourceValue == paramValue);

                if (mapItems != null && mapItems.Any())
                {
                    // Items are tried in list order and the first suitable one wins. With items
                    // ("Y", "是", Chinese) and ("Y", "Yes", English), an English "Y" gives "Yes".
                    foreach (var valueMapItem in mapItems)
                    {
                        // A Both item applies to any language, including languages other than
                        // Chinese and English.
                        if (MapLanguageType.Both == valueMapItem.MapLanguageType)
                        {
                            return valueMapItem.DestValue;
                        }
                        else if (MapLanguageType.Chinese == valueMapItem.MapLanguageType
                            && languageType == LanguageType.Chinese)
                        {
                            return valueMapItem.DestValue;
                        }
                        else if (MapLanguageType.English == valueMapItem.MapLanguageType
                            && LanguageType.English == languageType)
                        {
                            return valueMapItem.DestValue;
                        }
                    }
                }
            }

            // A default only applies when it is not empty, so an empty default cannot be used to
            // clear a value.
            if (languageType == LanguageType.Chinese && !string.IsNullOrEmpty(this.DefaultValueCn))
            {
                return this.DefaultValueCn;
            }
            else if (LanguageType.English == languageType && !string.IsNullOrEmpty(this.DefaultValueEn))
            {
                return this.DefaultValueEn;
            }
            
            // Unmatched values pass through unchanged, including null.
            return paramValue;
        }
    }
}
