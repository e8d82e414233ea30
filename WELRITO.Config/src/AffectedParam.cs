/*
 * Holds one block, parameter and index reference read from three XML attributes; ApplyImportRule
 * uses it as the item type of AppendParamCollection.
 */
using System.Text;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("AffectedParam")]
    public class AffectedParam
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
        /// Builds one line such as " BlockId:3 ParamId:10 Index:0", with each segment starting with
        /// a space, so the whole result begins with a space too.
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
