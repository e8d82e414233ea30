/*
 * Renames one parameter of a named table to a configured destination alias. The aliases are picked
 * by the file's language. The parameter chosen is the Index-th one among those whose alias is in
 * the configured alias list. For a two-dimensional table, the same column position is renamed in
 * every inner table.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    public class AttachParamNameReplacePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }

        public string DestAliasCn { get; set; }
        public string DestAliasEn { get; set; }
        public int Index { get; set; }

        public override void Pretreatment(FileData fileData)
        {
            if (fileData == null ||
                ((fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any())))
            {
                return;
            }

            // A negative index leaves the data unchanged; an index past the last matching
            // parameter is rejected further down.
            if (Index < 0)
            {
                return;
            }

            List<string> aliass = null;
            string tableAlias = null;
            string destAlias = null;
            // Only Chinese and English are handled; any other language leaves the aliases null,
            // and the check below returns.
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                aliass = AliasCn;
                tableAlias = TableAliasCn;
                destAlias = DestAliasCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                aliass = AliasEn;
                tableAlias = TableAliasEn;
                destAlias = DestAliasEn;
            }

            if (aliass == null || !aliass.Any() || string.IsNullOrEmpty(tableAlias) || string.IsNullOrEmpty(destAlias))
            {
                return;
            }

            var table = fileData.Tables?.FirstOrDefault(p => tableAlias == p.Alias);
            var table2d = fileData.Table2Ds?.FirstOrDefault(p => tableAlias == p.Alias);
            // A flat table with that alias wins; if it is missing or has no parameters, the
            // two-dimensional table is tried.
            if (table != null && table.Params.Any())
            {
                // Example: aliases [A, B], parameters [A, X, B, A] and Index 1 give matches [A, B,
                // A], and the B is renamed.
                var paramList = table.Params.FindAll(p => aliass.Contains(p.Alias));
                if (Index >= paramList.Count)
                {
                    return;
                }
                paramList[Index].Alias = destAlias;
            }
            else if (table2d != null && table2d.Tables.Any())
            {
                table = table2d.Tables.FirstOrDefault(p => p.Rows.Any());
                if (table == null || !table.Params.Any())
                {
                    return;
                }

                var paramList = table.Params.FindAll(p => aliass.Contains(p.Alias));
                if (Index >= paramList.Count)
                {
                    return;
                }

                var param = paramList[Index];
                // The position in the full parameter list, not among the matches, is applied to
                // every inner table, so in the example column 2 is renamed in each.
                var index = table.Params.IndexOf(param);

                foreach (var innerTable in table2d.Tables)
                {
                    innerTable.Params[index].Alias = destAlias;
                }
            }
        }
    }
}
