/*
 * Records a single row removed from a table, tagged DeleteRow. It keeps both the index the row had
 * and the row object, so handlers can see where it was and what it held. The block id and unique
 * code are the table's BlockID.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 表格删除行
    /// </summary>
    public class DeleteRowArgs:BaseSourceArgs,IAffectedTable,IAffectedBlockId
    {
        /// <summary>
        /// 被删除的序号
        /// </summary>
        public int DeletedIndex{get;private set;}
        /// <summary>
        /// 被删除的行
        /// </summary>
        public RowItemParam DeletedRow { get; private set; }
        /// <summary>
        /// 当前表格数据
        /// </summary>
        public TableParam CurrentTable { get; private set; }

        public DeleteRowArgs(int index, RowItemParam row, TableParam table)
        {
            DeletedIndex = index;
            DeletedRow = row;
            CurrentTable = table;
            Source = UpdateSource.DeleteRow;
        }

        public override int GetBlockId()
        {
            // Requires a non-null table; the deleted row does not affect the block id.
            return CurrentTable.BlockID;
        }

        public override string UniqueCode()
        {
            return CurrentTable.BlockID.ToString();
        }
    }
}
