/*
 * Renames one column of a table, or of every sub-table of a 2D table, in a FileData. The file's
 * language picks the table alias and the new alias. GetColumnIndex then locates the column from
 * the inherited alias lists and Index. The new alias is written into the column-name list and into
 * the parameter at that position in each row. If a plain table and a 2D table share the alias, the
 * plain table is used.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>数据项替换（根据行位置&数据项别名）预处理
    /// </summary>
    public class RowParamNameReplacePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        public string DestAliasCn { get; set; }
        public string DestAliasEn { get; set; }
        /// <summary>
        /// Zero-based index among the column names, or first-row parameters, whose alias is
        /// configured. A negative value makes Pretreatment do nothing.
        /// </summary>
        public int Index { get; set; }

        public override void Pretreatment(FileData fileData)
        {
            // Work continues when either the one-dimensional table list or the 2D table list has
            // entries.
            if (fileData == null ||
                ((fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any())))
            {
                return;
            }

            if (Index < 0)
            {
                return;
            }

            string tableAlias = null;
            string destAlias = null;

            if (fileData.LanguageType == LanguageType.Chinese)
            {
                tableAlias = TableAliasCn;
                destAlias = DestAliasCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                tableAlias = TableAliasEn;
                destAlias = DestAliasEn;
            }

            // Any language other than Chinese or English leaves both aliases null, so the method
            // stops here.
            if (string.IsNullOrEmpty(tableAlias) || string.IsNullOrEmpty(destAlias))
            {
                return;
            }

            TableData tableData = fileData.Tables == null ? null : fileData.Tables.FirstOrDefault(p => tableAlias == p.Alias);
            TableData2D table2D = fileData.Table2Ds == null ? null : fileData.Table2Ds.FirstOrDefault(p => tableAlias == p.Alias);

            int paramIndex;
            if (tableData != null)
            {
                paramIndex = GetColumnIndex(tableData, fileData.LanguageType);
                if (paramIndex < 0) { return; }

                /*替换列名*/
                if (tableData.ColumnNames != null && tableData.ColumnNames.Count > paramIndex)
                {
                    tableData.ColumnNames[paramIndex] = destAlias;
                }

                /*替换参数项别名*/
                foreach (var rowData in tableData.Rows)
                {
                    // Every row is indexed directly at paramIndex, so each row must hold more than
                    // paramIndex parameters.
                    rowData[paramIndex].Alias = destAlias;
                }
            }
            else if (table2D != null && table2D.Tables.Any())
            {
                /*二维表引用的一维表的对象相同，获取其中一个的列名信息进行统一替换*/
                TableData firstTable = table2D.Tables.FirstOrDefault();

                // The index is worked out once from the first sub-table and reused for all
                // sub-tables.
                paramIndex = GetColumnIndex(firstTable, fileData.LanguageType);
                if (paramIndex < 0) { return; }

                foreach (TableData table in table2D.Tables)
                {
                    /*替换列名*/
                    if (table.ColumnNames != null && table.ColumnNames.Count > paramIndex)
                    {
                        table.ColumnNames[paramIndex] = destAlias;
                    }

                    /*替换参数项别名*/
                    foreach (var rowData in table.Rows)
                    {
                        rowData[paramIndex].Alias = destAlias;
                    }
                }
            }
        }

        /// <summary>根据配置信息，得到需要处理单元格参数项在表格中的位置（从0开始）
        /// </summary>
        /// <returns>
        /// >=0:data.Rows或data.Colmuns的位置，从0开始
        /// </returns>
        public int GetColumnIndex(TableData table, LanguageType languageType)
        {
            // -1 means not found, and callers stop on any negative result.
            int index = -1;

            if (table == null)
            {
                return index;
            }

            List<string> paramAliass = null;
            if (languageType == LanguageType.Chinese)
            {
                paramAliass = AliasCn;
            }
            else if (LanguageType.English == languageType)
            {
                paramAliass = AliasEn;
            }

            if (paramAliass == null || !paramAliass.Any())
            {
                return index;
            }

            /*获取指定列的列头参数项的别名*/
            if (table.ColumnNames != null && table.ColumnNames.Any())
            {
                // The Index-th matching name is taken and then located in the full list. For
                // example, with ColumnNames X,A,Y,B, aliases {A,B} and Index 1, the matches are
                // A,B, so B is chosen and the result is 3.
                List<string> searchList = table.ColumnNames.Where(p => paramAliass.Contains(p)).ToList();
                if (Index >= 0 && Index < searchList.Count)
                {
                    string showAlias = searchList[Index];
                    index = table.ColumnNames.IndexOf(showAlias);
                }
            }

            /*获取指定行的行头参数项的别名*/
            if (table.Rows.Any())
            {
                /*只在首行查找*/
                List<ParamData> rowParams = table.Rows.FirstOrDefault().FindAll(p => paramAliass.Contains(p.Alias));
                // When the first row has enough matches, this result overwrites any index found
                // from the column names, so the first-row lookup takes precedence.
                if (Index >= 0 && Index < rowParams.Count)
                {
                    ParamData paramData = rowParams[Index];
                    // IndexOf gives the matched parameter's position within the whole first row,
                    // not within the filtered list.
                    index = table.Rows.FirstOrDefault().IndexOf(paramData);
                }
            }

            return index;
        }
    }
}
