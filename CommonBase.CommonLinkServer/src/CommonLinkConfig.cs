/*
 * Defines the configuration shape read from XML: a root list of link items, each with an id,
 * either one condition or a condition group, setters and nested child items. The constructors give
 * every collection an empty list, so a newly created item or group has non-null lists for
 * CommonLinkBase to iterate. GetRealConditons follows the same rule as the CommonLinkBase
 * constructor: a single Condition, when present, takes precedence over the group.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using DotNet.Log4Net.LogBuilder;

namespace CommonBase.CommonLinkServer
{
    public class CommonLinkConfig
    {
        public CommonLinkConfig()
        {
            CommonLinkItems = new List<CommonLinkItem>();
        }

        [XmlArrayItem(ElementName = "CommonLinkItem", Type = typeof(CommonLinkItem))]
        public List<CommonLinkItem> CommonLinkItems { get; set; }
    }

    public class CommonLinkItem
    {
        public CommonLinkItem()
        {
            MultiConditions = new ConditionLinkItem();
            Condition = null;
            MultiSetters = new List<ISetter>();
            MultiLinkItems = new List<CommonLinkItem>();
        }

        public int LinkId
        {
            get;
            set;
        }

        /// <summary>
        /// When set, this single condition replaces MultiConditions both in GetRealConditons and in
        /// CommonLinkBase.
        /// </summary>
        public IConditon Condition { get; set; }
        public ConditionLinkItem MultiConditions { get; set; }

        [XmlArrayItem(ElementName = "Setter", Type = typeof(ISetter))]
        public List<ISetter> MultiSetters { get; set; }

        [XmlArrayItem(ElementName = "CommonLinkItem", Type = typeof(CommonLinkItem))]
        public List<CommonLinkItem> MultiLinkItems { get; set; }


        public IEnumerable<IConditon> GetRealConditons()
        {
            if (Condition != null)
            {
                return new List<IConditon> { Condition };
            }
            return MultiConditions.MultiConditions;
        }
    }

    [XmlRoot("MultiConditions")]
    public class ConditionLinkItem
    {
        public ConditionLinkItem()
        {
            MultiConditions = new List<IConditon>();
        }

        /// <summary>
        /// Read by CommonLinkBase.CanTrigger: 1 means all conditions must pass, and any other value
        /// means at least one.
        /// </summary>
        public int ConditionType
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "Condition", Type = typeof(IConditon))]
        public List<IConditon> MultiConditions { get; set; }

        public string Comment
        {
            get;
            set;
        }
    }
}
