/*
 * Reads a first-generation trunk workbook into a FileData. GetFileData loads the sheets when none
 * are passed and looks up the configured InformationItem for the Trunk data type. It sets the file
 * language once, then matches each sheet by its Chinese or English alias and hands it to the
 * reader for its SheetType. In every reader the language decides whether the '|'-separated
 * AliasCns or AliasIxsanix tokens of a SheetFeature are the header texts searched for. Cells come
 * from ExcelHelper.GetRowValues, so every column index below is a position in that list.
 */
using System;
using System.Collections.Generic;
using WELRITO.FileDataDefine;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using NPOI.SS.UserModel;
using System.Xml.Serialization;
using WELRITO.ErrorService;

namespace WELRITO.FileDataReadService
{
    /// <summary>
    /// Reader whose SuportFileInformation is set once in the constructor and then used by
    /// GetFileData to find its configuration entry.
    /// </summary>
    public class FirstGenerationTrunkFileDataReader : FileDataReaderBase
    {
        /// <summary>
        /// 构造函数，支持判断默认机制Excel文件
        /// </summary>
        public FirstGenerationTrunkFileDataReader()
        {
            //支持第一代、文本制式、85版本
            SuportFileInformation = new FileInformation();
            SuportFileInformation.GenerationType = FileGenerationType.FirstGeneration;
            // GetFileData uses only the first entry of this list to select the InformationItem.
            SuportFileInformation.DataTypes = new List<FileDataType> { FileDataType.Trunk };
            SuportFileInformation.Version = "85";
        }

        #region 外部调用接口，读取默认机制文件
        /// <summary>
        /// 读取默认机制Excel文件数据，若返回值null，则不支持该Sheet
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="sheets">Sheet集合</param>
        /// <returns></returns>
        public override FileData GetFileData(string filePath, IList<ISheet> sheets)
        {
            // A caller-supplied sheet list is used as is; only when none is given are the sheets
            // loaded from filePath.
            if (sheets == null || !sheets.Any())
            {
                sheets = ExcelHelper.GetSheets(filePath);
            }
            if (sheets == null || !sheets.Any())
            {
                return null;
            }
            FileData ExcelData = new FileData();
            // The existence check also runs when sheets were supplied, so a missing path returns
            // null even with a valid sheet list.
            if (!File.Exists(filePath))
            {
                return null;
            }
            // The first configured InformationItem whose DataTypes include the first supported
            // type wins; with none, the file is not handled and null is returned.
            InformationItem informationItem = ExcelInformationReadConfigHelper.Instance.Config.InformationItems.FirstOrDefault(x => x.DataTypes.Contains(SuportFileInformation.DataTypes.FirstOrDefault()));
            if (informationItem == null)
            {
                return null;
            }

            // Language must be set before the loop because every sheet reader picks its header
            // tokens from ExcelData.LanguageType.
            SetLanguageType(ExcelData, informationItem, sheets);
            foreach (ISheet sheet in sheets)
            {
                //采用名称判断类型 固定为标准版机制结果文件
                TableInformation tableItem = informationItem.Tables.FirstOrDefault(x => x.AliasCn.Equals(sheet.SheetName) || x.AliasEn.Equals(sheet.SheetName));
                // Sheets whose name matches no configured table alias are skipped without error.
                if (tableItem != null)
                {
                    SheetFeature sheetFeature = informationItem.SheetFeatures.FirstOrDefault(x => x.SheetType == tableItem.SheetType);

                    if (tableItem.SheetType == SheetType.Group)
                    {
                        GroupData groupDataItem = ReadNormalSheet(sheet, sheetFeature, ExcelData.LanguageType);
                        ExcelData.Groups.Add(groupDataItem);
                    }
                    else if (tableItem.SheetType == SheetType.Table)
                    {
                        // Unlike the other readers, this one receives the whole SheetFeatures
                        // list, because it takes its head and row-name features from the first two
                        // entries by position.
                        TableData tableDataItem = ReadTableSheet(sheet, informationItem.SheetFeatures, ExcelData.LanguageType);
                        ExcelData.Tables.Add(tableDataItem);
                    }
                    else if (tableItem.SheetType == SheetType.SimpleTable2D)
                    {
                        TableData2D tableData2DItem = ReadSimpleTable2DSheet(sheet, sheetFeature, ExcelData.LanguageType);
                        ExcelData.Table2Ds.Add(tableData2DItem);
                    }
                    else
                    {
                        //不支持，忽略
                    }
                }
            }
            return ExcelData;
        }
        #endregion

