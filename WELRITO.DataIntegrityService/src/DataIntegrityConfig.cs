/*
 * Defines the XML shape of DataIntegrityConfig.config, which DataIntegrityConfigHelper
 * deserializes once into these classes. Import items say, for a parameter id or a table block id,
 * which other parameters and blocks must also be present in imported data, and which key
 * parameters that table needs; DataIntegrityServer walks them during its check. Export items
 * describe how parameter pages, groups and tables are laid out. Each unnamed XmlArray property
 * maps to a wrapper element named after the property, for example an ImportItems element holding
 * ImportItem elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.DataIntegrityService
{
    /// <summary>
    /// 整体配置
    /// </summary>
    [XmlRoot("DataIntegrityConfig")]
    public class DataIntegrityConfig
    {
        /// <summary>
        /// If the ImportItems element is absent, XmlSerializer leaves this list null rather than
        /// empty, and DataIntegrityServer reads it without a null check.
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName = "ImportItem", Type = typeof(ImportItem))]
        public List<ImportItem> ImportItems { get; set; }

        /// <summary>
        /// Read from an ExportItems wrapper element holding ExportItem children.
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName = "ExportItem", Type = typeof(ExportItem))]
        public List<ExportItem> ExportItems { get; set; }
    }

    /// <summary>
    /// 导入配置项
    /// </summary>
    [XmlRoot("ImportItem")]
    public class ImportItem
    {
        /// <summary>
        /// 表头模块Id，如果参数为表格参数，则需要配置BlockId
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }

        /// <summary>
        /// 参数id
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { get; set; }

        /// <summary>
        /// 依赖配置项
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName = "DependencyItem", Type = typeof(DependencyItem))]
        public List<DependencyItem> DependencyItems { get; set; }

        /// <summary>
        /// 如果修改了摘要参数列表此配置节点需要同时更新
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName = "ParamId", Type = typeof(int))]
        public List<int> KeyParams { get; set; }
    }

    /// <summary>
    /// 依赖配置项
    /// </summary>
    [XmlRoot("DependencyItem")]
    public class DependencyItem
    {
        /// <summary>
        /// A missing attribute deserializes to 0, which CheckDependencyItems treats as "no block
        /// required", so one entry can name a block, a parameter, or both.
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }

        /// <summary>
        /// Here 0 likewise means "no parameter required"; a nonzero id must appear among the
        /// nonzero parameter ids collected from the imported file.
        /// </summary>
        [XmlAttribute("ParamId")]
        public int ParamId { get; set; }
    }

    /// <summary>
    /// 导出配置项
    /// </summary>
    [XmlRoot("ExportItem")]
    public class ExportItem
    {
        /// <summary>
        /// 产品列表，非定制参数需要下发的产品列表
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName="Product", Type=typeof(string))]
        public List<string> SupportProducts { get; set; }

        /// <summary>
        /// Pages hold groups, and the groups hold the parameter ids, so ids are reached through two
        /// levels of nesting.
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName = "ParamPage", Type = typeof(ParamPage))]
        public List<ParamPage> ParamPages { get; set; }

        /// <summary>
        /// Each Table pairs a header block id with the parameter ids listed under it as ParamId
        /// elements.
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName = "Table", Type = typeof(Table))]
        public List<Table> Tables { get; set; }

        [XmlAttribute("NameKey")]
        public string NameKey { get; set; }
    }

    /// <summary>
    /// One page entry; it holds no parameter ids itself, only through its ParamGroups.
    /// </summary>
    [XmlRoot("ParamPage")]
    public class ParamPage
    {
        /// <summary>
        /// 参数页面标签，在界面上参数显示页面中显示的文字标签
        /// </summary>
        [XmlAttribute("NameKey")]
        public string NameKey
        {
            get;
            set;
        }

        /// <summary>
        /// 参数页面是否能用导出，该项为true时，参数界显示复选框，项为false时，参数界显示图片
        /// </summary>
        [XmlAttribute("CanSelect")]
        public bool CanSelect
        {
            get;
            set;
        }

        /// <summary>
        /// 参数页面所包含的分组信息
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName = "ParamGroup", Type = typeof(ParamGroup))]
        public List<ParamGroup> ParamGroups
        {
            get;
            set;
        }
    }

    /// <summary>
    /// A group inside a page; its Params list is serialized as repeated ParamId elements holding
    /// integers.
    /// </summary>
    [XmlRoot("ParamGroup")]
    public class ParamGroup
    {
        /// <summary>
        /// 参数分组标签，在界面上参数显示页面中显示的文字标签
        /// </summary>
        [XmlAttribute("NameKey")]
        public string NameKey
        {
            get;
            set;
        }

        /// <summary>
        /// 参数分组是否能用导出，该项为true时，参数界显示复选框，项为false时，参数界显示图片
        /// </summary>
        [XmlAttribute("CanSelect")]
        public bool CanSelect
        {
            get;
            set;
        }

        /// <summary>
        /// 参数所包含的参数
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName = "ParamId", Type = typeof(int))]
        public List<int> Params
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Ties an export table to a block id; unlike ImportItem, it has no ParamId attribute of its
    /// own.
    /// </summary>
    [XmlRoot("Table")]
    public class Table
    {
        /// <summary>
        /// 表格是否能用导出，该项为true时，参数界显示复选框，项为false时，参数界显示图片
        /// </summary>
        [XmlAttribute("CanSelect")]
        public bool CanSelect
        {
            get;
            set;
        }

        /// <summary>
        /// 表格表头模块Id
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId
        {
            get;
            set;
        }

        /// <summary>
        /// 表格所包含的参数
        /// </summary>
        [XmlArray, XmlArrayItem(ElementName = "ParamId", Type = typeof(int))]
        public List<int> ExportParams
        {
            get;
            set;
        }
    }
}
