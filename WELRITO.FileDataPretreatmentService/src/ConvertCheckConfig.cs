/*
 * XML-serialized shape of the convert check configuration: a list of check items. Each item names
 * a generation type, a data type, a start version and the data checks that must all pass.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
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
        [XmlArrayItem(ElementName = "DataCheckItem",Type = typeof(ConfigDataCheckBase))]
        public List<ConfigDataCheckBase> DataCheckItems { get; set; }
    }
}
