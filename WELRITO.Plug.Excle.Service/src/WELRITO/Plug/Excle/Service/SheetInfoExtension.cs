/*
 * Writes the three sheet layouts row by row, in the shape ExcleReadHelper reads back. Each group,
 * table name row or header starts two rows below the last used row, leaving one blank row that the
 * reader treats as a separator; data rows follow their header directly. WriteTable writes the
 * attached groups first, then the TableName row, the header and the rows. WriteTable2D repeats
 * that for each table on one sheet.
 */
using System.Collections.Generic;
using System.Linq;
using NPOI.SS.UserModel;
using WELRITO.Plug.Excle.IService;
using Table = WELRITO.Plug.Excle.IService.Table;
using ExcleOperate.Extiosions;
using DotNet.Language;

namespace WELRITO.Plug.Excle.Service
{
    /// <summary>
    /// 三种类型excle表格写展方法
    /// </summary>
    public static class SheetInfoExtension
    {
        /// <summary>
        /// 第一种类型（Group组）
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="groups"></param>
        public static void WriteGroups(this ISheet sheet, Groups groups)
        {
            if (sheet == null || groups == null || groups.GroupList == null || !groups.GroupList.Any())
            {
                return;
            }

            groups.GroupList.ForEach(x => WriteGroup(sheet, x));
        }
        private static void WriteGroup(this ISheet sheet, Group group)
        {
            if (group == null)
            {
                return;
            }
            // With rows 0 to 4 in use, LastRowNum is 4 and the group starts at row 6, leaving row
            // 5 blank. An empty sheet starts at row 0.
            var startRowNum = sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 2;
            if(!string.IsNullOrEmpty(group.Name))
            {
                // The name sits alone in column A, so the reader sees a one-cell row. Each pair
                // below it fills columns A and B.
                sheet.CreateRow(startRowNum).CreateCell(0).SetCellValue(group.Name);
                startRowNum++;
            }
            group.ParamInfos.ForEach(paraminfo =>
            {
                var row = sheet.CreateRow(startRowNum);
                row.CreateCell(0).SetCellValue(paraminfo.Name);
                row.CreateCell(1).SetCellValue(paraminfo.Value);
                startRowNum++;
            });
        }

        /// <summary>
        /// 第二种类型（Table表）
        /// </summary>
        /// <param name="table"></param>
        internal static void WriteTable(this ISheet sheet, Table table)
        {
            if (table == null)
            {
                return;
            }
            sheet.WriteGroups(table.AttachGroups);
            var attachNum = sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 2;
            // This row holds the localized TableName label followed by the table name. The reader
            // uses it to find the table and recover its name.
            if(!string.IsNullOrEmpty(table.Name))
            {
                var rowName = sheet.CreateRow(attachNum);
                rowName.CreateCell(0).SetCellValue(LanguagePackage.FindKey("TableName"));
                rowName.CreateCell(1).SetCellValue(table.Name);
            }
            // Data rows are written only when a header was, so a table without header items keeps
            // just its groups and name.
            if (sheet.WriteHeaderItems(table.HeaderItems))
            {
                sheet.WriteRowItems(table.RowItems);
            }
        }
        /// <summary>
        /// 第二中类型下的sheet写入表头
        /// </summary>
        /// <param name="columnHeaderItems"></param>
        internal static bool WriteHeaderItems(this ISheet sheet, ParamInfo[] columnHeaderItems)
        {
            if (columnHeaderItems == null || !columnHeaderItems.Any())
            {
                return false;
            }
            var rowNum = sheet.PhysicalNumberOfRows == 0 ? 0 : sheet.LastRowNum + 2;
            //添加表头
            var rowHeader = sheet.CreateRow(rowNum);
            var columnHeaders = columnHeaderItems.Select(x => x.Name).ToList();
            for (var i = 0; i < columnHeaders.Count; i++)
            {
                rowHeader.CreateCell(i).SetCellValue(columnHeaders[i]);
            }
            return true;
        }
        /// <summary>
        /// 第二中类型下的sheet写入内容行
        /// </summary>
        /// <param name="paramItems"></param>
        internal static void WriteRowItems(this ISheet sheet, List<ParamInfo[]> paramItems)
        {
            if (paramItems == null || !paramItems.Any())
            {
                return;
            }
            // Rows go directly below the header with no gap, so the header and data form one block
            // for the reader. Only values are written, since the names are already in the header.
            var rowNum = sheet.LastRowNum + 1;
            foreach (var paramInfos in paramItems)
            {
                var rowItem = sheet.CreateRow(rowNum);

                for (var i = 0; i < paramInfos.Length; i++)
                {
                    var item = paramInfos[i];
                    rowItem.CreateCell(i).SetCellValue(item.Value);
                }
                rowNum++;
            }
        }
        /// <summary>
        /// 第三中类型（Table2D类型）
        /// </summary>
        /// <param name="table2d"></param>
        internal static void WriteTable2D(this ISheet sheet, Table2D table2d)
        {
            if (table2d == null)
            {
                return;
            }

            if (table2d.Tables == null || !table2d.Tables.Any())
            {
                // A Table2D without tables still gets the label in A1, so reading the file back
                // classifies the sheet as Table2D again.
                sheet.CreateRow(0).CreateCell(0).SetCellValue(LanguagePackage.FindKey("TableName"));
                return;
            }
            foreach (var table in table2d.Tables)
            {
                sheet.WriteTable(table);
            }
        }
    }
}
