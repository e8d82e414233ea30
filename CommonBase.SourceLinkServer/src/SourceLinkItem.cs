using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using CommonBase.LinkBase;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 联动配置项类
    /// </summary>
    public class SourceLinkConfig
    {
        /// <summary>
        /// SourceLink配置项列表
        /// </summary>
        [XmlArrayItem(ElementName = "SourceLinkItem", Type = typeof(SourceLinkItem))]
        public List<SourceLinkItem> SourceLinkItems { set; get; }
    }

    /// <summary>
    /// SourceLink配置项
    /// </summary>
    public class SourceLinkItem
    {
        /// <summary>
        /// 块ID
        /// 当ParamId存在的时候,就是控制联动参数、参数集的闭包块
        /// </summary>
        public int? BlockId { set; get; }

        /// <summary>
        /// 参数ID
        /// </summary>
        public int? ParamId { set; get; }

        /// <summary>
        /// 块定位 用于找到所要联动的参数或者参数集位于哪个定位表下
        /// </summary>
        public IBlockOrientate BlockOrientate { set; get; }

        /// <summary>
        /// 表定位列表
        /// </summary>
        [XmlArrayItem(ElementName = "TableOrientateItem", Type = typeof(ITableOrientate))]
        public List<ITableOrientate> TableOrientateItems { set; get; }

        /// <summary>
        /// 行定位列表
        /// </summary>
        [XmlArrayItem(ElementName = "RowOrientateItem", Type = typeof(IRowOrientate))]
        public List<IRowOrientate> RowOrientateItems { set; get; }

        /// <summary>
        /// 数据映射关系项列表
        /// </summary>
        [XmlArrayItem(ElementName = "MapItem", Type = typeof(IDataMap))]
        public List<IDataMap> DataMapItems { set; get; }

        /// <summary>
        /// 缺省数据类
        /// </summary>
        public IDefaultData DefaultData { set; get; }

        /// <summary>
        /// 数据扩展操作项列表
        /// </summary>
        [XmlArrayItem(ElementName = "ExtendItem", Type = typeof(IDataExtend))]
        public List<IDataExtend> DataExtendItems { set; get; }

        /// <summary>
        /// 源参数块列表
        /// </summary>
        [XmlArrayItem(ElementName = "SourceBlock", Type = typeof(SourceBlock))]
        public List<SourceBlock> SourceBlocks { set; get; }
    }

    /// <summary>
    /// 源参数块
    /// </summary>
    public class SourceBlock
    {
        /// <summary>
        /// 块ID
        /// </summary>
        public int BlockId { set; get; }

        /// <summary>
        /// 过滤操作项列表
        /// </summary>
        [XmlArrayItem(ElementName = "FilterItem", Type = typeof(IDataFilter))]
        public List<IDataFilter> FilterItems { set; get; }
    }
}
