/*
 * Maps a PassivityParam element, the item type of ComplexLink.PassivityParamCollection, as three
 * integer attributes for block, parameter and index.
 */
using System.Text;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("PassivityParam")]
    public class PassivityParam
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
        /// Produces e.g. " BlockId:6 ParamId:12 Index:0"; missing attributes show as 0.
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
