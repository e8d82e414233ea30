using System.Collections.Generic;
using WELRITO.Data.BusinessData;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// Carries several tables inserted into a two-dimensional structure, tagged InsertTables. The
    /// block id comes from the container, and UniqueCode stays empty.
    /// </summary>
    public class InsertTablesArgs:BaseSourceArgs
    {
        public InsertTablesArgs(Table2dParam table2d, List<TableParam> insertTables)
        {
            Source = UpdateSource.InsertTables;
            Table2d = table2d;
            InsertTables = insertTables;
        }

        public override int GetBlockId()
        {
            return Table2d.BlockID;
        }

        public Table2dParam Table2d { get; private set; }
        public List<TableParam> InsertTables { get; private set; }
    }
}
