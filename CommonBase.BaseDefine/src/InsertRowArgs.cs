/*
 * Describes one row inserted at a given position in a table, tagged InsertRow. It overrides only
 * GetBlockId, so UniqueCode stays the base empty string, and it implements none of the
 * affected-item interfaces.
 */
using System;

using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    public class InsertRowArgs : BaseSourceArgs
    {
        /// <summary>
        /// 当前表格数据
        /// </summary>
        public TableParam CurrentTable { get; private set; }
        /// <summary>
        /// 插入的序号
        /// </summary>
        public int InsertIndex { get; private set; }
        /// <summary>
        /// 插入的行
        /// </summary>
        public RowItemParam InsertRow { get; private set; }

        public InsertRowArgs(int Index, RowItemParam row, TableParam table)
        {
            InsertIndex = Index;
            InsertRow = row;
            CurrentTable = table;
            Source = UpdateSource.InsertRow;
        }

        public override int GetBlockId()
        {
            return CurrentTable.BlockID;
        }
    }
}
