// ====================================================
// Product     : CPS
// Project     : CPS
// File        : DataValidationConfig.cs
// Creation    : 2016-08-31
// Description : CPS type, for database table mapping
// ====================================================

using DotNet.Language;
using WELRITO.Data.DialService;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Xml.Serialization;

namespace WELRITO.DataValidationService
{
    #region 定义基类

    /// <summary>
    /// Root object read by XmlSerializer. Each list carries only XmlArrayItem, so in the file it
    /// sits inside a wrapper element named after the property, such as
    /// &lt;DialRuleItems&gt;&lt;DialRuleItem .../&gt;&lt;/DialRuleItems&gt;. Nothing here creates
    /// the lists; they get values only from the file.
    /// </summary>
    [XmlRoot("DataValidationConfig")]
    public class DataValidationConfig
    {
        /// <summary>
        /// Looked up by BlockId in the helper. The wrapper element is named
        /// TableMultiParamDependencyItems even though its items are TableDependencyItem elements.
        /// </summary>
        [XmlArrayItem(ElementName = "TableDependencyItem", Type = typeof(TableDependencyItem))]
        public List<TableDependencyItem> TableMultiParamDependencyItems { set; get; }

        /// <summary>
        /// Looked up by ParamId in the helper. Their BlockId decides whether an item counts as a
        /// basic parameter (&lt;= 0) or a table source (!= 0).
        /// </summary>
        [XmlArrayItem(ElementName = "ParamDependencyItem", Type = typeof(ParamDependencyItem))]
        public List<ParamDependencyItem> ParamDependencyItems { set; get; }

        /// <summary>
        /// Each rule groups its DialParams under one RuleParamId. The helper finds rules by
        /// RuleParamId and by the ParamIds they contain.
        /// </summary>
        [XmlArrayItem(ElementName = "DialRuleItem", Type = typeof(DialRuleItem))]
        public List<DialRuleItem> DialRuleItems { set; get; }
    }

    /// <summary>
    /// Dependency description for one table block: the parameters it refers to and the source
    /// blocks it links to. The helper returns the first item with a given BlockId, so a repeated
    /// BlockId hides the later items.
    /// </summary>
    [XmlRoot("TableDependencyItem")]
    public class TableDependencyItem
    {
        /// <summary>
        /// 是否是主源通道的ID
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { set; get; }

        /// <summary>
        /// 引用参数集合
        /// </summary>
        [XmlArrayItem(ElementName = "DependencyParam", Type = typeof(DependencyParam))]
        public List<DependencyParam> DependencyParams { set; get; }

        /// <summary>
        /// 引用通道集合
        /// </summary>
        [XmlArrayItem(ElementName = "LinkSource", Type = typeof(LinkSource))]
        public List<LinkSource> LinkSources { set; get; }
    }

    /// <summary>
    /// One referenced source parameter inside a TableDependencyItem, with its link settings and the
    /// values it can take.
    /// </summary>
    [XmlRoot("DependencyParam")]
    public class DependencyParam
    {
        /// <summary>
        /// 所引用源参数ID
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { set; get; }

        /// <summary>
        /// Read from the IsKeyParam attribute. When the attribute is missing it stays false.
        /// </summary>
        [XmlAttribute("IsKeyParam")]
        public bool IsKeyParam { set; get; }

        /// <summary>
        /// 链接类型
        /// </summary>
        [XmlAttribute("LinkType")]
        public LinkType LinkType { set; get; }

        /// <summary>
        /// 连接为1D->2D时，被连接2D通道的主通道ID
        /// </summary>
        [XmlIgnore]
        public int? LinkIndex { set; get; }

        /// <summary>
        /// 开始索引
        /// </summary>
        [XmlAttribute("StartIndex")]
        public int StartIndex { set; get; }

        /// <summary>
        /// 参数值集合
        /// </summary>
        [XmlArrayItem(ElementName = "ParamValue", Type = typeof(ParamValue))]
        public List<ParamValue> ParamValues { set; get; }

        [XmlAttribute("LinkIndex")]
        public string _linkIndexValue
        {
            get
            {
                // Returning null makes the serializer leave out the LinkIndex attribute, so an
                // unset index reads back as null.
                if (LinkIndex == null)
                {
                    return null;
                }
                else
                {
                    return LinkIndex.Value.ToString();
                }
            }
            set
            {
                int index;
                // "3" gives 3, while a missing, empty or non-numeric value such as "x" gives null
                // instead of making deserialization fail.
                LinkIndex = int.TryParse(value, out index) ? (int?)index : null;
            }
        }
    }

