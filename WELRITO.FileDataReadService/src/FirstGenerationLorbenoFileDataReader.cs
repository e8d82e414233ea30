/*
 * Parses a workbook laid out as text blocks into FileData. On the first sheet, row 3 gives the
 * language, and each row whose first cell starts with the node marker opens a block that becomes
 * one entry of Tables. Each later sheet becomes a TableData2D named after the sheet, with the
 * folder count in row 4. Every marker row after that opens a folder block, which GetFolderData
 * reads into rows and GetFolderHeaderData extends with parameters. Both block readers use fixed
 * offsets from the marker row: count at +1, aliases at +2, data from +3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.FileDataDefine;
using NPOI.SS.UserModel;

namespace WELRITO.FileDataReadService
{
    /// <summary>
    /// 第一代文件服务器段结构解析器
    /// </summary>
    public class FirstGenerationLorbenoFileDataReader : FileDataReaderBase
    {
        #region Variables

        /// <summary>
        /// Compared with StartsWith against the first cell of rows on the first sheet only.
        /// </summary>
        private string CommonNodeBegin = "Node :";

        /// <summary>
        /// Same text as CommonNodeBegin, but used only on the sheets after the first.
        /// </summary>
        private string FolderBegin = "Node :";

        /// <summary>
        /// A data row with any cell ending in this text closes a folder block, and that row is not
        /// kept.
        /// </summary>
        private string FolderEnd = "End.";

        #endregion

        public FirstGenerationLorbenoFileDataReader()
        {
            SuportFileInformation = new FileInformation();
            SuportFileInformation.GenerationType = FileGenerationType.FirstGeneration;
            SuportFileInformation.DataTypes = new List<FileDataType>() 
                { 
                    FileDataType.Definition, 
                    FileDataType.Data 
                };

            SuportFileInformation.Version = "V3.08.52.008";
        }

        private string GetTableDataAlias(string text)
        {
            // Takes the text between the last colon before the last hyphen and that hyphen, so
            // Node :Users-Count:3 gives Users. Text without a hyphen makes Substring throw.
            int separatorIndex = text.LastIndexOf('-');
            string str = text.Substring(0, separatorIndex);
            separatorIndex = str.LastIndexOf(':');
            return str.Substring(separatorIndex + 1, str.Length - separatorIndex - 1);
        }


        private int GetTableDataNum(List<string> rowValues)
        {
            // An empty list gives 0 and a single cell is parsed after its last colon. With two or
            // more cells, the second must be an integer or Int32.Parse throws. So Count, 12 and
            // Count:12 both give 12.
            int dataNum = 0;
            switch (rowValues.Count())
            {
                case 0:
                    dataNum = 0;
                    break;
                case 1:
                    dataNum = GetTableDataNum(rowValues[0]);
                    break;
                default:
                    {
                        dataNum = Int32.Parse(rowValues[1]);
                    }
                    break;
            }

            return dataNum;
        }

        private int GetTableDataNum(string text)
        {
            // Without a colon the whole text is parsed, and non-integer text gives 0. Surrounding
            // spaces are allowed, so Total: 7 gives 7.
            int separatorIndex = text.LastIndexOf(':');
            string str = text.Substring(separatorIndex + 1, text.Length - separatorIndex - 1);
            int val = 0;
            Int32.TryParse(str, out val);
            return val;
        }

        private void GetFolderHeaderData(ISheet sheet, int beginrownum, TableData tabledata)
        {
            // The alias row at +2 and the row at +3, which GetFolderData also reads as its first
            // data row, become name and value pairs. Pairs stop at the first empty alias, so
            // aliases Name, Size, empty give two parameters.
            List<string> aliasNames = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum + 2));
            List<string> displayValues = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum + 3));

            for (int i = 0; i < aliasNames.Count; ++i)
            {
                ParamData param = new ParamData();
                param.Alias = aliasNames.Count > i ? aliasNames.ElementAt(i) : string.Empty;
                if (string.IsNullOrEmpty(param.Alias))
                {
                    break;
                }
                param.DisplayValue = displayValues.Count > i ? displayValues.ElementAt(i) : string.Empty;

                tabledata.Params.Add(param);
            }
        }

        private TableData GetFolderData(ISheet sheet, int beginrownum)
        {
            TableData result = new TableData();

            var rowValues = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum));
            result.Alias = rowValues.Count > 0 ? GetTableDataAlias(rowValues[0]) : string.Empty;

            rowValues = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum + 1));
            int datanum = GetTableDataNum(rowValues);

            var aliasRowValues = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum + 2));
            // skipcount counts the leading empty alias columns, found at the first empty cell
            // followed by a non-empty one. Example: empty, empty, Name, Size gives 2 and leaves
            // Name, Size; with no such pair it stays 0.
            int skipcount = 0;
            for (int i = 0; i < aliasRowValues.Count; ++i)
            {
                if (i + 1 == aliasRowValues.Count)
                {
                    break;
                }

                string cur = aliasRowValues.ElementAt(i);
                string next = aliasRowValues.ElementAt(i + 1);
                if (string.IsNullOrEmpty(cur) && !string.IsNullOrEmpty(next))
                {
                    skipcount = i + 1;
                    break;
                }
            }

            aliasRowValues = aliasRowValues.Skip(skipcount).ToList();
            // With a count of 0, the table keeps its alias and has no rows.
            if (datanum == 0)
            {
                return result;
            }

            int index = 0;
            // The loop stops after datanum rows, at the end of the sheet, or at an end-marker row.
            int curbegin = beginrownum + 3;
            while (true)
            {
                if (index == datanum || curbegin > sheet.LastRowNum)
                {
                    break;
                }

                List<ParamData> rowDatas = new List<ParamData>();
                rowValues = ExcelHelper.GetRowValues(sheet.GetRow(curbegin++));
                if (rowValues.Count == 0)
                {
                    continue;
                }

                // The same leading columns are dropped from each data row so its values line up
                // with the trimmed aliases. A row shorter than skipcount is kept as read.
                if (rowValues.Count >= skipcount)
                {
                    rowValues = rowValues.Skip(skipcount).ToList();
                }

                if (rowValues.Any(str => str.EndsWith(FolderEnd)))
                {
                    break;
                }

                for (int j = 0; j < rowValues.Count; ++j)
                {
                    ParamData param = new ParamData();
                    // Values past the last alias get an empty alias.
                    param.Alias = aliasRowValues.Count > j ? aliasRowValues.ElementAt(j) : string.Empty;
                    param.DisplayValue = rowValues.ElementAt(j);

                    rowDatas.Add(param);
                }

                ++index;
                result.Rows.Add(rowDatas);
            }

            return result;
        }

        private TableData GetCommonNodeData(ISheet sheet, int beginrownum)
        {
            TableData result = new TableData();

            var rowValues = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum));
            // The alias and tablenum both come from the marker cell: Node :Users-Count:3 gives
            // alias Users and tablenum 3.
            result.Alias = rowValues.Count > 0 ? GetTableDataAlias(rowValues[0]) : string.Empty;

            rowValues = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum));
            // tablenum limits how many rows after the alias row are read. datanum, from the row at
            // +1, limits how many of them are kept.
            int tablenum = rowValues.Count > 0 ? GetTableDataNum(rowValues[0]) : 0;

            rowValues = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum + 1));
            int datanum = GetTableDataNum(rowValues);

            var aliasRowValues = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum + 2));
            if (datanum == 0)
            {
                return result;
            }

            int index = 0;
            for (int i = 0; i < tablenum; ++i)
            {
                if (index == datanum)
                {
                    break;
                }

                List<ParamData> rowDatas = new List<ParamData>();
                // Rows are read at fixed offsets with no end-marker check and no column skipping,
                // unlike folder blocks.
                rowValues = ExcelHelper.GetRowValues(sheet.GetRow(beginrownum + 3 + i));
                if (rowValues.Count == 0)
                {
                    continue;
                }

                for (int j = 0; j < rowValues.Count; ++j)
                {
                    ParamData param = new ParamData();
                    param.Alias = aliasRowValues.Count > j ? aliasRowValues.ElementAt(j) : string.Empty;
                    param.DisplayValue = rowValues.ElementAt(j);

                    rowDatas.Add(param);
                }

                ++index;
                result.Rows.Add(rowDatas);
            }

            return result;
        }
       
        public override FileData GetFileData(string filePath, IList<ISheet> sheets)
        {
            // When the caller passes no sheets, the workbook is loaded from filePath; if that
            // still yields none, the method returns null.
            if (sheets == null || !sheets.Any())
            {
                sheets = ExcelHelper.GetSheets(filePath);
            }

            if (sheets == null || !sheets.Any())
            {
                return null;
            }

            FileData fileData = new FileData();
            // FileDataReadServer overwrites this with the caller's information after the reader
            // returns.
            fileData.FileInformation = SuportFileInformation;

            ISheet sheet = sheets.ElementAt(0);
            int headerRowIndex = 3;
            // The language is the text after the last colon in the first cell of row 3 of the
            // first sheet. Only English, after trimming, gives English, so Language: English
            // yields English and anything else gives Chinese.
            string language = ExcelHelper.GetRowValues(sheet.GetRow(headerRowIndex)).ElementAt(0);
            int index = language.LastIndexOf(":");
            fileData.LanguageType = language.Substring(index + 1, language.Length - index - 1).Trim().Equals("English") ?
                                                LanguageType.English : LanguageType.Chinese;

            // Every row of the first sheet is scanned, so each marker row opens its own table
            // wherever it appears.
            for (int i = sheet.FirstRowNum; i <= sheet.LastRowNum; ++i)
            {
                IRow row = sheet.GetRow(i);
                if (row == null)
                {
                    continue;
                }

                var rowValues = ExcelHelper.GetRowValues(row);
                if (rowValues.Count > 0 && rowValues[0].StartsWith(CommonNodeBegin))
                {
                    fileData.Tables.Add(GetCommonNodeData(sheet, i));
                }
            }

            //first item is common node
            for (int i = 1; i < sheets.Count; ++i)
            {
                ISheet curSheet = sheets.ElementAt(i);
                TableData2D folderData = new TableData2D();
                folderData.Alias = curSheet.SheetName;
                // Row 4 holds the folder count, so Folders, 3 gives 3. With a count of 0, the
                // sheet still adds an empty TableData2D.
                int headerrownum = 4;
                IRow curRow = curSheet.GetRow(headerrownum);
                var rowValues = ExcelHelper.GetRowValues(curRow);
                int folderNum = GetTableDataNum(rowValues);
                int foldIndex = 0;

                if (folderNum > 0)
                {
                    // Scanning stops once folderNum blocks are read. fromRow advances by one, so
                    // rows inside a block are also checked for the marker.
                    for (int fromRow = (headerrownum + 1); fromRow <= curSheet.LastRowNum; ++fromRow)
                    {
                        if (foldIndex == folderNum)
                        {
                            break;
                        }

                        curRow = curSheet.GetRow(fromRow);
                        if (curRow == null)
                        {
                            continue;
                        }

                        rowValues = ExcelHelper.GetRowValues(curRow);
                        if (rowValues.Count > 0 && rowValues[0].StartsWith(FolderBegin))
                        {
                            TableData tableData = GetFolderData(curSheet, fromRow);
                            folderData.Tables.Add(tableData);

                            //获取Header数据
                            GetFolderHeaderData(curSheet, fromRow, tableData);

                            ++foldIndex;
                            continue;
                        }
                    }
                }

                fileData.Table2Ds.Add(folderData);
            }

            return fileData;
        }
    }
}
