/*
 * Strips the first regex match from the display value of one parameter in a named table, with the
 * alias list and table alias chosen by the file's language. A plain table with rows is handled
 * first, and only the first parameter whose alias is configured is changed. Otherwise the first
 * sub-table of a matching 2D table fixes the column position, and the same column is edited in
 * every sub-table. RemoveParamValueMatchContent does the regex work for both paths and builds its
 * Regex from HeadMatchRegex on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using System.Text.RegularExpressions;

namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>
    /// 参数值头部内容剔除
    /// </summary>
    public class AttachParamValueHeadRemovePretreatment : ConfigPretreatmentBase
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
        /// 参数值头部内容匹配
        /// </summary>
        public string HeadMatchRegex { get; set; }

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

            // Without a pattern there is nothing to remove, so the file is left untouched.
            if (string.IsNullOrEmpty(HeadMatchRegex))
            {
                return;
            }

            List<string> paramAliass = null;
            string tableAlias = null;
            // Any language other than CN or EN leaves the aliases null, so the check below
            // returns.
            if (fileData.LanguageType == LanguageType.CN)
            {
                paramAliass = AliasCn;
                tableAlias = TableAliasCn;
            }
            else if (LanguageType.EN == fileData.LanguageType)
            {
                paramAliass = AliasEn;
                tableAlias = TableAliasEn;
            }

            if (paramAliass == null || !paramAliass.Any() || string.IsNullOrEmpty(tableAlias))
            {
                return;
            }

            TableData table = fileData.Tables?.FirstOrDefault(p => tableAlias == p.Alias);
            TableData2D table2d = fileData.Table2Ds?.FirstOrDefault(p => tableAlias == p.Alias);
            // The plain table is used only when it has rows; a matching table without rows falls
            // to the 2D branch.
            if (table != null && table.Rows.Any())
            {
                // Only the first parameter whose alias is in the list is edited, even if several
                // match.
                ParamData param = table.Params.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (param == null)
                {
                    return;
                }

                RemoveParamValueMatchContent(param);
            }
            else if (table2d != null && table2d.Tables.Any())
            {
                // The first sub-table is taken whether or not it has rows.
                table = table2d.Tables.FirstOrDefault();
                if (table == null)
                {
                    return;
                }
                ParamData param = table.Params.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (param == null)
                {
                    return;
                }
                // Every sub-table must have a parameter at this position for the loop below to
                // index it.
                int whichColumn = table.Params.IndexOf(param);
                foreach (TableData tb in table2d.Tables)
                {
                    RemoveParamValueMatchContent(tb.Params[whichColumn]);
                }
            }
        }

        /// <summary>
        /// 剔除参数值匹配内容
        /// </summary>
        /// <param name="param">参数</param>   
        private void RemoveParamValueMatchContent(ParamData param)
        {
            // Null or empty values are left as they are.
            if (param == null || string.IsNullOrEmpty(param.DisplayValue))
            {
                return;
            }
            Regex reg = new Regex(HeadMatchRegex);
            // Match returns only the leftmost match, so later matches stay in the value; for
            // example the pattern ^\d+- on "12-Rate" leaves "Rate".
            Match match = reg.Match(param.DisplayValue);
            // When nothing matches, the Match has Index 0 and Length 0, so the removal below
            // leaves the value unchanged.
            if (match == null)
            {
                return;
            }

            // Removes the matched text where it stands, at the start or later in the value.
            param.DisplayValue = param.DisplayValue.Remove(match.Index, match.Length);
        }
    }
}
