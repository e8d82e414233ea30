/*
 * Reads an .xls or .xlsx file into one SheetInfo per sheet. ReadSheet turns every row into a
 * string array, or null for a missing or cell-less row. ConvertRowColumn then picks one of three
 * layouts from the row shapes: named groups, a table with attached groups, or several named
 * tables. The converters treat null rows as block separators and consume the row list from the
 * front as they go. They expect the layout SheetInfoExtension writes, where the localized
 * TableName label marks each table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WELRITO.Plug.Excle.IService;
using Table = WELRITO.Plug.Excle.IService.Table;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using ExcleOperate.Extiosions;
using DotNet.Language;
using WELRITO.ErrorService;

namespace WELRITO.Plug.Excle.Service
{
    class ExcleReadHelper
    {
        #region
        internal ExcleReadHelper() { }
        #endregion

        #region Import
        /// <summary>
        /// 批量读取excle
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal List<SheetInfo> ReadExcle(string filePath)
        {
            var sheetDatas = new List<SheetInfo>();
            // A path that does not exist returns an empty list rather than throwing.
            if(!File.Exists(filePath))
            {
                return sheetDatas;
            }

            try
            {
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook workbook = null;
                    // The comparison is exact and case-sensitive. Only ".xls" opens as the binary
                    // HSSF format; every other extension, ".XLS" included, is read as XSSF.
                    if (Path.GetExtension(filePath).Equals(".xls"))
                    {
                        workbook = new HSSFWorkbook(fs);
                    }
                    else
                    {
                        workbook = new XSSFWorkbook(fs);
                    }
                    var numberOfSheets = workbook.NumberOfSheets;
                    for (var i = 0; i < numberOfSheets; i++)
                    {
                        var sheet = workbook.GetSheetAt(i);
                        var sheetInfo = ReadSheet(sheet);
                        sheetInfo.Name = sheet.SheetName;
                        sheetDatas.Add(sheetInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening or parsing surfaces as an ErrorCodeException carrying
                // the original message, and sheets already read are not returned.
                throw new ErrorCodeException(65539, ex.Message);
            }
            return sheetDatas;
        }
          
        #region Convert方法
        /// <summary>
        /// A cell containing the TableName text means Table2D. Otherwise, a row longer than two
        /// cells or certain patterns in the sequence of row lengths mean Table, and everything else
        /// is read as groups.
        /// </summary>
        private SheetInfo ConvertRowColumn(List<string[]> rows)
        {
            var sheetData = new SheetInfo();
            var datas = rows.Where(x => x != null);

            var tableName = LanguagePackage.FindKey("TableName");
            // This is a substring match over every non-null cell of every non-null row.
            var isTable2D = datas.SelectMany(x => x).Any(x => x != null && x.Contains(tableName));

            // Row lengths are joined with commas, and null rows count as 0. For example, rows of
            // lengths 1, 2, null, 1, 1 give "1,2,0,1,1".
            var lens = string.Join(",", rows.Select(x => x != null ? x.Length : 0));
            if (isTable2D)
            {
                sheetData.SheetType = SheetType.Table2D;
                sheetData.SheetData = ConvertTable2D(rows);
            }
            else if (rows.Any(x => (x != null && x.Length > 2) || lens.Contains("0,1,1") || lens.Contains("0,2") || (lens.Contains("2,2") && !lens.Contains("1,2"))))
            {
                sheetData.SheetType = SheetType.Table;
                sheetData.SheetData = ConvertTable(rows);
            }
            else
            {
                sheetData.SheetType = SheetType.Normal;
                sheetData.SheetData = ConvertGroups(rows);
            }
            return sheetData;
        }
        /// <summary>
        /// 依据第一种类型数据转换
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        private Groups ConvertGroups(List<string[]> rows)
        {
            var groups = new Groups();
            var strs = rows[0];
            while (rows.Any())
            {
                if (strs != null)
                {
                    if (strs.Length == 1)
                    {
                        var group = new Group(strs[0]);
                        groups.GroupList.Add(group);
                    }
                    else if (strs.Length == 2)
                    {
                        var currentGroup = groups.GroupList.LastOrDefault();
                        if (currentGroup == null)
                        {
                            // Pairs that come before any one-cell row go into a group named
                            // "AttachGroup". It is added to the list once and then stays the
                            // latest group.
                            currentGroup = new Group("AttachGroup");
                        }
                        var paramInfo = new ParamInfo()
                        {
                            Name = strs[0],
                            Value = strs[1]
                        };
                        currentGroup.ParamInfos.Add(paramInfo);
                        if (!groups.GroupList.Any())
                        {
                            groups.GroupList.Add(currentGroup);
                        }
                    }
                }
                rows.RemoveAt(0);
                if (rows.Any())
                {
                    strs = rows[0];
                }
            }
            return groups;
        }
        /// <summary>
        /// 依据第二种类型数据转换
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        private Table ConvertTable(List<string[]> rows)
        {
            var tableWrite = new Table();
            tableWrite.RowItems = new List<ParamInfo[]>();
            //切割Group和Table
            var endIndex = rows.IndexOf(null);
            if (endIndex == -1)
            {
                endIndex = rows.Count - 1;
            }
            // The slice keeps the null separator itself, which is filtered out below. With no
            // separator, the whole list is one block.
            var tableAndGroup = rows.Take(endIndex + 1).ToList();
            if (rows.Count <= endIndex + 1)
            {
                rows.Clear();
            }
            else
            {
                rows.RemoveRange(0, endIndex + 1);
            }
            while (tableAndGroup.Any())
            {
                // Drops nulls and rows whose cells are all null or empty, so blank-celled rows do
                // not spoil the equal-length test.
                tableAndGroup = tableAndGroup.Where(x => x != null && x.Any(p => !string.IsNullOrEmpty(p))).ToList();
                var max = tableAndGroup.Select(x => x.Length).DefaultIfEmpty(0).Max();
                var min = tableAndGroup.Select(x => x.Length).DefaultIfEmpty(0).Min();
                // A block of ["Id","Name"], ["1","a"] has max = min = 2 and gives a header plus
                // one data row. A block of ["G"], ["k","v"] has min 1 and max 2 and gives group G
                // with k = v.
                if (max == min && max > 0)
                {
                    //依据Table
                    var paramInfosList = GetTableParamInfos(tableAndGroup);
                    tableWrite.RowItems = paramInfosList;
                    tableWrite.HeaderItems = GetParamInfos(tableAndGroup[0], tableAndGroup[0], true);
                }
                else if (max > min && min == 1 && max == 2)
                {
                    var group = GetGroup(tableAndGroup);
                    tableWrite.AttachGroups.GroupList.Add(group);
                }

                //继续切割
                endIndex = rows.IndexOf(null);
                if (endIndex == -1)
                {
                    endIndex = rows.Count - 1;
                }
                tableAndGroup = rows.Take(endIndex + 1).ToList();
                rows.RemoveRange(0, endIndex + 1);
            }
            return tableWrite;
        }
        /// <summary>
        /// 依据第三种类型数据转化
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        private Table2D ConvertTable2D(List<string[]> rows)
        {
            var table2D = new Table2D();
            var datas = rows.Where(x => x != null);
            //N张表名
            var tableName = LanguagePackage.FindKey("TableName");
            // Contains on the string array here needs a cell equal to the TableName text, not
            // merely containing it.
            var nameRow = datas.FirstOrDefault(x => x.Contains(tableName));
            var nameIndex = rows.IndexOf(nameRow);

            //先取出Group
            var group = rows.Take(nameIndex).ToList();
            // Removes the name row and the row after it, which is the blank row the writer leaves
            // before the header. The bound covers a name row on the last line.
            var removeRow = nameIndex + 2 > rows.Count ? rows.Count : nameIndex + 2;
            rows.RemoveRange(0, removeRow);

            var until = rows.IndexOf(null);
            IEnumerable<string[]> rowValue = null;
            if (until >= 0)
            {
                rowValue = rows.Take(until).ToList();
                rows.RemoveRange(0, until + 1);
            }
            else
            {
                rowValue = rows.Take(rows.Count).ToList();
                rows.RemoveRange(0, rows.Count);
            }
            group.AddRange(rowValue);
            //切割循环
            while (group != null && group.Any())
            {
                if (group[0] == null)
                {
                    group.RemoveAt(0);
                }
                var table = ConvertTable(group);
                // The name comes from the second cell of the name row, where the writer places it
                // after the label.
                table.Name = nameRow[1];
                table2D.Tables.Add(table);

                datas = rows.Where(x => x != null);
                if (!datas.Any())
                {
                    break;
                }
                nameRow = datas.FirstOrDefault(x => x.Contains(tableName));
                nameIndex = rows.IndexOf(nameRow);
                group.Clear();
                group = rows.Take(nameIndex).ToList();
                rows.RemoveRange(0, nameIndex + 2);

                until = rows.IndexOf(null);
                if (until == -1)
                {
                    rowValue = rows.Take(rows.Count);
                }
                else
                {
                    rowValue = rows.Take(until);
                }

                group.AddRange(rowValue);
                rows.RemoveRange(0, rowValue.Count());
            }
            return table2D;
        }
        /// <summary>
        /// With only a header row, this returns one entry of names with null values. Otherwise it
        /// returns one array per data row, with each cell paired with the header in its column.
        /// </summary>
        private List<ParamInfo[]> GetTableParamInfos(IEnumerable<string[]> strs)
        {
            var paramInfosList = new List<ParamInfo[]>();
            var headers = strs.ElementAt(0);
            if (strs.Count() == 1) //表头
            {
                var paramInfos = GetParamInfos(headers, headers, true);
                paramInfosList.Add(paramInfos);
                return paramInfosList;
            }
            for (var i = 1; i < strs.Count(); i++)
            {
                var row = strs.ElementAt(i);
                var paramInfos = GetParamInfos(headers, row);
                paramInfosList.Add(paramInfos);
            }
            return paramInfosList;
        }
        /// <summary>
        /// The array is sized by the header but filled to the row's length, so columns past the end
        /// of a shorter row stay null. With isHeader set, only the names are kept.
        /// </summary>
        private ParamInfo[] GetParamInfos(string[] headers, string[] row, bool isHeader = false)
        {
            var paramInfos = new ParamInfo[headers.Length];
            for (var i = 0; i < row.Count(); i++)
            {
                ParamInfo paramInfo = null;
                if (!isHeader)
                {
                    paramInfo = new ParamInfo()
                    {
                        Name = headers[i],
                        Value = row[i]
                    };
                }
                else
                {
                    paramInfo = new ParamInfo()
                    {
                        Name = headers[i],
                        Value = null
                    };
                }
                paramInfos[i] = paramInfo;
            }
            return paramInfos;
        }
        /// <summary>
        /// The first row's first cell names the group. Each later row gives a name in its first
        /// cell and a value in its second.
        /// </summary>
        private Group GetGroup(IEnumerable<string[]> strs)
        {
            var group = new Group(strs.ElementAt(0)[0]);
            //添加除了group名称的行
            for (var i = 1; i < strs.Count(); i++)
            {
                var row = strs.ElementAt(i);
                var paramInfo = new ParamInfo()
                {
                    Name = row[0],
                    Value = row[1]
                };
                group.ParamInfos.Add(paramInfo);
            }
            return group;
        }
        #endregion

        /// <summary>
        /// 读取Excle的单个sheet
        /// </summary>
        private SheetInfo ReadSheet(ISheet sheet)
        {
            var rows = new List<string[]>();
            // LastRowNum is the last row's index, so the loop is inclusive. Rows NPOI has no
            // record of come back null and serve as the separators the converters split on.
            for (var i = 0; i <= sheet.LastRowNum; i++)
            {
                var currentRow = sheet.GetRow(i);
                var cols = ReadRow(currentRow);
                rows.Add(cols);
            }
            return ConvertRowColumn(rows);
        }

        /// <summary>
        /// 读取单个行
        /// </summary>
        /// <param name="currentRow"></param>
        /// <returns></returns>
        private string[] ReadRow(IRow currentRow)
        {
            if (currentRow == null)
            {
                return null;
            }

            // In NPOI, LastCellNum is one past the last cell index, or -1 for a row without cells,
            // so it serves directly as the array length.
            var colCount = currentRow.LastCellNum;
            if (colCount <= 0)
            {
                return null;
            }
            var cols = new string[colCount];

            for (var j = 0; j < colCount; j++)
            {
                var cell = currentRow.GetCell(j);
                if (cell == null)
                {
                    cols[j] = null;
                }
                else
                {
                    // 读取到对应的数据
                    var val = cell.ToString();

                    // 用相同的数据存入对应的列
                    cols[j] = val;
                }
            }
            return cols;
        }



        #endregion
    }
}
