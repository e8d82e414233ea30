using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// Carries several rows inserted into one table, tagged InsertRows. The block id comes from the
    /// table, and UniqueCode is left at the empty base value.
    /// </summary>
    public class InsertRowsArgs:BaseSourceArgs
    {
        public InsertRowsArgs(TableParam table, List<RowItemParam> insertRows)
        {
            Source = UpdateSource.InsertRows;
            Table = table;
            InsertRows = insertRows;
        }

        public override int GetBlockId()
        {
            return Table.BlockID;
        }

        public TableParam Table { get; private set; }
        public List<RowItemParam> InsertRows { get; private set; }
    }
}