    /// <summary>
    /// One allowed or referenced value together with the block it belongs to.
    /// </summary>
    [XmlRoot("ParamValue")]
    public class ParamValue
    {
        /// <summary>
        /// 被引用参数值
        /// </summary>
        [XmlAttribute("Value")]
        public string Value { set; get; }

        /// <summary>
        /// 离开通道的ID值，为0时代表1D通道位于2D内部。
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { set; get; }
    }

    /// <summary>
    /// Source block and the parameters taken from it. It is used both as a list in
    /// TableDependencyItem and as a single element in ParamDependencyItem, and the helper collects
    /// its BlockId as a source table.
    /// </summary>
    [XmlRoot("LinkSource")]
    public class LinkSource
    {
        /// <summary>
        ///  输出源通道模块ID
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { set; get; }

        /// <summary>
        /// 引用参数ID集合
        /// </summary>
        [XmlArrayItem(ElementName = "LinkParam", Type = typeof(LinkParam))]
        public List<LinkParam> LinkParams { set; get; }
    }

    /// <summary>
    /// One parameter taken from a LinkSource. It can have a row index, a filter mode and filter
    /// texts, and the index and mode go through the string proxies below.
    /// </summary>
    [XmlRoot("LinkParam")]
    public class LinkParam
    {
        /// <summary>
        /// 引用参数id
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { set; get; }

        /// <summary>
        /// 行号
        /// </summary>
        [XmlIgnore]
        public int? LinkIndex { set; get; }

        /// <summary>
        /// 筛选方式
        /// </summary>
        [XmlIgnore]
        public FilterType? FilterType { set; get; }

        /// <summary>
        /// 过滤器的多语言Key
        /// </summary>
        [XmlArrayItem(ElementName = "FilterValueKey", Type = typeof(string))]
        public List<string> FilterValueKeys { set; get; }

        /// <summary>
        /// 过滤器的值
        /// </summary>
        [XmlIgnore]
        public List<string> FilterValues
        {
            // Computed once and then cached. Later changes to FilterValueKeys, or a language
            // switch, do not show up in the list.
            get
            {
                if (_filterValues != null)
                {
                    return _filterValues;
                }

                _filterValues = new List<string>();

                // With no keys, an empty list is cached and returned, never null.
                if (FilterValueKeys == null)
                {
                    return _filterValues;
                }

                // Each key is translated through the current language package in key order, so
                // FilterValues[i] matches FilterValueKeys[i].
                FilterValueKeys.ForEach(x => 
                {
                    var langValue = LanguagePackage.FindKey(x);
                    _filterValues.Add(langValue); 
                });

                return _filterValues;
            }
        }
        /// <summary>
        /// Cache that backs FilterValues; it stays null until the first read.
        /// </summary>
        [XmlIgnore]
        private List<string> _filterValues;

        /// <summary>
        /// Same nullable-int proxy as DependencyParam._linkIndexValue, here for the row index.
        /// </summary>
        [XmlAttribute("LinkIndex")]
        public string _linkIndexValue
        {
            get
            {
                if (LinkIndex == null)
                {
                    return null;
                }
                else
                {
                    return LinkIndex.Value.ToString();
                }
            }
            set
            {
                int index;
                LinkIndex = int.TryParse(value, out index) ? (int?)index : null;
            }
        }

        /// <summary>
        /// String proxy for the nullable FilterType enum, needed for the same reason as the
        /// LinkIndex proxy.
        /// </summary>
        [XmlAttribute("FilterType")]
        public string _filterTypeValue
        {
            get
            {
                // An unset filter type gives null, so the attribute is left out.
                if (!FilterType.HasValue)
                {
                    return null;
                }
                else
                {
                    return FilterType.Value.ToString();
                }
            }
            set
            {
                FilterType filterType;

                // Enum.TryParse also accepts numeric strings and comma lists, case-sensitively. So
                // "99" parses to an undefined value, and a missing attribute fails and yields
                // null.
                FilterType = Enum.TryParse(value, out filterType) ? (FilterType?)filterType : null;

                // Drops values that parsed but name no member, such as "99" or a flag combination,
                // so FilterType is either null or a defined member.
                if (!Enum.IsDefined(typeof(FilterType), filterType))
                {
                    FilterType = null;
                }
            }
        }
    }

