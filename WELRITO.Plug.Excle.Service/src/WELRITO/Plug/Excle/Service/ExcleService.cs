/*
 * Public entry points for the Excel plug-in. Import delegates to ExcleReadHelper, Export builds a
 * fresh .xls workbook with ExcleWriteHelper and saves it, and GetTerminalData imports a file and
 * searches its group sheets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Plug.Excle.IService;
using WELRITO.ErrorService;

namespace WELRITO.Plug.Excle.Service
{
    /// <summary>
    /// 外部快捷方法类
    /// </summary>
    public class ExcleService : IExcleService
    {
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sheets"></param>
        /// <param name="filePath"></param>
        public void Export(List<SheetInfo> sheets, string filePath)
        {
            var excleHelper = new ExcleWriteHelper();
            excleHelper.CreateWorkBook(null);
            excleHelper.WriteSheetInfos(sheets);
            try
            {
                // Only saving is wrapped in an ErrorCodeException; errors while writing sheets
                // propagate unchanged.
                excleHelper.Save(filePath);
            }
            catch(Exception ex)
            {
                throw new ErrorCodeException(65539, ex.Message);
            }
        }

        /// <summary>
        /// Calls the callback on each group of every Normal sheet in file order and returns its
        /// first non-empty answer. If none gives one, an ErrorCodeException with an empty message
        /// is thrown.
        /// </summary>
        public string GetTerminalData(string filePath, int terminalDataType, Func<Group, int, string> predicate)
        {
            var list = Import(filePath);
            var sheetInfos = list.Where(x => x.SheetType == SheetType.Normal);
            var groups = sheetInfos.SelectMany(x => (x.SheetData as Groups).GroupList);
            foreach(var group in groups)
            {
                var terminalData = predicate(group, terminalDataType);
                if(!string.IsNullOrEmpty(terminalData))
                {
                    return terminalData;
                }
            }
            throw new ErrorCodeException(1245186, "");
        }

        /// <summary>
        /// 导入
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public List<SheetInfo> Import(string filePath)
        {
            var excleReadHelper = new ExcleReadHelper();
            return excleReadHelper.ReadExcle(filePath);
        }
    }
}
