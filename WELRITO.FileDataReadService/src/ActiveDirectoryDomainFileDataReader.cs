/*
 * Reads Active Directory distinguished names from a workbook. It finds the sheet named Sheet1,
 * locates the header row that holds a DistinguishedName cell, and turns every later row into a
 * one-column table row. The constructor fills SuportFileInformation, which FileDataReadServer
 * compares with a file's information to pick this reader. GetFileData sets the language and hands
 * the sheets to ReadFileData, which fills fileData in place.
 */
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using NPOI.SS.UserModel;
using DotNet.Language;

namespace WELRITO.FileDataReadService
{
    public class ActiveDirectoryDomainFileDataReader : FileDataReaderBase
    {
        #region Variables

        /// <summary>
        /// 跳过需要解析的Sheet索引
        /// 临时采用Sheet名称的方式
        /// </summary>
        private const string _organizationalUnitTableName = "Sheet1";

        private const string _distinguishedName = "DistinguishedName";

        #endregion        

        #region Methods

        public ActiveDirectoryDomainFileDataReader()
        {
            SuportFileInformation = new FileInformation();
            SuportFileInformation.GenerationType = FileGenerationType.OtherFile;
            SuportFileInformation.DataTypes = new List<FileDataType>() 
                { 
                    FileDataType.ActiveDirectoryDomain 
                };
            SuportFileInformation.Version = "V1.0";
        }


        public override FileData GetFileData(string filePath, IList<ISheet> sheets)
        {
            FileData fileData = new FileData();
            // The language comes from the current UI language, not from the file: zh-CN gives
            // Chinese and any other value gives English.
            fileData.LanguageType = "zh-CN" == LanguagePackage.CurrentLanguageType
                                            ? LanguageType.Chinese
                                            : LanguageType.English;

            ReadFileData(sheets, ref fileData);

            return fileData;
        }

        private void ReadFileData(IList<ISheet> sheets, ref FileData fileData)
        {
            if (fileData == null)
            {
                return;
            }

            // sheets must not be null here. If no sheet is named Sheet1, fileData comes back with
            // no table added.
            ISheet selTable = sheets.FirstOrDefault(p => p.SheetName.Equals(_organizationalUnitTableName));
            if(selTable == null)
            {
                return;
            }

            // Stays -1 until a header row is found, and rows up to and including it produce no
            // data. Example: if row 0 holds Name, DistinguishedName, the index becomes 1 and rows
            // from row 1 on become data.
            int distinguishedNameIndex = -1;

            TableData result = null;
            for (int rowIndex = selTable.FirstRowNum; rowIndex <= selTable.LastRowNum; ++rowIndex)
            {
                List<string> rowValues = ExcelHelper.GetRowValues(selTable.GetRow(rowIndex));
                if (distinguishedNameIndex < 0)
                {
                    distinguishedNameIndex = rowValues == null ? -1 : rowValues.IndexOf(_distinguishedName);
                }
                else
                {
                    // The table is created on the first data row, so a header with no rows after
                    // it adds no table. Clear leaves this table as the only one.
                    if (result == null)
                    {
                        result = new TableData();
                        result.Alias = _organizationalUnitTableName;
                        result.ColumnNames.Add(_distinguishedName);
                        fileData.Tables.Clear();
                        fileData.Tables.Add(result);
                    }

                    ParamData param = new ParamData();
                    param.Alias = _distinguishedName;
                    // Missing or short rows give an empty value instead of failing: with index 1,
                    // a row holding one cell yields an empty string.
                    param.DisplayValue = rowValues != null && distinguishedNameIndex < rowValues.Count
                                            ? rowValues[distinguishedNameIndex]
                                            : string.Empty;
                    result.Rows.Add(new List<ParamData>() { param });
                }
            }
        }
        #endregion
    }   
}