        #region 确定文件语言，从第一个Sheet推断
        /// <summary>
        /// 从第一个Sheet推断文件语言
        /// </summary>
        /// <param name="ExcelData"></param>
        /// <param name="informationItem"></param>
        /// <param name="sheets"></param>
        private void SetLanguageType(FileData ExcelData, InformationItem informationItem, IList<ISheet> sheets)
        {
            // Only the first '|' token of the Group and Table features serves as a language
            // marker; the InformationItem is expected to have a feature of each of these two
            // types.
            var normalCnFeatures = informationItem.SheetFeatures.FirstOrDefault(x => x.SheetType == SheetType.Group).AliasCns.Split('|').FirstOrDefault();
            var tableCnFeatures = informationItem.SheetFeatures.FirstOrDefault(x => x.SheetType == SheetType.Table).AliasCns.Split('|').FirstOrDefault();

            var normalEnFeatures = informationItem.SheetFeatures.FirstOrDefault(x => x.SheetType == SheetType.Group).AliasIxsanix.Split('|').FirstOrDefault();
            var tableEnFeatures = informationItem.SheetFeatures.FirstOrDefault(x => x.SheetType == SheetType.Table).AliasIxsanix.Split('|').FirstOrDefault();

            foreach (var sheet in sheets)
            {
                // Sheets are scanned in order, row by row, and the first row holding any marker
                // decides, with Chinese markers tested before English ones in the same row; if no
                // row matches, LanguageType is left unchanged.
                for (int i = 0; i < sheet.LastRowNum + 1; i++)
                {
                    IRow row = sheet.GetRow(i);
                    if (row != null && row.LastCellNum > 0)
                    {
                        var cells = ExcelHelper.GetRowValues(row);
                        if (cells.Contains(normalCnFeatures) || cells.Contains(tableCnFeatures))
                        {
                            ExcelData.LanguageType = LanguageType.Chinese;
                            return;
                        }
                        else if (cells.Contains(normalEnFeatures) || cells.Contains(tableEnFeatures))
                        {
                            ExcelData.LanguageType = LanguageType.English;
                            return;
                        }
                    }
                }
            }
        }
        #endregion



        #region 普通机制Sheet
        /// <summary>
        /// 普通机制参数
        /// </summary>
        /// <returns></returns>
        private GroupData ReadNormalSheet(ISheet sheet, SheetFeature groupFeature, LanguageType languageType)
        {
            GroupData groupData = new GroupData();
            if (sheet == null || groupFeature == null)
            {
                return null;
            }
            // Any language other than Chinese uses the AliasIxsanix tokens; at least three tokens
            // are needed, naming the columns read into Alias, DisplayValue and MemoryValue.
            string[] features = languageType == LanguageType.Chinese ? groupFeature.AliasCns.Trim().Split('|') : groupFeature.AliasIxsanix.Trim().Split('|');
            //找到特征行
            int startRowIndex = -1;
            for (int rowIndex = 0; rowIndex < sheet.LastRowNum + 1; rowIndex++)
            {
                IRow row = sheet.GetRow(rowIndex);
                if (row != null && row.LastCellNum > 0)
                {
                    //取值
                    var cells = ExcelHelper.GetRowValues(row);
                    // The header row is the first row containing all three tokens; startRowIndex
                    // stays -1 when none does.
                    if (cells.Contains(features[0]) && cells.Contains(features[1]) && cells.Contains(features[2]))
                    {
                        startRowIndex = rowIndex;
                        break;
                    }
                }
            }
            // A header on row 0, or no header at all, leaves no row above to serve as a title, so
            // the sheet name is used; otherwise a row directly above with exactly one value
            // becomes the group title.
            if (startRowIndex <= 0)
            {
                groupData.Alias = sheet.SheetName;
            }
            else if (startRowIndex > 0)
            {
                var titleCell = ExcelHelper.GetRowValues(sheet.GetRow(startRowIndex - 1));
                if (titleCell.Count == 1)
                {
                    groupData.Alias = titleCell[0];
                }
                else
                {
                    groupData.Alias = sheet.SheetName;
                }
            }
            SetGroupParam(groupData, sheet, features, startRowIndex);
            //返回值
            return groupData;
        }

