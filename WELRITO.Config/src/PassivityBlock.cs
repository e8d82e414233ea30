/*
 * Maps a PassivityBlock element, the item type of ComplexLink.PassivityBlockCollection, as a block
 * id, parameter id and index read from attributes.
 */
using System.Text;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("PassivityBlock")]
    public class PassivityBlock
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
        /// Gives e.g. " BlockId:8 ParamId:3 Index:2", with each segment starting with a space.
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
