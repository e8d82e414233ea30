// Stand-in for the outside library DotNet.Office.Win (not in this tree, not served by a registry):
// reads an .xlsx workbook into a DataSet through NPOI, one DataTable per sheet in workbook order.
using System;
using System.Data;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace DotNet.Office.Win
{
    public static class NpoiExcelExportHelper
    {
        /// <summary>
        /// Reads the first sheetCount sheets; a workbook with fewer sheets throws. The first row of
        /// a sheet names the columns, the rows after it are the data.
        /// </summary>
        public static DataSet ExcelToDataSetForXLSX(string filePath, int sheetCount)
        {
            var dataSet = new DataSet();
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var workbook = new XSSFWorkbook(stream);
                if (workbook.NumberOfSheets < sheetCount)
                    throw new ArgumentOutOfRangeException(nameof(sheetCount), "The workbook has " + workbook.NumberOfSheets + " sheets.");
                var formatter = new DataFormatter();
                for (int s = 0; s < sheetCount; s++)
                {
                    var sheet = workbook.GetSheetAt(s);
                    var table = new DataTable(sheet.SheetName);
                    var header = sheet.GetRow(sheet.FirstRowNum);
                    int width = 0;
                    for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                        width = Math.Max(width, sheet.GetRow(r)?.LastCellNum ?? 0);
                    for (int c = 0; c < width; c++)
                    {
                        var name = header == null ? string.Empty : formatter.FormatCellValue(header.GetCell(c)).Trim();
                        table.Columns.Add(name.Length == 0 || table.Columns.Contains(name) ? "Column" + c : name);
                    }
                    for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
                    {
                        var row = sheet.GetRow(r);
                        if (row == null) continue;
                        var dataRow = table.NewRow();
                        for (int c = 0; c < width; c++)
                        {
                            var cell = row.GetCell(c);
                            if (cell != null && cell.CellType != CellType.Blank)
                                dataRow[c] = formatter.FormatCellValue(cell);
                        }
                        table.Rows.Add(dataRow);
                    }
                    dataSet.Tables.Add(table);
                }
            }
            return dataSet;
        }
    }
}
