/*
 * Records a batch deletion of tables from a two-dimensional structure, tagged BatchDeleteTable.
 * The removed positions and the removed tables are held in two lists as passed. The block id and
 * unique code come from the containing Table2dParam, not from any deleted table.
 */
using System.Collections.Generic;

using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 批量删除
    /// </summary>
    public class BatchDeleteTableArgs : BaseSourceArgs, IAffectedTable2D, IAffectedBlockId
    {
        public List<int> DeletedIndexs { get; private set; }
        public List<TableParam> DeletedTables { get; private set; }
        public Table2dParam CurrentTable2dParam { get; private set; }

        public BatchDeleteTableArgs(List<int> indexs, List<TableParam> tables, Table2dParam table2d)
        {
            DeletedIndexs = indexs;
            DeletedTables = tables;
            CurrentTable2dParam = table2d;
            Source = UpdateSource.BatchDeleteTable;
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
