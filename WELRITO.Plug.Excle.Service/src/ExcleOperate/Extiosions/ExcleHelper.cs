/*
 * Extension helpers for an NPOI .xls workbook. One lists every sheet in index order. The other
 * creates a sheet only when its name is new, which lets the sheet writer skip duplicate names.
 */
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Linq;

namespace ExcleOperate.Extiosions
{
    public static class ExcleHelper
    {
        #region 添加的扩展方法
        /// <summary>
        /// 获取虚拟工作簿所有的sheet
        /// </summary>
        /// <param name="workBook"></param>
        /// <returns></returns>
        internal static List<ISheet> GetSheets(this HSSFWorkbook workBook)
        {
            var sheets = new List<ISheet>();
            // A null workbook gives an empty list instead of an exception.
            if (workBook == null)
            {
                return sheets;
            }
            var sheetCount = workBook.NumberOfSheets;
            for (var i = 0; i < sheetCount; i++)
            {
                sheets.Add(workBook.GetSheetAt(i));
            }
            return sheets;
        }
        /// <summary>
        /// 新增虚拟工作簿中的sheet
        /// </summary>
        /// <param name="workBook"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        internal static ISheet AddSheet(this HSSFWorkbook workBook, string sheetName)
        {
            if (workBook == null)
            {
                return null;
            }
            //sheet集合
            var sheetNames = workBook.GetSheets().Select(x => x.SheetName);
            // Only the new name is trimmed before the comparison, and the sheet is then created
            // under the untrimmed name. A match returns null instead of a sheet.
            if (sheetNames.Contains(sheetName.Trim()))
            {
                return null;
            }
            return workBook.CreateSheet(sheetName);
        }
        #endregion
    }
}
