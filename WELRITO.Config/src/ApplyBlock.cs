/*
 * Maps an ApplyBlock element, the item type of ApplyImportRule.ApplyBlockCollection, whose
 * BlockId, ParamId and Index attributes are read as integers.
 */
using System.Text;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("ApplyBlock")]
    public class ApplyBlock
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
        /// Gives text such as " BlockId:4 ParamId:2 Index:1"; an attribute missing from the XML
        /// prints as 0, the int default.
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
