/*
 * Turns the sheets of a workbook into a FileData made of parameter groups, plain tables and
 * two-dimensional tables. GetFileData first reads the equipment-information sheet, whose language
 * row decides whether the Chinese or English alias lists are used, then passes every sheet to
 * ReadSheetData. ReadSheetData inspects rows until a row's first cell marks a table header or
 * table-name row, and then hands the rest of the sheet to ReadTableData or ReadTable2dData.
 * Otherwise it gathers blank-separated groups of label/value rows, switching to ReadCommonData
 * once a second group begins. ReadTable2dData calls itself at each table-name row to start a new
 * inner table, and all readers append to the shared FileData lists in sheet order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WELRITO.FileDataDefine;

using NPOI.SS.UserModel;

namespace WELRITO.FileDataReadService
{
    /// <summary>
    /// Second generation file data reader service.
    /// </summary>
    public class SecondGenerationFileDataReader : FileDataReaderBase
    {
        /// <summary>
        /// Each alias list comes in a Chinese and an English form. The one consulted is chosen by
        /// fileData.LanguageType, except when locating the equipment sheet, where both sheet-name
        /// lists are tried.
        /// </summary>
        private readonly List<string> _equipmentInfoPageAliassCn = new List<string>() { "终端信息" };

        private readonly List<string> _equipmentInfoPageAliassEn = new List<string>() { "EquipmentInfo" };

        /// <summary>
        /// Both model number lists also accept the English label, so it is recognised whichever
        /// language the equipment sheet uses.
        /// </summary>
        private readonly List<string> _modelNumberAliassCn = new List<string>() { "终端序列号", "Model Number" };

        private readonly List<string> _modelNumberAliassEn = new List<string>() { "Serial Number", "Model Number" };

        private readonly List<string> _languageAliassCn = new List<string>() { "语言" };

        private readonly List<string> _languageAliassEn = new List<string>() { "Language" };

        /// <summary>
        /// Compared by exact equality with a row's first cell. A match in a row with at least one
        /// more cell marks a table header row whose first column holds row numbers.
        /// </summary>
        private readonly string _numberAliasCn = "序号";

        private readonly string _numberAliasEn = "No.";

        private readonly List<string> _tableNameAliasCn = new List<string>() { "表名" };

        /// <summary>
        /// The English list also contains the Chinese table-name label, so English files accept
        /// either form.
        /// </summary>
        private readonly List<string> _tableNameAliasEn = new List<string>() { "表名", "TableName", "Table Name" };

        /// <summary>
        /// Initializes a new instance of the <see cref="WELRITO.FileDataReadService.SecondGenerationFileDataReader" /> class.
        /// </summary>
        public SecondGenerationFileDataReader()
        {
            // Describes the kind of file this reader handles: second generation, with the four
            // data types listed and the version string set below.
            this.SuportFileInformation = new FileDataDefine.FileInformation();
            this.SuportFileInformation.GenerationType = FileDataDefine.FileGenerationType.SecondGeneration;
            this.SuportFileInformation.DataTypes = new List<FileDataDefine.FileDataType>()
            {
                FileDataDefine.FileDataType.Common,
                FileDataDefine.FileDataType.Table,
                FileDataDefine.FileDataType.Table2D,
                FileDataDefine.FileDataType.Date
            };
            this.SuportFileInformation.Version = "V2.0.09.000";
        }

        /// <summary>
        /// Gets the file data.
        /// < Read data from the second generetion file's sheets. />
        /// </summary>
        /// <returns>
        /// The file data.
        /// </returns>
        /// <param name='filePath'>
        /// File path.
        /// </param>
        /// <param name='sheets'>
        /// Sheets.
        /// </param>
        public override FileData GetFileData(string filePath, IList<ISheet> sheets)
        {
            // A null or empty sheet list is treated as not supplied, and the workbook is loaded
            // from filePath instead.
            if (sheets == null || !sheets.Any())
            {
                sheets = ExcelHelper.GetSheets(filePath);
            }

            if (sheets == null || !sheets.Any())
            {
                // Returning null rather than an empty FileData signals that no sheets could be
                // read.
                return null;
            }

            FileData fileData = new FileData();
            // Must run before the sheet loop, because the language it sets selects which alias
            // lists ReadSheetData compares against. Its boolean result is not checked, so a
            // workbook without an equipment sheet is still read using whatever LanguageType the
            // new FileData starts with.
            this.ReadEquipmentInformation(fileData, sheets);
            foreach (var sheet in sheets)
            {
                // The equipment sheet is visited here too; ReadSheetData skips it by name.
                this.ReadSheetData(fileData, sheet);
            }

            return fileData;
        }

        private void ReadSheetData(FileData fileData, ISheet sheet)
        {
            // && binds tighter than ||, so the sheet is skipped only when its name is in the alias
            // list of the file's own language.
            if (fileData.LanguageType ==
                WELRITO.FileDataDefine.LanguageType.Chinese &&
                this._equipmentInfoPageAliassCn.Contains(sheet.SheetName) ||
                fileData.LanguageType == WELRITO.FileDataDefine.LanguageType.English &&
                this._equipmentInfoPageAliassEn.Contains(sheet.SheetName))
            {
                return;
            }

            // firstGroupData collects the first group of label/value rows. isAddCommonSheetMode
            // stays true while rows are being appended to that group and is cleared by a blank
            // row.
            GroupData firstGroupData = null;
            bool isAddCommonSheetMode = false;
            for (int j = sheet.FirstRowNum; j <= sheet.LastRowNum; j++)
            {
                var rowValue = ExcelHelper.GetRowValues(sheet.GetRow(j));
                // A null or all-empty row ends the current group but does not stop the scan.
                if (rowValue == null || !rowValue.Any(p => !string.IsNullOrEmpty(p)))
                {
                    if (isAddCommonSheetMode)
                    {
                        isAddCommonSheetMode = false;
                    }

                    continue;
                }

                // The two header checks run on every non-blank row, so a table header found after
                // some group rows still redirects the whole sheet.
                if (fileData.LanguageType == WELRITO.FileDataDefine.LanguageType.Chinese &&
                    this._numberAliasCn == rowValue[0] ||
                    fileData.LanguageType == WELRITO.FileDataDefine.LanguageType.English &&
                    this._numberAliasEn == rowValue[0])
                {
                    // A number-alias row with only one cell is not a table header and falls
                    // through to the group logic.
                    if (rowValue.Count >= 2)
                    {
                        // ReadTableData reads from this header row to the end of the table. Only
                        // the row index is passed, so no group collected earlier in this sheet is
                        // added.
                        this.ReadTableData(fileData, sheet, j);
                        return;
                    }
                }

                if (fileData.LanguageType == WELRITO.FileDataDefine.LanguageType.Chinese &&
                    this._tableNameAliasCn.Contains(rowValue[0]) ||
                    fileData.LanguageType == WELRITO.FileDataDefine.LanguageType.English &&
                    this._tableNameAliasEn.Contains(rowValue[0]))
                {
                    // The group gathered before the table-name row, if any, becomes the parameters
                    // of the first inner table rather than a separate group.
                    this.ReadTable2dData(fileData, sheet, firstGroupData, j);
                    return;
                }

                // In group mode every non-blank row adds a parameter, with the first cell as alias
                // and the second as value when present. A one-cell row gives a parameter with no
                // value.
                if (isAddCommonSheetMode)
                {
                    if (firstGroupData == null)
                    {
                        firstGroupData = new GroupData();
                        firstGroupData.Params = new List<ParamData>();
                    }

                    ParamData paramData = new ParamData();
                    paramData.Alias = rowValue[0];
                    if (rowValue.Count >= 2)
                    {
                        paramData.DisplayValue = rowValue[1];
                    }

                    firstGroupData.Params.Add(paramData);
                }
                else
                {
                    if (firstGroupData != null)
                    {
                        // A non-blank row after the first group has been closed by a blank row
                        // means more groups follow. ReadCommonData then adds firstGroupData and
                        // reads the rest of the sheet from this row. For example, rows Motor,
                        // Speed|100, blank, Limits give group Motor with Speed=100, and
                        // ReadCommonData starts at Limits.
                        this.ReadCommonData(fileData, sheet, firstGroupData, j);
                        return;
                    }

                    firstGroupData = new GroupData();
                    firstGroupData.Params = new List<ParamData>();
                    // A one-cell row is the group title. A wider row is already the first
                    // parameter, and the group stays untitled.
                    if (rowValue.Count == 1)
                    {
                        firstGroupData.Alias = rowValue[0];
                        isAddCommonSheetMode = true;
                    }
                    else
                    {
                        ParamData paramData = new ParamData();
                        paramData.Alias = rowValue[0];
                        paramData.DisplayValue = rowValue[1];
                        firstGroupData.Params.Add(paramData);
                        isAddCommonSheetMode = true;
                    }
                }
            }

            // Reached only when the sheet ends within or after the first group without a table or
            // a second group, so that group is added here.
            if (firstGroupData != null)
            {
                fileData.Groups.Add(firstGroupData);
            }
        }

        /// <summary>
        /// Uses only the first sheet whose name matches, checking the Chinese name before the
        /// English one, and picks the alias lists of the matching language.
        /// </summary>
        private bool ReadEquipmentInformation(FileData fileData, IList<ISheet> sheets)
        {
            foreach (var sheet in sheets)
            {
                if (this._equipmentInfoPageAliassCn.Contains(sheet.SheetName))
                {
                    this.ReadEquipmentInformation(fileData, sheet, this._modelNumberAliassCn, this._languageAliassCn);
                    return true;
                }

                if (this._equipmentInfoPageAliassEn.Contains(sheet.SheetName))
                {
                    this.ReadEquipmentInformation(fileData, sheet, this._modelNumberAliassEn, this._languageAliassEn);
                    return true;
                }
            }

            return false;
        }

        private void ReadEquipmentInformation(FileData fileData, ISheet sheet, List<string> modelNumberAliass, List<string> languageAliass)
        {
            for (int j = sheet.FirstRowNum; j <= sheet.LastRowNum; j++)
            {
                var rowValue = ExcelHelper.GetRowValues(sheet.GetRow(j));
                if (rowValue == null)
                {
                    continue;
                }

                // Only rows of exactly two cells are read as label/value pairs. A later matching
                // row overwrites an earlier one.
                if (rowValue.Count != 2)
                {
                    continue;
                }

                string alias = rowValue[0];
                if (modelNumberAliass.Contains(alias))
                {
                    fileData.ModelNumber = rowValue[1];
                }
                else if (languageAliass.Contains(alias))
                {
                    string testValue = rowValue[1];
                    // Any language value other than exactly zh-CN, including an empty one, selects
                    // English.
                    if ("zh-CN" == testValue)
                    {
                        fileData.LanguageType = WELRITO.FileDataDefine.LanguageType.Chinese;
                    }
                    else
                    {
                        fileData.LanguageType = WELRITO.FileDataDefine.LanguageType.English;
                    }
                }
            }
        }

        private void ReadCommonData(WELRITO.FileDataDefine.FileData fileData, ISheet sheet, GroupData firstGroupData, int startRowNumber)
        {
            // firstGroupData is added first so that groups keep their sheet order.
            if (firstGroupData != null)
            {
                fileData.Groups.Add(firstGroupData);
            }

            GroupData currentGroupData = null;
            bool isAddCommonSheetMode = false;
            for (int j = startRowNumber; j <= sheet.LastRowNum; j++)
            {
                var rowValue = ExcelHelper.GetRowValues(sheet.GetRow(j));
                // A blank row closes the open group and adds it, so each blank-separated block
                // becomes one group. Further blank rows change nothing once the mode is off.
                if (rowValue == null || !rowValue.Any(p => !string.IsNullOrEmpty(p)))
                {
                    if (isAddCommonSheetMode)
                    {
                        if (currentGroupData != null)
                        {
                            fileData.Groups.Add(currentGroupData);
                            currentGroupData = null;
                        }

                        isAddCommonSheetMode = false;
                    }

                    continue;
                }

                if (isAddCommonSheetMode)
                {
                    if (currentGroupData == null)
                    {
                        currentGroupData = new GroupData();
                    }

                    ParamData paramData = new ParamData();
                    paramData.Alias = rowValue[0];
                    if (rowValue.Count >= 2)
                    {
                        paramData.DisplayValue = rowValue[1];
                    }

                    currentGroupData.Params.Add(paramData);
                }
                else
                {
                    // Outside group mode a non-blank row opens a new group: a one-cell row names
                    // it, and a wider row is its first parameter. Unlike ReadSheetData, no header
                    // checks are made here, so number or table-name rows are read as ordinary
                    // parameters.
                    currentGroupData = new GroupData();
                    if (rowValue.Count == 1)
                    {
                        currentGroupData.Alias = rowValue[0];
                        isAddCommonSheetMode = true;
                    }
                    else
                    {
                        ParamData paramData = new ParamData();
                        paramData.Alias = rowValue[0];
                        paramData.DisplayValue = rowValue[1];
                        currentGroupData.Params.Add(paramData);
                        isAddCommonSheetMode = true;
                    }
                }
            }

            // Adds the group still open when the sheet ends without a trailing blank row.
            if (currentGroupData != null)
            {
                fileData.Groups.Add(currentGroupData);
            }
        }

        private void ReadTableData(FileData fileData, ISheet sheet, int startRowNumber)
        {
            // The table is named after the sheet, and its header is the row at startRowNumber.
            var tableData = new WELRITO.FileDataDefine.TableData();
            tableData.Alias = sheet.SheetName;
            var firstRow = sheet.GetRow(startRowNumber);
            tableData.ColumnNames = ExcelHelper.GetRowValues(firstRow);
            // A header with fewer than two cells has no data columns, and the table is dropped
            // without being added.
            if (tableData.ColumnNames == null || tableData.ColumnNames.Count < 2)
            {
                return;
            }

            // The first header cell is the number column and the remaining cells become column
            // names; for example, No.|Name|Value gives Name and Value.
            tableData.ColumnNames.RemoveAt(0);
            for (int j = startRowNumber + 1; j <= sheet.LastRowNum; j++)
            {
                var rowValue = ExcelHelper.GetRowValues(sheet.GetRow(j));
                if (rowValue == null)
                {
                    // The first null or blank row ends the table, and any rows after it are
                    // ignored.
                    break;
                }

                if (!rowValue.Any(p => !string.IsNullOrEmpty(p)))
                {
                    break;
                }

                var rowData = new List<ParamData>();
                for (int i = 0; i < tableData.ColumnNames.Count; i++)
                {
                    var param = new ParamData();
                    param.Alias = tableData.ColumnNames[i];
                    // Cell i+1 fills column i, which skips the number cell. Short rows are padded
                    // with empty strings, and cells beyond the last column are dropped. With
                    // columns Name and Value, the row 1|A gives Name=A and an empty Value.
                    if (i + 1 >= rowValue.Count)
                    {
                        param.DisplayValue = string.Empty;
                    }
                    else
                    {
                        param.DisplayValue = rowValue[i + 1];
                    }

                    rowData.Add(param);
                }

                tableData.Rows.Add(rowData);
            }

            // Added even when no data rows follow the header.
            fileData.Tables.Add(tableData);
        }

        private void ReadTable2dData(FileData fileData, ISheet sheet, GroupData firstGroupData, int startRowNumber)
        {
            // Every table-name row in the sheet adds one inner table to this single TableData2D.
            var table2dData = new TableData2D();
            table2dData.Alias = sheet.SheetName;

            // The TableData2D stays empty unless the sheet's last row number exceeds its first; it
            // is added either way.
            if (sheet.FirstRowNum < sheet.LastRowNum)
            {
                this.ReadTable2dData(table2dData, sheet, firstGroupData, startRowNumber, fileData.LanguageType);
            }

            fileData.Table2Ds.Add(table2dData);
        }

        /// <summary>
        /// Reads one inner table starting at its table-name row, then calls itself at the next
        /// two-cell table-name row, so recursion depth grows by one per inner table.
        /// </summary>
        private void ReadTable2dData(TableData2D table2dData, ISheet sheet, GroupData groupData, int startRowNumber, WELRITO.FileDataDefine.LanguageType languageType)
        {
            var tableData = new WELRITO.FileDataDefine.TableData();
            if (groupData != null)
            {
                // The group read just before this table-name row supplies the table's parameters.
                tableData.Params = groupData.Params;
            }

            // Later inner tables take the first table's column names, so their own number header
            // rows do not redefine the columns.
            if (table2dData.Tables.Any())
            {
                // pre-configure column names like configure param.
                tableData.ColumnNames = table2dData.Tables.FirstOrDefault().ColumnNames;
            }

            table2dData.Tables.Add(tableData);
            var firstRowValue = ExcelHelper.GetRowValues(sheet.GetRow(startRowNumber));
            if (firstRowValue != null)
            {
                // The table's alias is the second cell of the table-name row, or empty when that
                // row has only one cell.
                tableData.Alias = firstRowValue.Count >= 2 ? firstRowValue[1] : string.Empty;
            }

            // The loop is a small state machine. With neither flag set, the next non-blank row
            // opens a group; with isAddTableSheetMode set, rows are data rows; with
            // isAddCommonSheetMode set, rows become parameters of currentGroupData.
            GroupData currentGroupData = null;
            bool isAddCommonSheetMode = false;
            bool isAddTableSheetMode = false;
            for (int j = startRowNumber + 1; j <= sheet.LastRowNum; j++)
            {
                var row = sheet.GetRow(j);
                var rowValue = ExcelHelper.GetRowValues(row);
                if (rowValue == null || !rowValue.Any(p => !string.IsNullOrEmpty(p)))
                {
                    // A blank row after data rows ends the table and switches to group mode, so
                    // the label rows that follow are collected as a group for the next inner
                    // table.
                    if (isAddTableSheetMode)
                    {
                        isAddTableSheetMode = false;
                        isAddCommonSheetMode = true;
                    }

                    continue;
                }

                if (languageType == WELRITO.FileDataDefine.LanguageType.Chinese &&
                    this._tableNameAliasCn.Contains(rowValue[0]) ||
                    languageType == WELRITO.FileDataDefine.LanguageType.English &&
                    this._tableNameAliasEn.Contains(rowValue[0]))
                {
                    // Only a two-cell table-name row starts another inner table, passing on the
                    // group gathered since this table's data. A group still open when the sheet
                    // ends is not stored anywhere.
                    if (rowValue.Count == 2)
                    {
                        this.ReadTable2dData(table2dData, sheet, currentGroupData, j, languageType);
                        return;
                    }
                }

                if (languageType == WELRITO.FileDataDefine.LanguageType.Chinese &&
                    this._numberAliasCn == rowValue[0] ||
                    languageType == WELRITO.FileDataDefine.LanguageType.English &&
                    this._numberAliasEn == rowValue[0])
                {
                    if (rowValue.Count >= 2)
                    {
                        // Column names are read from this header only when none were inherited;
                        // otherwise the header just turns on data mode.
                        if (tableData.ColumnNames == null || !tableData.ColumnNames.Any())
                        {
                            tableData.ColumnNames = ExcelHelper.GetRowValues(row);
                            if (tableData.ColumnNames == null || tableData.ColumnNames.Count < 2)
                            {
                                // A header with fewer than two cells ends reading, leaving the
                                // already-added inner table without columns.
                                return;
                            }

                            tableData.ColumnNames.RemoveAt(0);
                        }

                        isAddTableSheetMode = true;
                        continue;
                    }
                }

                if (isAddTableSheetMode)
                {
                    // Dropping the number cell lines up cell i with column i. Short rows are
                    // padded with empty strings as in ReadTableData.
                    rowValue.RemoveAt(0);
                    var rowData = new List<ParamData>();
                    for (int i = 0; i < tableData.ColumnNames.Count; i++)
                    {
                        var param = new ParamData();
                        param.Alias = tableData.ColumnNames[i];
                        if (i >= rowValue.Count)
                        {
                            param.DisplayValue = string.Empty;
                        }
                        else
                        {
                            param.DisplayValue = rowValue[i];
                        }

                        rowData.Add(param);
                    }

                    tableData.Rows.Add(rowData);
                    continue;
                }

                if (isAddCommonSheetMode)
                {
                    if (currentGroupData == null)
                    {
                        currentGroupData = new GroupData();
                        // When group mode begins without an open group, a one-cell row becomes the
                        // new group's title; any wider row is added as a parameter.
                        if (rowValue.Count < 2)
                        {
                            currentGroupData.Alias = rowValue[0];
                            continue;
                        }
                    }

                    ParamData paramData = new ParamData();
                    paramData.Alias = rowValue[0];
                    if (rowValue.Count >= 2)
                    {
                        paramData.DisplayValue = rowValue[1];
                    }

                    currentGroupData.Params.Add(paramData);
                    continue;
                }

                // Reached with neither flag set. It opens a group whose first row is either its
                // title or its first parameter, and either way turns on group mode.
                currentGroupData = new GroupData();
                if (rowValue.Count == 1)
                {
                    currentGroupData.Alias = rowValue[0];
                    isAddCommonSheetMode = true;
                }
                else
                {
                    ParamData paramData = new ParamData();
                    paramData.Alias = rowValue[0];
                    paramData.DisplayValue = rowValue[1];
                    currentGroupData.Params.Add(paramData);
                    isAddCommonSheetMode = true;
                }
            }
        }
    }
}
