/*
 * Converts between .xls workbooks and DataModel. Reading walks each sheet row by row, splits the
 * rows into blocks at empty or missing rows, and turns each block into a key/value block or a
 * table block according to how many filled cells its first row has. Writing lays key/value blocks
 * out as a heading row plus two-column rows, writes table blocks below their key/value rows, then
 * locks every sheet and saves the file. Row positions are passed as ref counters that each writer
 * advances past the rows it creates.
 */
namespace WELRITO.Office
{
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using NPOI.HPSF;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.SS.Util;

    /// <summary>
    /// NPOI导出excle
    /// </summary>
    public class NpoiExcleExportHelper
    {
        #region 读取EXCLE
        /// <summary>
        /// Any exception while opening or parsing is reported as FileUsing, so an unreadable file
        /// gives the same result as a locked one. dataModel is created when null, so the caller
        /// gets a model back even on FileNotFound.
        /// </summary>
        public static ExcleOperateResult ReadExcel(string file, ref DataModel dataModel)
        {
            ExcleOperateResult res = ExcleOperateResult.Sucesses;
            if (dataModel == null)
            {
                dataModel = new DataModel();
            }

            if (!File.Exists(file))
            {
                res = ExcleOperateResult.FileNotFound;
                return res;
            }

            try
            {
                using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    res = ReadSheets(new HSSFWorkbook(fs), ref dataModel);
                }

            }
            catch (System.Exception)
            {
                res = ExcleOperateResult.FileUsing;
            }


            return res;
        }
        /// <summary>
        /// Every sheet is parsed from row 0 into the same model, so blocks from several sheets
        /// accumulate. A workbook with no sheets returns NoneSheet.
        /// </summary>
        public static ExcleOperateResult ReadSheets(HSSFWorkbook hSSFWorkbook, ref DataModel dataModel)
        {
            ExcleOperateResult res = ExcleOperateResult.Sucesses;
            if (dataModel == null)
            {
                dataModel = new DataModel();
            }

            if (hSSFWorkbook == null)
            {
                res = ExcleOperateResult.UnKnowError;
                return res;
            }

            int sheetCounts = hSSFWorkbook.NumberOfSheets;
            if (sheetCounts == 0)
            {
                res = ExcleOperateResult.NoneSheet;
                return res;
            }

            for (int i = 0; i < sheetCounts; i++)
            {
                ISheet sheet = hSSFWorkbook.GetSheetAt(i);
                int lastRowIndex = 0;
                ReadSheetData(sheet, ref lastRowIndex, ref dataModel);
            }

            return res;
        }
        /// <summary>
        /// Collects consecutive filled rows and closes the block at a missing row that follows
        /// collected rows, at a row with no filled cells, or at the last row. The block's first row
        /// picks its kind: one cell gives a key/value block under the sheet name, two cells give a
        /// table block, and any other count drops the block. Example: rows "Setup" / "Mode","Auto"
        /// / blank give Node "Setup" with ParamInfo {Mode: Auto}.
        /// </summary>
        private static DataModel ReadSheetData(ISheet sheet, ref int rowIndex, ref DataModel model)
        {
            if (model == null)
            {
                model = new DataModel();
            }

            int lastRowIndex = sheet.LastRowNum;
            List<ReadExcleRowInfo> rowInfos = new List<ReadExcleRowInfo>();
            for (int currentRow = rowIndex; currentRow <= lastRowIndex; currentRow++)
            {
                var rowInfo = ReadRow(sheet, currentRow);

                //解析结束  读取通信信息
                if ((rowInfo == null && rowInfos.Any()) || ((rowInfo != null && rowInfo.ColumnsCount == 0) || currentRow == lastRowIndex))
                {
                    // The loop does not return to the last row, so its info is added here before
                    // the block is judged.
                    if (currentRow == lastRowIndex)
                    {
                        rowInfos.Add(rowInfo);
                    }

                    // Also catches a missing last row reached with nothing collected, which leaves
                    // a single null entry.
                    if (rowInfos.Count == 0 || rowInfos[0] == null)
                    {
                        rowInfos.Clear();
                        continue;
                    }

                    if (rowInfos[0].ColumnsCount == 1)
                    {
                        var basicModel = ReadBasicDataModel(rowInfos);
                        model.AddBasicDataModel(sheet.SheetName, basicModel);
                        rowInfos.Clear();
                    }
                    else if (rowInfos[0].ColumnsCount == 2)
                    {
                        var tableModel = ReadTableDataModel(rowInfos);
                        model.TableDataModels.Add(tableModel);
                        rowInfos.Clear();
                    }
                    else
                    {
                        rowInfos.Clear();
                    }
                }
                else if (rowInfo != null)
                {
                    rowInfos.Add(rowInfo);
                }
            }
            return model;
        }
        /// <summary>
        /// Node takes the value of the last one-cell row. Each two-cell row becomes a pair, rows
        /// with more cells are skipped, and a repeated key makes Dictionary.Add throw.
        /// </summary>
        private static BasicDataModel ReadBasicDataModel(List<ReadExcleRowInfo> rowInfos)
        {
            BasicDataModel model = new BasicDataModel();

            for (int i = 0; i < rowInfos.Count; i++)
            {
                if (rowInfos[i].ColumnsCount == 1)
                {
                    model.Node = rowInfos[i].RowValues.FirstOrDefault();
                }
                else if (rowInfos[i].ColumnsCount == 2 && rowInfos[i].RowValues.Count == 2)
                {
                    model.ParamInfo.Add(rowInfos[i].RowValues[0], rowInfos[i].RowValues[1]);
                }
            }

            return model;
        }
        /// <summary>
        /// Before a header row, one-cell rows start a new BasicDataModel and two-cell rows add
        /// pairs to the current one. A finished block is kept only if it has a Node and at least
        /// one pair. A header row adds its values as columns. Once columns exist, every later
        /// non-header row becomes a DataRow. The block being built is appended at the end even if
        /// it is empty.
        /// </summary>
        private static TableDataModel ReadTableDataModel(List<ReadExcleRowInfo> rowInfos)
        {
            TableDataModel model = new TableDataModel();
            BasicDataModel basicModel = new BasicDataModel();

            for (int i = 0; i < rowInfos.Count; i++)
            {
                if (rowInfos[i].IsHeader)
                {
                    for (int j = 0; j < rowInfos[i].RowValues.Count; j++)
                    {
                        model.Table.Columns.Add(rowInfos[i].RowValues[j]);
                    }
                }
                else if (model.Table.Columns.Count > 0)
                {
                    DataRow row = model.Table.NewRow();
                    for (int j = 0; j < rowInfos[i].RowValues.Count; j++)
                    {
                        // Values go in by position after ReadRow dropped blank cells, so a blank
                        // middle cell shifts the later values one column left.
                        row[j] = rowInfos[i].RowValues[j];
                    }
                    model.Table.Rows.Add(row);
                }
                else if (rowInfos[i].ColumnsCount == 1)
                {
                    if (!string.IsNullOrEmpty(basicModel.Node) && basicModel.ParamInfo.Any())
                    {
                        model.BasicData.Add(basicModel);
                        basicModel = new BasicDataModel();
                    }

                    basicModel.Node = rowInfos[i].RowValues.FirstOrDefault();
                }
                else if (rowInfos[i].ColumnsCount == 2 && rowInfos[i].RowValues.Count == 2)
                {
                    basicModel.ParamInfo.Add(rowInfos[i].RowValues[0], rowInfos[i].RowValues[1]);
                }
            }
            model.BasicData.Add(basicModel);
            return model;
        }
        #endregion

