/*
 * Strips the first match of a configured regex from the display value of one attached parameter of
 * a named table, such as a code prefix in front of a report title. Pretreatment picks the table
 * alias and parameter alias list by the file's language, looks the table up among row-mode tables
 * first and 2D tables second, and passes each matching parameter to RemoveParamValueMatchContent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    //获取附属参数值并且移除指定匹配正则的内容,如[A01.27_01_V1.0]产品报告
    public class AttachParamValueHeadRemovePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        /// <summary>
        /// Regex pattern whose first match is removed; an empty or null value turns the
        /// pretreatment off.
        /// </summary>
        public string HeadMatchRegex { get; set; }

        /// <summary>
        /// 重载预处理方法
        /// </summary>
        /// <param name="fileData"></param>
        public override void Pretreatment(FileData fileData)
        {
            if (fileData == null || ((fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any())))
                return;
            if (string.IsNullOrEmpty(HeadMatchRegex))
                return;
            var paramAliass = default(List<string>);
            var tableAlias = default(string);
            // Languages other than Chinese and English leave both selections null, so the guard
            // below returns.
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
            // Row mode wins: a 2D table with the same alias is used only when no row-mode table
            // with rows is found.
            if (table != null && table.Rows.Any())//行模式
            {
                var param = table.Params.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (param == null)
                    return;
                RemoveParamValueMatchContent(param);
            }
            else if (table2d != null && table2d.Tables.Any())//二维表模式
            {
                table = table2d.Tables.FirstOrDefault();
                if (table == null)
                    return;
                var param = table.Params.FirstOrDefault(p => paramAliass.Contains(p.Alias));
                if (param == null)
                    return;
                // The position of the matching parameter in the first sub-table is reused for
                // every sub-table, so all sub-tables must list their parameters in the same order.
                var index = table.Params.IndexOf(param);
                foreach (var tb in table2d.Tables)
                {
                    RemoveParamValueMatchContent(tb.Params[index]);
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
            // Built from HeadMatchRegex on every call; Match returns only the leftmost hit, so
            // later matches in the value stay.
            var regex = new System.Text.RegularExpressions.Regex(HeadMatchRegex);
            var match = regex.Match(param.DisplayValue);
            if (match == null)
                return;
            // Removes the matched text, e.g. a 5-character match on
            // "[A01]产品报告" leaves "产品报告". With no match Value is empty and nothing is removed.
            param.DisplayValue = param.DisplayValue.Remove(match.Index, match.Length);
        }
    }
}
