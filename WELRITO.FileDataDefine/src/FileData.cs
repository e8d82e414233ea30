/*
 * Root of one parsed data file: file metadata, language, model number and the collections of
 * groups, tables and 2D tables. The three lists are created empty, but their setters still accept
 * null.
 */
using System.Collections.Generic;

namespace WELRITO.FileDataDefine
{
    public class FileData
    {
        public FileData()
        {
            Groups = new List<GroupData>();
            Tables = new List<TableData>();
            Table2Ds = new List<TableData2D>();
        }

        public FileInformation FileInformation { get; set; }

        public LanguageType LanguageType { get; set; }

        public string ModelNumber { get; set; }

        public List<GroupData> Groups { get; set; }

        public List<TableData> Tables { get; set; }

        public List<TableData2D> Table2Ds { get; set; }
    }
}
