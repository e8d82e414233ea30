/*
 * Removes rows from a file's table according to the value in one column, as configured. The
 * aliases for the table and the column are picked by the file's language. The named table is
 * looked up among the plain tables, then among the 2D tables. The column is located from the first
 * row, and each row whose value there matches MatchRegex is dropped; with no pattern set, rows
 * with an empty value are dropped instead. The file's tables are changed in place.
 */
namespace WELRITO.FileDataPretreatmentService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;

    using WELRITO.FileDataDefine;

    public abstract class ConfigPretreatmentBase
    {
        public List<string> AliasCn { get; set; }

        public List<string> AliasEn { get; set; }

        public abstract void Pretreatment(FileData fileData);
    }

    public class RowRemoveByParamValuePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }

        public string TableAliasEn { get; set; }

        public string MatchRegex { get; set; }

        public override void Pretreatment(FileData fileData)
        {
            if (fileData == null) return;
            if ((fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any())) return;

            List<string> paramAliass = null;
            string tableAlias = null;
            // Only Chinese and English files are handled. Any other language leaves the aliases
            // null, and the method returns before touching the data.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                paramAliass = this.AliasCn;
                tableAlias = this.TableAliasCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                paramAliass = this.AliasEn;
                tableAlias = this.TableAliasEn;
            }

            if (paramAliass == null || !paramAliass.Any() || string.IsNullOrEmpty(tableAlias)) return;

            TableData tableData = fileData.Tables == null ? null : fileData.Tables.FirstOrDefault(p => tableAlias == p.Alias);
            TableData2D table2D = fileData.Table2Ds == null ? null : fileData.Table2Ds.FirstOrDefault(p => tableAlias == p.Alias);

            // A plain table with that alias is used when it has rows, and the 2D table is tried
            // only otherwise.
            if (tableData != null && tableData.Rows.Any())
            {
                var rowData = tableData.Rows.FirstOrDefault();
                ParamData firstParam = rowData.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (firstParam == null) return;

                // The column position is taken from the first row and reused for every row, so all
                // rows are expected to keep the same column order.
                Int32 checkParamIndex = tableData.Rows.FirstOrDefault().IndexOf(firstParam);
                // The index advances only when a row is kept, because removing a row shifts the
                // next one into the current position.
                for (int indexRow = 0; indexRow < tableData.Rows.Count; )
                {
                    var oneRow = tableData.Rows[indexRow];
                    if (this.IsMatched(oneRow[checkParamIndex]))
                    {
                        tableData.Rows.Remove(oneRow);
                    }
                    else
                    {
                        indexRow++;
                    }
                }
            }
            else if (table2D != null && table2D.Tables.Any())
            {
                // In a 2D table the column position comes from the first sub-table that has rows
                // and is applied to every sub-table, including empty ones.
                tableData = table2D.Tables.FirstOrDefault(p => p.Rows.Any());
                if (tableData == null) return;

                var rowData = tableData.Rows.FirstOrDefault();
                ParamData firstParam = rowData.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (firstParam == null) return;

                int checkParamIndex = tableData.Rows.FirstOrDefault().IndexOf(firstParam);
                foreach (TableData oneTable in table2D.Tables)
                {
                    for (int indexRow = 0; indexRow < oneTable.Rows.Count; )
                    {
                        var oneRow = oneTable.Rows[indexRow];
                        if (this.IsMatched(oneRow[checkParamIndex]))
                        {
                            oneTable.Rows.Remove(oneRow);
                        }
                        else
                        {
                            indexRow++;
                        }
                    }
                }
            }
        }

        private bool IsMatched(ParamData param)
        {
            if (param == null) return false;
            // With no pattern, only a null or empty display value counts as a match.
            if (string.IsNullOrEmpty(this.MatchRegex))
            {
                if (string.IsNullOrEmpty(param.DisplayValue)) return true;
                return false;
            }

            // The pattern is compiled on every call, and a null DisplayValue is matched as an
            // empty string.
            Regex regex = new Regex(this.MatchRegex);
            if (regex.IsMatch(param.DisplayValue ?? string.Empty)) return true;
            return false;
        }
    }
}
