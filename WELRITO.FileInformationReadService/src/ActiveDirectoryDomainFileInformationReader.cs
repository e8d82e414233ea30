/*
 * Recognizes an Excel workbook as an Active Directory domain export. It loads every sheet through
 * ExcelHelper, hands that list back through the ref parameter, and accepts the file only if a
 * sheet named exactly "Sheet1" has a row holding all three header names. A match yields fixed
 * FileInformation with version "V1.0" and no version regex; any other outcome yields null.
 */
namespace WELRITO.FileInformationReadService
{
    using System.Collections.Generic;
    using NPOI.SS.UserModel;

    using System.Linq;

    using WELRITO.FileDataDefine;

    /// <summary>
    /// Active Directory Domain类型的离线检索文件(即DAS支持的数据类型)内容读取实现
    /// </summary>
    public class ActiveDirectoryDomainFileInformationReader : IFileInformationReader
    {
        //DAS类型的离线检索文件的工作表名称。
        private const string _sheetTableName = "Sheet1";
        //DAS类型的离线检索文件的第一列的标头
        private const string _columnOneName = "name";
        //DAS类型的离线检索文件的第二列的标头
        private const string _columnTwoName = "DistinguishedName";
        //DAS类型的离线检索文件的第三列的标头
        private const string _columnThreeName = "objectGUID";

        /// <summary>
        /// 获取文件内容信息
        /// </summary>
        /// <returns>文件内容相关信息</returns>
        public FileInformation GetFileInformation(string filePath, ref IList<ISheet> sheets)
        {
            // The caller's sheets are replaced here before any check, so they hold the loaded
            // workbook even when this reader returns null.
            sheets = ExcelHelper.GetSheets(filePath);
            if (sheets == null || !sheets.Any())
            {
                return null;
            }

            return GetFileInformation(sheets);
        }

        /// <summary>
        /// 获取文件内容信息
        /// </summary>
        /// <param name="sheets"></param>
        /// <returns>文件内容相关信息</returns>
        private FileInformation GetFileInformation(IList<ISheet> sheets)
        {
            //获取Excel中名称为Sheet1的工作表
            var sheet = sheets.FirstOrDefault(p => p.SheetName == _sheetTableName );
            if (sheet == null)
            {
                return null;
            }

            //如果工作表的数据列中包含三列，且三列的标头分别为name, DistinguishedName和objectGUID，则判断文件有效
            var isValid = false;
            // Every row is scanned, not just the first, so the header may sit below title rows;
            // the first row that qualifies ends the search.
            for (var i = sheet.FirstRowNum; i <= sheet.LastRowNum; i++)
            {
                var row = sheet.GetRow(i);
                List<string> values = ExcelHelper.GetRowValues(row);
                if (values == null || values.Count < 3)
                {
                    continue;
                }

                // Contains compares whole cells, case-sensitively and in any column order, and
                // extra columns are allowed; for example a row "objectGUID", "name",
                // "DistinguishedName", "mail" passes.
                if (values.Contains(_columnOneName)
                    && values.Contains(_columnTwoName)
                    && values.Contains(_columnThreeName))
                {
                    isValid = true;
                    break;
                }
            }

            //文件为无效文件，返回空            
            if (!isValid)
            {
                return null;
            }

            //文件为有效文件，返回Excel文件的相关信息。
            return new FileInformation
                {
                    GenerationType = FileGenerationType.OtherFile,
                    DataTypes = new List<FileDataType>() { FileDataType.ActiveDirectoryDomain },
                    VersionMatchRegex = string.Empty,
                    Version = "V1.0"
                };
        }
    }
}