        #region 写入EXCLE
        /// <summary>
        /// 如果文件被其他进程打开 无法导出
        /// </summary>
        /// <param name="model"></param>
        /// <param name="file"></param>
        public static void WriteDataModel(DataModel model, string file)
        {
            // Metadata is set before any sheet is written. Basic pages go first, so a table block
            // whose name matches the page sheet lands on that sheet.
            HSSFWorkbook workbook = new HSSFWorkbook();

            DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
            dsi.Company = "ExampleSoft";
            workbook.DocumentSummaryInformation = dsi;

            SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
            si.Author = "ExampleSoft";
            si.ApplicationName = "iQuant创建程序";
            si.LastAuthor = "iQuant最后保存者";
            si.Comments = "iQuant备注";
            si.Title = "iQuant标题";
            si.Subject = "iQuant主题";
            si.CreateDateTime = System.DateTime.Now;
            workbook.SummaryInformation = si;

            WriteBasicModelPagers(workbook, model.BasicDataModels, true);
            WriteTableDataModels(workbook, model.TableDataModels);
            // Locking runs after all content is written, including on sheets created for tables.
            for (int indexSheet = 0; indexSheet < workbook.NumberOfSheets; indexSheet++)
            {
                ExcleHelper.SetSheetAllLocked(workbook, workbook.GetSheetAt(indexSheet));
            }
            // File.Create truncates an existing file. If another process holds the file open, the
            // exception reaches the caller.
            using (FileStream fs = File.Create(file))
            {
                workbook.Write(fs);
            }
        }

