/*
 * Removes the first match of a configured regex from one column of a named table in every row,
 * such as a code prefix before a report title. Pretreatment selects the table alias and column
 * alias list by the file's language, prefers a row-mode table with rows over a 2D table of the
 * same alias, and takes the column position from the first row. RemoveParamValueMatchContent is
 * then called on the cell at that position in each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    //移除行模式数据的参数值指定匹配正则的内容,如[A01.27_01_V1.0_E]数据库完结报告
    public class RowParamValueHeadRemovePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        public string HeadMatchRegex { get; set; }

        /// <summary>
        /// 重载预处理方法
        /// </summary>
        /// <param name="fileData"></param>
        public override void Pretreatment(FileData fileData)
        {
            if (fileData == null || ((fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any())))
                return;
            // No pattern means nothing to remove, so the pretreatment is skipped before any
            // lookup.
            if (string.IsNullOrEmpty(HeadMatchRegex))
                return;
            var paramAliass = default(List<string>);
            var tableAlias = default(string);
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

            // Chinese and English are the only languages handled; any other leaves the aliases
            // null and ends here.
            if (paramAliass == null || !paramAliass.Any() || string.IsNullOrEmpty(tableAlias))
                return;

            var table = fileData.Tables?.FirstOrDefault(p => tableAlias == p.Alias);
            var table2d = fileData.Table2Ds?.FirstOrDefault(p => tableAlias == p.Alias);
            if (table != null && table.Rows.Any())//行模式
            {
                var param = table.Rows.FirstOrDefault().FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (param == null)
                    return;
                // The index from the first row is applied to all rows, which therefore need the
                // same column order.
                var index = table.Rows.FirstOrDefault().IndexOf(param);
                foreach (var row in table.Rows)
                {
                    RemoveParamValueMatchContent(row[index]);
                }
            }
            else if (table2d != null && table2d.Tables.Any())//二维表模式
            {
                // The column position comes from the first sub-table with rows and is then used
                // for the rows of all sub-tables.
                table = table2d.Tables.FirstOrDefault(p => p.Rows.Any());
                if (table == null || !table.Rows.Any())
                    return;
                var param = table.Rows.FirstOrDefault().FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (param == null)
                    return;
                var index = table.Rows.FirstOrDefault().IndexOf(param);
                foreach (var tb in table2d.Tables)
                {
                    foreach (var row in tb.Rows)
                    {
                        RemoveParamValueMatchContent(row[index]);
                    }
                }
            }
        }

        /// <summary>
        /// 更新自定义参数值
        /// </summary>
        /// <param name="param"></param>
        private void RemoveParamValueMatchContent(ParamData param)
        {
            if (param == null || string.IsNullOrEmpty(param.DisplayValue))
                return;
            // The pattern is compiled per cell; only the leftmost match is removed, and only once.
            var regex = new System.Text.RegularExpressions.Regex(HeadMatchRegex);
            var match = regex.Match(param.DisplayValue);
            if (match == null)
                return;
            // Removes the matched text, e.g. a 7-character match on
            // "[A01_E]数据库完结报告" leaves "数据库完结报告". With no match nothing is removed.
            param.DisplayValue = param.DisplayValue.Remove(match.Index, match.Length);
        }
    }
}
