using System.Collections.Generic;
using System.Xml.Serialization;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using CommonBase.LinkBase;
using WELRITO.ErrorService;
using CommonBase.BaseDefine;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// 数据映射支持
    /// 如果涉及到ram value和ui 值不一致的参数，参见RamUiValueManager
    /// </summary>
    public abstract class DataSourceMapBase : IDataMap, IParseData
    {
        #region 构造

        /// <summary>
        /// 构造函数
        /// </summary>
        public DataSourceMapBase()
        {
            // The base ParseData does nothing, so subclasses must fill MapParamIds and set
            // ParseDataRight.
            MapParamIds = new List<int>();
            ParseDataRight = false;
            // NeedAsynData defaults to true until deserialization sets it.
            NeedAsynData = true;
        }
        #endregion

        #region 用于序列化的属性数据
        /// <summary>
        /// 集合
        /// </summary>
        [XmlArrayItem(ElementName = "BlockItem", Type = typeof(MapBlockItem))]
        public List<MapBlockItem> MapBlockItems { get; set; }

        /// <summary>
        /// 需要数映射
        /// </summary>
        public bool NeedAsynData { get; set; }
        #endregion

        #region 额外扩展的属性数据
        /// <summary>
        /// 被映射的参数id
        /// </summary>
        [XmlIgnore]
        protected List<int> MapParamIds { get; private set; }

        /// <summary>
        /// 规则条目
        /// </summary>
        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        /// <summary>
        /// 解析成功，正确的状态
        /// </summary>
        [XmlIgnore]
        protected bool ParseDataRight { get; set; }
        #endregion

        #region IDataMap 接口实现
        /// <summary>
        /// 获取所有映射
        /// ※B是Param的编码，
        /// 如果设置了被映射的Param为提供值的那个Param，如A变化取某个值，筛选A的参数值抛出
        /// 其他情况，如当前行为一个参数值决定了当前行另一个参数值，扫描从这一行开始被映射的参数，筛选，抛出
        /// ※要求每一种类型的一个值映射出对应的值类型必须一致
        /// ※即一个内容集映射出来的集合也必须一致
        /// </summary>
        /// <param name="sourceData"></param>
        /// <returns></returns>
        public abstract Dictionary<int, List<string>> GetAllMapParamValues(CollectionDataBase sourceData);

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="sourceLinkItem"></param>
        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {
        }

        /// <summary>
        /// 获取数据映射的参数集合
        /// </summary>
        /// <returns></returns>
        public virtual List<int> GetMapParamIds()
        {
            // Returns the list itself, not a copy.
            return MapParamIds;
        }

        /// <summary>
        /// 获取数据映射的block item集合
        /// </summary>
        public List<MapBlockItem> GetMapBlockItems()
        {
            return MapBlockItems;
        }
        #endregion
    }


    /// <summary>
    /// 映射block的一项
    /// </summary>
    public class MapBlockItem
    {
        /// <summary>
        /// block id
        /// </summary>
        public int BlockId { get; set; }

        /// <summary>
        /// 映射数据类型
        /// </summary>
        public MapSourceDataType MapDataType { get; set; }

        /// <summary>
        /// 参数ids
        /// </summary>
        public List<int> ParamIds { get; set; }
    }
}
