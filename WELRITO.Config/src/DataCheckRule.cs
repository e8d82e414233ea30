/*
 * Defines the DataCheckConfig root read by CheckApplyConfig and the rule and reference types
 * beneath it. A DataCheckConfig holds lists of DataCheckRule and ApplyImportRule entries. Each
 * DataCheckRule carries lists of check parameters, check blocks and append parameters, each made
 * of parameter/index references, most with a block id as well. ApplyParam, declared here too, is
 * the item type of ApplyImportRule.ApplyParamCollection. Every value comes from an XML attribute,
 * and an attribute missing from the file keeps its type default: 0, false or null.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace WELRITO.Config
{
    /// <summary>
    /// This XmlRoot is the one that counts, because CheckApplyConfig deserializes this type
    /// directly, so the file's root must be &lt;DataCheckConfig&gt;.
    /// </summary>
    [XmlRoot("DataCheckConfig")]
    public class DataCheckConfig
    {
        [XmlArrayItem(ElementName = "DataCheckRule", Type = typeof(DataCheckRule))]
        public List<DataCheckRule> DataCheckRuleCollection
        {
            get;
            set;
        }

        [XmlArrayItem(ElementName = "ApplyImportRule", Type = typeof(ApplyImportRule))]
        public List<ApplyImportRule> ApplyImportRuleCollection
        {
            get;
            set;
        }
    }

    /// <summary>
    /// When this type appears as a list item, its element name comes from the XmlArrayItem on
    /// DataCheckConfig, not from this XmlRoot.
    /// </summary>
    [XmlRoot("DataCheckRule")]
    public class DataCheckRule
    {
        [XmlAttribute("CheckRule")]
        public int CheckRule
        {
            get; set;
        }
        [XmlAttribute("BlockId")]
        public int BlockId
        {
            get; set;
        }
        [XmlAttribute("IsAppiled")]
        public bool IsAppiled
        {
            get; set;
        }

        [XmlAttribute("Mode")]
        public int Mode
        {
            get; set;
        }

        [XmlAttribute("Priority")]
        public int Priority
        {
            get; set;
        }

        [XmlAttribute("TiggerWay")]
        public int TiggerWay
        {
            get; set;
        }

        /// <summary>
        /// The wrapper element is &lt;CheckParamCollection&gt;; if it is absent, the list stays
        /// null because no constructor creates it.
        /// </summary>
        [XmlArrayItem("CheckParam", typeof(CheckParam))]
        public List<CheckParam> CheckParamCollection
        {
            get;set;
        }
        [XmlArrayItem("CheckBlock",typeof(CheckBlock))]
        public List<CheckBlock> CheckBlockCollection
        {
            get;set;
        }
        [XmlArrayItem("AppendParam", typeof(AppendParam))]
        public List<AppendParam> AppendParamCollection
        {
            get; set;
        }

        /// <summary>
        /// Reports only CheckRule, BlockId and Mode, e.g. " CheckRule:2 BlockId:15 Mode:1"; the
        /// flag, Priority, TiggerWay and the lists are omitted.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" CheckRule:" + CheckRule);
            strBuilder.Append(" BlockId:" + BlockId);
            strBuilder.Append(" Mode:" + Mode);
            return strBuilder.ToString();
        }
    }

    /// <summary>
    /// Unlike AppendParam and CheckBlock, it has no BlockId attribute; ToString gives e.g. "
    /// ParamId:7 Index:0".
    /// </summary>
    [XmlRoot("CheckParam")]
    public class CheckParam
    {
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

        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" ParamId:" + ParamId);
            strBuilder.Append(" Index:" + Index);
            return strBuilder.ToString();
        }
    }
    /// <summary>
    /// Item type of DataCheckRule.AppendParamCollection, stored as &lt;AppendParam BlockId=".."
    /// ParamId=".." Index=".."/&gt;.
    /// </summary>
    [XmlRoot("AppendParam")]
    public class AppendParam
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

        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" BlockId:" + BlockId);
            strBuilder.Append(" ParamId:" + ParamId);
            strBuilder.Append(" Index:" + Index);
            return strBuilder.ToString();
        }
    }
    /// <summary>
    /// Same three-attribute shape as AppendParam, but listed under the &lt;CheckBlockCollection&gt;
    /// wrapper of a DataCheckRule.
    /// </summary>
    [XmlRoot("CheckBlock")]
    public class CheckBlock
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

        public override string ToString()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" BlockId:" + BlockId);
            strBuilder.Append(" ParamId:" + ParamId);
            strBuilder.Append(" Index:" + Index);
            return strBuilder.ToString();
        }
    }

    /// <summary>
    /// Declared here, but it is used by ApplyImportRule.ApplyParamCollection rather than by
    /// DataCheckRule.
    /// </summary>
    [XmlRoot("ApplyParam")]
    public class ApplyParam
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
