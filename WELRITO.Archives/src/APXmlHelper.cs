/*
 * Defines the XML object model for archived table data, mapped through XmlSerializer attributes.
 * The root APXmlData holds a list of TableInfo headers and a list of XMLTable2D tables. Each table
 * carries its own XMLDBParam list plus a "subtable" of XMLRow rows, and each row in turn carries
 * its own parameter list. The constructors set every collection to an empty list, so a new
 * instance never exposes null lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WELRITO.Archives
{
    #region New XML define
    [XmlRoot("APXmlData")]
    public class APXmlData
    {
        /// <summary>
        /// Each header is written as a &lt;tableinfo&gt; element inside a &lt;tableinfos&gt;
        /// wrapper, with all its fields as attributes.
        /// </summary>
        [XmlArrayItem(ElementName = "tableinfo", Type = typeof(TableInfo))]
        [XmlArray("tableinfos")]
        public List<TableInfo> TableInfoCollection { get; set; }

        /// <summary>
        /// The tables are written as &lt;table&gt; elements inside a &lt;tables&gt; wrapper.
        /// </summary>
        [XmlArrayItem(ElementName = "table", Type = typeof(XMLTable2D))]
        [XmlArray("tables")]
        public List<XMLTable2D> Table2d { get; set; }

        public APXmlData()
        {
            TableInfoCollection = new List<TableInfo>();
            Table2d = new List<XMLTable2D>();
        }
    }

    [XmlRoot("table")]
    public class XMLTable2D
    {
        /// <summary>
        /// The index is an attribute of &lt;table&gt;, and nothing here ties it to the table's
        /// position in the list.
        /// </summary>
        [XmlAttribute("index")]
        public int Index { get; set; }

        [XmlArrayItem(ElementName = "dbparam", Type = typeof(XMLDBParam))]
        [XmlArray("dbparams")]
        public List<XMLDBParam> DBParams { get; set; }

        /// <summary>
        /// The rows sit inside a &lt;subtable&gt; wrapper, each as a &lt;row index="..."&gt;
        /// element holding its own nested &lt;dbparams&gt;.
        /// </summary>
        [XmlArrayItem(ElementName = "row", Type = typeof(XMLRow))]
        [XmlArray("subtable")]
        public List<XMLRow> SubTable { get; set; }

        public XMLTable2D()
        {
            DBParams = new List<XMLDBParam>();
            SubTable = new List<XMLRow>();
        }
    }

    /// <summary>
    /// 参数模板可配置项信息类
    /// </summary>
    [XmlRoot("tableinfo")]
    public class TableInfo
    {
        /// <summary>
        /// 表格ID
        /// </summary>
        [XmlAttribute("id")]
        public int ID { get; set; }

        /// <summary>
        /// DB序列ID
        /// </summary>
        [XmlAttribute("dbblockid")]
        public string DBBlockID { get; set; }

        /// <summary>
        /// 中文名称
        /// </summary>
        [XmlAttribute("name_cn")]
        public string CNName { get; set; }

        /// <summary>
        /// 英文名称
        /// </summary>
        [XmlAttribute("name_en")]
        public string ENName { get; set; }

        /// <summary>
        /// 类型值
        /// </summary>
        [XmlAttribute("type")]
        public int Type { get; set; }
    }
    /// <summary>
    /// 数据库参数
    /// </summary>
    [XmlRoot("dbparam")]
    public class XMLDBParam
    {
        /// <summary>
        /// The id, name_cn, name_en and value fields all become attributes of one &lt;dbparam&gt;
        /// element, so Value is always carried as text.
        /// </summary>
        [XmlAttribute("id")]
        public int ID { get; set; }

        [XmlAttribute("name_cn")]
        public string CNName { get; set; }

        [XmlAttribute("name_en")]
        public string ENName { get; set; }

        /// <summary>
        /// value数据
        /// </summary>
        [XmlAttribute("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// 二维表行
    /// </summary>
    [XmlRoot("row")]
    public class XMLRow
    {
        /// <summary>
        /// 行号
        /// </summary>
        [XmlAttribute("index")]
        public int Index { get; set; }

        /// <summary>
        /// 参数
        /// </summary>
        [XmlArrayItem(ElementName = "dbparam", Type = typeof(XMLDBParam))]
        [XmlArray("dbparams")]
        public List<XMLDBParam> DBParams { get; set; }

        /// <summary>
        /// The list starts empty so that rows can be added without a null check.
        /// </summary>
        public XMLRow()
        {
            DBParams = new List<XMLDBParam>();
        }
    }
    #endregion
}