        /// <summary>
        /// The first entry is written to a new sheet. For each later entry, the current first sheet
        /// is copied under that entry's name, the original is removed, and the entry's blocks are
        /// appended below the copied rows. Example: keys A, B, C leave one sheet named C holding
        /// A's, B's, then C's blocks, in the dictionary's enumeration order.
        /// </summary>
        private static void WriteBasicModelPagers(HSSFWorkbook hSSFWorkbook, Dictionary<string, List<BasicDataModel>> basicModels, bool EndEmptyRow = true)
        {
            for (int sheetIndex = 0; sheetIndex < basicModels.Count; sheetIndex++)
            {
                var sheetData = basicModels.ElementAt(sheetIndex);
                if (sheetIndex == 0)
                {
                    WriteBasicModels(hSSFWorkbook.CreateSheet(sheetData.Key), sheetData.Value, true);
                }
                else
                {
                    var copySheet = hSSFWorkbook.GetSheetAt(0).CopySheet(sheetData.Key);
                    hSSFWorkbook.RemoveSheetAt(0);
                    int rowIndex = copySheet.LastRowNum + 1;
                    WriteBasicModels(copySheet, sheetData.Value, ref rowIndex, true);
                }
            }
        }

        /// <summary>
        /// Starts at row 0, for a freshly created sheet. The ref overload continues from the
        /// caller's position instead.
        /// </summary>
        private static void WriteBasicModels(ISheet sheet, List<BasicDataModel> basicModels, bool EndEmptyRow = true)
        {
            int rowIndex = 0;
            if (basicModels != null && basicModels.Any())
            {
                foreach (BasicDataModel basicModel in basicModels)
                {
                    WriteBasicModel(sheet, basicModel, ref rowIndex, EndEmptyRow);
                }
            }
        }

        private static void WriteBasicModels(ISheet sheet, List<BasicDataModel> basicModels, ref int rowIndex, bool EndEmptyRow = true)
        {
            if (basicModels != null && basicModels.Any())
            {
                foreach (BasicDataModel basicModel in basicModels)
                {
                    WriteBasicModel(sheet, basicModel, ref rowIndex, EndEmptyRow);
                }
            }
        }
        /// <summary>
        /// Each table goes to the sheet named by the first value of its first key/value block. An
        /// existing sheet of that name is reused; otherwise one is created, with a default name
        /// when the value is empty. BasicData[0] must hold at least one pair, or ElementAt throws.
        /// </summary>
        private static void WriteTableDataModels(HSSFWorkbook hSSFWorkbook, List<TableDataModel> tableDataModels)
        {
            if (tableDataModels != null && tableDataModels.Any())
            {
                foreach (var tableDataModel in tableDataModels)
                {
                    var tableName = tableDataModel.BasicData[0].ParamInfo.ElementAt(0).Value;
                    var sheet = hSSFWorkbook.GetSheet(tableName);

                    if (sheet == null)
                    {
                        if (string.IsNullOrEmpty(tableName))
                        {
                            sheet = hSSFWorkbook.CreateSheet();
                        }
                        else
                        {
                            sheet = hSSFWorkbook.CreateSheet(tableName);
                        }
                    }

                    int sheetIndex = sheet.LastRowNum;
                    WriteTableDataModel(sheet, tableDataModel, ref sheetIndex);
                }
            }
        }
        private static void WriteTable2dDataModels(HSSFWorkbook hSSFWorkbook, List<Table2dDataModel> basicModels, ref int sheetIndex)
        {
        }
        /// <summary>
        /// The heading is one cell merged across columns 0 and 1. Each pair follows on its own row,
        /// with the key in column 0 and the value in column 1. Example: a Node plus two pairs
        /// written from rowIndex 0 fill rows 0–3 and leave rowIndex at 4, or at 3 without the blank
        /// row.
        /// </summary>
        private static void WriteBasicModel(ISheet sheet, BasicDataModel basicModel, ref int rowIndex, bool EndEmptyRow = true)
        {
            IRow rowNode = sheet.CreateRow(rowIndex);
            if (!string.IsNullOrEmpty(basicModel.Node))
            {
                var cell = rowNode.CreateCell(0);
                cell.SetCellValue(basicModel.Node);
                cell.CellStyle.FillBackgroundColor = 64;
                sheet.AddMergedRegion(new CellRangeAddress(rowIndex, rowIndex, 0, 1));
                rowIndex++;
            }

            foreach (var item in basicModel.ParamInfo)
            {
                IRow rowBody = sheet.CreateRow(rowIndex);
                var cell1 = rowBody.CreateCell(0);
                cell1.SetCellValue(item.Key);
                cell1.CellStyle.IsLocked = true;

                var cell2 = rowBody.CreateCell(1);
                cell2.SetCellValue(item.Value);
                rowIndex++;
            }
            if (EndEmptyRow)
            {
                sheet.CreateRow(rowIndex);
                rowIndex++;
            }
        }
        /// <summary>
        /// Key/value rows get no blank rows between them, so they sit directly above the table. One
        /// blank row follows the table.
        /// </summary>
        private static void WriteTableDataModel(ISheet sheet, TableDataModel tableDataModel, ref int rowIndex)
        {
            WriteBasicModels(sheet, tableDataModel.BasicData, ref rowIndex, false);
            WriteTable(sheet, tableDataModel.Table, ref rowIndex);
            sheet.CreateRow(rowIndex);
            rowIndex++;
        }
        private static void WriteTable2DDataModel(ISheet sheet, Table2dDataModel tableDataModel, ref int rowIndex)
        {
            WriteBasicModels(sheet, tableDataModel.BasicData, ref rowIndex, false);
            WriteTable(sheet, tableDataModel.Table, ref rowIndex);
            sheet.CreateRow(rowIndex);
            rowIndex++;
        }

