/*
 * Describes the shape of the data validation XML so XmlSerializer can read it into objects: a root
 * with three lists, for table dependencies, single-parameter dependencies and dial rules, each
 * item nesting its parameters, link sources and display or positioning settings. Optional numeric
 * and enum attributes go through string shadow properties, so a missing or unreadable attribute
 * becomes null instead of stopping the read. Text shown to users is not stored in the file but
 * fetched by key from LanguagePackage when read: once and then cached for filter values, and on
 * every read for extend values.
 */
using DotNet.Language;
using WELRITO.Data.DialService;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.DataValidationService
{
    /// <summary>
    /// Each list is written as an element named after its property, holding one child element per
    /// item under the name given in XmlArrayItem. A list whose wrapper element is absent from the
    /// file stays null, and the helper queries read these lists with no null check, so every
    /// wrapper element should be present even when empty.
    /// </summary>
    [XmlRoot("DataValidationConfig")]
    public class DataValidationConfig
    {
        /// <summary>
        /// The helper matches these items by BlockId and returns the first match, so a repeated
        /// BlockId leaves later items unreachable by lookup.
        /// </summary>
        [XmlArrayItem(ElementName = "TableDependencyItem", Type = typeof(TableDependencyItem))]
        public List<TableDependencyItem> TableMultiParamDependencyItems { get; set; }

        [XmlArrayItem(ElementName = "ParamDependencyItem", Type = typeof(ParamDependencyItem))]
        public List<ParamDependencyItem> ParamDependencyItems { get; set; }

        [XmlArrayItem(ElementName = "DialRuleItem", Type = typeof(DialRuleItem))]
        public List<DialRuleItem> DialRuleItems { get; set; }
    }

    /// <summary>
    /// 表格参数依赖相关类
    /// </summary>
    [XmlRoot("TableDependencyItem")]
    public class TableDependencyItem
    {
        /// <summary>
        /// 表格Id
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }

        /// <summary>
        /// 依赖参数
        /// </summary>
        [XmlArrayItem(ElementName = "DependencyParam", Type = typeof(DependencyParam))]
        public List<DependencyParam> DependencyParams { get; set; }

        [XmlArrayItem(ElementName = "LinkSource", Type = typeof(LinkSource))]
        public List<LinkSource> LinkSources { get; set; }
    }

    [XmlRoot("DependencyParam")]
    public class DependencyParam
    {
        /// <summary>
        /// 参数Id
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { get; set; }

        /// <summary>
        /// 是否为关键参数
        /// </summary>
        [XmlAttribute("IsKeyParam")]
        public bool IsKeyParam { get; set; }

        /// <summary>
        /// 参数内容关联类型
        /// </summary>
        [XmlAttribute("LinkType")]
        public LinkType LinkType { get; set; }

        /// <summary>
        /// 关联的Link索引
        /// </summary>
        [XmlIgnore]
        public int? LinkIndex { get; set; }
        
        /// <summary>
        /// XmlSerializer reads and writes this string in place of LinkIndex: a null LinkIndex
        /// yields a null string, so the attribute is left out on write. On read, text that
        /// int.TryParse rejects gives null, e.g. "2" gives 2 and "x" gives null, and an absent
        /// attribute never calls the setter, so LinkIndex keeps its default null.
        /// </summary>
        [XmlAttribute("LinkIndex")]
        public string _linkIndexValue 
        {
            get
            {
                if (LinkIndex == null)
                    return null;
                return LinkIndex.Value.ToString();
            }
            set
            {
                int i;
                LinkIndex = int.TryParse(value, out i) ? (int?)i : null;
            }
        }

        /// <summary>
        /// 开始依赖列的下标 (单值依赖固定为0，多列依赖则从几开始，包含该列)
        /// </summary>
        [XmlAttribute("StartIndex")]
        public int StartIndex { get; set; }

        /// <summary>
        /// 依赖参数的值列表
        /// </summary>
        [XmlArrayItem(ElementName = "ParamValue", Type = typeof(ParamValue))]
        public List<ParamValue> ParamValues { get; set; }
    }

    [XmlRoot("ParamValue")]
    public class ParamValue
    {
        [XmlAttribute("Value")]
        public string Value { get; set; }
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }
    }

    [XmlRoot("LinkSource")]
    public class LinkSource
    {
        /// <summary>
        /// 关联的表格ID
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }

        /// <summary>
        /// 需关联的参数
        /// </summary>
        [XmlArrayItem(ElementName = "LinkParam", Type = typeof(LinkParam))]
        public List<LinkParam> LinkParams { get; set; }
    }

    [XmlRoot("LinkParam")]
    public class LinkParam
    {
        /// <summary>
        /// 依赖参数ID
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { get; set; }

        /// <summary>
        /// 所在LinkSource列表中的下标
        /// </summary>
        [XmlIgnore]
        public int? LinkIndex { get; set; }

        /// <summary>
        /// Same mapping as DependencyParam._linkIndexValue: a missing or non-numeric attribute
        /// leaves LinkIndex null.
        /// </summary>
        [XmlAttribute("LinkIndex")]
        public string _linkIndexValue
        {
            get
            {
                if (LinkIndex == null)
                    return null;
                return LinkIndex.Value.ToString();
            }
            set
            {
                int i;
                LinkIndex = int.TryParse(value, out i) ? (int?)i : null;
            }
        }

        /// <summary>
        /// 过滤类型 (暂时只有包含和不包含意)
        /// </summary>
        [XmlIgnore]
        public FilterType? FilterType { get; set; }

        /// <summary>
        /// Lets the FilterType attribute be left out; the setter accepts a member name or number
        /// and keeps it only if it is a defined member.
        /// </summary>
        [XmlAttribute("FilterType")]
        public string _filterTypeValue
        {
            get
            {
                if (FilterType == null)
                    return null;
                return FilterType.Value.ToString();
            }
            set
            {
                FilterType i;
                // Enum.TryParse also accepts numeric text, so "9" parses even when no member has
                // the value 9, and the IsDefined check below then resets FilterType to null. When
                // parsing fails, i holds the enum's default value, but FilterType is already null,
                // so the check changes nothing.
                FilterType = Enum.TryParse(value, out i) ? (FilterType?)i : null;
                if (!Enum.IsDefined(typeof(FilterType), i))
                    FilterType = null;
            }
        }

        /// <summary>
        /// 过滤值的KEY
        /// </summary>
        [XmlArrayItem(ElementName = "FilterValueKey", Type = typeof(string))]
        public List<string> FilterValueKeys { get; set; }

        /// <summary>
        /// 过滤值
        /// </summary>
        [XmlIgnore]
        public List<string> FilterValues
        {
            get
            {
                // The list is built on the first read and reused after that, so later changes to
                // FilterValueKeys are not reflected, and a caller that modifies the returned list
                // changes the cached copy.
                if (_filterValues != null)
                    return _filterValues;
                _filterValues = new List<string>();
                // With no keys the cached result is an empty list, never null.
                if (FilterValueKeys == null)
                    return _filterValues;
                FilterValueKeys.ForEach(x =>
                {
                    // Keys are translated in order, so FilterValues[i] belongs to
                    // FilterValueKeys[i].
                    var value = LanguagePackage.FindKey(x);
                    _filterValues.Add(value);
                });
                return _filterValues;
            }
        }

        [XmlIgnore]
        private List<string> _filterValues;
    }

    /// <summary>
    /// The helper finds these items by ParamId. A BlockId other than zero also puts the item into
    /// the helper's source-table lists, which read its LinkSource without a null check, so such
    /// items need a LinkSource element.
    /// </summary>
    [XmlRoot("ParamDependencyItem")]
    public class ParamDependencyItem
    {
        /// <summary>
        /// 依赖参数ID
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { get; set; }

        /// <summary>
        /// 参数块ID
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }

        /// <summary>
        /// 定位关系 (参数之间默认是定位)
        /// </summary>
        [XmlElement("OrientateData")]
        public OrientateData OrientateData { get; set; }

        /// <summary>
        /// 显示数据
        /// </summary>
        [XmlElement("ShowData")]
        public ShowData ShowData { get; set; }

        /// <summary>
        /// 扩展值列表
        /// </summary>
        [XmlArrayItem(ElementName = "ExtendValue", Type = typeof(ExtendValue))]
        public List<ExtendValue> ExtendValues { get; set; }

        /// <summary>
        /// 产生的关联依赖
        /// </summary>
        [XmlElement("LinkSource")]
        public LinkSource LinkSource { get; set; }
    }

    [XmlRoot("ExtendValue")]
    public class ExtendValue
    {
        [XmlAttribute("Value")]
        public string Value { get; set; }

        [XmlAttribute("UIValueKey")]
        public string UIValueKey { get; set; }

        /// <summary>
        /// Looked up through LanguagePackage on every read, with no caching, unlike
        /// LinkParam.FilterValues.
        /// </summary>
        [XmlIgnore]
        public string UiValue
        {
            get
            {
                return LanguagePackage.FindKey(UIValueKey);
            }
        }
    }

    /// <summary>
    /// Unlike DependencyParam, LinkIndex here is a plain int, so a missing attribute reads as 0
    /// rather than null.
    /// </summary>
    [XmlRoot("OrientateData")]
    public class OrientateData
    {
        /// <summary>
        /// 参数依赖的来源类型
        /// </summary>
        [XmlAttribute("LinkType")]
        public LinkType LinkType { get; set; }

        /// <summary>
        /// 关联的Link索引
        /// </summary>
        [XmlAttribute("LinkIndex")]
        public int LinkIndex { get; set; }

        /// <summary>
        /// 开始依赖列的下标 (单值依赖固定为0，多列依赖则从几开始，包含该列)
        /// </summary>
        [XmlAttribute("StartIndex")]
        public int StartIndex { get; set; }
    }

    [XmlRoot("ShowData")]
    public class ShowData
    {
        /// <summary>
        /// 显示处理类型
        /// </summary>
        [XmlAttribute("ShowType")]
        public ShowType ShowType { get; set; }

        /// <summary>
        /// 显示处理数据关联的Link索引
        /// </summary>
        [XmlAttribute("LinkIndex")]
        public int LinkIndex { get; set; }
    }

    /// <summary>
    /// The helper finds a rule by RuleParamId, or finds the rule that owns a command by searching
    /// each rule's DialParams.
    /// </summary>
    [XmlRoot("DialRuleItem")]
    public class DialRuleItem
    {
        /// <summary>
        /// 规则参数Id
        /// </summary>
        [XmlAttribute("RuleParamId")]
        public int RuleParamId { get; set; }

        /// <summary>
        /// 规则命令参数
        /// </summary>
        [XmlArrayItem(ElementName = "DialParam", Type = typeof(DialParam))]
        public List<DialParam> DialParams { get; set; }

        /// <summary>
        /// 规则产品类型
        /// </summary>
        [XmlAttribute("ProductType")]
        public DialRuleProductType ProductType { get; set; }
    }

    /// <summary>
    /// In the helper's queries, a BlockId of 0 marks a command as a basic parameter, and any other
    /// value marks it as belonging to that table.
    /// </summary>
    [XmlRoot("DialParam")]
    public class DialParam
    {
        /// <summary>
        /// 规则命令ID
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { get; set; }

        /// <summary>
        /// 块参数ID
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }

        /// <summary>
        /// 呼叫类型的参数ID
        /// </summary>
        [XmlAttribute("CallTypeParamId")]
        public int CallTypeParamId { get; set; }

        /// <summary>
        /// 呼叫类型
        /// </summary>
        [XmlAttribute("CallType")]
        public DialIdType CallType { get; set; }
    }
}
