/*
 * Gives the XML shape of a parameter-to-block map: a ParamBlockMapConfig root that holds MapItem
 * elements, each carrying ParamId and BlockId attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CommonBase.SourceLinkServer
{
    [XmlRoot("ParamBlockMapConfig")]
    public class ParamBlockMapConfig
    {
        [XmlArrayItem(ElementName = "MapItem", Type = typeof(ParamBlockMapItem))]
        public List<ParamBlockMapItem> ParamBlockMapItems { get; set; }
    }

    public class ParamBlockMapItem
    {
        [XmlAttribute("ParamId")]
        public int ParamId { get; set; }
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }
    }
}
