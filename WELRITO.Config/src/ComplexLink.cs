/*
 * Maps a ComplexLink element: integer and boolean attributes, an optional serial number, and four
 * child lists of parameter and block references. Config holds these in ComplexLinkCollection. The
 * serial number lives as int? in SerialNumber, while the string property _SerialNumberValue
 * carries it to and from the XML attribute.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("ComplexLink")]
    public class ComplexLink
    {
        [XmlAttribute("LinkType")]
        public int LinkType
        {
            get; set;
        }
        [XmlAttribute("Count")]
        public int Count
        {
            get; set;
        }
        [XmlAttribute("IsAppiled")]
        public bool IsAppiled
        {
            get; set;
        }
        [XmlAttribute("InitiativeParamRelation")]
        public int InitiativeParamRelation
        {
            get; set;
        }
        [XmlAttribute("Mode")]
        public int Mode
        {
            get; set;
        }

        [XmlAttribute("TiggerWay")]
        public int TiggerWay
        {
            get; set;
        }

        /// <summary>
        /// Excluded from XML because XmlSerializer cannot write a nullable int as an attribute;
        /// _SerialNumberValue below handles that mapping.
        /// </summary>
        [XmlIgnore]
        public int? SerialNumber
        {
            get; set;
        }

        [XmlArrayItem("InitiativeParam", typeof(InitiativeParam))]
        public List<InitiativeParam> InitiativeParamCollection
        {
            get;
            set;
        }
        [XmlArrayItem("PassivityParam", typeof(PassivityParam))]
        public List<PassivityParam> PassivityParamCollection
        {
            get;
            set;
        }
        [XmlArrayItem("RelationalParam", typeof(RelationalParam))]
        public List<RelationalParam> RelationalParamCollection
        {
            get;
            set;
        }

        [XmlArrayItem("PassivityBlock", typeof(PassivityBlock))]
        public List<PassivityBlock> PassivityBlockCollection
        {
            get;
            set;
        }

        /// <summary>
        /// The setter parses the attribute text: "12" gives 12, while "" or "abc" gives null. If
        /// the attribute is absent, this setter never runs and SerialNumber stays null. When
        /// writing, a null result from the getter leaves the attribute out.
        /// </summary>
        [XmlAttribute("SerialNumber")]
        public string _SerialNumberValue
        {
            get
            {
                return this.SerialNumber == null ? null : this.SerialNumber.Value.ToString();
            }
            set
            {
                int _value;
                if (int.TryParse(value, out _value))
                    this.SerialNumber = _value;
                else
                    this.SerialNumber = null;
            }
        }

        /// <summary>
        /// A null SerialNumber prints as nothing, e.g. " LinkType:1 InitiativeParamRelation:0
        /// Mode:2 TiggerWay:0 SerialNumber:".
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" LinkType:" + LinkType);
            strBuilder.Append(" InitiativeParamRelation:" + InitiativeParamRelation);
            strBuilder.Append(" Mode:" + Mode);
            strBuilder.Append(" TiggerWay:" + TiggerWay);
            strBuilder.Append(" SerialNumber:" + SerialNumber);
            return strBuilder.ToString();
        }
    }
}
