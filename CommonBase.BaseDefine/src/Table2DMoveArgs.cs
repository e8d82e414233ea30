/*
 * Records a table moved inside a two-dimensional structure along with its previous position,
 * tagged Table2DMove. It exposes both the moved table and its container. The block id and unique
 * code come from the container.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// Table 左移
    /// </summary>
    public class Table2DMoveArgs : BaseSourceArgs,IAffectedTable, IAffectedBlockId, IAffectedTable2D
    {
        /// <summary>
        /// Only the position before the move is kept; the new position must be read from the
        /// container itself.
        /// </summary>
        public int PreviousPos { get; private set; }
        public TableParam CurrentTable { get; private set; }
        public Table2dParam CurrentTable2dParam { get; private set; }

        public Table2DMoveArgs(Table2dParam table2D, TableParam table, int pos)
        {
            PreviousPos = pos;
            CurrentTable = table;
            CurrentTable2dParam = table2D;
            Source = UpdateSource.Table2DMove;
        }

        public override int GetBlockId()
        {
            return CurrentTable2dParam.BlockID;
        }

        public override string UniqueCode()
        {
            return CurrentTable2dParam.BlockID.ToString();
        }
    }
}
