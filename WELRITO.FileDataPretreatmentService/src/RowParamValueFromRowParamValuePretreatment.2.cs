/*
 * Fills one column of a configured table by copying another column's value with a fixed text put
 * in front, so each row's target value becomes header plus source value. The file data's language
 * picks the alias set: the inherited AliasCn or AliasEn list names the target column, and the
 * matching Cn or En properties give the table alias, source alias and header. A plain table with
 * that alias and with rows is used first, and any two-dimensional table of the same alias is then
 * left alone. Column positions are found in the first row and reused for every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class RowParamValueFromRowParamValuePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        public string SourceParamAliasCn { get; set; }
        public string SourceParamAliasEn { get; set; }
        /// <summary>
        /// Put in front of each copied value. A null header adds nothing, since C# string
        /// concatenation treats null as empty.
        /// </summary>
        public string HeaderCn { get; set; }
        public string HeaderEn { get; set; }

        public override void Pretreatment(FileData fileData)
        {
            // Returns only when both table lists are null or empty. Either list may still be null
            // past this point; the lookups below skip a null list.
            if (fileData == null || (fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any()))
            {
                return;
            }

            List<string> paramAliass = null;
            string tableAlias = null;
            string sourceParamAlias = null;
            string header = null;
            // Any language other than Chinese or English leaves the alias list null, so the check
            // below ends the pass.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                paramAliass = AliasCn;
                tableAlias = TableAliasCn;
                sourceParamAlias = SourceParamAliasCn;
                header = HeaderCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                paramAliass = AliasEn;
                tableAlias = TableAliasEn;
                sourceParamAlias = SourceParamAliasEn;
                header = HeaderEn;
            }

            if (paramAliass == null || !paramAliass.Any() || string.IsNullOrEmpty(tableAlias))
            {
                return;
            }

            TableData table = fileData.Tables?.FirstOrDefault(p => tableAlias == p.Alias);
            TableData2D table2D = fileData.Table2Ds?.FirstOrDefault(p => tableAlias == p.Alias);
            if (table != null && table.Rows.Any())
            {
                var paramAliasRow = table.Rows.FirstOrDefault();
                ParamData paramAlias = paramAliasRow.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                List<ParamData> sourceParamRow = table.Rows.FirstOrDefault();
                ParamData sourceParam = sourceParamRow.FirstOrDefault(p => p.Alias == sourceParamAlias);
                if (paramAlias == null || sourceParam == null)
                {
                    return;
                }
                // Both positions come from the first row and are used as fixed indexes on all
                // rows, so each row must list its params in the same order and be long enough for
                // both indexes.
                var paramAliasIndex = table.Rows.FirstOrDefault().IndexOf(paramAlias);
                var sourceParamIndex = table.Rows.FirstOrDefault().IndexOf(sourceParam);
                foreach (var row in table.Rows)
                {
                    // With header "No." and a source value "12" the target becomes "No.12"; the
                    // source column keeps its value unless both aliases found the same param.
                    row[paramAliasIndex].DisplayValue = header + row[sourceParamIndex].DisplayValue;
                }
            }
            else if (table2D != null && table2D.Tables.Any())
            {
                // Indexes are taken from the first sub-table that has rows and then applied to the
                // rows of every sub-table; sub-tables without rows add no work.
                table = table2D.Tables.FirstOrDefault(p => p.Rows.Any());
                if (table == null)
                {
                    return;
                }
                List<ParamData> paramAliasRow = table.Rows.FirstOrDefault();
                ParamData paramAlias = paramAliasRow.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                List<ParamData> sourceParamRow = table.Rows.FirstOrDefault();
                ParamData sourceParam = sourceParamRow.FirstOrDefault(p => p.Alias == sourceParamAlias);
                if (paramAlias == null || sourceParam == null)
                {
                    return;
                }
                var paramAliasIndex = table.Rows.FirstOrDefault().IndexOf(paramAlias);
                var sourceParamIndex = table.Rows.FirstOrDefault().IndexOf(sourceParam);
                foreach (TableData tableItem in table2D.Tables)
                {
                    foreach (var row in tableItem.Rows)
                    {
                        row[paramAliasIndex].DisplayValue = header + row[sourceParamIndex].DisplayValue;
                    }
                }
            }
        }
    }
}
