/*
 * Carries one row added to a table, tagged UpdateSource.AddRow. Its block id and its unique code
 * both come from the owning table's BlockID, so every add-row event on the same table yields the
 * same code.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 表格增加行
    /// </summary>
    public class AddRowArgs:BaseSourceArgs,IAffectedTable,IAffectedBlockId,IAffectedRow
    {
        /// <summary>
        /// 增加的默认行
        /// </summary>
        public RowItemParam CurrentRow { get; private set; }
        /// <summary>
        /// 当前行所在表
        /// </summary>
        public TableParam CurrentTable { get; private set; }

        public AddRowArgs(RowItemParam row,TableParam table)
        {
            CurrentRow = row;
            CurrentTable = table;
            Source = UpdateSource.AddRow;
        }

        public override int GetBlockId()
        {
            // Reads CurrentTable, so the constructor needs a non-null table for this to work.
            return CurrentTable.BlockID;
        }

        public override string UniqueCode()
        {
            return CurrentTable.BlockID.ToString();
        }
    }
}
