/*
 * One configuration entry: the generation type, data type and start version it applies to, and its
 * preprocessing items, read from PretreatmentItem elements as ConfigPretreatmentBase.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class Pretreatmenter
    {
        public FileGenerationType GenerationType { get; set; }
        public FileDataType DataType { get; set; }
        public string StartVersion { get; set; }
        [XmlArrayItem(ElementName = "PretreatmentItem", Type = typeof(ConfigPretreatmentBase))]
        public List<ConfigPretreatmentBase> PretreatmentItems { get; set; }
    }
}
