/*
 * Carries one table added into a two-dimensional table structure, tagged UpdateSource.AddTable.
 * Both the block id and the unique code are taken from the containing Table2dParam, not from the
 * added table, so the key names the container.
 */
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 增加新的二维表结构
    /// </summary>
    public class AddTableArgs : BaseSourceArgs, IAffectedTable2D, IAffectedBlockId
    {
        /// <summary>
        /// 增加的表
        /// </summary>
        public TableParam AddTable { get; private set; }
        /// <summary>
        /// 调用的ITableParam
        /// </summary>
        public Table2dParam CurrentTable2dParam { get; private set; }

        public AddTableArgs(TableParam table, Table2dParam table2d)
        {
            AddTable = table;
            CurrentTable2dParam = table2d;
            Source = UpdateSource.AddTable;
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
