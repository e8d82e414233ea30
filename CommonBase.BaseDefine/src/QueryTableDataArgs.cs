/*
 * Asks for a table's data to be queried as a whole, tagged QueryTableData. It carries the table, a
 * row and an IncludeSelf flag that defaults to false. The key is the table's BlockID, so the row
 * does not change it.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 查询表格数据,联动到整表格
    /// </summary>
    public class QueryTableDataArgs : BaseSourceArgs, IAffectedTable, IAffectedBlockId,IAffectedRow
    {
        public bool IncludeSelf { get; private set; }
        public RowItemParam CurrentRow { get; private set; }
        /// <summary>
        /// 被影响的表格
        /// </summary>
        public TableParam CurrentTable { get; private set; }

        public QueryTableDataArgs(TableParam table, RowItemParam row, bool includeSelf=false)
        {
            CurrentTable = table;
            CurrentRow = row;
            // Only stored here; how it is used is left to whoever handles the query.
            IncludeSelf = includeSelf;
            Source = UpdateSource.QueryTableData;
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
