/*
 * Renames one parameter of a named table to a target alias, choosing the alias list, table alias
 * and target alias by the file's language (CN or EN). Parameters whose alias is in the configured
 * list are collected in table order, and Index picks one of them. A plain table with that alias is
 * tried first. If there is none, or it has no parameters, the first sub-table with rows of a
 * matching 2D table is searched, and the chosen column is renamed in every sub-table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using WELRITO.Data;

namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>
    /// 参数名称替换
    /// </summary>
    public class AttachParamNameReplacePretreatment : ConfigPretreatmentBase
    {
        /// <summary>
        /// 所在表格名称(CN)
        /// </summary>
        public string TableAliasCn { get; set; }

        /// <summary>
        /// 所在表格名称(EN)
        /// </summary>
        public string TableAliasEn { get; set; }

        /// <summary>
        /// 目标参数名称(CN)
        /// </summary>
        public string DestAliasCn { get; set; }

        /// <summary>
        /// 目标参数名称(EN)
        /// </summary>
        public string DestAliasEn { get; set; }

        /// <summary>
        /// 需要预处理的参数索引
        /// 当一个参数有多个别名时，情况可能较为复杂，可使用此属性指定具体需处理的参数
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 预处理
        /// </summary>
        /// <param name="fileData">文件数据</param>
        public override void Pretreatment(FileData fileData)
        {
            // Returns when there is no table of either kind; either collection may still be
            // null below.
            if (fileData == null ||
                (fileData.Tables == null || !fileData.Tables.Any()) &&
                (fileData.Table2Ds == null || !fileData.Table2Ds.Any()))
            {
                return;
            }

            // A negative Index selects nothing; values at or above the number of matches are
            // rejected further down.
            if (Index < 0)
            {
                return;
            }

            List<string> paramAliass = null;
            string tableAlias = null;
            string destAlias = null;
            // Any language other than CN or EN leaves the aliases null, so the check below
            // returns.
            if (fileData.LanguageType == LanguageType.CN)
            {
                paramAliass = AliasCn;
                tableAlias = TableAliasCn;
                destAlias = DestAliasCn;
            }
            else if (LanguageType.EN == fileData.LanguageType)
            {
                paramAliass = AliasEn;
                tableAlias = TableAliasEn;
                destAlias = DestAliasEn;
            }

            if (paramAliass == null || !paramAliass.Any() || string.IsNullOrEmpty(tableAlias) || string.IsNullOrEmpty(destAlias))
            {
                return;
            }

            TableData table = fileData.Tables?.FirstOrDefault(p => tableAlias == p.Alias);
            TableData2D table2d = fileData.Table2Ds?.FirstOrDefault(p => tableAlias == p.Alias);
            // A matching plain table with no parameters falls through to the 2D branch, which may
            // still match by the same alias.
            if (table != null && table.Params.Any())
            {
                // Example: aliases {A, B}, params [X, A, Y, B] and Index 1 give matches [A, B],
                // and B is renamed.
                List<ParamData> queryParams = table.Params.FindAll(p => paramAliass.Contains(p.Alias));
                if (Index >= queryParams.Count)
                {
                    return;
                }

                queryParams[Index].Alias = destAlias;
            }
            else if (table2d != null && table2d.Tables.Any())
            {
                // Only the first sub-table that has rows decides which column is meant.
                table = table2d.Tables.FirstOrDefault(p => p.Rows.Any());
                if (table == null || !table.Params.Any())
                {
                    return;
                }
                List<ParamData> queryParams = table.Params.FindAll(p => paramAliass.Contains(p.Alias));
                if (Index >= queryParams.Count)
                {
                    return;
                }
                ParamData param = queryParams[Index];
                // The column position, not the alias, is carried to the other sub-tables, so every
                // sub-table must share this column layout; in the example above the position is 3.
                int whichColumn = table.Params.IndexOf(param);
                foreach (TableData tb in table2d.Tables)
                {
                    tb.Params[whichColumn].Alias = destAlias;
                }
            }
        }
    }
}
