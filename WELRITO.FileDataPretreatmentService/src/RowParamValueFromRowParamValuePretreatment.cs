/*
 * Overwrites one column of a named table with a configured header followed by another column's
 * value, row by row, for example to give a copied duration a label. Pretreatment chooses the table
 * alias, destination alias list, source alias and header by the file's language, finds the table
 * among row-mode tables first and 2D tables second, and locates both columns in the first row.
 * Those two column positions are then applied to every row, so all rows must share the first row's
 * column order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;

namespace WELRITO.FileDataPretreatmentService
{
    //使用行模式参数A参数值设置行模式参数B的参数值，自定义参数，如将事件的单行参数中工期参数值添加头信息给查询添加进度时计划工期
    public class RowParamValueFromRowParamValuePretreatment : ConfigPretreatmentBase
    {
        public string TableAliasCn { get; set; }
        public string TableAliasEn { get; set; }
        /// <summary>
        /// cn的参数，用于提供值
        /// </summary>
        public string SourceParamAliasCn { get; set; }
        /// <summary>
        /// en的参数，用于提供值
        /// </summary>
        public string SourceParamAliasEn { get; set; }
        /// <summary>
        /// 目标参数前添加的值
        /// </summary>
        public string HeaderCn { get; set; }
        /// <summary>
        /// 目标参数前添加的值
        /// </summary>
        public string HeaderEn { get; set; }

        public override void Pretreatment(FileData fileData)
        {
            if (fileData == null || ((fileData.Tables == null || !fileData.Tables.Any()) && (fileData.Table2Ds == null || !fileData.Table2Ds.Any())))
                return;
            var destParamAliass = default(List<string>);
            var tableAlias = default(string);
            var sourceParamAlias = default(string);
            // A null header concatenates as empty, so the destination then simply receives the
            // source value.
            var header = default(string);
            if (fileData.LanguageType == LanguageType.Chinese)
            {
                destParamAliass = AliasCn;
                tableAlias = TableAliasCn;
                sourceParamAlias = SourceParamAliasCn;
                header = HeaderCn;
            }
            else if (LanguageType.English == fileData.LanguageType)
            {
                destParamAliass = AliasEn;
                tableAlias = TableAliasEn;
                sourceParamAlias = SourceParamAliasEn;
                header = HeaderEn;
            }

            // An empty source alias is not rejected here; the method returns below only when no
            // first-row column carries it.
            if (destParamAliass == null || !destParamAliass.Any() || string.IsNullOrEmpty(tableAlias))
                return;

            var table = fileData.Tables?.FirstOrDefault(p => tableAlias == p.Alias);
            var table2d = fileData.Table2Ds?.FirstOrDefault(p => tableAlias == p.Alias);
            if (table != null && table.Rows.Any())//行模式
            {
                var param = table.Rows.FirstOrDefault().FirstOrDefault(p => destParamAliass.Contains(p.Alias));
                var sourceParam = table.Rows.FirstOrDefault().FirstOrDefault(p => p.Alias == sourceParamAlias);
                if (param == null || sourceParam == null)
                    return;
                var index = table.Rows.FirstOrDefault().IndexOf(param);
                var sourceIndex = table.Rows.FirstOrDefault().IndexOf(sourceParam);
                // Example: header "Plan:" and source value "30" give "Plan:30"; when both aliases
                // name the same column the header is prepended to that column's own value.
                foreach (var row in table.Rows)
                {
                    //添加头信息
                    row[index].DisplayValue = header + row[sourceIndex].DisplayValue;
                }
            }
            else if (table2d != null && table2d.Tables.Any())//二维表模式
            {
                // The first sub-table that has rows supplies the column positions; sub-tables
                // without rows are simply skipped by the loops below.
                table = table2d.Tables.FirstOrDefault(p => p.Rows.Any());
                if (table == null)
                    return;
                var param = table.Rows.FirstOrDefault().FirstOrDefault(p => destParamAliass.Contains(p.Alias));
                var sourceParam = table.Rows.FirstOrDefault().FirstOrDefault(p => p.Alias == sourceParamAlias);
                if (param == null || sourceParam == null)
                    return;
                var index = table.Rows.FirstOrDefault().IndexOf(param);
                var sourceIndex = table.Rows.FirstOrDefault().IndexOf(sourceParam);
                // Every row of every sub-table is rewritten, not just the rows of the table used
                // to find the columns.
                foreach (var tb in table2d.Tables)
                {
                    foreach (var row in tb.Rows)
                    {
                        //添加头信息
                        row[index].DisplayValue = header + row[sourceIndex].DisplayValue;
                    }
                }
            }
        }
    }
}
