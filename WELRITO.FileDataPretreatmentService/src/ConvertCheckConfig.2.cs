/*
 * XML-serializable shape of the convert-check configuration: a list of items, each with a
 * generation type, a data type, a start version and its data checks.
 */
namespace WELRITO.FileDataPretreatmentService
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using WELRITO.FileDataDefine;

    public class ConvertCheckConfig
    {
        [XmlArrayItem(ElementName = "ConvertCheckItem", Type = typeof(ConfigConvertCheckItem))]
        public List<ConfigConvertCheckItem> ConvertCheckItems { get; set; }
    }

    public class ConfigConvertCheckItem
    {
        public FileGenerationType GenerationType { get; set; }

        public FileDataType DataType { get; set; }

        public string StartVersion { get; set; }

        /// <summary>
        /// Each DataCheckItem element is read into the list as a ConfigDataCheckBase, the base of
        /// checks such as CommonParamValueCheck.
        /// </summary>
        [XmlArrayItem(ElementName = "DataCheckItem", Type = typeof(ConfigDataCheckBase))]
        public List<ConfigDataCheckBase> DataCheckItems { get; set; }
    }
}
