/*
 * Shared base for table orientation strategies. It holds the configured OrientateBlockItems,
 * serialized as BlockItem elements, along with state that a derived ParseData fills:
 * OrientateParamIds, LinkItem and ParseDataRight. The block-ID overload of GetSourceTable looks up
 * the block's two-dimensional table, wraps all its tables in a TableCollection and hands off to
 * the abstract overload. Derived classes check ParseDataRight before doing any work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CommonBase.CommonLib;
using CommonBase.LinkBase;
using WELRITO.ErrorService;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    public abstract class TableOrientateBase : ITableOrientate
    {
        /// <summary>
        /// The empty list lets derived ParseData append without a null check, and ParseDataRight
        /// starts false so derived methods refuse to run until parsing succeeds.
        /// </summary>
        public TableOrientateBase()
        {
            OrientateParamIds = new List<int>();
            ParseDataRight = false;
        }

        /// <summary>
        /// 获取源表，构造TableCollection对象，并调用GetSourceTable
        /// </summary>
        /// <param name="template">模板对象</param>
        /// <param name="sourceBlockId">源BlockId</param>
        /// <param name="targetTable">目标表</param>
        /// <param name="targetRow">目标行</param>
        /// <returns>定向得到的表格，没有找到返回空(null)</returns>
        /// <exception cref="ErrorCodeException">参数错误</exception>
        /// <see cref="GetSourceTable(TemplateBase,TableCollection,TableParam,RowItemParam)"/>
        public virtual TableParam GetSourceTable(TemplateBase template, int sourceBlockId, TableParam targetTable = null, RowItemParam targetRow = null)
        {
            if (template == null)
            {
                throw new ArgumentNullException("GetSourceTable Argument null!");
            }

            // A block ID that does not resolve to a two-dimensional table is reported as an error.
            Table2dParam table2d = InstanceBase<CommonBase.LinkBase.TemplateHelper>.Instance.GetTable2d(template, sourceBlockId);
            if (table2d == null)
            {
                throw new ErrorCodeException((int)SourceLinkErrorType.ParseDataError, "TableOrientateBase GetSourceTable error!");
            }

            // A block with no tables returns null without calling the derived overload.
            if (!table2d.TableParams.Any())
            {
                return null;
            }

            // The collection holds every table of the block, so index positions in derived classes
            // cover the whole block.
            TableCollection tableCollection = new TableCollection(table2d, table2d.TableParams.ToList());
            return GetSourceTable(template, tableCollection, targetTable, targetRow);
        }

        /// <summary>
        /// 根据模板对象，源表格集合，表格的定向参数的Value值定位表格
        /// </summary>
        /// <param name="template">模板对象</param>
        /// <param name="sourceTableCollection">源表集合</param>
        /// <param name="targetTable">目标表</param>
        /// <param name="targetRow">目标行</param>
        /// <returns>定向得到的表格，没有找到返回空(null)</returns>
        public abstract TableParam GetSourceTable(TemplateBase template, TableCollection sourceTableCollection, TableParam targetTable = null, RowItemParam targetRow = null);

        /// <summary>
        /// 获取定向参数值
        /// </summary>
        /// <param name="tableCollection">表格集合</param>
        /// <returns>参数集合(ID、值)</returns>
        public abstract Dictionary<int, List<string>> GetAllOrientateParamValues(TableCollection tableCollection);

        /// <summary>
        /// 解析数据，生成算法内部使用数据，方法GetSourceTable和方法GetAllOrientateParamValues调用之前调用
        /// </summary>
        /// <param name="sourceLinkItem">链接项</param>
        /// <exception cref="ErrorCodeException">参数错误</exception>
        public virtual void ParseData(SourceLinkItem sourceLinkItem)
        {
        }

        /// <summary>
        /// 获取定向参数ID集合
        /// </summary>
        /// <returns>mergedParamIds</returns>
        public List<int> GetOrientateParamIds()
        {
            // Returns the same list instance that derived ParseData appends to, not a copy.
            return OrientateParamIds;
        }

        /// <summary>
        /// 获取定向block集合
        /// </summary>
        /// <returns>blockIds</returns>
        public List<OrientateBlockItem> GetOrientateBlockItems()
        {
            // Returns the configured list as stored, which stays null if it was never set.
            return OrientateBlockItems;
        }

        /// <summary>
        /// 定向表格所在的block集合
        /// </summary>
        [XmlArrayItem(ElementName = "BlockItem", Type = typeof(OrientateBlockItem))]
        public List<OrientateBlockItem> OrientateBlockItems { get; set; }

        /// <summary>
        /// 合并可定向参数值定向，参数值可定向自身，和行定向自身的定向参数
        /// </summary>
        [XmlIgnore]
        protected List<int> OrientateParamIds { get; private set; }

        /// <summary>
        /// 解析出的链接项
        /// </summary>
        [XmlIgnore]
        protected SourceLinkItem LinkItem { get; set; }

        /// <summary>
        /// 解析数据正确
        /// </summary>
        [XmlIgnore]
        protected bool ParseDataRight { get; set; }
    }
}
