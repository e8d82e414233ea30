/*
 * Records a batch deletion of rows from one table, tagged BatchDeleteRow. The removed positions
 * and the removed rows are kept in two separate lists exactly as passed. As with the single-row
 * variant, the table's BlockID serves as both the block id and the unique code.
 */
using System.Collections.Generic;

using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 批量删除
    /// </summary>
    public class BatchDeleteRowArgs : BaseSourceArgs, IAffectedTable, IAffectedBlockId
    {
        public List<int> DeletedIndexs { get; private set; }
        public List<RowItemParam> DeletedRows { get; private set; }
        public TableParam CurrentTable { get; private set; }

        public BatchDeleteRowArgs(List<int> indexs, List<RowItemParam> rows, TableParam table)
        {
            DeletedIndexs = indexs;
            DeletedRows = rows;
            CurrentTable = table;
            Source = UpdateSource.BatchDeleteRow;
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
