/*
 * Turns binary product records read through Rcdb2, and product lists from an XML file, into
 * ProductFile objects grouped into ParamStore instances. ParseRcdb finds the file definition by
 * region id, then ParseRcdb2 walks the block ids and ParseBlock dispatches each block by type to
 * the basic, 1D or 2D parser. Each parser reads raw bytes, and GetParamValues uses the block's
 * parameter layout to decode them into strings keyed by param id, which are written into matching
 * params with SetRamValue. ParseRcdbList parses a whole set, links 2D pages to their 1D tables
 * through UpdateTable2DLinkData and groups the files into stores. Called with isLoad false,
 * UpdateTable2DLinkData copies page data back into the 1D tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WELRITO.Data.BusinessData;
using DBService.DBData;
using Rcdb2CLR;
using WELRITO.Data.ProductDataService;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using System.Xml.Linq;
using WELRITO.Data.DataParseService;
using System.Xml.XPath;
using WELRITO.DataBaseService;
using WELRITO.Data.DBConfigService;
using GenFile;
// ReSharper disable FunctionComplexityOverflow

namespace WELRITO.Data.DataParseService
{
    /// <summary>
    /// Holds no per-call state: every method works on its arguments or on DataBaseAdapter.Instance,
    /// and the only fields back the lazily created Instance singleton.
    /// </summary>
    public class DataParserService
    {
        private static DataParserService _instance = null;

        private static object _thisLock = new object();

        public static DataParserService Instance
        {
            get
            {
                // The outer null check skips the lock once the instance exists, and the second
                // check inside the lock stops two threads that both saw null from each creating an
                // instance.
                if (_instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_instance == null)
                        {
                            _instance = new DataParserService();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Returns null when no DBFile is registered for the record's region id, so callers must
        /// skip such records; otherwise a new ProductFile built from that definition is filled in
        /// place from the record's blocks.
        /// </summary>
        public ProductFile ParseRcdb(Rcdb2CLR.Rcdb2 rcdb)
        {
            int rgnId = rcdb.GetRegionID();
            DBFile dbFile = DataBaseAdapter.Instance.FindFile(rgnId);
            if (dbFile == null)
            {
                return null;
            }
            var productFile = new ProductFile(dbFile);
            ParseRcdb2(rcdb, productFile, dbFile);
            return productFile;
        }

        /// <summary>
        /// Wraps each product file read from the AP XML file into its own ParamStore flagged
        /// IsAPParamStore and keyed by the file id as a string, so n files give n stores; a load
        /// error gives an empty list because GetAP1DData catches it.
        /// </summary>
        public List<ParamStore> ParseAPFile(string apFilePath)
        {
            List<ParamStore> result = new List<ParamStore>();
            List<ProductFile> productFiles1D = GetAP1DData(apFilePath);
            foreach (var productFile in productFiles1D)
            {
                var paramStore = new ParamStore { IsAPParamStore = true };
                paramStore.Key = productFile.Id.ToString();
                paramStore.ProductFiles.Add(productFile);
                result.Add(paramStore);
            }
            return result;
        }

        /// <summary>
        /// For each configured link between a 2D file and a block of a 1D file, both of which must
        /// be in productFiles, syncs the rows of the 1D table with the pages of the 2D table. With
        /// isLoad true, the 1D data template becomes the 2D attach template and row i supplies the
        /// name and attached data of page i; with isLoad false, the 1D rows are rebuilt from the
        /// pages. A link whose file, Table2D or block is absent is skipped, and every linked 1D
        /// table found is marked IsAttached in both modes.
        /// </summary>
        public void UpdateTable2DLinkData(List<ProductFile> productFiles, bool isLoad = true)
        {
            // With no link definitions loaded, the files stay as parsed.
            if (DataBaseAdapter.Instance.Table2DLinkDatas == null)
            {
                return;
            }
            foreach (var table2DLinkData in DataBaseAdapter.Instance.Table2DLinkDatas)
            {
                ProductFile table2DProductFile = productFiles.FirstOrDefault(x => x.Id == table2DLinkData.TwoDimenFileId);
                if (table2DProductFile == null || table2DProductFile.Table2D == null)
                {
                    continue;
                }

                int oneDBlockId = table2DLinkData.OneDimenBlockId;
                // The 1D file must have the linked id and also hold a table for the linked block,
                // so a file with that id but without the block counts as absent.
                ProductFile oneDimenFile = productFiles.FirstOrDefault(x => x.Id == table2DLinkData.OneDimenFileId && x.Tables.Exists(y => y.BlockID == oneDBlockId));
                if (oneDimenFile == null)
                {
                    continue;
                }

                TableParam tableParam = oneDimenFile.Tables.FirstOrDefault(x => x.BlockID == table2DLinkData.OneDimenBlockId);
                if (tableParam == null)
                {
                    continue;
                }

                tableParam.IsAttached = true;
                if (isLoad)
                {
                    // Cleared first so that repeated calls rebuild the template instead of
                    // appending duplicates.
                    table2DProductFile.Table2D.AttachDataTemplate.Clear();
                    foreach (var attachDataParam in tableParam.DataTemplate.GetParamList())
                    {
                        // Each template param other than the name param is copied as it is; the
                        // name param is copied hidden, and its Len and current value become the
                        // page name limit and the default page name.
                        if (attachDataParam.Id != table2DLinkData.OneDimennameparamid)
                        {
                            ParamBase attachParam = attachDataParam.DeepClone(false);
                            table2DProductFile.Table2D.AttachDataTemplate.Add(attachParam);
                        }
                        else 
                        {
                            //左右布局下，表名param要占据标准模板的位置
                            ParamBase attachParam = attachDataParam.DeepClone(false);
                            attachParam.Visiable = false;
                            table2DProductFile.Table2D.AttachDataTemplate.Add(attachParam);
                            table2DProductFile.Table2D.MaxNameLen = attachDataParam.Len;
                            table2DProductFile.Table2D.NameTemplate = attachDataParam.CurrentValue == null ? string.Empty : attachDataParam.CurrentValue.ToString();
                        }
                    }
                    // Rows are copied to pages only when the 1D table has exactly one row per 2D
                    // page: 3 rows and 3 pages copy row 0 to page 0 and so on, while 3 rows and 4
                    // pages copy nothing and leave the page names and attached data unchanged.
                    if (tableParam.RowParams != null && tableParam.RowParams.Any() && tableParam.Count == table2DProductFile.Table2D.TableParams.Count)
                    {
                        for (int i = 0; i < tableParam.Count; i++)
                        {
                            var targetTable = table2DProductFile.Table2D.TableParams[i];
                            targetTable.AttachedData.Clear();
                            // The page name is the value of the name param in the row with the
                            // same index.
                            targetTable.Name = tableParam.RowParams[i].GetParamByParamId(table2DLinkData.OneDimennameparamid).Value;
                            //还原配置中数据为null的情况
                            if (targetTable.Name == null)
                            {
                                targetTable.Name = string.Empty;
                            }
                            foreach (var attachRowParam in tableParam.RowParams[i].GetParamList())
                            {
                                ParamBase attachParam = attachRowParam.DeepClone(false);
                                if (attachRowParam.Id == table2DLinkData.OneDimennameparamid)
                                {
                                    //左右布局下，表名param要占据附属数据模板的位置，但不需显示
                                    attachParam.Visiable = false;
                                }
                                targetTable.AttachedData.Add(attachParam);
                            }
                        }
                    }
                }
                else
                {
                    // Save direction: the 1D table is emptied and gets one new row per 2D page, in
                    // page order.
                    tableParam.DeleteAllRows();
                    for (int i = 0; i < table2DProductFile.Table2D.TableParams.Count; i++)
                    {
                        tableParam.AddEmptyRow();
                        foreach (var attachParam in table2DProductFile.Table2D.TableParams[i].AttachedData)
                        {
                            // Each attached param is matched by id to a param in the new row; for
                            // the name param, the page's current Name is stored instead of its
                            // attached value, so a renamed page is saved under its new name.
                            ParamBase targetParam = tableParam.RowParams[i].GetParamList().Find(x => x.Id == attachParam.Id);
                            string value = attachParam.Value;
                            if (attachParam.Id == table2DLinkData.OneDimennameparamid)
                            {
                                value = table2DProductFile.Table2D.TableParams[i].Name;
                            }
                            targetParam.SetRamValue(value, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses every record and drops those with no registered file, links 2D and 1D tables,
        /// then builds one ParamStore per psGroupInfo entry through createParamStore, using
        /// getFileIds to list the files that belong to that key. A store is kept only if all of its
        /// file ids were parsed; otherwise it is disposed and warning is set to 1, and warning is
        /// left untouched when every store is complete. Any exception is logged, and the stores
        /// finished so far are returned.
        /// </summary>
        public List<ParamStore> ParseRcdbList(List<Rcdb2CLR.Rcdb2> rcdbs, List<ParamStoreKey> psGroupInfo, Func<string, List<int>> getFileIds, 
            Func<string, string, ParamStore> createParamStore, ref int warning)
        {
            var productFiles = new List<ProductFile>();
            var result = new List<ParamStore>();
            // A null group list gives an empty result without parsing any record.
            if (psGroupInfo == null)
            {
                return result;
            }
            try
            {
                foreach (var rcdb in rcdbs)
                {
                    ProductFile productFile = ParseRcdb(rcdb);
                    if (productFile != null)
                    {
                        productFiles.Add(productFile);
                    }
                }
                UpdateTable2DLinkData(productFiles);
                //文件根据ParamStoreGage然后进行分组
                //创建psGroupInfo数量的ParamStore
                foreach (var psKey in psGroupInfo)
                {
                    //当前ParamStoreKey对应多个FileID
                    var fileIds = getFileIds(psKey.Key);
                    // The store is created with an empty profile name, and any files
                    // createParamStore put in it are cleared so that it holds only the files
                    // listed for this key.
                    string profileName = "";
                    var paramStore = createParamStore(profileName, psKey.Key);
                    paramStore.ProductFiles.Clear();
                    // Seqo is the key description followed by the character 1, so description "A"
                    // gives "A1".
                    paramStore.Seqo = psKey.Description + "1";
                    bool allExist = true;
                    // Files are added in the order getFileIds returns them, and the first missing
                    // id stops the loop: with ids 5 and 9 where only 9 was parsed, the store is
                    // discarded at 5.
                    foreach (int pfID in fileIds)
                    {
                        if (productFiles.Exists(x => x.Id == pfID))
                        {
                            var productFile = productFiles.Find(x => x.Id == pfID);
                            paramStore.ProductFiles.Add(productFile);
                            continue;
                        }
                        allExist = false;
                        warning = 1;
                        break;
                    }
                    if (allExist)
                    {
                        result.Add(paramStore);
                    }
                    else
                    {
                        paramStore.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.ErrorFormat("[Exception]:ParseRcdbList", ex);
            }
            return result;
        }

        /// <summary>
        /// Reads each dblist element of the XML, builds a ProductFile from its listId attribute and
        /// fills the file's first table with one row per APRow element that has dbparam children,
        /// setting the param named by each paramId attribute to its value attribute. A file is
        /// returned only when it has at least one table and its element has at least one APRow
        /// child. Any exception, such as a missing attribute or an unparsable id, is logged and
        /// gives an empty list, so files already read are dropped too.
        /// </summary>
        private List<ProductFile> GetAP1DData(string APXmlDataFile)
        {
            try
            {
                List<ProductFile> lstProdFiles1D = new List<ProductFile>();
                foreach (XElement tableElement in XElement.Load(APXmlDataFile).Elements(APXMLData.dblist.ToString()))
                {
                    ProductFile product = new ProductFile(int.Parse(tableElement.Attribute(APXMLData.listId).Value));
                    if (product.Tables.Any())
                    {
                        TableParam tableParam = product.Tables[0];
                        if (tableParam == null)
                        {
                            continue;
                        }
                        var paramElements = tableElement.Elements(APXMLData.APRow.ToString());
                        if (paramElements.FirstOrDefault() != null)
                        {
                            foreach (XElement param in paramElements)
                            {
                                var values = param.Elements(APXMLData.dbparam.ToString());
                                if (values.FirstOrDefault() != null)
                                {
                                    // Each row is built from the table's data template, and only
                                    // the params named by dbparam elements are set on it.
                                    RowItemParam rowItem = new RowItemParam(tableParam.DataTemplate);
                                    foreach (XElement value in values)
                                    {
                                        int paramID = Convert.ToInt32(value.Attribute(APXMLData.paramId).Value);
                                        ParamBase pd = rowItem.GetParamByParamId(paramID);
                                        var vl = value.Attribute(APXMLData.value.ToString()).Value;
                                        pd.SetRamValue(vl.ToString(), false);
                                    }
                                    tableParam.RowParams.Add(rowItem);
                                }
                            }
                            lstProdFiles1D.Add(product);
                        }
                    }
                }
                return lstProdFiles1D;
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("GetAP1DData error :" + ex.ToString());
                return new List<ProductFile>();
            }
        }
        #region 使用Rcdb2DLL提供的接口解析文件

        /// <summary>
        /// Collects the record's block ids into a 255-entry array and passes each entry in order to
        /// ParseBlock.
        /// </summary>
        private void ParseRcdb2(Rcdb2 rcdb, ProductFile productFile, DBFile dbFile)
        {
            short[] blockIds = new short[255];
            rcdb.GetBlockIdList(ref blockIds);
            foreach (var blockId in blockIds)
            {
                ParseBlock(rcdb, blockId, productFile, dbFile);
            }
        }

        private void ParseBlock(Rcdb2 rcdb, int blockId, ProductFile productFile, DBFile dbFile)
        {
            // Horizontal and vertical 1D tables share one parser; block types matching none of the
            // cases are skipped without error.
            int blockType = rcdb.GetBlockType(blockId);
            switch (blockType)
            {
                case (int)BlockType.BasicBlockType:
                    ParseBlockBasic(rcdb, blockId, productFile, dbFile);
                    break;
                case (int)BlockType.Table1DBlockType:
                case (int)BlockType.Table1DVerBlockType:
                    ParseBlock1D(rcdb, blockId, productFile, dbFile);
                    break;
                case (int)BlockType.Table2DBlockType:
                    ParseBlock2D(rcdb, blockId, productFile, dbFile);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Reads the whole block as one byte array, decodes every param in the block layout and
        /// writes each value into the file's top-level param with the same id. Returns false when
        /// dbFile does not define the block, or when reading fails and the error is logged. Params
        /// that are assist params, have Len 0 or are missing from the layout keep their values.
        /// </summary>
        private bool ParseBlockBasic(Rcdb2 rcdb2, int blockId, ProductFile productFile, DBFile dbFile)
        {
            try
            {
                DBBlock dbBlock = dbFile.FindBlock(blockId);
                if (dbBlock == null)
                {
                    return false;
                }
                //获取数据的字节大小
                int rdblength = rcdb2.GetBlockSize(blockId);
                byte[] blockData = new byte[rdblength];
                rcdb2.GetBlockData(blockId, ref blockData);
                Dictionary<int, string> paramValues = GetParamValues(dbBlock, blockData);
                foreach (var param in productFile.Params)
                {
                    if (!param.IsAssistParam && param.Len != 0 && paramValues.ContainsKey(param.Id))
                    {
                        string value = paramValues[param.Id];
                        param.SetRamValue(value, false);
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.ErrorFormat("[Exception]:ParseBlockBasic --> blockId :{0},", ex, blockId.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces all rows of the file's table for this block with one row per entry of the
        /// record, decoding each entry with the block layout. Every row buffer is sized from entry
        /// 0, so all entries are read at that length. Returns false when the block has no
        /// definition or the file has no table for it; an exception after the rows were deleted
        /// leaves the table holding only the rows added so far.
        /// </summary>
        private bool ParseBlock1D(Rcdb2 rcdb2, int blockId, ProductFile productFile, DBFile dbFile)
        {
            try
            {
                DBBlock dbBlock = dbFile.FindBlock(blockId);
                if (dbBlock == null)
                {
                    return false;
                }
                var tableParam = productFile.Tables.FirstOrDefault(x => x.BlockID == blockId);
                if (tableParam == null)
                {
                    return false;
                }
                // Existing rows are removed first, so the table mirrors the record instead of
                // adding to rows already present.
                tableParam.DeleteAllRows();
                int allRowCount = rcdb2.GetBlockIeCount(blockId);
                int allRowlength = rcdb2.GetBlockIeSize(blockId, 0);
                for (int i = 0; i < allRowCount; i++)
                {
                    byte[] blockData = new byte[allRowlength];
                    rcdb2.GetBlockIeData(blockId, i, ref blockData);
                    var rowParam = tableParam.AddEmptyRow();
                    Dictionary<int, string> paramValues = GetParamValues(dbBlock, blockData);
                    foreach (var param in rowParam.GetParamList())
                    {
                        if (!param.IsAssistParam && param.Len != 0 && paramValues.ContainsKey(param.Id))
                        {
                            string value = paramValues[param.Id];
                            param.SetRamValue(value, false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.ErrorFormat("[Exception]:ParseBlock1D --> blockId :{0},", ex, blockId.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the file's 2D table with one page per outer entry of the block and one row per
        /// inner entry of each page. One buffer, sized once by GetBlockIeSize(blockId, 0, -1), is
        /// reused for every row; each read overwrites it before that row is decoded.
        /// </summary>
        private bool ParseBlock2D(Rcdb2 rcdb2, int blockId, ProductFile productFile, DBFile dbFile)
        {
            try
            {
                DBBlock dbBlock = dbFile.FindBlock(blockId);
                if (dbBlock == null)
                {
                    return false;
                }
                
                // Pages are cleared before the page count is checked, so a block with zero pages
                // still clears previously loaded pages and counts as success.
                productFile.Table2D.DeleteAllPages();
                int pageCount = rcdb2.GetBlockOeCount(blockId);
                if (pageCount <= 0)
                {
                    return true;
                }
                byte[] tableData = new byte[rcdb2.GetBlockIeSize(blockId, 0, -1)];
                for (int pageNum = 0; pageNum < pageCount; pageNum++)
                {
                    int rowNumber = rcdb2.GetBlockIeCount(blockId, pageNum);
                    TableParam tableParam2D = productFile.Table2D.AddPage(true);
                    for (int rowNum = 0; rowNum < rowNumber; rowNum++)
                    {
                        rcdb2.GetBlockIeData(blockId, pageNum, rowNum, ref tableData);
                        var rowParam2D = tableParam2D.AddEmptyRow();
                        Dictionary<int, string> paramValues = GetParamValues(dbBlock, tableData);
                        foreach (var param in rowParam2D.GetParamList())
                        {
                            if (!param.IsAssistParam && param.Len != 0 && paramValues.ContainsKey(param.Id))
                            {
                                string value = paramValues[param.Id];
                                param.SetRamValue(value, false);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.ErrorFormat("[Exception]:ParseBlock2D --> blockId :{0},", ex, blockId.ToString());
                return false;
            }
            return true;
        }
        #endregion


        #region 解析块数据
        /// <summary>
        /// Records where one parameter sits in a block buffer: its value type, its starting byte,
        /// its bit position for Bit params, and its length taken from the param's Len.
        /// </summary>
        private class ParamItem
        {
            public DataType DataType { get; set; }
            public int ByteOffset { get; set; }
            public int BitOffset { get; set; }
            public int DataLength { get; set; }
        }

        /// <summary>
        /// CreateParamPositionItems casts a param's numeric DataUnitType straight to this enum, so
        /// these numbers must match the configuration. No reader handles Union, so such params
        /// decode to an empty string.
        /// </summary>
        private enum DataType
        {
            Bit = 0,
            Char = 1,
            Short = 2,
            Int = 3,
            Float = 4,
            Byte = 5,
            Ushort = 6,
            Uint = 7,
            AsciiString = 8,
            UnicodeString = 9,
            Union = 10,
        }

        /// <summary>
        /// Decodes every param in the block layout from blockData into its display string, keyed by
        /// param id. The layout is rebuilt on each call, so for a 1D or 2D table it is recomputed
        /// for every row.
        /// </summary>
        private Dictionary<int, string> GetParamValues(DBBlock dbBlock, byte[] blockData)
        {
            var paramItems = GetParamPositionItems(dbBlock);
            Dictionary<int, string> paramValues = new Dictionary<int, string>();
            foreach (var vitem in paramItems)
            {
                string value = GetParamValue(vitem.Value, blockData, vitem.Key);
                paramValues.Add(vitem.Key, value);
            }
            return paramValues;
        }

        /// <summary>
        /// 从数据块中获取 参数的值
        /// </summary>
        /// <param name="paramItem"></param>
        /// <param name="blockData"></param>
        /// <returns></returns>
        private string GetParamValue(ParamItem paramItem, byte[] blockData)
        {
            string value = string.Empty;
            // Numeric and bit types go to their readers; Union and any unlisted value return the
            // empty string.
            switch (paramItem.DataType)
            {
                case DataType.Bit:
                    {
                        value = ReadBitParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Byte:
                    {
                        value = ReadByteParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Char:
                    {
                        value = ReadCharParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Ushort:
                    {
                        value = ReadUshortParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Short:
                    {
                        value = ReadShortParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Uint:
                    {
                        value = ReadUintParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Int:
                    {
                        value = ReadIntParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Float:
                    {
                        value = ReadFloatParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.UnicodeString:
                    {
                        byte[] paramValuestring = new byte[paramItem.DataLength * 2];
                        Array.Copy(blockData, paramItem.ByteOffset, paramValuestring, 0, paramItem.DataLength * 2);
                        value = Encoding.Unicode.GetString(paramValuestring).Trim('\0');
                        break;
                    }
                case DataType.AsciiString:
                    {
                        byte[] paramValuestring = new byte[paramItem.DataLength];
                        Array.Copy(blockData, paramItem.ByteOffset, paramValuestring, 0, paramItem.DataLength);
                        value = Encoding.ASCII.GetString(paramValuestring).Trim('\0');
                        break;
                    }
            }
            return value;
        }


        /// <summary>
        /// 从数据块中获取 参数的值
        /// </summary>
        /// <param name="paramItem"></param>
        /// <param name="blockData"></param>
        /// <returns></returns>
        private string GetParamValue(ParamItem paramItem, byte[] blockData, int paramId)
        {
            string value = string.Empty;
            // Decodes the same way as the two-argument overload, except that an AsciiString with
            // param id 6132 is shown as uppercase hex of all its bytes instead of as text.
            switch (paramItem.DataType)
            {
                case DataType.Bit:
                    {
                        value = ReadBitParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Byte:
                    {
                        value = ReadByteParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Char:
                    {
                        value = ReadCharParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Ushort:
                    {
                        value = ReadUshortParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Short:
                    {
                        value = ReadShortParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Uint:
                    {
                        value = ReadUintParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Int:
                    {
                        value = ReadIntParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.Float:
                    {
                        value = ReadFloatParamValue(blockData, paramItem);
                        break;
                    }
                case DataType.UnicodeString:
                    {
                        // For UnicodeString, DataLength counts characters, so 4 characters copy 8
                        // bytes; they are decoded as UTF-16 little endian, and NUL characters are
                        // trimmed from both ends.
                        byte[] paramValuestring = new byte[paramItem.DataLength * 2];
                        Array.Copy(blockData, paramItem.ByteOffset, paramValuestring, 0, paramItem.DataLength * 2);
                        value = Encoding.Unicode.GetString(paramValuestring).Trim('\0');
                        break;
                    }
                case DataType.AsciiString:
                    {
                        byte[] paramValuestring = new byte[paramItem.DataLength];
                        Array.Copy(blockData, paramItem.ByteOffset, paramValuestring, 0, paramItem.DataLength);
                        if (paramId == 6132) 
                        {
                            for (int i = 0; i < paramValuestring.Length; i++)
                            {
                                // Two hex digits per byte with no separator, so bytes 0x0A and
                                // 0xFF give "0AFF"; nothing is trimmed, so padding shows as 00
                                // pairs.
                                value += paramValuestring[i].ToString("X2");
                            }
                        }
                        else
                        {
                            value = Encoding.ASCII.GetString(paramValuestring).Trim('\0');
                        }
                        break;
                    }
            }
            return value;
        }

        /// <summary>
        /// 从数据块中获取参数（Bit类型）的值。
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramItem"></param>
        /// <returns></returns>
        private string ReadBitParamValue(byte[] blockData, ParamItem paramItem)
        {
            // Returns empty when ByteOffset + DataLength / 8 is not below the buffer length; for
            // example, ByteOffset 10 with DataLength 3 in a 12-byte buffer passes, because 10 + 0
            // < 12.
            if ((paramItem.ByteOffset + paramItem.DataLength / 8) >= blockData.Length)
            {
                return string.Empty;
            }

            UInt64 value = 0;
            // Eight bytes from ByteOffset are read with BitConverter; near the end of the buffer,
            // the remaining bytes are first copied into a zeroed 8-byte array so the read stays in
            // range.
            if (blockData.Length < paramItem.ByteOffset + sizeof(UInt64))
            {
                byte[] data = new byte[sizeof(UInt64)];
                for (int i = paramItem.ByteOffset; i < blockData.Length; i++)
                {
                    data[i - paramItem.ByteOffset] = blockData[i];
                }
                value = BitConverter.ToUInt64(data, 0);
            }
            else
            {
                value = BitConverter.ToUInt64(blockData, paramItem.ByteOffset);
            }

            // The left shift drops the bits above the field and the right shift drops the bits
            // below it. For BitOffset 3 and DataLength 2, the value is shifted left by 59 and then
            // right by 62, leaving bits 3 and 4 as a number from 0 to 3.
            value = value << (sizeof(ulong) * 8 - paramItem.BitOffset - paramItem.DataLength);
            value = value >> (sizeof(ulong) * 8 - paramItem.DataLength);//进位符的个数>offset,所以进位符替代了没用的字节占的位置。
            return value.ToString();
        }

        /// <summary>
        /// 从数据块中获取参数（Byte类型）的值。
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramItem"></param>
        /// <returns></returns>
        private string ReadByteParamValue(byte[] blockData, ParamItem paramItem)
        {
            // A single byte prints as unsigned decimal; longer fields print as space-separated
            // two-digit hex, so bytes 1 and 171 give "01 AB".
            if (paramItem.DataLength <= 1)
            {
                return blockData[paramItem.ByteOffset].ToString();
            }

            StringBuilder value = new StringBuilder();
            byte[] byteValue = new byte[paramItem.DataLength];
            for (int i = 0; i < paramItem.DataLength; i++)
            {
                byteValue[i] = blockData[paramItem.ByteOffset + i];
                value.AppendFormat("{0:X2} ", byteValue[i]);
            }
            return value.ToString().Trim();
        }

        /// <summary>
        /// 从数据块中获取参数（Char类型）的值。
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramItem"></param>
        /// <returns></returns>
        private string ReadCharParamValue(byte[] blockData, ParamItem paramItem)
        {
            // Works like the byte reader, but a single byte is read as signed, so 0xFF gives "-1".
            if (paramItem.DataLength <= 1)
            {
                return ((sbyte)blockData[paramItem.ByteOffset]).ToString();
            }

            StringBuilder value = new StringBuilder();
            byte[] byteValue = new byte[paramItem.DataLength];
            for (int i = 0; i < paramItem.DataLength; i++)
            {
                byteValue[i] = blockData[paramItem.ByteOffset + i];
                value.AppendFormat("{0:X2} ", byteValue[i]);
            }
            return value.ToString().Trim();
        }

        /// <summary>
        /// 从数据块中获取参数（Ushort类型）的值。
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramItem"></param>
        /// <returns></returns>
        private string ReadUshortParamValue(byte[] blockData, ParamItem paramItem)
        {
            // DataLength counts values, not bytes. One value prints in decimal; more values are
            // read 2 bytes apart and printed as four-digit hex separated by spaces, so values 1
            // and 16 give "0001 0010".
            if (paramItem.DataLength <= 1)
            {
                return BitConverter.ToUInt16(blockData, paramItem.ByteOffset).ToString();
            }

            StringBuilder value = new StringBuilder();
            ushort[] ushortValue = new ushort[paramItem.DataLength];
            for (int i = 0; i < paramItem.DataLength; i++)
            {
                ushortValue[i] = BitConverter.ToUInt16(blockData, paramItem.ByteOffset + i * 2);
                value.AppendFormat("{0:X4} ", ushortValue[i]);
            }
            return value.ToString().Trim();
        }

        /// <summary>
        /// 从数据块中获取参数（Short类型）的值。
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramItem"></param>
        /// <returns></returns>
        private string ReadShortParamValue(byte[] blockData, ParamItem paramItem)
        {
            // Like the ushort reader, but a single value is signed; in the multi-value form, X4 on
            // a short prints its two's complement bits, so -1 gives FFFF.
            if (paramItem.DataLength <= 1)
            {
                return BitConverter.ToInt16(blockData, paramItem.ByteOffset).ToString();
            }

            StringBuilder value = new StringBuilder();
            short[] ushortValue = new short[paramItem.DataLength];
            for (int i = 0; i < paramItem.DataLength; i++)
            {
                ushortValue[i] = BitConverter.ToInt16(blockData, paramItem.ByteOffset + i * 2);
                value.AppendFormat("{0:X4} ", ushortValue[i]);
            }
            return value.ToString().Trim();
        }

        /// <summary>
        /// 从数据块中获取参数（Uint类型）的值。
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramItem"></param>
        /// <returns></returns>
        private string ReadUintParamValue(byte[] blockData, ParamItem paramItem)
        {
            // The multi-value form reads 4 bytes per value and prints eight hex digits for each.
            if (paramItem.DataLength <= 1)
            {
                return BitConverter.ToUInt32(blockData, paramItem.ByteOffset).ToString();
            }

            StringBuilder value = new StringBuilder();
            uint[] ushortValue = new uint[paramItem.DataLength];
            for (int i = 0; i < paramItem.DataLength; i++)
            {
                ushortValue[i] = BitConverter.ToUInt32(blockData, paramItem.ByteOffset + i * 4);
                value.AppendFormat("{0:X8} ", ushortValue[i]);
            }
            return value.ToString().Trim();
        }

        /// <summary>
        /// 从数据块中获取参数（Int类型）的值。
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramItem"></param>
        /// <returns></returns>
        private string ReadIntParamValue(byte[] blockData, ParamItem paramItem)
        {
            // Signed in the single-value form; in the multi-value form, hex shows two's
            // complement, so -1 gives FFFFFFFF.
            if (paramItem.DataLength <= 1)
            {
                return BitConverter.ToInt32(blockData, paramItem.ByteOffset).ToString();
            }

            StringBuilder value = new StringBuilder();
            int[] ushortValue = new int[paramItem.DataLength];
            for (int i = 0; i < paramItem.DataLength; i++)
            {
                ushortValue[i] = BitConverter.ToInt32(blockData, paramItem.ByteOffset + i * 4);
                value.AppendFormat("{0:X8} ", ushortValue[i]);
            }
            return value.ToString().Trim();
        }

        /// <summary>
        /// 从数据块中获取参数（Float类型）的值。
        /// </summary>
        /// <param name="blockData"></param>
        /// <param name="paramItem"></param>
        /// <returns></returns>
        private string ReadFloatParamValue(byte[] blockData, ParamItem paramItem)
        {
            // One value uses the default float formatting of the current culture; several values
            // use four decimals each, so 1.5 gives 1.5000.
            if (paramItem.DataLength <= 1)
            {
                return BitConverter.ToSingle(blockData, paramItem.ByteOffset).ToString();
            }

            StringBuilder value = new StringBuilder();
            float[] ushortValue = new float[paramItem.DataLength];
            for (int i = 0; i < paramItem.DataLength; i++)
            {
                ushortValue[i] = BitConverter.ToSingle(blockData, paramItem.ByteOffset + i * 4);
                value.AppendFormat("{0:0.0000} ", ushortValue[i]);
            }
            return value.ToString().Trim();
        }

        /// <summary>
        /// Returns a freshly built layout on every call; nothing is cached.
        /// </summary>
        private Dictionary<int, ParamItem> GetParamPositionItems(DBBlock dbBlock)
        {
            return CreateParamPositionItems(dbBlock);
        }

        /// <summary>
        /// Builds the decoding layout of a block: one entry per param that is neither an assist
        /// param nor of Len 0, with its byte offset from DBConfigCommon and, for Bit params, its
        /// bit offset. Len is stored as DataLength for every type, so it counts bits for Bit,
        /// characters for strings and values for the numeric readers. A block with no params gives
        /// an empty dictionary, so no param gets a value.
        /// </summary>
        private Dictionary<int, ParamItem> CreateParamPositionItems(DBBlock dbBlock)
        {
            Dictionary<int, ParamItem> paramsPositions = new Dictionary<int, ParamItem>();
            if (dbBlock.Params == null || !dbBlock.Params.Any())
            {
                return paramsPositions;
            }
            foreach (var param in dbBlock.Params)
            {
                if (param.IsAssistParam)
                {
                    continue;
                }
                if (param.Len == 0)
                {
                    continue;
                }
                int byteOffset = DBConfigCommon.CalulateParamOffset(param, dbBlock);
                ParamItem paramItem = new ParamItem();
                paramItem.DataType = (DataType)param.DataUnitType;
                paramItem.ByteOffset = byteOffset;
                // The entry is added before its bit fields are set, but it is the same object, so
                // later assignments still reach the dictionary. A repeated param id throws here.
                paramsPositions.Add(param.Id, paramItem);
                if (paramItem.DataType == DataType.Bit)
                {
                    int bitOffset = DBConfigCommon.GetBitParamBitOffset(param, dbBlock);
                    paramItem.BitOffset = bitOffset;
                    paramItem.DataLength = param.Len;
                }
                else
                {
                    paramItem.DataLength = param.Len;
                }
            }

            return paramsPositions;
        }
        #endregion

        
    }
}