        /// <summary>
        /// 添加ParamData
        /// </summary>
        private void SetGroupParam(GroupData groupData, ISheet sheet, string[] features, int startRowIndex)
        {
            // Indices default to 0, so with no header row (startRowIndex -1) the loop below starts
            // at row 0 and each non-empty row takes all three values from its first cell.
            int indexPi = 0, indexCn = 0, indexEn = 0;
            if (startRowIndex >= 0)
            {
                var headLineTitle = ExcelHelper.GetRowValues(sheet.GetRow(startRowIndex));
                // The header row was found by containing these tokens, so each IndexOf here is
                // non-negative.
                indexPi = headLineTitle.IndexOf(features[0]);
                indexCn = headLineTitle.IndexOf(features[1]);
                indexEn = headLineTitle.IndexOf(features[2]);
            }
            for (int rowIndex = startRowIndex + 1; rowIndex < sheet.LastRowNum + 1; rowIndex++)
            {
                IRow row = sheet.GetRow(rowIndex);
                if (row != null && row.LastCellNum > 0)
                {
                    //取值并添加
                    var cells = ExcelHelper.GetRowValues(row);
                    ParamData paramData = new ParamData();
                    // ElementAtOrDefault yields null past the end of a row; with header [f0, f1,
                    // f2] the indices are 0, 1, 2, and a row [x, y] gives Alias x, DisplayValue y
                    // and MemoryValue null.
                    paramData.Alias = cells.ElementAtOrDefault(indexPi);
                    paramData.DisplayValue = cells.ElementAtOrDefault(indexCn); ;
                    paramData.MemoryValue = cells.ElementAtOrDefault(indexEn);
                    groupData.Params.Add(paramData);
                }
            }
        }
        #endregion

