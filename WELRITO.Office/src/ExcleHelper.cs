/*
 * Locks a sheet: the first 100 columns get a locked default style and a fixed width, and sheet
 * protection is switched on with a fixed password.
 */
namespace WELRITO.Office
{
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.SS.Util;
    public class ExcleHelper
    {
        public static void SetSheetAllLocked(HSSFWorkbook workbook, ISheet sheet)
        {
            int lastRowIndex = sheet.LastRowNum;
            ICellStyle cs = workbook.CreateCellStyle();
            cs.IsLocked = true;

            for (int columnIndex = 0; columnIndex < 100; columnIndex++)
            {
                sheet.SetDefaultColumnStyle(columnIndex, cs);
                // Width is in 1/256ths of a character, so 5000 is about 19.5 characters.
                sheet.SetColumnWidth(columnIndex, 5000);
                sheet.ProtectSheet("Calviria");
            }
        }
    }
}
