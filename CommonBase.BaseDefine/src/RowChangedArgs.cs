/*
 * Signals a change in a row's state inside a table, tagged RowChanged. It carries the table, the
 * current row, a source row and an optional Tag object. The block id and unique code use the
 * table's BlockID, so two row changes in one table share one code whatever rows or tag they carry.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 行状态改变，改行被ColumnHide或ColumnShow
    /// </summary>
    public class RowChangedArgs : BaseSourceArgs, IAffectedRow, IAffectedBlockId, IAffectedTable
    {
        public TableParam CurrentTable { get; private set; }
        public RowItemParam CurrentRow { get; private set; }
        public RowItemParam SourceRow { get; private set; }
        /// <summary>
        /// 设备器产生的附加参数，通常是string
        /// </summary>
        public object Tag
        {
            get;
            private set;
        }
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="table"></param>
        /// <param name="currentRow"></param>
        /// <param name="sourceRow"></param>
        public RowChangedArgs(TableParam table, RowItemParam currentRow, RowItemParam sourceRow,object tag=null)
        {
            CurrentTable = table;
            CurrentRow = currentRow;
            SourceRow = sourceRow;
            Source = UpdateSource.RowChanged;
            // Tag is typed object and defaults to null, so readers must cast it and allow for its
            // absence.
            Tag = tag;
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
