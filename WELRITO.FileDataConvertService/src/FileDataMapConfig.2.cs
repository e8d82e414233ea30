/*
 * Defines the root of a mapping configuration read through XmlSerializer. It holds details of the
 * file to convert, plus the param group mappers and the table mappers, whose list entries appear
 * as ParamGroupMapItem and TableMapItem elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataConvertService
{
    public class FileDataMapConfig
    {
        public ConvertFileInformation FileInformation { get; set; }

        [XmlArrayItem("ParamGroupMapItem", typeof(ParamGroupMapBase))]
        public List<ParamGroupMapBase> ParamGroupMapItems { get; set; }

        [XmlArrayItem("TableMapItem", typeof(TableMapBase))]
        public List<TableMapBase> TableMapItems { get; set; }
    }

    public class ConvertFileInformation
    {
        public FileGenerationType GenerationType { get; set; }

        public FileDataType DataType { get; set; }

        public string StartVersion { get; set; }
    }

}
