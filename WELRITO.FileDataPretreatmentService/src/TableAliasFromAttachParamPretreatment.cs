/*
 * Renames a table to the value of one of its attached parameters, chosen by language-specific
 * aliases. The table is found by its configured alias among row-mode tables first, then 2D tables;
 * in 2D mode each sub-table is renamed from its own parameter at the same position, while the
 * container keeps its alias.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    //表名来自附带参数,兼容行模式和二维表模式
    public class TableAliasFromAttachParamPretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        /// <summary>
        /// 重载预处理方法
        /// </summary>
        /// <param name="fileData"></param>
        public override void Pretreatment(FileData fileData)
        {
            if (fileData == null || ((fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any())))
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
            var table2d = fileData.Table2Ds?.FirstOrDefault(p=> tableAlias == p.Alias);
            if (table != null && table.Rows.Any())//行模式
            {
                var param = table.Params.FirstOrDefault(p=>paramAliass.Contains(p.Alias));
                if (param == null)
                    return;
                // After this the table no longer carries the configured alias, so later lookups by
                // that alias will not find it.
                table.Alias = param.DisplayValue;
            }
            else if (table2d != null && table2d.Tables.Any())//二维表模式
            {
                table = table2d.Tables.FirstOrDefault();
                if (table == null)
                    return;
                var param = table.Params.FirstOrDefault(p=> paramAliass.Contains(p.Alias));
                if (param == null)
                    return;
                // The position in the first sub-table is reused for all sub-tables, which must
                // list their parameters in the same order.
                var index = table.Params.IndexOf(param);//获取在表格参数的下表
                foreach (var tb in table2d.Tables)
                {
                    // Each sub-table can get a different alias, taken from its own parameter
                    // value.
                    tb.Alias = tb.Params[index].DisplayValue;
                }
            }
        }
    }
}
