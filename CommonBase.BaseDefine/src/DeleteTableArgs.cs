/*
 * Records a single table removed from a two-dimensional structure, tagged DeleteTable. It keeps
 * the removed table's former index and the table itself. The block id and unique code come from
 * the containing Table2dParam, so deletions of different tables in one container share a key.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 删除Table
    /// </summary>
    public class DeleteTableArgs : BaseSourceArgs, IAffectedTable2D, IAffectedBlockId
    {
        /// <summary>
        /// 被删除的序号
        /// </summary>
        public int DeletedIndex { get; private set; }
        /// <summary>
        /// 被删除的表
        /// </summary>
        public TableParam DeletedTable { get; private set; }
        /// <summary>
        /// 调用的ITableParam
        /// </summary>
        public Table2dParam CurrentTable2dParam { get; private set; }

        public DeleteTableArgs(int index, TableParam table, Table2dParam table2d)
        {
            DeletedIndex = index;
            DeletedTable = table;
            CurrentTable2dParam = table2d;
            Source = UpdateSource.DeleteTable;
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
