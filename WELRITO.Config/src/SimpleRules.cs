/*
 * Models ParamBaseTriggers.Config: a SimpleRules root with a list of ParamBaseTrigger entries.
 * Each trigger pairs Condition elements with ParamBaseSetter elements, and both reference a block
 * and parameter, a property name and a value. Rule kinds are stored as raw integers and exposed
 * through read-only properties cast to TriggerRuleType or SetterRuleType.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    [XmlRoot("ParamBaseTrigger")]
    public class ParamBaseTrigger
    {
        /// <summary>
        /// Creating the lists here means a trigger without &lt;Conditions&gt; or
        /// &lt;ParamBaseSetters&gt; still has empty, non-null lists.
        /// </summary>
        public ParamBaseTrigger()
        {
            Conditions = new List<ParamBaseCondition>();
            ParamBaseSetters = new List<ParamBaseSetter>();
        }

        [XmlAttribute("TriggerID")]
        public int TriggerID
        {
            get;set;
        }

        [XmlAttribute("IsInit")]
        public bool IsInit
        {
            get; set;
        }
        [XmlArrayItem(ElementName = "Condition", Type = typeof(ParamBaseCondition))]
        public List<ParamBaseCondition> Conditions
        {
            get;set;
        }
        [XmlArrayItem(ElementName = "ParamBaseSetter", Type = typeof(ParamBaseSetter))]
        public List<ParamBaseSetter> ParamBaseSetters
        {
            get;
            set;
        }
    }

    [XmlRoot("Condition")]
    public class ParamBaseCondition
    {
        [XmlAttribute("BlockId")]
        public int BlockId
        {
            get;set;
        }
        [XmlAttribute("ParamId")]
        public int ParamId
        {
            get;set;
        }
        /// <summary>
        /// Bound to the RuleType attribute; the C# property named RuleType below gives the typed
        /// view of this number.
        /// </summary>
        [XmlAttribute("RuleType")]
        public int RuleTypeValue
        {
            get;
            set;
        }

        [XmlAttribute("TriggerState")]
        public int TriggerState
        {
            get; set;
        }

        /// <summary>
        /// A read-only property, so XmlSerializer skips it; the cast passes through whatever
        /// integer the XML held.
        /// </summary>
        public TriggerRuleType RuleType
        {
            get
            {
                return (TriggerRuleType)this.RuleTypeValue;
            }
        }
        [XmlAttribute("Property")]
        public string Property
        {
            get;set;
        }
        [XmlAttribute("Value")]
        public string Value
        {
            get; set;
        }

        /// <summary>
        /// The format indices are out of argument order, so the text reads BlockId, ParamId,
        /// Property, TriggerState, RuleType, Value, e.g. "BlockId:2 ParamId:5 Property:P
        /// TriggerState:1 RuleType:... Value:V".
        /// </summary>
        public override string ToString()
        {
            string formatStr = string.Format("BlockId:{0} ParamId:{1} Property:{4} TriggerState:{2} RuleType:{3} Value:{5}",
                BlockId, ParamId, TriggerState, RuleType, Property, Value);
            return formatStr;
        }
    }

    [XmlRoot("ParamBaseSetter")]
    public class ParamBaseSetter
    {
        [XmlAttribute("IsInit")]
        public bool IsInit
        {
            get;set;
        }
        [XmlAttribute("BlockId")]
        public int BlockId
        {
            get;set;
        }
        [XmlAttribute("ParamId")]
        public int ParamId
        {
            get;set;
        }
        [XmlAttribute("Property")]
        public string Property
        {
            get;set;
        }
        /// <summary>
        /// The SetterRuleType attribute fills RuleTypeValue, and RuleType below casts it to
        /// SetterRuleType on each read.
        /// </summary>
        [XmlAttribute("SetterRuleType")]
        public int RuleTypeValue
        {
            get;
            set;
        }

        public SetterRuleType RuleType
        {
            get
            {
                return (SetterRuleType)this.RuleTypeValue;
            }
        }
        [XmlAttribute("Value")]
        public string Value
        {
            get; set;
        }
        [XmlAttribute("Isfresh")]
        public bool Isfresh
        {
            get; set;
        }
    }

    [XmlRoot("SimpleRules")]
    public class SimpleRules
    {
        /// <summary>
        /// Starts with an empty trigger list, so a root without &lt;ParamBaseTriggers&gt; gives no
        /// triggers rather than null.
        /// </summary>
        public SimpleRules()
        {
            ParamBaseTriggers = new List<ParamBaseTrigger>();
        }

        [XmlArrayItem(ElementName = "ParamBaseTrigger", Type = typeof(ParamBaseTrigger))]
        public List<ParamBaseTrigger> ParamBaseTriggers
        {
            get;
            set;
        }
    }
}
