/*
 * Defines the XML shape of a virtual parameter alias config for XmlSerializer: a
 * VirtualParamAliasConfig root holds BlockItem elements, each with a BlockId attribute and a list
 * of VirtualParam elements carrying ParamId and AliasKey attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;


namespace CommonBase.SourceLinkServer
{
    [XmlRoot("VirtualParamAliasConfig")]
    public class  VirtualParamAliasConfig
    {
        /// <summary>
        /// With XmlArrayItem, blocks appear as BlockItem children inside a wrapper element named
        /// after the property, BlockItems.
        /// </summary>
        [XmlArrayItem(ElementName = "BlockItem", Type = typeof(BlockItem))]
        public List<BlockItem> BlockItems
        {
            set;
            get;
        }
    }
    public class BlockItem
    {
        [XmlAttribute("BlockId")]
        public int BlockId
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "VirtualParam", Type = typeof(VirtualParamItem))]
        public List<VirtualParamItem> VirtualParams
        {
            set;
            get;
        }
    }

    public class VirtualParamItem
    {
        [XmlAttribute("ParamId")]
        public int ParamId
        {
            set;
            get;
        }

        [XmlAttribute("AliasKey")]
        public string AliasKey
        {
            set;
            get;
        }
    }
}
