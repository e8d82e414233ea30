/*
 * Maps a RelationalParam element, the item type of ComplexLink.RelationalParamCollection, as a
 * block id, parameter id and index taken from attributes.
 */
using System.Text;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("RelationalParam")]
    public class RelationalParam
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

        [XmlAttribute("Index")]
        public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Yields text like " BlockId:2 ParamId:9 Index:1", which begins with a space.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" BlockId:" + BlockId);
            strBuilder.Append(" ParamId:" + ParamId);
            strBuilder.Append(" Index:" + Index);
            return strBuilder.ToString();
        }
    }
}
