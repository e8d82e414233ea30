/*
 * Reads a spreadsheet beside the application once, on first use of Instance, into a dictionary
 * from numeric code to the code of the province row it falls under, and answers lookups keyed by
 * the first three characters of an id. LoadProvinceNP takes the first sheet from GetSheets, turns
 * rows into strings with GetRowValues, finds the header row and fills the dictionary from the rows
 * after it; nothing reloads it later.
 */
using DotNet.Log4Net.LogBuilder;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace WELRITO.ComplexRule.Helpers
{
    public class QEUProvinceNPHelper
    {
        private static QEUProvinceNPHelper _instance = null;
        private static object _thisLock = new object();

        /// <summary>
        /// Double-checked locking: the inner null test stops two threads that both saw null from
        /// each building an instance and reading the file.
        /// </summary>
        public static QEUProvinceNPHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new QEUProvinceNPHelper();
                        }
                    }
                }
                return QEUProvinceNPHelper._instance;
            }
        }

        /// <summary>
        /// Resolved against the application base directory.
        /// </summary>
        private readonly string _QEUProvinceNPFilePath = "QEU Province NP.xlsx";
        private Dictionary<int, int> _provinceNPDic = new Dictionary<int, int>();

        private QEUProvinceNPHelper()
        {
            LoadProvinceNP();
        }

        /// <summary>
        /// Returns -1 when the id is under three characters, its first three are not an integer, or
        /// that code is absent; e.g. "0221234" parses to 22 and returns the group code stored for
        /// 22.
        /// </summary>
        public int GetProvinceNP(string idText)
        {
            if (string.IsNullOrEmpty(idText) || idText.Length < 3)
            {
                return -1;
            }
            var appCodeStr = idText.Substring(0, 3);
            int appCode = -1;
            if (!int.TryParse(appCodeStr, out appCode))
            {
                return -1;
            }
            if (!_provinceNPDic.ContainsKey(appCode))
            {
                return -1;
            }

            return _provinceNPDic[appCode];
        }

        private void LoadProvinceNP()
        {
            var filePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, _QEUProvinceNPFilePath);
            // A missing file is only logged here; GetSheets then returns an empty list, so the
            // check below logs again and stops.
            if (!File.Exists(filePath))
            {
                Logger.Error(string.Format("Can not find the '{0}' file!", filePath));
            }
            var sheets = GetSheets(filePath);
            if (sheets==null || !sheets.Any())
            {
                Logger.Error(string.Format("Read the '{0}' file error!", filePath));
                return;
            }

            var dataSheet = sheets.FirstOrDefault();
            if (dataSheet == null || dataSheet.FirstRowNum == dataSheet.LastRowNum)
            {
                return;
            }
            //读取 省级、区号列索引
            int provinceNp = -1;
            bool matchHeaders = false;
            int provinceCellIndex = -1;
            int appCodeCellIndex = -1;
            for (int rowIndex = dataSheet.FirstRowNum; rowIndex <= dataSheet.LastRowNum; rowIndex++)
            {
                var row = dataSheet.GetRow(rowIndex);
                var rowValues = GetRowValues(row);
                if (rowValues == null)
                {
                    continue;
                }
                if (!matchHeaders)
                {
                    // Until the header is found, rows with any empty cell are skipped, so the
                    // header row needs every cell up to its last one filled.
                    if(rowValues.Any(p=>string.IsNullOrEmpty(p))){
                        continue;
                    }
                }
                if (!matchHeaders)
                {
                    provinceCellIndex = rowValues.IndexOf("省级");
                    appCodeCellIndex = rowValues.IndexOf("区号");
                    if (provinceCellIndex >= 0 && appCodeCellIndex >= 0)
                    {
                        matchHeaders = true;
                    }
                }
                else
                {
                    // Later rows may be shorter than the header; padding keeps both column indexes
                    // in range.
                    while (rowValues.Count <= Math.Max(appCodeCellIndex, provinceCellIndex))
                    {
                        rowValues.Add(string.Empty);
                    }
                    var appCode = -1;
                    if(!int.TryParse(rowValues[appCodeCellIndex], out appCode)){
                        appCode = -1;
                    }
                    // A row with a province entry starts a group whose value is its own code;
                    // blank rows reuse it, so (province, 10), (blank, 22), (blank, 23) map all
                    // three to 10. If a province row's code fails to parse, the value becomes -1
                    // and rows are skipped until the next province row.
                    var provinceRefer = rowValues[provinceCellIndex];
                    if (!string.IsNullOrEmpty(provinceRefer))
                    {
                        provinceNp = appCode;
                    }
                    // The first occurrence of a code wins.
                    if (provinceNp >= 0 && !_provinceNPDic.ContainsKey(appCode))
                    {
                        _provinceNPDic.Add(appCode, provinceNp);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty list for a missing file and null when reading fails.
        /// </summary>
        private List<ISheet> GetSheets(string filePath)
        {
            List<ISheet> sheets = new List<ISheet>();

            if (!File.Exists(filePath))
            {
                return sheets;
            }

            try
            {
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook work = null;
                    work = WorkbookFactory.Create(fs);

                    var count = work.NumberOfSheets;
                    for (int i = 0; i < count; i++)
                    {
                        var sheet = work.GetSheetAt(i);
                        sheets.Add(sheet);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error(
                                    string.Format(
                                        "AppliedQueryRule Error :{0}:{1}", ex.Message, ex.StackTrace));
                return null;
            }

            return sheets;
        }

        private List<string> GetRowValues(IRow row)
        {
            if (row == null || row.LastCellNum <= 0)
            {
                return null;
            }
            // LastCellNum is one past the last used cell index, so every column is covered; absent
            // cells become empty strings so positions line up with the header.
            var columnCount = row.LastCellNum;
            var values = new List<string>();
            for (int i = 0; i < columnCount; i++)
            {
                var cell = row.GetCell(i);
                if (cell == null)
                {
                    values.Add(string.Empty);
                }
                else
                {
                    values.Add(cell + "");
                }
            }
            return values;
        }
    }
}
