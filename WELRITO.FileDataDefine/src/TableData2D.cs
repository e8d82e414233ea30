/*
 * Groups several TableData under one alias; Tables starts empty.
 */
using System.Collections.Generic;

namespace WELRITO.FileDataDefine
{
    public class TableData2D : DisplayBase
    {
        public TableData2D() 
        {
            Tables = new List<TableData>();
        }

        public string Alias { get; set; }

        public List<TableData> Tables { get; set; }
    }
}
