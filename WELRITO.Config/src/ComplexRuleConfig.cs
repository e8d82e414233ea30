/*
 * Root object of ComplexRuleConfig.config, read by SerializeVirtualParamsConfig; each ComplexRule
 * element becomes one entry of ComplexRuleCollection.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("ComplexRuleConfig")]
    public class ComplexRuleConfig
    {
        [XmlArrayItem(ElementName = "ComplexRule", Type = typeof(ComplexRule))]
        public List<ComplexRule> ComplexRuleCollection
        {
            get;
            set;
        }
    }
}