        #region 表格机制Sheet
        /// <summary>
        /// 填充表格机制Table
        /// </summary>
        /// <returns></returns>
        private TableData ReadTableSheet(ISheet sheet, List<SheetFeature> sheetFeature, LanguageType languageType)
        {
            TableData tableData = new TableData();
            // The head and row-name features are the first two list entries by position, not by
            // SheetType, so fewer than two entries returns null.
            if (sheetFeature.Count < 2)
            {
                return null;
            }
            string[] tableHeadFeatures = languageType == LanguageType.Chinese ? sheetFeature[0].AliasCns.Trim().Split('|') : sheetFeature[0].AliasIxsanix.Trim().Split('|');
            string[] tableRowsFeature = languageType == LanguageType.Chinese ? sheetFeature[1].AliasCns.Trim().Split('|') : sheetFeature[1].AliasIxsanix.Trim().Split('|');
            bool isHead = false;
            int rowEndIndex = sheet.LastRowNum;
            int indexPi = 0, indexCn = 0, indexEn = 0;
            List<string> rowNames = null;
            // One pass sorts each non-empty row into the head row, a column-name row, parameter
            // rows between them, or data rows after the column-name row.
            for (int rowIndex = 0; rowIndex < sheet.LastRowNum + 1; rowIndex++)
            {
                IRow GetRow = sheet.GetRow(rowIndex);
                if (GetRow != null && GetRow.LastCellNum > 0)
                {
                    var cells = ExcelHelper.GetRowValues(GetRow);
                    // The head is recognised only on row 0 and must contain the first three head
                    // tokens; their positions fix the columns for the parameter block.
                    if (rowIndex == 0 && cells.Contains(tableHeadFeatures[0]) && cells.Contains(tableHeadFeatures[1]) && cells.Contains(tableHeadFeatures[2]))
                    {
                        //判断是否是单表头表格参数
                        isHead = true;
                        //取3个数据项的列号
                        indexPi = cells.IndexOf(tableHeadFeatures[0]);
                        indexCn = cells.IndexOf(tableHeadFeatures[1]);
                        indexEn = cells.IndexOf(tableHeadFeatures[2]);
                        continue;
                    }
                    else if (cells.Contains(tableRowsFeature[0]) && cells.Contains(tableRowsFeature[1]))
                    {
                        //每个表格参数表头有2行且有终止行列
                        rowEndIndex = rowIndex;
                        // rowEndIndex starts at LastRowNum, so rows after the head count as
                        // parameter rows until this row is met; a later matching row replaces both
                        // the end index and the column names.
                        rowNames = cells;
                        continue;
                    }
                    else
                    {
                        // Parameter rows need the row-0 head, and rows with no values are skipped
                        // instead of producing an all-null ParamData.
                        if (isHead && rowIndex < rowEndIndex)
                        {
                            if (!cells.Any())//表头结束返回期待表格特征
                            {
                                continue;
                            }
                            ParamData paramData = new ParamData();
                            paramData.Alias = cells.ElementAtOrDefault(indexPi);
                            paramData.DisplayValue = cells.ElementAtOrDefault(indexCn);
                            paramData.MemoryValue = cells.ElementAtOrDefault(indexEn); ;
                            tableData.Params.Add(paramData);
                        }
                        // Before a column-name row is seen, rowEndIndex equals LastRowNum and this
                        // test cannot pass, so rowNames is never null here.
                        if (rowIndex > rowEndIndex)
                        {
                            List<ParamData> paramDataList = new List<ParamData>();
                            // Each data row becomes one list with a ParamData per column name
                            // other than the two row tokens, aligned by position with the
                            // column-name row.
                            for (int rowNameIndex = 0; rowNameIndex < rowNames.Count; rowNameIndex++)
                            {
                                //去掉每行最后两个单位备注列
                                //去掉多表头时内存用列
                                if (!rowNames[rowNameIndex].Equals(tableRowsFeature[0]) && !rowNames[rowNameIndex].Equals(tableRowsFeature[1]))
                                {
                                    //Name实际为字段名
                                    ParamData data = new ParamData();
                                    data.Alias = rowNames[rowNameIndex];
                                    data.DisplayValue = cells.ElementAtOrDefault(rowNameIndex);
                                    // A column is paired with the next one when that one carries
                                    // the second row token; names [P, t1, Q, t0] and cells [1, 2,
                                    // 3, 4] give P with display 1 and memory 2, and Q with display
                                    // 3 and memory null.
                                    if ((rowNameIndex + 1) < rowNames.Count && rowNames[rowNameIndex + 1].Equals(tableRowsFeature[1]))
                                    {
                                        data.MemoryValue = cells.ElementAtOrDefault(rowNameIndex + 1);

                                    }
                                    else
                                    {
                                        data.MemoryValue = null;
                                    }
                                    paramDataList.Add(data);
                                }
                            }
                            tableData.Rows.Add(paramDataList);
                        }
                    }
                }
            }
            tableData.Alias = sheet.SheetName;
            return tableData;
        }
        #endregion