    /// <summary>
    /// Dependency settings for a single parameter: where it sits, how it is reached and shown, its
    /// extra values and its link source.
    /// </summary>
    [XmlRoot("ParamDependencyItem")]
    public class ParamDependencyItem
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { set; get; }

        /// <summary>
        /// 参数所在的模块ID
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { set; get; }

        /// <summary>
        /// 指引类型
        /// </summary>
        [XmlElement("OrientateData")]
        public OrientateData OrientateData { set; get; }

        /// <summary>
        /// 外部表现
        /// </summary>
        [XmlElement("ShowData")]
        public ShowData ShowData { set; get; }

        /// <summary>
        /// 扩展值集合
        /// </summary>
        [XmlArrayItem(ElementName = "ExtendValue", Type = typeof(ExtendValue))]
        public List<ExtendValue> ExtendValues { set; get; }

        /// <summary>
        /// 链接数据
        /// </summary>
        [XmlElement("LinkSource")]
        public LinkSource LinkSource { set; get; }
    }

    /// <summary>
    /// One extra value with a language key for its display text.
    /// </summary>
    [XmlRoot("ExtendValue")]
    public class ExtendValue
    {
        /// <summary>
        /// 不能修改
        /// </summary>
        [XmlAttribute("Value")]
        public string Value { set; get; }

        /// <summary>
        /// 显示内容，解析格式化文本多语言
        /// </summary>
        [XmlAttribute("UIValueKey")]
        public string UIValueKey { set; get; }

        /// <summary>
        /// 显示内容
        /// </summary>
        [XmlIgnore]
        public string UiValue
        {
            // Unlike FilterValues, this is not cached: every read looks up UIValueKey again, so it
            // follows the current language.
            get
            {
                return LanguagePackage.FindKey(UIValueKey);
            }
        }
    }

    /// <summary>
    /// Link settings of a parameter. Here LinkIndex is a plain int, so a missing attribute reads as
    /// 0 rather than null.
    /// </summary>
    [XmlRoot("OrientateData")]
    public class OrientateData
    {
        /// <summary>
        /// 链接类型
        /// </summary>
        [XmlAttribute("LinkType")]
        public LinkType LinkType { set; get; }

        /// <summary>
        /// 连接为1D->2D时，被连接2D通道的主通道ID。上一个通道
        /// </summary>
        [XmlAttribute("LinkIndex")]
        public int LinkIndex { set; get; }

        /// <summary>
        /// 参数起始索引 从0开始
        /// </summary>
        [XmlAttribute("StartIndex")]
        public int StartIndex { set; get; }
    }

    /// <summary>
    /// How a parameter is presented, read from attributes.
    /// </summary>
    [XmlRoot("ShowData")]
    public class ShowData
    {
        /// <summary>
        /// 显示方式
        /// </summary>
        [XmlAttribute("ShowType")]
        public ShowType ShowType { set; get; }

        /// <summary>
        /// Plain int attribute; it is 0 when absent.
        /// </summary>
        [XmlAttribute("LinkIndex")]
        public int LinkIndex { set; get; }
    }

    /// <summary>
    /// 拨号规则
    /// </summary>
    [XmlRoot("DialRuleItem")]
    public class DialRuleItem
    {
        /// <summary>
        /// 拨号规则的参数ID
        /// </summary>
        [XmlAttribute("RuleParamId")]
        public int RuleParamId { get; set; }

        /// <summary>
        /// 拨号参数
        /// </summary>
        [XmlArrayItem(ElementName = "DialParam", Type = typeof(DialParam))]
        public List<DialParam> DialParams { get; set; }

        /// <summary>
        /// Product type of this rule, read from the ProductType attribute.
        /// </summary>
        [XmlAttribute("ProductType")]
        public DialRuleProductType ProductType { set; get; }
    }

    /// <summary>
    /// One parameter that takes part in a dial rule. The helper treats BlockId 0 as a basic
    /// parameter and any other BlockId as a table.
    /// </summary>
    [XmlRoot("DialParam")]
    public class DialParam
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { set; get; }

        /// <summary>
        /// 参数所在的模块ID
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { set; get; }

        /// <summary>
        /// 拨号类型的参数ID
        /// </summary>
        [XmlAttribute("CallTypeParamId")]
        public int CallTypeParamId { set; get; }

        /// <summary>
        /// 拨号类型
        /// </summary>
        [XmlAttribute("CallType")]
        public DialIdType CallType { set; get; }
    }
    #endregion
}
