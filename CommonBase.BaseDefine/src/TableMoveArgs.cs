/*
 * Records a table moved inside a two-dimensional structure and the index it held before, tagged
 * TableMove. The block id comes from the container, and UniqueCode is not overridden, so it stays
 * empty.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    public class TableMoveArgs:BaseSourceArgs
    {
        public TableMoveArgs(Table2dParam table2d, TableParam movedTable, int previousIndex)
        {
            Source = UpdateSource.TableMove;
            Table2d = table2d;
            MovedTable = movedTable;
            PreviousIndex = previousIndex;
        }

        public override int GetBlockId()
        {
            return Table2d.BlockID;
        }

        public Table2dParam Table2d
        {
            get;
            private set;
        }

        public TableParam MovedTable
        {
            get;
            private set;
        }

        public int PreviousIndex
        {
            get;
            private set;
        }
    }
}
