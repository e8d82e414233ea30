/*
 * Loads bilingual name tables for parameters, ranges, model numbers, relations and UI nodes into
 * one shared ExcelReader instance, either from language_En_Cn.xlsx next to the executable or, when
 * that workbook is absent, from JSON files in a Document folder. The first access to Instance
 * builds the reader, which clears the five collections and then runs LoadParamSheet. Workbook
 * sheets are matched by position through ExcelSheetNum, each row is turned into a CommonData or
 * UINodeData, and after a successful workbook load the collections are written back as JSON on a
 * background task. FindCommonData and FindUINodeData then look entries up by identifier or by
 * product, name and level.
 */
using CommonBase.CommonLib;
using DotNet.Log4Net.LogBuilder;
using DotNet.Office.Win;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace WELRITO.LanguageLib
{
    /// <summary>
    /// One translated row from the Param, Range, ModelNumber or Relation sheet; int.MinValue in
    /// OnlyId and ParamId marks "not parsed".
    /// </summary>
    public class CommonData
    {
        public int OnlyId { get; set; }
        public string IdentifyId { get; set; }
        public string NameEnCom { get; set; }
        public string NameCnCom { get; set; }
        public string UnitEn { get; set; }
        public string UnitCn { get; set; }
        public string PrefitEn { get; set; }
        public string PrefitCn { get; set; }
        public string ReserveEn { get; set; }
        public string ReserveCn { get; set; }
        public string DataType { get; set; }

        public string NameEnLorbeno { get; set; }

        public string NameCnLorbeno { get; set; }

        public int ParamId { get; set; }

        public CommonData()
        {
            OnlyId = int.MinValue;
            // Built from OnlyId, so a default object carries the text form of int.MinValue as its
            // identifier rather than an empty string.
            IdentifyId = OnlyId.ToString();
            NameEnCom = string.Empty;
            NameCnCom = string.Empty;
            UnitEn = string.Empty;
            UnitCn = string.Empty;
            PrefitEn = string.Empty;
            PrefitCn = string.Empty;
            ReserveEn = string.Empty;
            ReserveCn = string.Empty;
            DataType = string.Empty;
            NameEnLorbeno = string.Empty;
            NameCnLorbeno = string.Empty;
            ParamId = int.MinValue;
        }
    }

    /// <summary>
    /// Column positions on the UI node sheet: columns 0 to 5 hold the product and the level names,
    /// and 6 to 9 the names when the sheet has at most ten columns.
    /// </summary>
    public enum UINodeIndex
    {
        ProductName = 0,
        Category = 1,
        SubCategory = 2,
        Page = 3,
        Group = 4,
        SubGroup = 5,
        NameCnCom = 6,
        NameEnCom = 7,
        NameCnLorbeno = 8,
        NameEnLorbeno = 9

    }

    public enum UINodeType
     {
        // A row whose level columns are all blank (045 looks catalogs up as 列表 first).
        列表 = 0,
        Category = 1,
        SubCategory = 2,
        Page = 3,
        Group = 4,
        SubGroup = 5     
    }

    /// <summary>
    /// One UI node row; productname, name and type together form the lookup key used by
    /// FindUINodeData.
    /// </summary>
    public class UINodeData
    {
        public string productname { get; set; }

        public string name { get; set; }

        //This is English
        public string NameEnCom { get; set; }

        public string NameCnCom { get; set; }

        public string NameEnLorbeno { get; set; }

        public string NameCnLorbeno { get; set; }

        /// <summary>
        /// Set from the index of the deepest non-blank level column found in AnalysisUINodeRowData.
        /// </summary>
        public UINodeType type { get; set; }

        public UINodeData()
        {
        }
    }

    /// <summary>
    /// Column positions used while reading a CommonData sheet; the values are static, so every
    /// reader shares them and AnalysisRowData overwrites several of them for each sheet before
    /// reading its rows.
    /// </summary>
    public class ExcelDataIndex
    {
        public static int IdIndex { get; set; }

        public static int NameEnComIndex { get; set; }

        public static int NameCnComIndex { get; set; }

        public static int UnitEnIndex { get; set; }

        public static int UnitCnIndex { get; set; }

        public static int PrefitEnIndex { get; set; }

        public static int PrefitCnIndex { get; set; }

        public static int ReserveEnIndex { get; set; }

        public static int ReserveCnIndex { get; set; }

        public static int NameEnLorbenoIndex { get; set; }

        public static int NameCnLorbenoIndex { get; set; }

        public static int ParamIdIndex { get; set; }

        /// <summary>
        /// Creating any instance resets all twelve shared indices to the defaults 0 through 11,
        /// which changes what the next sheet read uses unless that read sets them again.
        /// </summary>
        public ExcelDataIndex()
        {
            IdIndex = 0;
            NameEnComIndex = 1;
            NameCnComIndex = 2;
            UnitEnIndex = 3;
            UnitCnIndex = 4;
            PrefitEnIndex = 5;
            PrefitCnIndex = 6;
            ReserveEnIndex = 7;
            ReserveCnIndex = 8;
            NameEnLorbenoIndex = 9;
            NameCnLorbenoIndex = 10;
            ParamIdIndex = 11;
        }
    }

    /// <summary>
    /// Tags stored in CommonData.DataType and used as the dataType keys accepted by FindCommonData.
    /// </summary>
    public class ExcelDataType
    {
        public const string ParamData = "Param";

        public const string RangeData = "Range";

        public const string ModelNumbeData = "ModelNumbeData";

        public const string RelationData = "RelationData";

        public const string UINodeData = "UINodeData";
    }

    /// <summary>
    /// 全局Excel文件类
    /// </summary>
    public class ExcelReader
    {
        /// <summary>
        /// Guards the one-time creation of the shared reader in Instance.
        /// </summary>
        private static Object _thisLock = new Object();

        private static ExcelReader _instance = null;

        /// <summary>
        /// Language规则文件
        /// </summary>
        public readonly string LanguageFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
            "language_En_Cn.xlsx");

        /// <summary>
        /// The collections must exist before LoadParamSheet runs, because it starts by clearing
        /// them.
        /// </summary>
        private ExcelReader()
        {
            ParamCollection = new List<CommonData>();
            RangeCollection = new List<CommonData>();
            ModelNumberChangeCollection = new List<CommonData>();
            RelationChangeCollection = new List<CommonData>();
            UINodeDataCollection = new List<UINodeData>();
            LoadParamSheet();
        }

        /// <summary>
        /// 全局文件类
        /// </summary>
        public static ExcelReader Instance
        {
            get
            {
                // Double-checked lock: the outer test avoids locking once the reader exists, and
                // the inner test stops two threads that both passed the outer test from each
                // building a reader.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            // Construction loads the data synchronously, so the first caller of
                            // Instance waits for the whole workbook or JSON read.
                            _instance = new ExcelReader();
                        }
                    }
                }
                return _instance;
            }
        }

        public ICollection<CommonData> ParamCollection { get; set; }

        public ICollection<CommonData> RangeCollection { get; set; }

        public ICollection<CommonData> ModelNumberChangeCollection { get; set; }

        public ICollection<CommonData> RelationChangeCollection { get; set; }

        public ICollection<UINodeData> UINodeDataCollection { get; set; }

        /// <summary>
        /// 加载表格数据
        /// </summary>
        public void LoadParamSheet()
        {
            try
            {
                ParamCollection.Clear();
                RangeCollection.Clear();
                ModelNumberChangeCollection.Clear();
                RelationChangeCollection.Clear();
                UINodeDataCollection.Clear();
                // With the workbook present the JSON folder is never read, even when the workbook
                // cannot be parsed, in which case the collections stay empty.
                if (File.Exists(LanguageFilePath))
                {
                    if (LoadExecl())
                    {
                        // The JSON export runs in the background and reads the collections while
                        // the caller carries on.
                        Task.Factory.StartNew(() => { ProvideDocument(); });
                    }
                }
                else
                {
                    // Without the workbook, each collection is filled from its own JSON file, and
                    // a missing file leaves that collection empty.
                    ConsumeDocument();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from either load path, including one rethrown by Task.WaitAll, end
                // here and leave whatever was loaded so far.
                Logger.Error("LoadParamSheet error : " + ex.ToString());
            }
        }


        /// <summary>
        /// Reports only whether the Document folder exists, not whether any of the five JSON files
        /// are in it.
        /// </summary>
        private bool HasProvideDocument()
        {
            if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Document")))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 加载Excel
        /// </summary>
        /// <returns></returns>
        private bool LoadExecl()
        {
            DataSet result = null;
            try
            {
                Logger.Info("LoadParamSheet start");
                // The extension test is case-sensitive, so a name ending in ".XLSX" leaves result
                // null and the method returns false.
                if (Path.GetExtension(LanguageFilePath).Equals(".xlsx"))
                {
                    result = NpoiExcelExportHelper.ExcelToDataSetForXLSX(LanguageFilePath, 5);
                }
                Logger.Info("LoadParamSheet end");
            }
            catch (Exception ex)
            {
                Logger.Error("LoadParamSheet error : " + ex.ToString());
                // A second attempt with a different argument; if it throws as well, the exception
                // is not caught here and reaches LoadParamSheet's handler.
                result = NpoiExcelExportHelper.ExcelToDataSetForXLSX(LanguageFilePath, 3);
            }

            // A workbook with no sheets counts as a failed load, so no JSON export is started.
            if (result == null || result.Tables.Count == 0)
            {
                return false;
            }

            AnalysisRowData(result.Tables);
            Logger.Info("AnalysisRowData completed");
            return true;
        }

        #region Json

        /// <summary>
        /// Only runs when the workbook is missing; the five files are independent, so each is read
        /// on its own task.
        /// </summary>
        private void ConsumeDocument()
        {
            Logger.Info("Consume Document");
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Document");
            System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
            watch.Start();
            if (Directory.Exists(path))
            {
                var paramTask = Task.Factory.StartNew(() => ConvertParamData(path));
                var rangeTask = Task.Factory.StartNew(() => ConvertRangeData(path));
                var modelNumberTask = Task.Factory.StartNew(() => ConvertModelNumberData(path));
                var relationTask = Task.Factory.StartNew(() => ConvertRelationData(path));
                var uiNodeTask = Task.Factory.StartNew(() => ConvertUINodeData(path));
                // Waits for all five readers; if any task throws, WaitAll raises an
                // AggregateException once they finish.
                Task.WaitAll(paramTask, rangeTask, modelNumberTask, relationTask, uiNodeTask);
                watch.Stop();
                Logger.Info("ConsumeDocument:" + watch.Elapsed.ToString());
            }
        }

        /// <summary>
        /// Replaces ParamCollection with the list built from the JSON instead of adding to it; the
        /// other Convert methods follow the same pattern for their own file and collection.
        /// </summary>
        private void ConvertParamData(string path)
        {
            string paramDocumentPath = Path.Combine(path, "Param.json");
            if (File.Exists(paramDocumentPath))
            {
                // DeSerialize returns an empty string when it cannot read the file, so the
                // deserializer may receive empty text here.
                string paramJson = DeSerialize(paramDocumentPath);
                ParamCollection = JsonHelper.DeserializeJsonToList<CommonData>(paramJson);
            }
            else
            {
                Logger.Error("Param.json is not exist .");
            }
        }

        private void ConvertRangeData(string path)
        {
            string RangeDocumentPath = Path.Combine(path, "Range.json");
            if (File.Exists(RangeDocumentPath))
            {
                string RangeJson = DeSerialize(RangeDocumentPath);
                RangeCollection = JsonHelper.DeserializeJsonToList<CommonData>(RangeJson);
            }
            else
            {
                Logger.Error("Range.json is not exist .");
            }
        }

        private void ConvertModelNumberData(string path)
        {
            string modelNumberDocumentPath = Path.Combine(path, "ModelNumber.json");
            if (File.Exists(modelNumberDocumentPath))
            {
                string ModelNumberJson = DeSerialize(modelNumberDocumentPath);
                ModelNumberChangeCollection = JsonHelper.DeserializeJsonToList<CommonData>(ModelNumberJson);
            }
            else
            {
                Logger.Error("ModelNumber.json is not exist .");
            }
        }

        private void ConvertRelationData(string path)
        {
            string relationDocumentPath = Path.Combine(path, "Relation.json");
            if (File.Exists(relationDocumentPath))
            {
                string relationJson = DeSerialize(relationDocumentPath);
                RelationChangeCollection = JsonHelper.DeserializeJsonToList<CommonData>(relationJson);
            }
            else
            {
                Logger.Error("Relation.json is not exist .");
            }
        }

        /// <summary>
        /// 转换UI节点数据
        /// </summary>
        /// <param name="path"></param>
        private void ConvertUINodeData(string path)
        {
            string uinodeDocumentPath = Path.Combine(path, "UINode.json");
            if (File.Exists(uinodeDocumentPath))
            {
                string uinodeJson = DeSerialize(uinodeDocumentPath);
                UINodeDataCollection = JsonHelper.DeserializeJsonToList<UINodeData>(uinodeJson);
            }
            else
            {
                Logger.Error("UINode.json is not exist .");
            }
        }

        /// <summary>
        /// 提取文档数据
        /// </summary>
        public void ProvideDocument()
        {
            try
            {
                if (!ParamCollection.Any() || !RangeCollection.Any() || !ModelNumberChangeCollection.Any()
                    || !RelationChangeCollection.Any() || !UINodeDataCollection.Any())
                {
                    return;
                }
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Document");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Each file is written in turn; a failure stops the remaining files, and the catch
                // below logs it without the exception details.
                SerialObjectFile(Path.Combine(path, "Param.json"), ParamCollection);
                SerialObjectFile(Path.Combine(path, "Range.json"), RangeCollection);
                SerialObjectFile(Path.Combine(path, "ModelNumber.json"), ModelNumberChangeCollection);
                SerialObjectFile(Path.Combine(path, "Relation.json"), RelationChangeCollection);
                SerialObjectFile(Path.Combine(path, "UINode.json"), UINodeDataCollection);
                Logger.Info("ProvideDocument completed");
            }
            catch
            {
                Logger.Error("ProvideDocument completed failed!");
            }
        }

        /// <summary>
        /// Returns the whole file as text, or an empty string after logging when the file is
        /// missing or cannot be read.
        /// </summary>
        public String DeSerialize(string filePath)
        {
            try
            {
                if (!File.Exists(filePath))
                {
                    throw new Exception(string.Format("Can not find the '{0}' file!", filePath));
                }
                using (StreamReader fs = new StreamReader(filePath))
                {
                    return fs.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("DeSerialize error : " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so each call fully replaces its previous
        /// contents; write errors are not caught here, and the result is true whenever the method
        /// returns.
        /// </summary>
        public bool SerialObjectFile<T>(string filePath, T data)
        {
            string dataJson = JsonHelper.SerializeObject(data);
            using (FileStream fs = new FileStream(filePath, FileMode.Create))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.WriteLine(dataJson);
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// 转换表格数据
        /// </summary>
        /// <param name="tables"></param>
        public void AnalysisRowData(DataTableCollection tables)
        {
            Logger.Info("AnalysisRowData begin");
            foreach (DataTable table in tables)
            {
                // Empty sheets are skipped but still keep their position, so the remaining sheets
                // are not renumbered.
                if (table != null && table.Rows != null && table.Rows.Count > 0)
                {
                    var index = tables.IndexOf(table);
                    if (index == ExcelSheetNum.UINodeData)
                    {
                        AnalysisUINodeRowData(table.Rows, table.Columns.Count).ToList().
                            ForEach(x => { UINodeDataCollection.Add(x); });
                        Logger.Info("Load UINodeCollection Excel Succesed");
                        // Returns as soon as the UI node sheet is handled, so any sheet after
                        // position 4 is not read and the end log line is not written.
                        return;
                    }
                    var list = AnalysisRowData(table.Rows, index).ToList();
                    if (list != null)
                    {
                        switch (index)
                        {
                            case ExcelSheetNum.ParamData:
                                list.ForEach(x => { ParamCollection.Add(x); });
                                Logger.Info("Load ParamCollection Excel Succesed");
                                break;
                            case ExcelSheetNum.RangeData:
                                list.ForEach(x => { RangeCollection.Add(x); });
                                Logger.Info("Load RangeCollection Excel Succesed");
                                break;
                            case ExcelSheetNum.ModelNumberData:
                                list.ForEach(x => { ModelNumberChangeCollection.Add(x); });
                                Logger.Info("Load ModelNumberChangeCollection Excel Succesed");
                                break;
                            case ExcelSheetNum.RelationData:
                                list.ForEach(x => { RelationChangeCollection.Add(x); });
                                Logger.Info("Load RelationChangeCollection Excel Succesed");
                                break;
                        }
                    }
                }
            }
            Logger.Info("AnalysisRowData end");
        }

        /// <summary>
        /// Each row's level is the deepest non-blank level column. Example: product "X", Category
        /// "A", SubCategory "B", the rest blank: the search tries column 5, then 4 and 3, stops at
        /// 2, giving name "B" and type SubCategory.
        /// </summary>
        private IList<UINodeData> AnalysisUINodeRowData(DataRowCollection rows, int colnum)
        {
            IList<UINodeData> list = new List<UINodeData>();
            if (rows == null)
            {
                return list;
            }
            foreach (DataRow row in rows)
            {
                if (row != null)
                {
                    UINodeData data = new UINodeData();
                    var index = (int)UINodeIndex.SubGroup;
                    string name = GetColumnValue(row, index);
                    // When every level column is blank the loop stops at column 0, so name becomes
                    // the product name and the type becomes value 0.
                    while (string.IsNullOrEmpty(name) && index > (int)UINodeIndex.ProductName)
                    {
                        index--;
                        // Stops searching when the row has fewer columns than the index being
                        // tried, keeping the index and blank name reached so far.
                        if (index < 0 || index >= row.ItemArray.Length)
                        {
                            break;
                        }
                        name = GetColumnValue(row, index);
                    }
                    data.name = name;
                    data.productname = GetColumnValue(row, (int)UINodeIndex.ProductName);

                    // Rows without a product name are dropped, since FindUINodeData needs it.
                    if (!string.IsNullOrEmpty(data.productname))
                    {
                        // Sheets with more than ten columns hold the four name columns three
                        // places further right: 9 to 12 instead of 6 to 9.
                        if (colnum > 10)
                        {
                            var i = 3;
                            data.NameCnCom = GetColumnValue(row, 6 + i);
                            data.NameEnCom = GetColumnValue(row, 7 + i);
                            data.NameCnLorbeno = GetColumnValue(row, 8 + i);
                            data.NameEnLorbeno = GetColumnValue(row, 9 + i);
                        }
                        else
                        {
                            data.NameCnCom = GetColumnValue(row, 6);
                            data.NameEnCom = GetColumnValue(row, 7);
                            data.NameCnLorbeno = GetColumnValue(row, 8);
                            data.NameEnLorbeno = GetColumnValue(row, 9);
                        }
                        data.type = (UINodeType)index;
                        list.Add(data);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Sets the shared ExcelDataIndex columns for the given sheet first, then reads every row
        /// with them; an index that is not one of the four CommonData sheets returns an empty list.
        /// </summary>
        private IList<CommonData> AnalysisRowData(DataRowCollection rows, int dataType)
        {
            IList<CommonData> list = new List<CommonData>();
            if (rows == null)
            {
                return list;
            }
            string filetype = string.Empty;
            switch (dataType)
            {
                case ExcelSheetNum.ParamData:
                    // On the Param sheet the identifier and ParamId are read from the same column,
                    // so ParamId always equals OnlyId here.
                    ExcelDataIndex.IdIndex = 3;
                    ExcelDataIndex.NameCnComIndex = 8;
                    ExcelDataIndex.NameEnComIndex = 7;
                    ExcelDataIndex.NameEnLorbenoIndex = 9;
                    ExcelDataIndex.NameCnLorbenoIndex = 10;
                    ExcelDataIndex.ParamIdIndex = 3;
                    filetype = ExcelDataType.ParamData;
                    break;
                case ExcelSheetNum.RangeData:
                    ExcelDataIndex.IdIndex = 6;
                    ExcelDataIndex.NameCnComIndex = 9;
                    // Range rows use one column for both the Chinese and English common names, and
                    // another single column for both Lorbeno names.
                    ExcelDataIndex.NameEnComIndex = 9;
                    ExcelDataIndex.NameEnLorbenoIndex = 10;
                    ExcelDataIndex.NameCnLorbenoIndex = 10;
                    ExcelDataIndex.ParamIdIndex = 3;
                    filetype = ExcelDataType.RangeData;
                    break;
                case ExcelSheetNum.ModelNumberData:
                    // Model number rows take all four names from column 9.
                    ExcelDataIndex.IdIndex = 6;
                    ExcelDataIndex.NameCnComIndex = 9;
                    ExcelDataIndex.NameEnComIndex = 9;
                    ExcelDataIndex.NameEnLorbenoIndex = 9;
                    ExcelDataIndex.NameCnLorbenoIndex = 9;
                    ExcelDataIndex.ParamIdIndex = 3;
                    filetype = ExcelDataType.ModelNumbeData;
                    break;
                case ExcelSheetNum.RelationData:
                    ExcelDataIndex.IdIndex = 6;
                    ExcelDataIndex.NameCnComIndex = 9;
                    ExcelDataIndex.NameEnComIndex = 10;
                    ExcelDataIndex.NameEnLorbenoIndex = 12;
                    ExcelDataIndex.NameCnLorbenoIndex = 11;
                    ExcelDataIndex.ParamIdIndex = 3;
                    filetype = ExcelDataType.RelationData;
                    break;
                default:
                    return list;
            }
            foreach (DataRow row in rows)
            {
                if (row != null)
                {
                    CommonData commonData = new CommonData();
                    int onlyId;
                    // Unlike GetColumnValue, direct indexing needs the sheet to have at least
                    // IdIndex + 1 columns, so a narrower sheet makes this throw.
                    string onlyIdStr = row[ExcelDataIndex.IdIndex] != DBNull.Value
                        ? row[ExcelDataIndex.IdIndex].ToString().Trim()
                        : string.Empty;
                    commonData.OnlyId = int.TryParse(onlyIdStr, out onlyId) ? onlyId : int.MinValue;
                    // Rows whose identifier column does not parse as an integer, including blank
                    // rows, are skipped.
                    if (commonData.OnlyId != int.MinValue)
                    {
                        string paramIdStr = row[ExcelDataIndex.ParamIdIndex] != DBNull.Value
                            ? row[ExcelDataIndex.ParamIdIndex].ToString().Trim()
                            : string.Empty;
                        commonData.ParamId = int.TryParse(paramIdStr, out onlyId) ? onlyId : int.MinValue;
                        commonData.NameCnCom = GetColumnValue(row, ExcelDataIndex.NameCnComIndex);
                        commonData.NameEnCom = GetColumnValue(row, ExcelDataIndex.NameEnComIndex);
                        commonData.NameCnLorbeno = GetColumnValue(row, ExcelDataIndex.NameCnLorbenoIndex);
                        commonData.NameEnLorbeno = GetColumnValue(row, ExcelDataIndex.NameEnLorbenoIndex);
                        commonData.DataType = filetype;
                        if (dataType == ExcelSheetNum.RelationData)
                        {
                            string subParamIdStr = GetColumnValue(row, 7);
                            // Relation key is identifier, parameter and column 7 joined by "|",
                            // e.g. "12|4|7". The first two use the raw cell values without
                            // trimming, while column 7 is trimmed.
                            commonData.IdentifyId = string.Format("{0}|{1}|{2}", row[ExcelDataIndex.IdIndex], row[ExcelDataIndex.ParamIdIndex], subParamIdStr);    
                        }
                        else if (dataType == ExcelSheetNum.RangeData || dataType == ExcelSheetNum.ModelNumberData)
                        {
                            // Range and model number key, e.g. identifier cell "12" and parameter
                            // cell "4" give "12|4"; FindCommonData must be given the same text.
                            commonData.IdentifyId = string.Format("{0}|{1}", row[ExcelDataIndex.IdIndex], row[ExcelDataIndex.ParamIdIndex]);
                        }
                        else
                        {
                            commonData.IdentifyId = commonData.OnlyId.ToString();
                        }
                        // Model number and relation rows are always kept; param and range rows are
                        // kept only when they have a Chinese or English common name.
                        if (dataType == ExcelSheetNum.ModelNumberData || dataType == ExcelSheetNum.RelationData ||
                            !string.IsNullOrWhiteSpace(commonData.NameCnCom) ||
                            !string.IsNullOrWhiteSpace(commonData.NameEnCom))
                        {
                            list.Add(commonData);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Treats out-of-range columns, a null row and DBNull cells all as an empty string, and
        /// trims any other cell text.
        /// </summary>
        private string GetColumnValue(DataRow row, int columnIndex)
        {
            if (row == null || columnIndex < 0 || columnIndex >= row.ItemArray.Length)
            {
                return string.Empty;
            }
            if (row[columnIndex] == DBNull.Value)
                return string.Empty;
            return row[columnIndex].ToString().Trim();
        }

        /// <summary>
        /// Matches the first entry with exactly this identifier in the collection chosen by a type
        /// tag; a known tag with no match gives null, while an unknown tag, including the UI node
        /// tag, gives a new default CommonData.
        /// </summary>
        public CommonData FindCommonData(string IdentifyId, string dataType)
        {
            CommonData data = new CommonData();
            switch (dataType)
            {
                case ExcelDataType.ParamData:
                    data = ParamCollection.FirstOrDefault(x => x.IdentifyId == IdentifyId);
                    break;
                case ExcelDataType.RangeData:
                    data = RangeCollection.FirstOrDefault(x => x.IdentifyId == IdentifyId);
                    break;
                case ExcelDataType.ModelNumbeData:
                    data = ModelNumberChangeCollection.FirstOrDefault(x => x.IdentifyId == IdentifyId);
                    break;
                case ExcelDataType.RelationData:
                    data = RelationChangeCollection.FirstOrDefault(x => x.IdentifyId == IdentifyId);
                    break;
            }
            return data;
        }

        public UINodeData FindUINodeData(string productname, string name, UINodeType type)
        {
            // The product name is compared case-insensitively through ToUpper, while name and type
            // must match exactly; returns null when nothing matches.
            return UINodeDataCollection.FirstOrDefault(uinode => uinode.productname.ToUpper() == productname.ToUpper() && uinode.name == name && uinode.type == type);
        }
    }

    /// <summary>
    /// Sheet positions in the workbook, compared against DataTableCollection.IndexOf in
    /// AnalysisRowData.
    /// </summary>
    public class ExcelSheetNum
    {
        public const int ParamData = 0;

        public const int RangeData = 1;

        public const int ModelNumberData = 2;

        public const int RelationData = 3;

        public const int UINodeData = 4;
    }
}
