/*
 * Removes every occurrence of a configured separator from the values of one column in a configured
 * table, for example joining "12-34-5" into "12345". The file data's language picks the inherited
 * AliasCn or AliasEn list naming the column and the matching table alias. A plain table with rows
 * is handled first; otherwise each sub-table of the two-dimensional table with that alias is
 * processed, using the column position found in its first sub-table with rows. Each value is
 * rewritten by a private helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using System.Text.RegularExpressions;

namespace WELRITO.FileDataPretreatmentService
{
    public class RowParamValueSeparatorRemovePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        public string Separator { get; set; }
        public override void Pretreatment(FileData fileData)
        {
            // This passes when only one of the two table lists is filled. The lookups below allow
            // the other list to be null.
            if (fileData == null || (fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any()))
            {
                return;
            }

            if (string.IsNullOrEmpty(Separator))
            {
                return;
            }

            List<string> paramAliass = null; string tableAlias = null; if (fileData.LanguageType == LanguageType.Chinese)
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
                // The index comes from the first row and is applied to every row, so rows must
                // keep the same param order.
                var paramAliasIndex = table.Rows.FirstOrDefault().IndexOf(paramAlias);
                foreach (var row in table.Rows)
                {
                    this.UpdateParamValue(row[paramAliasIndex]);
                }
            }
            else if (table2D != null && table2D.Tables.Any())
            {
                table = table2D.Tables.FirstOrDefault(p => p.Rows.Any());
                if (table == null)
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
                foreach (TableData tableItem in table2D.Tables)
                {
                    foreach (var row in tableItem.Rows)
                    {
                        this.UpdateParamValue(row[paramAliasIndex]);
                    }
                }
            }
        }

        /// <summary>
        /// Rewrites the param's value in place; null params and null or empty values are skipped.
        /// </summary>
        private void UpdateParamValue(ParamData param)
        {
            if (param == null || string.IsNullOrEmpty(param.DisplayValue))
            {
                return;
            }

            // The separator is used as a regex pattern only to test whether anything matches; the
            // removal below searches for it as literal text, so a pattern with special characters
            // can pass this test yet remove nothing.
            Regex regex = new Regex(Separator);
            MatchCollection text = regex.Matches(param.DisplayValue);
            if (text.Count <= 0)
            {
                return;
            }

            string value = null;
            string paramValue = param.DisplayValue;
            int iIndex = paramValue.IndexOf(Separator);
            // Trace with separator "-" on "12-34-5": index 2 adds "12" and leaves "34-5"; index 2
            // adds "34" and leaves "5"; no separator remains, so "5" is appended below, giving
            // "12345". value starts null, which concatenation treats as empty.
            while (iIndex >= 0)
            {
                value += paramValue.Substring(0, iIndex);
                paramValue = paramValue.Substring(iIndex + Separator.Length);
                iIndex = paramValue.IndexOf(Separator);
            }
            value += paramValue;
            param.DisplayValue = value;
        }
    }
}
