/*
 * Removes rows from a named table whose value in one column matches a configured regular
 * expression, or is empty when no expression is set. The column is the first parameter in the
 * first row whose alias is in the language's alias list, and its position is applied to every row.
 * For a two-dimensional table, the position comes from the first inner table with rows and is
 * applied to all inner tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class RowRemoveByParamValuePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        public string MatchRegex { get; set; }

        public override void Pretreatment(FileData fileData)
        {
            if (fileData == null ||
                ((fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any())))
            {
                return;
            }

            List<string> aliass = null;
            string tableAlias = null;
            // Only Chinese and English are handled; other languages leave the aliases null, and
            // nothing is removed.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                aliass = AliasCn;
                tableAlias = TableAliasCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                aliass = AliasEn;
                tableAlias = TableAliasEn;
            }

            if (aliass == null || !aliass.Any() || string.IsNullOrEmpty(tableAlias))
            {
                return;
            }

            var table = fileData.Tables?.FirstOrDefault(p => tableAlias == p.Alias);
            var table2d = fileData.Table2Ds?.FirstOrDefault(p => tableAlias == p.Alias);
            if (table != null && table.Rows.Any())
            {
                var param = table.Rows.FirstOrDefault().FirstOrDefault(p => aliass.Contains(p.Alias));
                if (param == null)
                {
                    return;
                }

                var index = table.Rows.FirstOrDefault().IndexOf(param);
                // The index advances only when a row is kept, because removing a row shifts the
                // next row into position i. Example with no regex and values "", "5", "": the
                // first row goes, "5" stays at 0, and the last row goes at 1, leaving one row.
                for (int i = 0; i < table.Rows.Count; )
                {
                    var row = table.Rows[i];
                    if (IsMatched(row[index]))
                    {
                        table.Rows.Remove(row);
                    }
                    else
                    {
                        ++i;
                    }
                }
            }
            else if (table2d != null && table2d.Tables.Any())
            {
                table = table2d.Tables.FirstOrDefault(p => p.Rows.Any());
                var param = table?.Rows.FirstOrDefault().FirstOrDefault(p => aliass.Contains(p.Alias));
                if (param == null)
                {
                    return;
                }

                var index = table.Rows.FirstOrDefault().IndexOf(param);
                foreach (var innerTable in table2d.Tables)
                {
                    for (int i = 0; i < innerTable.Rows.Count; )
                    {
                        var row = innerTable.Rows[i];
                        if (IsMatched(row[index]))
                        {
                            innerTable.Rows.Remove(row);
                        }
                        else
                        {
                            ++i;
                        }
                    }
                }
            }
        }

        private bool IsMatched(ParamData param)
        {
            if (param == null)
            {
                return false;
            }

            // With no expression, a null or empty display value counts as a match.
            if (string.IsNullOrEmpty(MatchRegex))
            {
                return string.IsNullOrEmpty(param.DisplayValue);
            }

            var regex = new Regex(MatchRegex);
            // A null display value is matched as an empty string, so a pattern such as ^$ also
            // removes rows that have no value.
            if (regex.IsMatch(param.DisplayValue ?? string.Empty))
            {
                return true;
            }

            return false;
        }
    }
}
