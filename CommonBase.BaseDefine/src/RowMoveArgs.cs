/*
 * Records a row moved within a table and the index it held before, tagged RowMove. The block id
 * comes from the table, and UniqueCode stays the base empty string.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    public class RowMoveArgs:BaseSourceArgs
    {
        public RowMoveArgs(TableParam table, RowItemParam movedRow, int previousIndex)
        {
            Source = UpdateSource.RowMove;
            Table = table;
            MovedRow = movedRow;
            PreviousIndex = previousIndex;
        }

        public override int GetBlockId()
        {
            return Table.BlockID;
        }

        public TableParam Table { get; private set; }
        public RowItemParam MovedRow { get; private set; }
        public int PreviousIndex { get; private set; }
    }
}
