/*
 * Builds an in-memory .xls workbook and saves it to disk. CreateWorkBook must run first, since it
 * creates the workbook the other methods use. WriteSheetInfos then adds one sheet per SheetInfo
 * and passes it to the writer for its layout, and Save writes the result to a file.
 */
using System.Collections.Generic;
using System.IO;
using WELRITO.Plug.Excle.IService;
using Table = WELRITO.Plug.Excle.IService.Table;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using ExcleOperate.Extiosions;


namespace WELRITO.Plug.Excle.Service
{
    class ExcleWriteHelper
    {
        /// <summary>
        /// Set by CreateWorkBook; stays null until then.
        /// </summary>
        HSSFWorkbook hSSFWorkbook;
        ICellStyle _headerStyle;

        #region CreateWorkBook
        /// <summary>
        /// 创建工作簿
        /// </summary>
        /// <returns></returns>
        internal ExcleWriteHelper() { }
        internal void CreateWorkBook(ExcleInfo excleInfo)
        {
            hSSFWorkbook = new HSSFWorkbook();
            _headerStyle = hSSFWorkbook.CreateCellStyle();
            _headerStyle.FillBackgroundColor = 10;
        }
        #endregion

        #region Write方法
        /// <summary>
        /// 批量写入工作簿
        /// </summary>
        /// <param name="sheetInfos"></param>
        internal void WriteSheetInfos(List<SheetInfo> sheetInfos)
        {
            sheetInfos.ForEach(sheetInfo => WriteSheetInfos(sheetInfo));
        }
        /// <summary>
        /// 批量写入工作簿的一个sheet
        /// </summary>
        /// <param name="sheetInfo"></param>
        internal void WriteSheetInfos(SheetInfo sheetInfo)
        {
            // AddSheet returns null when a sheet of that name already exists, so a repeated name
            // does not get a second sheet.
            var sheet = hSSFWorkbook.AddSheet(sheetInfo.Name);
            switch (sheetInfo.SheetType)
            {
                case SheetType.Normal:
                    sheet.WriteGroups(sheetInfo.SheetData as Groups);
                    break;
                case SheetType.Table:
                    sheet.WriteTable(sheetInfo.SheetData as Table);
                    break;
                case SheetType.Table2D:
                    sheet.WriteTable2D(sheetInfo.SheetData as Table2D);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Save
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="filePath"></param>
        internal bool Save(string filePath)
        {
            // File.Create replaces any existing file at the path. The method returns true whenever
            // writing does not throw.
            using (var fileData = File.Create(filePath))
            {
                hSSFWorkbook.Write(fileData);
            }
            return true;
        } 
        #endregion
    }
}
