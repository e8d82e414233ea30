/*
 * Defines the shape of the XML source link configuration. The root holds a list of link items.
 * Each item names its target by block id, parameter id or both. It also says how to locate the
 * block, the tables and the rows, how values map, what default to fall back on and what extensions
 * apply, and which source blocks with filters feed it. The XmlArrayItem attributes fix the element
 * name used for each list entry.
 */
using System;
using System.Collections.Generic;

namespace CommonBase.SourceLinkServer
{
    #region xml parse

    /// <summary>
    /// Root object that SourceLinkConfigHelper deserializes; its item list becomes the helper's
    /// SourceLinkItems.
    /// </summary>
    public class SourceLinkConfig
    {
        /// <summary>
        /// Each entry of the list is read from and written to a "SourceLinkItem" element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "SourceLinkItem", Type = typeof(SourceLinkItem))]
        public List<SourceLinkItem> SourceLinkItems { get; set; }
    }

    /// <summary>
    /// 单个关联项。
    /// </summary>
    public class SourceLinkItem
    {
        /// <summary>
        /// 关联块的Id。
        /// </summary>
        public int? BlockId { get; set; }

        /// <summary>
        /// 关联参数的Id。
        /// </summary>
        public int? ParamId { get; set; }

        /// <summary>
        /// 块的定位信息。是IBlockOrientate接口的实现。
        /// </summary>
        public IBlockOrientate BlockOrientate { get; set; }

        /// <summary>
        /// 表格的定位信息。是ITableOrientate接口的实现。
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "TableOrientateItem", Type = typeof(ITableOrientate))]
        public List<ITableOrientate> TableOrientateItems { get; set; }

        /// <summary>
        /// 行的定位信息。是IRowOrientate接口的实现。
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "RowOrientateItem", Type = typeof(IRowOrientate))]
        public List<IRowOrientate> RowOrientateItems { get; set; }

        /// <summary>
        /// 关联参数时取值的映射。是IDataMap接口的实现。
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "MapItem", Type = typeof(IDataMap))]
        public List<IDataMap> DataMapItems { get; set; }

        /// <summary>
        /// 关联参数失败时，如果能取到默认数据，则去该数据。
        /// </summary>
        public IDefaultData DefaultData { get; set; }

        /// <summary>
        /// 扩展附加的项，目前只有在取条件表格参数值时的判断逻辑。是IDataExtend接口的实现。
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "ExtendItem", Type = typeof(IDataExtend))]
        public List<IDataExtend> DataExtendItems { get; set; }

        /// <summary>
        /// 作为数据源的块列表。
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "SourceBlock", Type = typeof(SourceBlock))]
        public List<SourceBlock> SourceBlocks { get; set; }
    }

    /// <summary>
    /// 作为一个参数数据源的Block项。
    /// </summary>
    public class SourceBlock
    {
        /// <summary>
        /// 块的Id。
        /// </summary>
        public int BlockId { get; set; }

        /// <summary>
        /// 作为数据源行的过滤器，其中有一个不满足就必须过滤。
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "FilterItem", Type = typeof(IDataFilter))]
        public List<IDataFilter> FilterItems { get; set; }
    }

    #endregion
}
