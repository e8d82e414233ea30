/*
 * Translates a source value through a table of value pairs, each limited to one language or to
 * all, falling back to a per-language default and then to the input unchanged.
 */
using System.Linq;
using System.Xml.Serialization;
using WELRITO.FileDataDefine;
namespace WELRITO.FileDataConvertService
{
    public class ParamValueMap : ParamValueMapBase
    {
        /// <summary>
        /// When serialized as XML, each list entry is written as a ValueMapItem element.
        /// </summary>
        [XmlArrayItem(ElementName = "ValueMapItem", Type = typeof(ValueMapItem))]
        public System.Collections.Generic.List<ValueMapItem> ValueMapItems { get; set; }
        public string DefaultValueCn { get; set; }
        public string DefaultValueEn { get; set; }

        public override string GetParamValue(string paramValue, LanguageType languageType)
        {
            if (ValueMapItems != null && ValueMapItems.Any())
            {
                var mapItems = ValueMapItems.Where(p => p.SourceValue == paramValue);
                if (mapItems != null && mapItems.Any())
                {
                    // Among items with an exactly equal SourceValue, the first in list order whose
                    // language is All or matches the file's language wins.
                    foreach (var item in mapItems)
                    {
                        if (MapLanguageType.All == item.MapLanguageType)
                        {
                            return item.DestValue;
                        }
                        else if (MapLanguageType.Chinese == item.MapLanguageType && languageType == LanguageType.Chinese)
                        {
                            return item.DestValue;
                        }
                        else if (MapLanguageType.English == item.MapLanguageType && LanguageType.English == languageType)
                        {
                            return item.DestValue;
                        }
                    }
                }
            }

            // An empty default counts as unset, so a Chinese file with no map hit and empty
            // DefaultValueCn gets paramValue back.
            if (languageType == LanguageType.Chinese && !string.IsNullOrEmpty(DefaultValueCn))
            {
                return DefaultValueCn;
            }
            else if (LanguageType.English == languageType && !string.IsNullOrEmpty(DefaultValueEn))
            {
                return DefaultValueEn;
            }

            return paramValue;
        }
    }

    /// <summary>
    /// One mapping pair; MapLanguageType limits which files it applies to.
    /// </summary>
    public class ValueMapItem
    {
        public string SourceValue { get; set; }
        public string DestValue { get; set; }
        public MapLanguageType MapLanguageType { get; set; }
    }
}
