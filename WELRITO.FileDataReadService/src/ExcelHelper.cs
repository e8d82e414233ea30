/*
 * Static NPOI helpers that load every sheet of a workbook file and flatten a sheet row into a list
 * of cell texts. The readers call GetSheets when no sheets are passed in, and GetRowValues for
 * each row they inspect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WELRITO.ErrorService;
using NPOI.SS.UserModel;

namespace WELRITO.FileDataReadService
{
    public class ExcelHelper
    {
        public static List<ISheet> GetSheets(string filePath)
        {
            List<ISheet> sheets = new List<ISheet>();

            // A missing file yields an empty list rather than an error.
            if (!File.Exists(filePath))
            {
                return sheets;
            }

            try
            {
                using (FileStream fileReader = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook workBook = null;

                    string ext = Path.GetExtension(filePath);
                    workBook = WorkbookFactory.Create(fileReader);
                    var sheetCount = workBook.NumberOfSheets;
                    for(int i=0; i<sheetCount;i++)
                    {
                        ISheet sheetCur = workBook.GetSheetAt(i);
                        sheets.Add(sheetCur);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure while opening or parsing is rethrown as an ErrorCodeException with
                // the AnalysisFileFail code, keeping only the inner message.
                throw new ErrorCodeException((int)ImportOutportErrorType.AnalysisFileFail, ex.Message);
            }

            return sheets;
        }

        public static List<string> GetRowValues(IRow row)
        {
            // Returns null, not an empty list, for a missing row or a row with no cells, so
            // callers must check for null.
            if (row == null || row.LastCellNum <= 0)
            {
                return null;
            }

            int cellCount = row.LastCellNum;
            List<string> rowValues = new List<string>();
            // Gaps keep column positions: cells at columns 0 and 2 give LastCellNum 3, and the
            // list becomes a, empty, c.
            for (int j = 0; j < cellCount; j++)
            {
                ICell cell = row.GetCell(j);
                if (cell != null)
                {
                    rowValues.Add(cell.ToString());
                }
                else
                {
                    rowValues.Add(string.Empty);
                }
            }

            return rowValues;
        }
    }
}
