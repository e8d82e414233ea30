/*
 * Carries a table, a current row and a source row, tagged CheckCurrentRowBeforeSave, so a row can
 * be checked before saving. The block id and unique code both come from the table's BlockID, so
 * neither row affects the key.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 检查当前行(执行更新，插入)，这个是7.21.2011修改完成所有的更新器之后，用来补遗漏的一个值
    /// 这些值并不是表格初始化的时候就添加进去的，一些从来实例化，没有出发更新的情况，例如MDT-MDA的
    /// 表格中，实例化之后，默认需要一行。
    /// </summary>
    public class CheckCurrentRowBeforeSaveArgs : BaseSourceArgs, IAffectedRow, IAffectedBlockId, IAffectedTable
    {
        public TableParam CurrentTable { get; private set; }
        public RowItemParam CurrentRow { get; private set; }
        public RowItemParam SourceRow { get; private set; }
        public CheckCurrentRowBeforeSaveArgs(TableParam table, RowItemParam currentRow, RowItemParam sourceRow)
        {
            CurrentTable = table;
            CurrentRow = currentRow;
            // SourceRow is only stored here; no comparison with CurrentRow happens in this class.
            SourceRow = sourceRow;
            Source = UpdateSource.CheckCurrentRowBeforeSave;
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
