/*
 * Maps a TableParamFixedLink element of Config.TableParamFixedLinks, binding one block and
 * parameter to a list of string enum values.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("TableParamFixedLink")]
    public class TableParamFixedLink
    {
        [XmlAttribute("BlockId")]
        public int BlockId
        {
            get;
            set;
        }

        [XmlAttribute("ParamId")]
        public int ParamId
        {
            get;
            set;
        }

        /// <summary>
        /// Read as
        /// &lt;TargetEnumValues&gt;&lt;EnumValue&gt;A&lt;/EnumValue&gt;&lt;/TargetEnumValues&gt;.
        /// </summary>
        [XmlArrayItem(ElementName = "EnumValue", Type = typeof(string))]
        public List<string> TargetEnumValues
        {
            get;
            set;
        }
    }
}
