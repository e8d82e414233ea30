/*
 * Maps an InitiativeParam element, the item type of ComplexLink.InitiativeParamCollection. It
 * holds a block, parameter and index reference plus a text value, an integer condition and a
 * message string, all read from attributes.
 */
using System.Text;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("InitiativeParam")]
    public class InitiativeParam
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
        /// Kept as raw attribute text; nothing in this class parses or checks it.
        /// </summary>
        [XmlAttribute("Value")]
        public string Value
        {
            get;
            set;
        }

        [XmlAttribute("Condition")]
        public int Condition
        {
            get;
            set;
        }

        [XmlAttribute("ChangedMsg")]
        public string ChangedMsg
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
        /// Leaves out ChangedMsg, and a null Value prints empty, e.g. " BlockId:1 ParamId:4 Value:
        /// Condition:0 Index:0".
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" BlockId:" + BlockId);
            strBuilder.Append(" ParamId:" + ParamId);
            strBuilder.Append(" Value:" + Value);
            strBuilder.Append(" Condition:" + Condition);
            strBuilder.Append(" Index:" + Index);
            return strBuilder.ToString();
        }
    }
}
