/*
 * Named table holding column names, table-level Params kept apart from the cells, and Rows as
 * lists of ParamData. All three lists start empty.
 */
using System.Collections.Generic;

namespace WELRITO.FileDataDefine
{
    public class TableData : DisplayBase
    {
        public TableData() 
        {
            ColumnNames = new List<string>();
            Params = new List<ParamData>();
            Rows = new List<List<ParamData>>();
        }

        public string Alias { get; set; }

        public List<string> ColumnNames { get; set; }

        public List<ParamData> Params { get; set; }

        public List<List<ParamData>> Rows { get; set; }
    }
}
