using System.Collections.Generic;
using System.Xml.Serialization;
using WELRITO.Data.BusinessData;

namespace WELRITO.TableAddHandle
{
    /// <summary>
    /// 批量数据添加序列化配置
    /// </summary>
    [XmlRoot("TableRowAddHandleConfig")]
    public class TableRowAddHandleConfig
    {
        /// <summary>
        /// Expected XML shape: a CustomAddItems element wrapping CustomAddItem elements, and the
        /// same pattern for IndexParams, IncreaseParams and UniqueGroups. A missing wrapper element
        /// leaves that list null, so readers must check for null.
        /// </summary>
        [XmlArrayItem(ElementName = "CustomAddItem", Type = typeof(CustomAddItem))]
        public List<CustomAddItem> CustomAddItems { get; set; }
    }


    /// <summary>
    /// 行数据添加配置
    /// </summary>
    [XmlRoot("CustomAddItem")]
    public class CustomAddItem
    {
        /// <summary>
        /// 塊序号
        /// </summary>
        [XmlAttribute("BlockId")]
        public int BlockId { get; set; }

        /// <summary>
        /// 索引参数
        /// </summary>
        [XmlArrayItem(ElementName = "IndexParamItem", Type = typeof(IndexParamItem))]
        public List<IndexParamItem> IndexParams { get; set; }

        /// <summary>
        /// 可以递增的参数
        /// </summary>
        [XmlArrayItem(ElementName = "IncreaseParamItem", Type = typeof(IncreaseParamItem))]
        public List<IncreaseParamItem> IncreaseParams { get; set; }

        /// <summary>
        /// 显示组合参数
        /// </summary>
        [XmlArrayItem(ElementName = "UniqueGroupItem", Type = typeof(UniqueGroupItem))]
        public List<UniqueGroupItem> UniqueGroups { get; set; }
    }


    /// <summary>
    /// 唯一参数信息
    /// </summary>
    [XmlRoot("UniqueGroupItem")]
    public class UniqueGroupItem
    {
        /// <summary>
        /// 只能同时存在一条唯一参数信息
        /// </summary>
        [XmlArrayItem(ElementName = "UniqueParamItem", Type = typeof(UniqueParamItem))]
        public List<UniqueParamItem> UniqueGroup { get; set; }
    }


    /// <summary>
    /// uniq参数
    /// </summary>
    [XmlRoot("UniqueParamItem")]
    public class UniqueParamItem
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        [XmlAttribute("Id")]
        public int Id { get; set; }

        /// <summary>
        /// 权限
        /// </summary>
        [XmlAttribute("Priority")]
        public int Priority { get; set; }
    }


    /// <summary>
    /// 自增参数序列化
    /// </summary>
    [XmlRoot("IncreaseParamItem")]
    public class IncreaseParamItem
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        [XmlAttribute("Id")]
        public int Id { get; set; }

        /// <summary>
        /// 步长
        /// </summary>
        [XmlAttribute("Step")]
        public double Step { get; set; }
    }


    /// <summary>
    /// 索引参数序列化
    /// </summary>
    [XmlRoot("IndexParamItem")]
    public class IndexParamItem
    {
        /// <summary>
        /// 参数ID
        /// </summary>
        [XmlAttribute("Id")]
        public int Id { get; set; }

        /// <summary>
        /// 关联的塊ID
        /// </summary>
        [XmlAttribute("IndexBlockId")]
        public int IndexBlockId { get; set; }

        /// <summary>
        /// 索引类型
        /// </summary>
        [XmlAttribute("IndexType")]
        public IndexType IndexType { get; set; }

        /// <summary>
        /// 索引参数ID
        /// </summary>
        [XmlAttribute("IndexParamId")]
        public int IndexParamId { get; set; }
    }


    /// <summary>
    /// 索引类型
    /// 行参数 索引
    /// 表名 名称ALIAS索引
    /// </summary>
    public enum IndexType
    {
        /// <summary>
        /// 行参数索引
        /// </summary>
        RowParam = 0,

        /// <summary>
        /// 表名索引
        /// </summary>
        TableName = 1
    }
}
