/*
 * Maps an ApplyImportRule element: four integer attributes, the IsAppiled flag, and three child
 * lists of block and parameter references. DataCheckConfig keeps these in
 * ApplyImportRuleCollection, and CheckApplyConfig fills them from its file.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("ApplyImportRule")]
    public class ApplyImportRule
    {
        [XmlAttribute("ApplyCheckRule")]
        public int ApplyCheckRule
        {
            get;
            set;
        }
        [XmlAttribute("IsAppiled")]
        public bool IsAppiled
        {
            get;
            set;
        }

        [XmlAttribute("Mode")]
        public int Mode
        {
            get;
            set;
        }

        [XmlAttribute("Priority")]
        public int Priority
        {
            get;
            set;
        }

        [XmlAttribute("TiggerWay")]
        public int TiggerWay
        {
            get;
            set;
        }

        /// <summary>
        /// With no XmlArray attribute, the wrapper element takes the property name, as in
        /// &lt;ApplyParamCollection&gt;&lt;ApplyParam .../&gt;&lt;/ApplyParamCollection&gt;; if the
        /// wrapper is absent, the list stays null.
        /// </summary>
        [XmlArrayItem("ApplyParam", typeof(ApplyParam))]
        public List<ApplyParam> ApplyParamCollection
        {
            get;set;
        }
        [XmlArrayItem("ApplyBlock", typeof(ApplyBlock))]
        public List<ApplyBlock> ApplyBlockCollection
        {
            get; set;
        }
        /// <summary>
        /// The property name and the item type differ, so the XML is an
        /// &lt;AppendParamCollection&gt; wrapper holding &lt;AffectedParam&gt; children.
        /// </summary>
        [XmlArrayItem("AffectedParam", typeof(AffectedParam))]
        public List<AffectedParam> AppendParamCollection
        {
            get; set;
        }

        /// <summary>
        /// Summarizes only the four integers, e.g. " CheckRule:1 Priority:2 Mode:0 TiggerWay:1";
        /// the flag and the lists are left out.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" CheckRule:" + ApplyCheckRule);
            strBuilder.Append(" Priority:" + Priority);
            strBuilder.Append(" Mode:" + Mode);
            strBuilder.Append(" TiggerWay:" + TiggerWay);
            return strBuilder.ToString();
        }
    }
}
