/*
 * Renames a configured table after the value of one of its own table-level params. The file data's
 * language picks the inherited AliasCn or AliasEn list, which names the param, and the table alias
 * to look up. A plain table with rows gets the param's display value as its new alias; for a
 * two-dimensional table, each sub-table takes the value found at the param's position in the first
 * sub-table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class TableAliasFromAttachParamPretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }

        public override void Pretreatment(FileData fileData)
        {
            // Passes when only one table list is non-empty; the other list may be null and is
            // skipped by the lookups below.
            if (fileData == null || (fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any()))
            {
                return;
            }

            List<string> paramAliass = null;
            string tableAlias = null;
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
                // The param is searched in the table's Params, not in its rows; the row check
                // above only decides that this branch is taken.
                List<ParamData> paramAliasRow = table.Params;
                ParamData paramAlias = paramAliasRow.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (paramAlias == null)
                {
                    return;
                }

                // Once renamed, the table no longer matches TableAliasCn or TableAliasEn unless
                // its value equals them, so running again with the same settings does not find it.
                table.Alias = paramAlias.DisplayValue;
            }
            else if (table2D != null && table2D.Tables.Any())
            {
                table = table2D.Tables.FirstOrDefault();
                if (table == null)
                {
                    return;
                }
                List<ParamData> paramAliasRow = table.Params;
                ParamData paramAlias = paramAliasRow.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (paramAlias == null)
                {
                    return;
                }
                // The position comes from the first sub-table's Params and is reused on every
                // sub-table, so each must list its params in the same order.
                var paramAliasIndex = table.Params.IndexOf(paramAlias);
                foreach (TableData tableItem in table2D.Tables)
                {
                    tableItem.Alias = tableItem.Params[paramAliasIndex].DisplayValue;
                }
            }
        }
    }
}