        /// <summary>
        /// Writes a header row of column names, then one row per DataRow with every value as
        /// ToString text, then skips a row. Example: two data rows from row 5 use rows 5–7 and
        /// leave rowIndex at 9. WriteTableDataModel then creates row 9 and ends at 10.
        /// </summary>
        private static void WriteTable(ISheet sheet, DataTable table, ref int rowIndex)
        {
            IRow headerRow = sheet.CreateRow(rowIndex);
            for (int columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
            {
                var cell = headerRow.CreateCell(columnIndex);
                cell.SetCellValue(table.Columns[columnIndex].ColumnName);
                cell.CellStyle.IsLocked = true;
            }
            rowIndex++;
            for (int rowTableIndex = 0; rowTableIndex < table.Rows.Count; rowTableIndex++)
            {
                IRow row = sheet.CreateRow(rowIndex);
                for (int columnIndex = 0; columnIndex < table.Columns.Count; columnIndex++)
                {
                    var cell = row.CreateCell(columnIndex);
                    cell.SetCellValue(table.Rows[rowTableIndex][columnIndex].ToString());
                }
                rowIndex++;
            }
            rowIndex++;
        }
        #endregion

        #region 读写EXCLE Common

        /// <summary>
        /// Empty text for null or blank cells makes ReadRow drop them. Boolean, error, numeric and
        /// string cells give their value's ToString, with numbers in the current culture's format.
        /// Any other type gives "=" plus the formula.
        /// </summary>
        internal static string GetValueTypeForXLS(HSSFCell cell)
        {
            if (cell == null)
            {
                return string.Empty;
            }

            switch (cell.CellType)
            {
                case CellType.Blank:
                    return string.Empty; //Blank (3),
                case CellType.Boolean:
                    return cell.BooleanCellValue.ToString(); //Boolean (4),
                case CellType.Error:
                    return cell.ErrorCellValue.ToString();//Error (5),
                case CellType.Numeric:
                    return cell.NumericCellValue.ToString();//Numeric (0),
                case CellType.String:
                    return cell.StringCellValue.ToString();//String (1),
                default:
                    return "=" + cell.CellFormula;//Formula (2),
            }
        }

        /// <summary>
        /// Keeps only non-empty cell texts, so ColumnsCount counts filled cells and values shift
        /// left past blanks. A null row gives ColumnsCount 0. The row is a header when every kept
        /// value contains '(', as in "Voltage(V)".
        /// </summary>
        private static ReadExcleRowInfo ReadRow(IRow row)
        {
            var rowInfo = new ReadExcleRowInfo();
            if (row == null)
            {
                return rowInfo;
            }

            for (int j = 0; j < row.LastCellNum; j++)
            {
                string value = GetValueTypeForXLS(row.GetCell(j) as HSSFCell);
                if (!string.IsNullOrEmpty(value))
                {
                    rowInfo.RowValues.Add(value);
                    rowInfo.ColumnsCount++;
                }
            }

            if (rowInfo.RowValues != null && rowInfo.RowValues.Any())
            {
                if (rowInfo.RowValues.Where(x => x.Split('(').Length > 1).Count() == rowInfo.ColumnsCount)
                {
                    rowInfo.IsHeader = true;
                }
            }

            return rowInfo;
        }
        /// <summary>
        /// Returns null for a negative index or a missing row. ReadSheetData treats that
        /// differently from a present row with no filled cells.
        /// </summary>
        private static ReadExcleRowInfo ReadRow(ISheet sheet, int index)
        {
            if (index < 0)
            {
                return null;
            }

            var row = sheet.GetRow(index);
            if (row == null)
            {
                return null;
            }

            return ReadRow(row);
        }
        #endregion
    }

    /// <summary>
    /// One parsed row: its non-empty cell texts in order, their count, and whether all of them look
    /// like column headers.
    /// </summary>
    internal class ReadExcleRowInfo
    {
        public int ColumnsCount;
        public List<string> RowValues;
        public ReadExcleRowInfo()
        {
            this.ColumnsCount = 0;
            this.RowValues = new List<string>();
        }
        public bool IsHeader;
    }
}
