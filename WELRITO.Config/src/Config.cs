/*
 * Root object of a ParamTemplateConfig document and the type argument that SerializeConfig passes
 * to SerializeBase. Each property is a list read from a wrapper element named after the property,
 * whose children carry the item element name; a wrapper absent from the XML leaves its list null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    #region ParamTemplate Model
    /// <summary>
    /// The class name differs from the XML root, so the file must begin with
    /// &lt;ParamTemplateConfig&gt;.
    /// </summary>
    [XmlRoot("ParamTemplateConfig")]
    public class Config
    {
        [XmlArrayItem(ElementName = "ComplexLink", Type = typeof(ComplexLink))]
        public List<ComplexLink> ComplexLinkCollection
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "DataCheckRule", Type = typeof(DataCheckRule))]
        public List<DataCheckRule> DataCheckRuleCollection
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "OverLimitRowConfig", Type = typeof(OverLimitRowConfig))]
        public List<OverLimitRowConfig> OverLimitRowConfigs
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "TableParamFixedLink", Type = typeof(TableParamFixedLink))]
        public List<TableParamFixedLink> TableParamFixedLinks
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "GroupImageConfig", Type = typeof(GroupImageConfig))]
        public List<GroupImageConfig> GroupImageConfigs
        {
            get;
            set;
        }

        /// <summary>
        /// Plain integers:
        /// &lt;MaxWindowSupports&gt;&lt;BlockId&gt;5&lt;/BlockId&gt;&lt;BlockId&gt;9&lt;/BlockId&gt;&lt;/MaxWindowSupports&gt;
        /// yields [5, 9].
        /// </summary>
        [XmlArrayItem(ElementName = "BlockId", Type = typeof(int))]
        public List<int> MaxWindowSupports
        {
            get;
            set;
        }
    }
    #endregion
}
