/*
 * Describes moving a row up or down within a table through two classes that differ only in their
 * Source tag, TableMoveUp or TableMoveDown. Both carry the row and its table and key themselves by
 * the table's BlockID.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 行上移
    /// </summary>
    public class TableMoveUpArgs : BaseSourceArgs, IAffectedRow, IAffectedBlockId, IAffectedTable
    {
        public RowItemParam CurrentRow { get; private set; }
        public TableParam CurrentTable { get; private set; }

        public TableMoveUpArgs(TableParam table, RowItemParam row)
        {
            CurrentRow = row;
            CurrentTable = table;
            Source = UpdateSource.TableMoveUp;
        }

        public override int GetBlockId()
        {
            return CurrentTable.BlockID;
        }

        public override string UniqueCode()
        {
            // Both directions produce the same code for the same table, so only the Source tag
            // tells them apart.
            return CurrentTable.BlockID.ToString();
        }
    }

    /// <summary>
    /// 行下移
    /// </summary>
    public class TableMoveDownArgs : BaseSourceArgs,IAffectedRow,IAffectedBlockId,IAffectedTable
    {
        public RowItemParam CurrentRow { get; private set; }
        public TableParam CurrentTable { get; private set; }

        public TableMoveDownArgs(TableParam table, RowItemParam row)
        {
            CurrentRow = row;
            CurrentTable = table;
            Source = UpdateSource.TableMoveDown;
        }

        public override int GetBlockId()
        {
            return CurrentTable.BlockID;
        }

        public override string UniqueCode()
        {
            // Matches TableMoveUpArgs exactly, so a move up and a move down on one table share
            // this code.
            return CurrentTable.BlockID.ToString();
        }
    }
}