        #region 简易二维表
        /// <summary>
        /// 简易二维表分表处理
        /// </summary>
        private TableData2D ReadSimpleTable2DSheet(ISheet sheet, SheetFeature tableFeature, LanguageType languageType)
        {
            // The first token marks where each sub-table starts in the column-name row; the second
            // marks a memory column paired with the column before it.
            string[] feature = languageType == LanguageType.Chinese ? tableFeature.AliasCns.Trim().Split('|') : tableFeature.AliasIxsanix.Trim().Split('|');
            TableData2D tableData2D = new TableData2D();
            List<string> rowValues = new List<string>();
            for (int rowIndex = 0; rowIndex < sheet.LastRowNum + 1; rowIndex++)
            {
                IRow row = sheet.GetRow(rowIndex);
                if (row != null && row.LastCellNum > 0)
                {
                    //取值
                    var cells = ExcelHelper.GetRowValues(row);
                    // Only the first row containing the marker is used; without one, rowValues
                    // stays empty, rowStart becomes -1 and no table is produced.
                    if (cells.Contains(feature[0]))//存在多表头参数项
                    {
                        rowValues = cells;
                        break;
                    }
                }
            }
            //每列赋值分拣
            int rowStart = rowValues.IndexOf(feature[0]);
            int rowEnd2 = 0;
            for (int j = (rowStart + 1); j < rowValues.Count; j++)
            {
                if (rowValues[j].Equals(feature[0]))
                {
                    // Segments end two columns before the next marker; names [F, a, b, F, c, d]
                    // with marker F give segments 0..1 and 3..5, so b falls outside both.
                    rowEnd2 = j - 2;//end idx, two param one table
                    TableData newTableData2 = ReadSimpleTable2DHelp(sheet, rowValues, feature, rowStart, rowEnd2);
                    tableData2D.Tables.Add(newTableData2);
                    rowStart = j;
                }
                else
                {
                    // The last segment runs to the final column; if that column is itself a
                    // marker, the branch above handles it and no segment starts there.
                    if (j == (rowValues.Count - 1))//the last idx
                    {
                        rowEnd2 = rowValues.Count - 1;//下标
                        TableData newTableData2 = ReadSimpleTable2DHelp(sheet, rowValues, feature, rowStart, rowEnd2);
                        tableData2D.Tables.Add(newTableData2);
                    }
                }

            }

            tableData2D.Alias = sheet.SheetName;
            return tableData2D;
        }

        /// <summary>
        /// Reads one column segment across the whole sheet with a fixed layout: row 0 gives the
        /// title, row 1 is skipped and data start at row 2, whichever row supplied rowNames.
        /// </summary>
        private TableData ReadSimpleTable2DHelp(ISheet sheet, List<string> rowNames, string[] simple2Dfeatures, int startColumn, int endColumn)
        {
            TableData Table = new TableData();
            for (int rowIndex = 0; rowIndex < sheet.LastRowNum + 1; rowIndex++)
            {
                IRow row = sheet.GetRow(rowIndex);
                if (row != null && row.LastCellNum > 0)
                {
                    //取值
                    var cells = ExcelHelper.GetRowValues(row);
                    if (rowIndex == 0)
                    {
                        // The title is taken one column to the right of the segment's marker
                        // column.
                        Table.Alias = cells.ElementAtOrDefault(startColumn + 1);
                    }
                    else if (rowIndex == 1)//数据项开始行
                    {
                        continue;
                    }
                    else
                    {
                        List<ParamData> paramDataList = new List<ParamData>();
                        // The range includes endColumn; marker and memory columns only serve as
                        // pairing labels and yield no ParamData of their own.
                        for (int columnIndex = startColumn; columnIndex <= endColumn; columnIndex++)
                        {
                            if (!rowNames[columnIndex].Equals(simple2Dfeatures[0]) && !rowNames[columnIndex].Equals(simple2Dfeatures[1]))
                            {
                                ParamData data = new ParamData();
                                data.Alias = rowNames[columnIndex];
                                data.DisplayValue = cells.ElementAtOrDefault(columnIndex);
                                // Pairing stays inside the segment, so a memory column past
                                // endColumn is not read.
                                if (((columnIndex + 1) <= endColumn) && rowNames[columnIndex + 1].Equals(simple2Dfeatures[1]))
                                {
                                    data.MemoryValue = cells.ElementAtOrDefault(columnIndex + 1);
                                }
                                else
                                {
                                    data.MemoryValue = null;
                                }
                                paramDataList.Add(data);
                            }
                        }
                        //排除每行附加物总列数，dv和MV中有缺，忽略处理
                        var existTableItems = paramDataList.Where(x => !string.IsNullOrEmpty(x.MemoryValue) && !string.IsNullOrEmpty(x.DisplayValue));
                        // A row is kept only if at least one entry has both a display and a memory
                        // value, so rows without any complete pair are dropped.
                        if (existTableItems != null && existTableItems.Any())
                        {
                            Table.Rows.Add(paramDataList);
                        }
                    }
                }
            }
            return Table;
        }
        #endregion

    }

}
