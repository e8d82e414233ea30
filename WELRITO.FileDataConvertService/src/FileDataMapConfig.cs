/*
 * Holds the root conversion configuration read from XML. It carries file information (generation
 * type, data type and starting version) and the lists of parameter-group mappers and table
 * mappers.
 */
using WELRITO.FileDataDefine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.FileDataConvertService
{
    public class FileDataMapConfig
    {
        public ConvertFileInformation FileInformation { get; set; }

        /// <summary>
        /// Each entry is stored as a ParamGroupMapItem or TableMapItem element of the named base
        /// type.
        /// </summary>
        [XmlArrayItem(ElementName = "ParamGroupMapItem", Type = typeof(ParamGroupMapBase))]
        public List<ParamGroupMapBase> ParamGroupMapItems { get; set; }

        [XmlArrayItem(ElementName = "TableMapItem", Type = typeof(TableMapBase))]
        public List<TableMapBase> TableMapItems { get; set; }
    }

    public class ConvertFileInformation
    {
        public FileGenerationType GenerationType { get; set; }

        public FileDataType DataType { get; set; }

        public string StartVersion { get; set; }
    }
}
