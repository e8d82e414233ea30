/*
 * Builds, once per process, a lookup from three-digit area codes to the area code of the province
 * group each belongs to, and answers lookups by the first three characters of a number. The data
 * is read from the first sheet of a workbook in the application base directory. The private
 * constructor loads the table, and it runs inside the singleton lock, so loading happens a single
 * time and GetProvinceNP afterwards only reads the dictionary. GetSheets opens the workbook with
 * NPOI, GetRowValues turns each row into strings, and LoadProvinceNP finds the header row and
 * fills the dictionary.
 */
using LogBuilder = DotNet.Log4Net.LogBuilder;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WELRITO.ComplexRule.Helpers
{
    public class QEUProvinceNPHelper
    {
        /// <summary>
        /// Relative file name, resolved against the application base directory in LoadProvinceNP.
        /// </summary>
        private readonly string _QEUProvinceNPFilePath = "QEU Province NP.xlsx";
        /// <summary>
        /// Maps an area code to the area code of the province row it falls under; filled only
        /// during loading and only read afterwards.
        /// </summary>
        private Dictionary<int, int> _provinceNPDic = new Dictionary<int, int>();
        #region Singleton
        private static QEUProvinceNPHelper _instance = null;
        private static object _thisLock = new object();

        public static QEUProvinceNPHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        // The second null check inside the lock stops two threads that both saw
                        // null from each building an instance and loading the file.
                        if (_instance == null)
                        {
                            _instance = new QEUProvinceNPHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        private QEUProvinceNPHelper()
        {
            LoadProvinceNP();
        }

        #endregion
        /// <summary>
        /// 根据号码返回NP号，NPNO
        /// </summary>
        /// <param name="idText"></param>
        /// <returns></returns>
        public int GetProvinceNP(string idText)
        {
            // The key is the first three characters, so null, empty or shorter input returns -1,
            // as do unparsable prefixes and codes not in the table.
            if (string.IsNullOrEmpty(idText) || idText.Length < 3)
            {
                return -1;
            }
            // Example: "0105551234" gives "010", which parses to 10; leading zeros collapse the
            // same way when the file is loaded, so both sides meet on the int 10.
            string areaCode = idText.Substring(0, 3);
            int areaCodeValue = -1;
            if (!int.TryParse(areaCode, out areaCodeValue)) {
                return -1;
            }
            if (!_provinceNPDic.ContainsKey(areaCodeValue))
            {
                return -1;
            }
            return _provinceNPDic[areaCodeValue];
        }

        private void LoadProvinceNP()
        {
            string provinceNPPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _QEUProvinceNPFilePath);
            // A missing file is only logged here; GetSheets then returns an empty list, the next
            // check logs again and returns, and the dictionary stays empty.
            if (!File.Exists(provinceNPPath))
            {
                LogBuilder.Logger.Error(string.Format("Can not find the '{0}' file!", provinceNPPath));
            }
            List<ISheet> sheets = GetSheets(provinceNPPath);
            if (sheets == null || !sheets.Any())
            {
                LogBuilder.Logger.Error(string.Format("Read the '{0}' file error!", provinceNPPath));
                return;
            }

            ISheet sheet = sheets.FirstOrDefault();
            // A sheet whose first and last row numbers match holds at most one row, so no data can
            // sit under a header.
            if (sheet == null || sheet.FirstRowNum == sheet.LastRowNum)
            {
                return;
            }
            int provinceIndex = -1;
            bool isHeaderFound = false;
            int provinceColumnIndex = -1;
            int areaColumnIndex = -1;
            for (int i = sheet.FirstRowNum; i <= sheet.LastRowNum; i++)
            {
                IRow currentRow = sheet.GetRow(i);
                List<string> currentRowDatas = GetRowValues(currentRow);
                if (currentRowDatas == null)
                {
                    continue;
                }

                if (!isHeaderFound)
                {
                    // Until the header is found, rows with any empty cell are skipped, so the
                    // header must be a row with text in every cell up to its last one.
                    if (currentRowDatas.Any(p => string.IsNullOrEmpty(p)))
                    {
                        continue;
                    }
                }

                //寻找标题
                if (!isHeaderFound)
                {
                    //省级
                    provinceColumnIndex = currentRowDatas.IndexOf("省级");
                    // The header is the first row holding both a "省级" cell and a "区号" cell; their
                    // positions fix the two columns read from every later row.
                    areaColumnIndex = currentRowDatas.IndexOf("区号");
                    if (provinceColumnIndex >= 0 && areaColumnIndex >= 0)
                    {
                        isHeaderFound = true;
                    }
                }
                else
                {
                    // Pads short rows with empty strings so that indexing either column cannot go
                    // out of range.
                    while (currentRowDatas.Count <= Math.Max(areaColumnIndex, provinceColumnIndex))
                    {
                        currentRowDatas.Add(string.Empty);
                    }
                    int areaCode = -1;
                    // A blank or non-numeric area cell yields -1.
                    if (!int.TryParse(currentRowDatas[areaColumnIndex], out areaCode))
                    {
                        areaCode = -1;
                    }

                    // A row with text in the province column starts a new group keyed by that
                    // row's own area code, and rows below with an empty province cell inherit it.
                    // Example: a province row with area "010" sets the group to 10 and maps 10 to
                    // 10; a following row with area "022" then maps 22 to 10.
                    if (!string.IsNullOrEmpty(currentRowDatas[provinceColumnIndex]))
                    {
                        provinceIndex = areaCode;
                    }

                    // Rows before the first province row, or after a province row whose area code
                    // failed to parse, are skipped because the group is -1; the first mapping seen
                    // for a code wins.
                    if (provinceIndex >= 0 && !_provinceNPDic.ContainsKey(areaCode)) {
                        _provinceNPDic.Add(areaCode, provinceIndex);
                    }
                }
            }
        }

        /// <summary>
        /// 获取Sheet集合
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private List<ISheet> GetSheets(string filePath)
        {
            // Returns an empty list when the file is absent and null when opening or reading
            // throws; LoadProvinceNP treats both as a read error.
            List<ISheet> sheetList = new List<ISheet>();
            if (!File.Exists(filePath))
            {
                return sheetList;
            }
            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook wk = null;
                    // WorkbookFactory chooses the workbook format from the stream content.
                    wk = NPOI.SS.UserModel.WorkbookFactory.Create(stream);

                    int sheetCount = wk.NumberOfSheets;
                    for (int ix = 0; ix < sheetCount; ix++)
                    {
                        ISheet sheet = wk.GetSheetAt(ix);
                        sheetList.Add(sheet);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error(string.Format("AppliedQueryRule Error :{0}:{1}", ex.Message, ex.StackTrace));
                return null;
            }
            return sheetList;
        }

        /// <summary>
        /// 获取Row中的数据
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private List<string> GetRowValues(IRow row)
        {
            // Returns null for a missing row or a row with no cells, and the loader skips such
            // rows.
            if (row == null || row.LastCellNum <= 0)
            {
                return null;
            }
            // In NPOI, LastCellNum is one past the last cell index, so the loop visits every cell
            // position. Missing cells become empty strings, which keeps each column position
            // aligned with the header.
            int endCellIndex = row.LastCellNum;
            List<string> cellDatas = new List<string>();
            for (int j = 0; j < endCellIndex; j++)
            {
                ICell cell = row.GetCell(j);
                if (cell == null)
                {
                    cellDatas.Add(string.Empty);
                }
                else
                {
                    cellDatas.Add(cell.ToString());
                }
            }
            return cellDatas;
        }
    }
}
