/*
 * Classes that XmlSerializer maps onto the ExcelInformationReadConfig XML file. The root holds a
 * list of information items, and each item describes a generation type, its data types, version
 * details, sheet features and tables.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataReadService
{
    /// <summary>
    /// ExcelInformationReadConfig.
    /// </summary>
    [XmlRoot("ExcelInformationReadConfig")]
    public class ExcelInformationReadConfig
    {
        /// <summary>
        /// XmlArrayItem without XmlArray keeps the property name as the wrapper element, so the XML
        /// reads InformationItems containing InformationItem elements. DataTypes, SheetFeatures and
        /// Tables follow the same pattern.
        /// </summary>
        [XmlArrayItem(ElementName = "InformationItem", Type = typeof(InformationItem))]
        public List<InformationItem> InformationItems { get; set; }
    }

    /// <summary>
    /// InformationItem.
    /// </summary>
    [XmlRoot("InformationItem")]
    public class InformationItem
    {
        /// <summary>
        /// Enum attributes are matched by member name, and an unknown name makes deserialization
        /// fail.
        /// </summary>
        [XmlAttribute("GenerationType")]
        public FileGenerationType GenerationType { get; set; }

        [XmlArrayItem(ElementName = "DataType", Type = typeof(FileDataType))]
        public List<FileDataType> DataTypes { get; set; }

        [XmlElement("VersionInformation")]
        public VersionInformation VersionInfo { get; set; }

        [XmlArrayItem(ElementName = "SheetFeature", Type = typeof(SheetFeature))]
        public List<SheetFeature> SheetFeatures { get; set; }

        [XmlArrayItem(ElementName = "Table", Type = typeof(TableInformation))]
        public List<TableInformation> Tables { get; set; }
    }

    [XmlRoot("VersionInformation")]
    public class VersionInformation
    {
        [XmlAttribute("AliasCn")]
        public string AliasCn { get; set; }

        [XmlAttribute("AliasEn")]
        public string AliasEn { get; set; }

        [XmlAttribute("MatchRegex")]
        public string MatchRegex { get; set; }

        /// <summary>
        /// Read as an integer attribute; a missing attribute leaves 0.
        /// </summary>
        [XmlAttribute("TableIndex")]
        public int TableIndex { get; set; }
    }

    [XmlRoot("SheetFeature")]
    public class SheetFeature
    {
        /// <summary>
        /// Both SheetFeature and TableInformation carry a SheetType, read as an enum name in the
        /// same way as GenerationType.
        /// </summary>
        [XmlAttribute("SheetType")]
        public SheetType SheetType { get; set; }

        [XmlAttribute("AliasCns")]
        public string AliasCns { get; set; }

        [XmlAttribute("AliasIxsanix")]
        public string AliasIxsanix { get; set; }
    }

    [XmlRoot("TableInformation")]
    public class TableInformation
    {
        [XmlAttribute("AliasCn")]
        public string AliasCn { get; set; }

        [XmlAttribute("AliasEn")]
        public string AliasEn { get; set; }

        [XmlAttribute("SheetType")]
        public SheetType SheetType { get; set; }
    }
}
