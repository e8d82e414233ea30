/*
 * Maps an OverLimitRowConfig element of Config.OverLimitRowConfigs, pairing a block id and block
 * type with a string Key, all read from attributes.
 */
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("OverLimitRowConfig")]
    public class OverLimitRowConfig
    {
        [XmlAttribute("BlockId")]
        public int BlockId
        {
            get;set;
        }
        [XmlAttribute("Key")]
        public string Key
        {
            get;set;
        }
        [XmlAttribute("BlockType")]
        public int BlockType
        {
            get;
            set;
        }
    }
}
