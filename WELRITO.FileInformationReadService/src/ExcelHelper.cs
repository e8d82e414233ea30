/*
 * Wraps NPOI workbook loading and row reading for the readers: GetSheets opens a file in any
 * format WorkbookFactory recognises and returns its sheets in order, and GetRowValues turns one
 * row into a list of cell texts indexed by column.
 */
namespace WELRITO.FileInformationReadService
{
    using System.Collections.Generic;
    using System.IO;
    using NPOI.HPSF;
    using NPOI.HSSF.UserModel;
    using NPOI.POIFS.FileSystem;
    using NPOI.SS.UserModel;
    using NPOI.XSSF.UserModel;

    using WELRITO.ErrorService;

    /// <summary>
    /// Excel辅助类
    /// </summary>
    public class ExcelHelper
    {
        /// <summary>
        /// 按文件路径读取Excel的表格(ISheet) 
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>表格列表</returns>
        public static List<ISheet> GetSheets(string filePath)
        {
            //返回值为空
            List<ISheet> sheets = new List<ISheet>();
            // A missing file gives an empty list rather than an error, which the readers treat as
            // unrecognised.
            if (!File.Exists(filePath))
            {
                return sheets;
            }

            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook workbook = null;                    
                    workbook = WorkbookFactory.Create(stream);
                    int sheetCount = workbook.NumberOfSheets; // Excel中sheet的数目
                    for (int i = 0; i < sheetCount; i++)
                    {
                        ISheet sheet = workbook.GetSheetAt(i);
                        sheets.Add(sheet);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any load failure, such as a non-Excel file, surfaces as ErrorCodeException 65539
                // carrying the original message, and it is not caught by the reader loops.
                throw new ErrorCodeException(65539, ex.Message);
            }

            return sheets;
        }

        /// <summary>
        /// 获取Excel中一行的值的列表 
        /// </summary>
        /// <param name="row">Excel行实例</param>
        /// <returns>行相关的列值的列表</returns>
        public static List<string> GetRowValues(IRow row)
        {
            // Rows NPOI does not hold come back as null, and callers skip them.
            if (row == null || row.LastCellNum <= 0)
            {
                return null;
            }

            //获取行中列的数目
            int columnCount = row.LastCellNum;
            // LastCellNum is one past the last used column, so gaps are kept as empty strings:
            // cells in columns 0 and 2 give ["a", "", "c"], keeping list positions equal to column
            // numbers.
            List<string> values = new List<string>();
            for (int i = 0; i < columnCount; i++)
            {
                ICell cell = row.GetCell(i);
                if (cell == null)
                {
                    //空列以空字符串表示
                    values.Add(string.Empty);
                }
                else
                {
                    values.Add(cell.ToString());
                }
            }

            return values;
        }
    }
}
