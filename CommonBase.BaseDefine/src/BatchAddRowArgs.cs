/*
 * Describes adding several rows to one table in one step, tagged BatchAddRow. The count and the
 * optional row collection are stored separately, so AddRows can be null while AddCount is
 * positive. The block id and unique code come from the table's BlockID.
 */
using System.Collections.Generic;

using WELRITO.Data.BusinessData;
using WELRITO.Data;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 增加多行, 目前使用在，当前的版本增加测试用例表格，用于快速方便的增加多个测试用例
    /// </summary>
    public class BatchAddRowArgs:BaseSourceArgs,IAffectedTable,IAffectedBlockId
    {
        /// <summary>
        /// 增加的行数
        /// </summary>
        public int AddCount { get; private set; }
        /// <summary>
        /// 调用的ITableParam
        /// </summary>
        public TableParam CurrentTable { get; private set; }
        /// <summary>
        /// 增加的行集合
        /// </summary>
        public ICollection<RowItemParam> AddRows { get; private set; }

        public BatchAddRowArgs(int count, TableParam table, ICollection<RowItemParam> rows=null)
        {
            AddCount = count;
            CurrentTable = table;
            // Stored as passed; nothing here checks that the collection's size matches AddCount.
            AddRows = rows;
            Source = UpdateSource.BatchAddRow;
        }

        public override int GetBlockId()
        {
            return CurrentTable.BlockID;
        }

        public override string UniqueCode()
        {
            return CurrentTable.BlockID.ToString();
        }
    }
}
