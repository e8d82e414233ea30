/*
 * Defines the XML shape of an alias-mapping configuration for XmlSerializer: one root element
 * holding two wrapped lists, one of terminal-data alias entries and one of block and parameter
 * alias entries. Scalar values are read from attributes, and each entry's extra names come from
 * nested Alias elements.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace WELRITO.DataMapService
{
    [XmlRoot("AliasMapConfig")]
    public class AliasMapConfig
    {
        /// <summary>
        /// With no XmlArray name, the wrapper element takes the property name, so entries sit as
        /// TerminalDataAliasItem elements inside a TerminalDataAliasItems element.
        /// </summary>
        [XmlArrayItem(ElementName = "TerminalDataAliasItem", Type = typeof(TerminalDataAliasItem))]
        public List<TerminalDataAliasItem> TerminalDataAliasItems { get; set; }
        [XmlArrayItem(ElementName = "AliasItem", Type = typeof(AliasItem))]
        public List<AliasItem> AliasItems { get; set; }
    }

    [XmlRoot("AliasItem")]
    public class AliasItem
    {
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }
        [XmlAttribute("ParamId")]
        public int ParamId { get; set; }
        [XmlAttribute("ExportAlias")]
        public string ExportAlias { get; set; }
        [XmlArrayItem(ElementName = "Alias", Type = typeof(string))]
        public List<string> Aliases { get; set; }
        [XmlAttribute("IgnoreOriginalName")]
        public bool IgnoreOriginalName { get; set; }
        /// <summary>
        /// Enum attributes hold the member name, and an unrecognized name makes deserialization
        /// throw.
        /// </summary>
        [XmlAttribute("MapTemplateType")]
        public TemplateType MapTemplateType { get; set; }
    }
    [XmlRoot("TerminalDataAliasItem")]
    public class TerminalDataAliasItem
    {
        [XmlAttribute("TerminalDataAliasType")]
        public TerminalDataAliasType TerminalDataAliasType { get; set; }
        [XmlAttribute("ExportAlias")]
        public string ExportAlias { get; set; }

        [XmlArrayItem(ElementName = "Alias", Type = typeof(string))]
        public List<string> Aliases { get; set; }

    }

}
