/*
 * Converts sheets read through the Excel plug-in into business objects: group sheets become
 * parameter pages, table sheets become tables, and 2D sheets become a named list of tables. Each
 * converter casts SheetData to the shape it expects, so callers must pass sheets of the matching
 * kind. All three sheet kinds end in the shared Table-to-TableInformation conversion at the
 * bottom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Plug.Excle.IService;

using WELRITO.BusinessData;

namespace WELRITO.DataMapService.Extensions
{
    public static class SheetExtisions
    {
        #region GroupSheetToGroupPage
        internal static List<ParamPageInformation> ConvertGroupSheets(this IEnumerable<SheetInfo> sheets)
        {
            var result = new List<ParamPageInformation>();
            foreach (var sheetInfo in sheets)
            {
                var page = sheetInfo.ConvertGroupSheet();
                result.Add(page);
            }
            return result;
        }

        internal static ParamPageInformation ConvertGroupSheet(this SheetInfo sheet)
        {
            // This is an explicit cast, so a sheet whose data is not Groups throws
            // InvalidCastException.
            var groups = (Groups)sheet.SheetData;
            var result = new ParamPageInformation() { PageName = sheet.Name };
            var paramGroups = groups.ToParamGroups();
            result.GroupData.AddRange(paramGroups);
            return result;
        }

        #endregion

        #region TableSheetTotable

        internal static List<TableInformation> ConvertTableSheets(this IEnumerable<SheetInfo> sheets)
        {
            var result = new List<TableInformation>();
            foreach (var sheetInfo in sheets)
            {
                var table = sheetInfo.ConvertTableSheet();
                //修改表名称
                table.Name = sheetInfo.Name;
                result.Add(table);
            }
            return result;
        }

        internal static TableInformation ConvertTableSheet(this SheetInfo sheet)
        {
            return ((Table)sheet.SheetData).ConvertTableSheet();
        }
        #endregion
        #region Table2dSheetToTable2d
        internal static List<Table2DInformation> ConvertTable2dSheets(this IEnumerable<SheetInfo> sheets)
        {
            var result = new List<Table2DInformation>();
            foreach (var sheetInfo in sheets)
            {
                var table = sheetInfo.ConvertTable2dSheet();
                result.Add(table);
            }
            return result;
        }

        internal static Table2DInformation ConvertTable2dSheet(this SheetInfo sheet)
        {
            var table2d = (Table2D)sheet.SheetData;
            var table2dInfo = new Table2DInformation();
            table2dInfo.Name = sheet.Name;
            table2d.Tables.ForEach(x =>
            {
                // Passing true keeps each inner table's own name, while the 2D container takes the
                // sheet name.
                var tableInfo = x.ConvertTableSheet(true);
                table2dInfo.TablesData.Add(tableInfo);
            });
            return table2dInfo;
        }
        #endregion

        internal static TableInformation ConvertTableSheet(this Table table, Boolean isTable2D = false)
        {
            var result = new TableInformation();
            if (isTable2D)
            {
                result.Name = table.Name;
            }
            var paramGroups = table.AttachGroups.ToParamGroups();
            result.AttachParams = paramGroups;
            // A table with no rows still carries its attached parameters but has no header or
            // data.
            if (!table.RowItems.Any())
            {
                return result;
            }
            // The first row becomes the column header, but it is also added to TableData below, so
            // three rows give a header plus three data entries.
            result.TableColumnHeader = table.RowItems.FirstOrDefault().ToParamGroup();
            //如果只有一行，且值都为null,则直接返回
            if (table.RowItems.Count ==1)
            {if(!table.RowItems.FirstOrDefault().Any(p => !string.IsNullOrEmpty(p.Value)))
                return result;
            }
            // Reached with two or more rows, or with a single row that has at least one non-empty
            // value; in that one-row case the header row is also the only data row.
            foreach (var rowItem in table.RowItems)
            {
                var tableInfo = rowItem.ToParamGroup();
                result.TableData.Add(tableInfo);
            }

            return result;
        } 
    }
}
