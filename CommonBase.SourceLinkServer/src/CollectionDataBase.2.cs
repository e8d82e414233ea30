/*
 * Defines the containers that data extends produce and data filters trim. Each subclass passes its
 * CollectionDataType to the base constructor, so consumers such as ParamInSourceValueFilter can
 * switch on DataType and cast to RowCollection or TableCollection. Each constructor replaces a
 * null list or dictionary with an empty one. Otherwise it keeps the caller's instance, so a filter
 * that removes items changes that same object.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using WELRITO.ErrorService;
using System.Xml.Serialization;
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace CommonBase.SourceLinkServer
{
    /// <summary>
    /// series数据集合基类，包含所有值
    /// </summary>
    public abstract class CollectionDataBase
    {
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="dataType"></param>
        public CollectionDataBase(CollectionDataType dataType)
        {
            DataType = dataType;
        }

        /// <summary>
        /// 集合的数据类型
        /// </summary>
        public CollectionDataType DataType { get; private set; }
    }

    /// <summary>
    /// RAM值与UI值的集合
    /// </summary>
    public class RamUiValueCollection : CollectionDataBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="values"></param>
        public RamUiValueCollection(Dictionary<string, string> values = null)
            : base(CollectionDataType.RamUiValue)
        {
            // A null argument becomes an empty dictionary, so Values is non-null right after
            // construction.
            if (values == null)
            {
                Values = new Dictionary<string, string>();
            }
            else
            {
                // The caller's dictionary is kept, not copied, which is why ParamValueExtend
                // passes a fresh copy of its own values.
                Values = values;
            }
        }

        /// <summary>
        /// 键值对集合
        /// </summary>
        public Dictionary<string, string> Values { get; set; }
    }

    /// <summary>
    /// Row集合类
    /// </summary>
    public class RowCollection : CollectionDataBase
    {
        /// <summary>
        /// 构造函数，必须有表
        /// </summary>
        /// <param name="table"></param>
        /// <param name="rows"></param>
        public RowCollection(TableParam table, List<RowItemParam> rows = null)
            : base(CollectionDataType.Row)
        {
            // Table is stored as given and may be null, since RowExtend passes its optional
            // targetTable straight through.
            Table = table;

            if (rows == null)
            {
                Rows = new List<RowItemParam>();
            }
            else
            {
                // The given list is kept, so when FilterRows removes rows here, they are also gone
                // from the caller's list.
                Rows = rows;
            }
        }

        /// <summary>
        /// 表
        /// </summary>
        public TableParam Table { get; private set; }

        /// <summary>
        /// 行集合
        /// </summary>
        public List<RowItemParam> Rows { get; private set; }
    }

    /// <summary>
    /// 表集合类
    /// </summary>
    public class TableCollection : CollectionDataBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="table2d">二维表</param>
        /// <param name="tables">表集合</param>
        public TableCollection(Table2dParam table2d, List<TableParam> tables = null)
            : base(CollectionDataType.Table)
        {
            Table2d = table2d;
            if (tables == null)
            {
                Tables = new List<TableParam>();
            }
            else
            {
                // Kept by reference, and FilterTables removes non-matching tables from this very
                // list.
                Tables = tables;
            }
        }

        /// <summary>
        /// 二维表
        /// </summary>
        public Table2dParam Table2d { get; private set; }

        /// <summary>
        /// 表集合
        /// </summary>
        public List<TableParam> Tables { get; private set; }
    }
}
