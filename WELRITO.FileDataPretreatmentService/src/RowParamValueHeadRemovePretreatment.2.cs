/*
 * Strips text matching a configured regular expression from one column of a configured table. The
 * file data's language picks the inherited AliasCn or AliasEn list, which names the column, and
 * the Cn or En table alias. A plain table with rows is used if found; otherwise the
 * two-dimensional table with that alias is used, and all its sub-tables share the column position
 * found in its first sub-table with rows. Each value in the column loses its first regex match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using System.Text.RegularExpressions;

namespace WELRITO.FileDataPretreatmentService
{
    public class RowParamValueHeadRemovePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        public string HeadMatchRegex { get; set; }
        public override void Pretreatment(FileData fileData)
        {
            // Passes when only one table list is non-empty; the other list may be null and is
            // skipped by the lookups below.
            if (fileData == null || (fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any()))
            {
                return;
            }

            // Without a pattern there is nothing to match, so the pass ends before any lookup.
            if (string.IsNullOrEmpty(HeadMatchRegex))
            {
                return;
            }

            List<string> paramAliass = null; string tableAlias = null;
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                paramAliass = AliasCn;
                tableAlias = TableAliasCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                paramAliass = AliasEn;
                tableAlias = TableAliasEn;
            }

            if (paramAliass == null || !paramAliass.Any() || string.IsNullOrEmpty(tableAlias))
            {
                return;
            }

            TableData table = fileData.Tables?.FirstOrDefault(p => tableAlias == p.Alias);
            TableData2D table2D = fileData.Table2Ds?.FirstOrDefault(p => tableAlias == p.Alias);
            if (table != null && table.Rows.Any())
            {
                List<ParamData> paramAliasRow = table.Rows.FirstOrDefault();
                ParamData paramAlias = paramAliasRow.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (paramAlias == null)
                {
                    return;
                }
                // The position is read from the first row only and used as a fixed index on every
                // row, so all rows must share that layout.
                var paramAliasIndex = table.Rows.FirstOrDefault().IndexOf(paramAlias);
                foreach (var row in table.Rows)
                {
                    RemoveParamValueMatchContent(row[paramAliasIndex]);
                }
            }
            else if (table2D != null && table2D.Tables.Any())
            {
                table = table2D.Tables.FirstOrDefault(p => p.Rows.Any());
                if (table == null || !table.Rows.Any())
                {
                    return;
                }
                List<ParamData> paramAliasRow = table.Rows.FirstOrDefault();
                ParamData paramAlias = paramAliasRow.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (paramAlias == null)
                {
                    return;
                }
                var paramAliasIndex = table.Rows.FirstOrDefault().IndexOf(paramAlias);
                // Every sub-table is walked, not just the one the index came from.
                foreach (TableData tableItem in table2D.Tables)
                {
                    foreach (var row in tableItem.Rows)
                    {
                        RemoveParamValueMatchContent(row[paramAliasIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Edits the value in place. Null params and null or empty values are left as they are.
        /// </summary>
        private void RemoveParamValueMatchContent(ParamData param)
        {
            if (param == null || string.IsNullOrEmpty(param.DisplayValue))
            {
                return;
            }

            // A new Regex is built from HeadMatchRegex on each call; an invalid pattern makes the
            // constructor throw ArgumentException, which stops the pass at the first non-empty
            // value.
            Regex regex = new Regex(HeadMatchRegex);
            // Only the first match is taken, and it need not sit at the start of the value unless
            // the pattern anchors it.
            Match text = regex.Match(param.DisplayValue);
            if (text == null)
            {
                return;
            }
            // The matched text is removed where it stands. With pattern "^\d+-" on "12-abc" the
            // first 3 characters go, leaving "abc". A failed match has length 0, so the value stays
            // unchanged.
            param.DisplayValue = param.DisplayValue.Remove(text.Index, text.Length);
        }
    }
}
