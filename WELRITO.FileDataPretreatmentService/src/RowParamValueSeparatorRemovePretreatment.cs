/*
 * Deletes every literal occurrence of a configured separator from one column of a named table,
 * keeping the text around it, across all rows. Pretreatment picks the table alias and column alias
 * list by the file's language, uses a row-mode table with rows before a 2D table of the same
 * alias, and takes the column position from the first row. UpdateParamValue rebuilds each cell's
 * value without the separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    //移除行模式数据的参数值指定分隔符的内容，如[A01.27_01_V1.0_E]数据库完结报告
    public class RowParamValueSeparatorRemovePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        public string Separator { get; set; }
        /// <summary>
        /// 重载预处理方法
        /// </summary>
        /// <param name="fileData"></param>
        public override void Pretreatment(FileData fileData)
        {
            if (fileData == null || ((fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any())))
                return;
            // An empty separator would make IndexOf match at position 0 on every pass of the loop
            // below, so it disables the pretreatment.
            if (string.IsNullOrEmpty(Separator))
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

            if (paramAliass == null || !paramAliass.Any() || string.IsNullOrEmpty(tableAlias))
                return;

            var table = fileData.Tables?.FirstOrDefault(p => tableAlias == p.Alias);
            var table2d = fileData.Table2Ds?.FirstOrDefault(p => tableAlias == p.Alias);
            if (table != null && table.Rows.Any())//行模式
            {
                var param = table.Rows.FirstOrDefault().FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (param == null)
                    return;
                // The column position from the first row is applied to every row, so all rows need
                // the same column order.
                var index = table.Rows.FirstOrDefault().IndexOf(param);
                foreach (var row in table.Rows)
                {
                    UpdateParamValue(row[index]);
                }
            }
            else if (table2d != null && table2d.Tables.Any())//二维表模式
            {
                table = table2d.Tables.FirstOrDefault(p => p.Rows.Any());//需要根据是否有行数据
                if (table == null)
                    return;
                var param = table.Rows.FirstOrDefault().FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (param == null)
                    return;
                var index = table.Rows.FirstOrDefault().IndexOf(param);
                foreach (var tb in table2d.Tables)
                {
                    foreach (var row in tb.Rows)
                    {
                        UpdateParamValue(row[index]);
                    }
                }
            }
        }

        /// <summary>
        /// 更新自定义参数值
        /// </summary>
        /// <param name="param"></param>
        private void UpdateParamValue(ParamData param)
        {
            if (param == null || string.IsNullOrEmpty(param.DisplayValue))
                return;

            // Separator is used as a regex pattern only for this presence check; the removal below
            // searches for it as plain text.
            var regexUpgrade = new System.Text.RegularExpressions.Regex(Separator);
            if (regexUpgrade.Matches(param.DisplayValue).Count <= 0)
                return;
            // value starts null; string concatenation treats that as empty.
            var value = default(string);
            var tempValue = param.DisplayValue;
            var index = tempValue.IndexOf(Separator);
            // Example with separator "_" and value "A_B_C": "A" is kept and "B_C" remains, then
            // "B" is kept and "C" remains, no more "_" is found, and "C" is appended to give
            // "ABC".
            while (index >= 0)
            {
                value += tempValue.Substring(0, index);

                // Skipping Separator.Length characters drops the separator itself, so the text
                // after it is searched next.
                tempValue = tempValue.Substring(index + Separator.Length);
                index = tempValue.IndexOf(Separator);
            }
            value += tempValue;
            param.DisplayValue = value;

        }
    }
}
