/*
 * Triggers a refresh of a table's virtual params, tagged UpdateVirtualParams. The block id is the
 * table's BlockID, but the unique code is built from the table's Id.
 */
using WELRITO.Data;
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 促发刷新虚拟参数的源参数
    /// </summary>
    public class UpdateVirtualArgs : BaseSourceArgs, IAffectedTable, IAffectedBlockId
    {
        public TableParam CurrentTable { get; private set; }

        public UpdateVirtualArgs(TableParam table)
        {
            CurrentTable = table;
            Source = UpdateSource.UpdateVirtualParams;
        }

        public override int GetBlockId()
        {
            return CurrentTable.BlockID;
        }


        public override string UniqueCode()
        {
            // Uses Id rather than BlockID, unlike the other table arguments here, so the code is
            // per table rather than per block.
            return CurrentTable.Id.ToString();
        }
    }
}
