/*
 * Turns device configuration data into ProductFile objects from two sources: binary RCDB
 * containers read through Rcdb2, and an XML parameter file. For RCDB, the region ID selects a
 * DBFile, and each block ID is dispatched by block type to a basic, 1D (rows) or 2D (pages of
 * rows) parser. Each raw byte buffer is decoded by GetParamValues into a map from param ID to
 * string, using per-block layouts cached in _blockParamItems. The resulting strings are written
 * into params with matching IDs through SetRamValue. ParseRcdbList parses a batch, links 1D tables
 * to 2D tables through UpdateTable2DLinkData, and then groups the files into ParamStores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNet.Log4Net.LogBuilder;
using Rcdb2CLR;
using System.Text;
using WELRITO.Data.ProductDataService;
using WELRITO.Data.BusinessData;
using DBService.DBData;
using WELRITO.DataBaseService;
using System.Xml;
using System.Xml.Linq;

namespace WELRITO.Data.DataParseService
{
    public class DataParserService
    {
        /// <summary>
        /// Creates the single shared instance lazily. The outer null check skips the lock once the
        /// instance exists. The inner check under _thisLock stops two threads that both saw null
        /// from each building an instance.
        /// </summary>
        public static DataParserService Instance
        {
            get
            {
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
                return DataParserService._instance;
            }
        }

        /// <summary>
        /// Values are produced by casting param.DataUnitType in CreateParamPositionItems, so
        /// declaration order fixes the numeric codes (Bit = 0 through Union = 10); reordering
        /// members changes how every stored type code is decoded. Union has no case in either
        /// GetParamValue overload, so such params decode to an empty string.
        /// </summary>
        private enum DataType
        {
            Bit,
            Char,
            Short,
            Int,
            Float,
            Byte,
            Ushort,
            Uint,
            AsciiString,
            UnicodeString,
            Union,
        }

        /// <summary>
        /// Position of one param inside a block buffer. DataLength is an element count for numeric
        /// types, a character count for strings and a bit count for Bit; BitOffset is set only for
        /// Bit params.
        /// </summary>
        private class ParamItem
        {
            public DataType DataType { get; set; }
            public int ByteOffset { get; set; }
            public int BitOffset { get; set; }
            public int DataLength { get; set; }
        }

        /// <summary>
        /// Layout cache keyed by DBBlock.Id, then by param ID, and filled on first use by
        /// GetParamPositionItems. It lives as long as the singleton, so a block's layout is
        /// computed once and later changes to that DBBlock's params are not seen.
        /// </summary>
        private Dictionary<int, Dictionary<int, ParamItem>> _blockParamItems = new Dictionary<int, Dictionary<int, ParamItem>>();
        private static DataParserService _instance = null;
        private static object _thisLock = new object();

        #region Parser RCDB Data

        /// <summary>
        /// Returns null when no DBFile matches the container's region ID; ParseRcdbList drops such
        /// nulls rather than failing.
        /// </summary>
        public ProductFile ParseRcdb(Rcdb2 rcdb)
        {
            int regionId = rcdb.GetRegionID();
            DBFile dbFile = DataBaseAdapter.Instance.FindFile(regionId);
            if (dbFile == null) return null;

            ProductFile productFile = new ProductFile(dbFile);
            ParseRcdb2(rcdb, productFile, dbFile);

            return productFile;
        }

        /// <summary>
        /// Wraps each ProductFile read from the XML in its own ParamStore, keyed by the file ID as
        /// text. If the XML cannot be read, GetAP1DData logs the error and returns an empty list,
        /// so the result is empty rather than an exception.
        /// </summary>
        public List<ParamStore> ParseAPFile(string apFilePath)
        {
            var ret = new List<ParamStore>();
            var rows = GetAP1DData(apFilePath);
            foreach(var pf in rows)
            {
                var paramStore = new ParamStore() { IsAPParamStore = true};
                paramStore.Key = pf.Id.ToString();
                paramStore.ProductFiles.Add(pf);
                ret.Add(paramStore);
            }

            return ret;
        }


        /// <summary>
        /// For each link record, pairs a 2D file with a 1D file that holds the linked block. With
        /// isLoad true, the 1D table's template and rows are copied into the 2D table's attach
        /// template and pages. With isLoad false, the 1D rows are rebuilt from the pages' attached
        /// data. Records whose files or table are absent are skipped, and when several files share
        /// an ID the first one wins.
        /// </summary>
        public void UpdateTable2DLinkData(List<ProductFile> productFiles, bool isLoad = true)
        {
            // Without link records there is nothing to pair, so both directions become no-ops.
            if (WELRITO.DataBaseService.DataBaseAdapter.Instance.Table2DLinkDatas == null
                                   )
                return;
            foreach (var table2DLinkData in WELRITO.DataBaseService.DataBaseAdapter.Instance.Table2DLinkDatas)
            {
                ProductFile twoDimentionFile = productFiles.FirstOrDefault(x => x.Id == table2DLinkData.TwoDimenFileId);
                if (twoDimentionFile != null && twoDimentionFile.Table2D != null)
                {
                    // The 1D file must match on ID and also contain a table for the linked block,
                    // so a file with the right ID but no such table is passed over.
                    ProductFile oneDimentionFile = productFiles.FirstOrDefault(x => x.Id == table2DLinkData.OneDimenFileId && x.Tables.Exists(y=> y.BlockID == table2DLinkData.OneDimenBlockId));
                    if (oneDimentionFile != null)
                    {
                        TableParam linkTable = oneDimentionFile.Tables.FirstOrDefault(x => x.BlockID == table2DLinkData.OneDimenBlockId);
                        if (linkTable != null)
                        {
                            // Marked as attached before the direction branch, so both load and
                            // save flag the table.
                            linkTable.IsAttached = true;
                            if (isLoad)
                            {
                                #region Update AttachDataTemplate

                                // Cleared before rebuilding so repeated loads replace the template
                                // instead of appending duplicates.
                                twoDimentionFile.Table2D.AttachDataTemplate.Clear();
                                foreach (var p in linkTable.DataTemplate.GetParamList())
                                {
                                    // Every template param is cloned, but the one named by
                                    // OneDimennameparamid is hidden and also supplies MaxNameLen
                                    // and NameTemplate. Those two values are read from the source
                                    // param p, not from the clone.
                                    if (p.Id != table2DLinkData.OneDimennameparamid)
                                    {
                                        ParamBase pClone = p.DeepClone();
                                        twoDimentionFile.Table2D.AttachDataTemplate.Add(pClone);
                                    }
                                    else
                                    {
                                        ParamBase pClone = p.DeepClone();

                                        pClone.Visiable = false;
                                        twoDimentionFile.Table2D.AttachDataTemplate.Add(pClone);
                                        twoDimentionFile.Table2D.MaxNameLen = p.Len;
                                        twoDimentionFile.Table2D.NameTemplate = p.CurrentValue == null ? string.Empty : p.CurrentValue.ToString();
                                    }
                                }
                                #endregion

                                #region Update AttachDatas

                                // Rows map one-to-one onto pages, so copying happens only when the
                                // counts match. For example, 4 rows and 4 pages give page 2 the
                                // name and params of row 2; 4 rows and 3 pages copy nothing,
                                // leaving the pages' attached data as it was even though the
                                // template above was refreshed.
                                if (linkTable.RowParams != null && linkTable.RowParams.Any() && linkTable.Count == twoDimentionFile.Table2D.TableParams.Count)
                                {
                                    for (int i = 0; i < linkTable.Count; i++)
                                    {
                                        var table = twoDimentionFile.Table2D.TableParams[i];
                                        table.AttachedData.Clear();
                                        // The page name comes from the row's name param; a null
                                        // value becomes an empty string so later string use does
                                        // not meet null.
                                        table.Name = linkTable.RowParams[i].GetParamByParamId(table2DLinkData.OneDimennameparamid).Value;
                                        if(table.Name == null)
                                        {
                                            table.Name = string.Empty;
                                        }
                                        foreach (var p in linkTable.RowParams[i].GetParamList())
                                        {
                                            // Cloned so that later edits to a page's attached data
                                            // do not change the 1D row it came from.
                                            ParamBase pClone = p.DeepClone();

                                            if (p.Id == table2DLinkData.OneDimennameparamid)
                                            {
                                                pClone.Visiable = false;
                                            }
                                            table.AttachedData.Add(pClone);
                                        }
                                    }
                                }

                                #endregion
                            }
                            else
                            {
                                // Save direction: the 1D table is emptied and rebuilt with one row
                                // per page, in page order. Each attached param's value is written
                                // into the row param with the same ID.
                                linkTable.DeleteAllRows();
                                for (int i = 0; i < twoDimentionFile.Table2D.TableParams.Count; i++)
                                {
                                    var mainRow = linkTable.AddEmptyRow();
                                    foreach (var attachParam in twoDimentionFile.Table2D.TableParams[i].AttachedData)
                                    {
                                        var param = linkTable.RowParams[i].GetParamList().Find(x => x.Id == attachParam.Id);
                                        string v = attachParam.Value;
                                        // The name param takes its value from the page Name rather
                                        // than from the attached copy, so renaming a page is
                                        // carried back into the 1D row.
                                        if (attachParam.Id == table2DLinkData.OneDimennameparamid)
                                        {
                                            v = twoDimentionFile.Table2D.TableParams[i].Name;
                                        }
                                        param.SetRamValue(v, false);
                                    }
                                }
                            }
                            
                        }
                    }
                }
            }
        }
   
        /// <summary>
        /// Parses every container, links tables, and then builds one ParamStore per group key
        /// through createParamStore, filling it with files in the order returned by getFileIds. A
        /// group that lists any file ID not parsed is disposed and sets warning to 1; other groups
        /// still proceed. warning is never reset here, so the caller's starting value stands when
        /// nothing is missing. An exception is logged and ends the loop, returning the stores built
        /// so far.
        /// </summary>
        public List<ParamStore> ParseRcdbList(List<Rcdb2> rcdbs, List<ParamStoreKey> psGroupInfo,
            Func<string, List<int>> getFileIds, Func<string,string, ParamStore> createParamStore, ref int warning)
        {
            List<ProductFile> files = new List<ProductFile>();
            List<ParamStore> paramStores = new List<ParamStore>();
            // A null group list returns an empty result before any container is parsed.
            if (psGroupInfo == null) return paramStores;

            try
            {
                foreach (var rcdb in rcdbs)
                {
                    var pf = ParseRcdb(rcdb);
                    if(pf!= null)
                    {
                        files.Add(pf);
                    }
                }

                UpdateTable2DLinkData(files);
                foreach(var psGroup in psGroupInfo)
                {
                    List<int> filds = getFileIds(psGroup.Key);
                    var parm = createParamStore("", psGroup.Key);
                    // The store from the factory may already hold files; clearing it leaves only
                    // the files this group names.
                    parm.ProductFiles.Clear();

                    // For example, a Description of "Main" gives a Seqo of "Main1".
                    parm.Seqo = psGroup.Description + "1";
                  
                    bool existfield = true;
                    foreach (var pfID in filds)
                    {
                        if (files.Exists(x => x.Id == pfID))
                        {
                            parm.ProductFiles.Add(files.Find(x => x.Id == pfID));
                        }
                        else
                        {
                            existfield = false;
                            warning = 1;
                            // The first missing ID decides the outcome, so the remaining IDs of
                            // this group are not checked.
                            break;
                        }
                    }

                    if(existfield)
                    {
                        paramStores.Add(parm);
                    }
                    else
                    {
                        parm.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("[Exception]:ParseRcdbList", ex);
            }

            return paramStores;
        }

        #endregion

        #region AP 1D Parameter and Table Parameter
        /// <summary>
        /// Expects a root element holding dblist elements, each with a listId attribute and APRow
        /// children of dbparam elements. A ProductFile is built from each listId, and each APRow
        /// becomes a row of that file's first table only. A dbparam's paramId attribute selects the
        /// row param and its value attribute is written into it. Any exception discards all results
        /// and returns an empty list.
        /// </summary>
        private List<ProductFile> GetAP1DData(string APXmlDataFile)
        {
            try
            {
                List<ProductFile> productFiles = new List<ProductFile>();

                // With DTD processing ignored and no resolver, the reader does not act on DTDs and
                // does not fetch external resources referenced by the file.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                XElement xe;
                using (var reader = XmlReader.Create(APXmlDataFile, readerSettings))
                {
                    xe = XElement.Load(reader);
                }
               
                var dbLists = xe.Elements(APXMLData.dblist.ToString());
                foreach(var list in dbLists)
                {
                    // A dblist without listId, or with a non-numeric one, throws here and ends up
                    // in the catch, which drops every file.
                    string dbFileId = list.Attribute(APXMLData.listId).Value;

                    var dbFile = new ProductFile(Int32.Parse(dbFileId));
                    if(dbFile.Tables.Any())
                    {
                        var tableParam = dbFile.Tables[0];
                        if (tableParam != null)
                        {
                            var apRows = list.Elements(APXMLData.APRow.ToString());
                            // A list with no APRow elements is not returned, even though its
                            // ProductFile was built.
                            if(apRows.FirstOrDefault() != null)
                            {
                                foreach(var apRow in apRows)
                                {
                                    var dbParam = apRow.Elements(APXMLData.dbparam.ToString());
                                    // An APRow with no dbparam children adds no row, so empty rows
                                    // never enter the table.
                                    if(dbParam.FirstOrDefault() == null)
                                    {
                                        continue;
                                    }

                                    // Each row starts from the table's DataTemplate, so params
                                    // absent from the XML keep their template values.
                                    var rowParam = new RowItemParam(tableParam.DataTemplate);
                                    foreach(var param in dbParam)
                                    {
                                        int dbParamId = Convert.ToInt32(param.Attribute(APXMLData.paramId).Value);
                                        var rowParamItem = rowParam.GetParamByParamId(dbParamId);
                                        var paramItemValue = param.Attribute(APXMLData.value.ToString()).Value;
                                        rowParamItem.SetRamValue(paramItemValue.ToString(), false);
                                    }

                                    tableParam.RowParams.Add(rowParam);
                                }

                                productFiles.Add(dbFile);
                            }
                        }
                    }
                 }

                return productFiles;
            }
            catch (Exception ex)
            {
                Logger.Error("GetAP1DData error :" + ex.ToString());
                return new List<ProductFile>();
            }
        }
#endregion

        #region ParseRcdb

        /// <summary>
        /// The ID buffer is fixed at 255 entries, which caps how many blocks a container can
        /// report. Every slot is passed on to ParseBlock, whatever GetBlockIdList wrote into it.
        /// </summary>
        private void ParseRcdb2(Rcdb2 rcdb, ProductFile productFile, DBFile dbFile)
        {
            short[] blockIds = new short[255];
            rcdb.GetBlockIdList(ref blockIds);
            foreach (int blockId in blockIds)
            {
                ParseBlock(rcdb, blockId, productFile, dbFile);
            }
        }

        private void ParseBlock(Rcdb2 rcdb, int blockId, ProductFile productFile, DBFile dbFile)
        {
            // Type 0 is a single-record block, 1 and 3 are row tables, and 2 is a paged table; any
            // other type is ignored. The parsers' true/false results are not used here, so a
            // failed block does not stop the remaining blocks.
            int blockType = rcdb.GetBlockType(blockId);
            switch (blockType)
            {
                case 0:
                    ParseBlockBasic(rcdb, blockId, productFile, dbFile);
                    break;
                case 1:
                case 3:
                    ParseBlock1D(rcdb, blockId, productFile, dbFile);
                    break;
                case 2:
                    ParseBlock2D(rcdb, blockId, productFile, dbFile);
                    break;
            }
        }

        /// <summary>
        /// Reads the whole block as one buffer and writes each decoded value into the file-level
        /// param with the same ID. Returns false when the block is not in the database description
        /// or when decoding throws. The throw is logged, and params set before the failure keep
        /// their new values.
        /// </summary>
        private bool ParseBlockBasic(Rcdb2 rcdb2, int blockId, ProductFile productFile, DBFile dbFile)
        {
            try
            {
                DBBlock dbBlock = dbFile.FindBlock(blockId);
                if (dbBlock == null) return false;

                int blockSize = rcdb2.GetBlockSize(blockId);
                byte[] blockData = new byte[blockSize];
                rcdb2.GetBlockData(blockId, ref blockData);
                Dictionary<int, string> paramValues = GetParamValues(dbBlock, blockData);

                foreach (var p in productFile.Params)
                {
                    // Assist and zero-length params are skipped, the same filter
                    // CreateParamPositionItems uses. Every param that passes therefore has a
                    // decoded value, unless its ID is missing from the block.
                    if (!p.IsAssistParam && p.Len != 0 && paramValues.ContainsKey(p.Id))
                    {
                        p.SetRamValue(paramValues[p.Id], false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("[Exception]:ParseBlockBasic --> blockId :{0},", ex, blockId.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each IE of the block becomes one table row, in IE order; for example, an IE count of 3
        /// yields 3 rows. Existing rows are deleted first, so re-parsing replaces the table rather
        /// than appending to it.
        /// </summary>
        private bool ParseBlock1D(Rcdb2 rcdb2, int blockId, ProductFile productFile, DBFile dbFile)
        {
            try
            {
                DBBlock dbBlock = dbFile.FindBlock(blockId);
                if (dbBlock == null) return false;

                TableParam tableParam = productFile.Tables.FirstOrDefault(x => x.BlockID == blockId);
                if (tableParam == null)
                {
                    return false;
                }

                tableParam.DeleteAllRows();

                int ieCount = rcdb2.GetBlockIeCount(blockId);
                // The size is read once, from IE 0, and used for every IE, so all IEs in a block
                // are treated as the same size.
                int ieSize = rcdb2.GetBlockIeSize(blockId, 0);
                for (int ieIndex = 0; ieIndex < ieCount; ieIndex++)
                {
                    byte[] blockData = new byte[ieSize];
                    rcdb2.GetBlockIeData(blockId, ieIndex, ref blockData);
                    var row = tableParam.AddEmptyRow();

                    Dictionary<int, string> paramValues = GetParamValues(dbBlock, blockData);
                    foreach (var param in row.GetParamList())
                    {
                        if (!param.IsAssistParam && param.Len != 0 && paramValues.ContainsKey(param.Id))
                        {
                            param.SetRamValue(paramValues[param.Id], false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("[Exception]:ParseBlock1D --> blockId :{0},", ex, blockId.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each OE of the block becomes a page added through AddPage(true), and each IE within that
        /// OE becomes a row of that page. Existing pages are deleted first. With no OEs, Table2D is
        /// left empty and the call still returns true.
        /// </summary>
        private bool ParseBlock2D(Rcdb2 rcdb2, int blockId, ProductFile productFile, DBFile dbFile)
        {
            try
            {
                DBBlock dbBlock = dbFile.FindBlock(blockId);
                if (dbBlock == null) return false;

                productFile.Table2D.DeleteAllPages();

                int pageCount = rcdb2.GetBlockOeCount(blockId);

                if (pageCount <= 0)
                    return true;

                int ieSize = rcdb2.GetBlockIeSize(blockId, 0, -1);
                // One buffer is reused for every IE. This works because GetParamValues turns its
                // contents into strings before the next GetBlockIeData call overwrites it.
                byte[] blockData = new byte[ieSize];

                for (int pageIndex = 0; pageIndex < pageCount; pageIndex++)
                {
                    int ieCount = rcdb2.GetBlockIeCount(blockId, pageIndex);
                    TableParam tableParam = productFile.Table2D.AddPage(true);
                    for (int ieIndex = 0; ieIndex < ieCount; ieIndex++)
                    {
                        rcdb2.GetBlockIeData(blockId, pageIndex, ieIndex, ref blockData);
                        var row = tableParam.AddEmptyRow();

                        Dictionary<int, string> paramValues = GetParamValues(dbBlock, blockData);
                        foreach (var param in row.GetParamList())
                        {
                            if (!param.IsAssistParam && param.Len != 0 && paramValues.ContainsKey(param.Id))
                            {
                                param.SetRamValue(paramValues[param.Id], false);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("[Exception]:ParseBlock2D --> blockId :{0},", ex, blockId.ToString());
                return false;
            }

            return true;
        }
        #endregion

        #region Union Param

        #region Get Param Values
        /// <summary>
        /// Decodes one record buffer into a map of param ID to display string, using the cached
        /// layout for its block. The map holds only params that are neither assist nor zero-length.
        /// A duplicate param ID in dbBlock.Params throws when the layout is built, and the calling
        /// block parser catches and logs that exception.
        /// </summary>
        private Dictionary<int, string> GetParamValues(DBBlock dbBlock, byte[] blockData)
        {
            var paramItems = GetParamPositionItems(dbBlock);
            Dictionary<int, string> paramValues = new Dictionary<int, string>();

            foreach (var p in paramItems)
            {
                string paramValue = GetParamValue(p.Value, blockData, p.Key);
                paramValues.Add(p.Key, paramValue);
            }

            return paramValues;
        }

        /// <summary>
        /// Decodes the same way as the three-argument overload, except that every AsciiString is
        /// read as text.
        /// </summary>
        private string GetParamValue(ParamItem paramItem, byte[] blockData)
        {
            string value = string.Empty;
            switch (paramItem.DataType)
            {
                case DataType.Bit:
                    value = ReadBitParamValue(blockData, paramItem);
                    break;
                case DataType.Byte:
                    value = ReadByteParamValue(blockData, paramItem);
                    break;
                case DataType.Char:
                    value = ReadCharParamValue(blockData, paramItem);
                    break;
                case DataType.Ushort:
                    value = ReadUshortParamValue(blockData, paramItem);
                    break;
                case DataType.Short:
                    value = ReadShortParamValue(blockData, paramItem);
                    break;
                case DataType.Uint:
                    value = ReadUintParamValue(blockData, paramItem);
                    break;
                case DataType.Int:
                    value = ReadIntParamValue(blockData, paramItem);
                    break;
                case DataType.Float:
                    value = ReadFloatParamValue(blockData, paramItem);
                    break;
                case DataType.UnicodeString:
                    {
                        byte[] buf = new byte[paramItem.DataLength * 2];
                        Array.Copy(blockData, paramItem.ByteOffset, buf, 0, paramItem.DataLength * 2);
                        // DataLength counts UTF-16 characters at 2 bytes each, so a length of 4
                        // copies 8 bytes. Trim removes NUL padding at both ends but keeps interior
                        // NULs.
                        value = Encoding.Unicode.GetString(buf).Trim('\0');
                    }
                    break;
                case DataType.AsciiString:
                    {
                        byte[] buf = new byte[paramItem.DataLength];
                        Array.Copy(blockData, paramItem.ByteOffset, buf, 0, paramItem.DataLength);
                        value = Encoding.ASCII.GetString(buf).Trim('\0');
                    }
                    break;
            }
            return value;
        }

        private string GetParamValue(ParamItem paramItem, byte[] blockData, int paramId)
        {
            string value = string.Empty;
            switch (paramItem.DataType)
            {
                case DataType.Bit:
                    value = ReadBitParamValue(blockData, paramItem);
                    break;
                case DataType.Byte:
                    value = ReadByteParamValue(blockData, paramItem);
                    break;
                case DataType.Char:
                    value = ReadCharParamValue(blockData, paramItem);
                    break;
                case DataType.Ushort:
                    value = ReadUshortParamValue(blockData, paramItem);
                    break;
                case DataType.Short:
                    value = ReadShortParamValue(blockData, paramItem);
                    break;
                case DataType.Uint:
                    value = ReadUintParamValue(blockData, paramItem);
                    break;
                case DataType.Int:
                    value = ReadIntParamValue(blockData, paramItem);
                    break;
                case DataType.Float:
                    value = ReadFloatParamValue(blockData, paramItem);
                    break;
                case DataType.UnicodeString:
                    {
                        byte[] buf = new byte[paramItem.DataLength * 2];
                        Array.Copy(blockData, paramItem.ByteOffset, buf, 0, paramItem.DataLength * 2);
                        value = Encoding.Unicode.GetString(buf).Trim('\0');
                    }
                    break;
                case DataType.AsciiString:
                    {
                        byte[] buf = new byte[paramItem.DataLength];
                        Array.Copy(blockData, paramItem.ByteOffset, buf, 0, paramItem.DataLength);

                        // For this one param ID the raw bytes are shown as uppercase hex with no
                        // separators instead of text; for example, bytes 0x41 0x0A give "410A".
                        if (paramId == 6132)
                        {
                            for (int i = 0; i < buf.Length; i++)
                            {
                                value += buf[i].ToString("X2");
                            }
                        }
                        else
                        {
                            value = Encoding.ASCII.GetString(buf).Trim('\0');
                        }
                    }
                    break;
            }
            return value;
        }

        /// <summary>
        /// Loads 8 bytes at ByteOffset as a ulong in the host's byte order (little-endian on common
        /// platforms). The left shift drops bits above the field, and the right shift drops bits
        /// below it and right-aligns the result. For example, with BitOffset 3 and DataLength 4,
        /// the shifts are 57 and 60; a first byte of 0x78 has bits 3 to 6 set, so the result is
        /// "15".
        /// </summary>
        private string ReadBitParamValue(byte[] blockData, ParamItem paramItem)
        {
            int minBlockSize = paramItem.ByteOffset + paramItem.DataLength / 8;
            // Returns empty unless the buffer extends past ByteOffset + DataLength / 8. For
            // example, ByteOffset 10 with DataLength 4 needs at least 11 bytes.
            if (blockData.Length <= minBlockSize)
            {
                return string.Empty;
            }

            ulong value = 0;
            // Near the end of the buffer, the remaining bytes are copied into a zero-padded 8-byte
            // array so ToUInt64 does not read past the array; the padding zeros act as high bits.
            if (blockData.Length < paramItem.ByteOffset + 8)
            {
                byte[] buf = new byte[8];
                for (int i = paramItem.ByteOffset; i < blockData.Length; i++)
                {
                    buf[i - paramItem.ByteOffset] = blockData[i];
                }
                value = BitConverter.ToUInt64(buf, 0);
            }
            else
            {
                value = BitConverter.ToUInt64(blockData, paramItem.ByteOffset);
            }
            value <<= 64 - paramItem.BitOffset - paramItem.DataLength;
            value >>= 64 - paramItem.DataLength;

            return value.ToString();
        }

        /// <summary>
        /// A single byte is shown as unsigned decimal (0 to 255). Several bytes are shown as
        /// space-separated two-digit hex; for example, 01 FF 10 gives "01 FF 10".
        /// </summary>
        private string ReadByteParamValue(byte[] blockData, ParamItem paramItem)
        {
            if (1 < paramItem.DataLength)
            {
                StringBuilder strResult = new StringBuilder();
                byte[] values = new byte[paramItem.DataLength];
                for (int i = 0; i < paramItem.DataLength; i++)
                {
                    values[i] = blockData[paramItem.ByteOffset + i];
                    strResult.AppendFormat("{0:X2} ", values[i]);
                }
                return strResult.ToString().Trim();
            }
            else
            {
                return blockData[paramItem.ByteOffset].ToString();
            }
        }

        /// <summary>
        /// Same as the byte reader, except that a single value is read as signed, so 0xFF gives
        /// "-1". Arrays are still shown as the raw byte hex.
        /// </summary>
        private string ReadCharParamValue(byte[] blockData, ParamItem paramItem)
        {
            if (1 < paramItem.DataLength)
            {
                StringBuilder strResult = new StringBuilder();
                byte[] values = new byte[paramItem.DataLength];
                for (int i = 0; i < paramItem.DataLength; i++)
                {
                    values[i] = blockData[paramItem.ByteOffset + i];
                    strResult.AppendFormat("{0:X2} ", values[i]);
                }
                return strResult.ToString().Trim();
            }
            else
            {
                return ((sbyte)blockData[paramItem.ByteOffset]).ToString();
            }
        }

        /// <summary>
        /// DataLength counts 2-byte elements read in host byte order. A single element is shown as
        /// decimal; several are shown as space-separated four-digit hex.
        /// </summary>
        private string ReadUshortParamValue(byte[] blockData, ParamItem paramItem)
        {
            if (1 < paramItem.DataLength)
            {
                StringBuilder strResult = new StringBuilder();
                ushort[] values = new ushort[paramItem.DataLength];
                for (int i = 0; i < paramItem.DataLength; i++)
                {
                    values[i] = BitConverter.ToUInt16(blockData, paramItem.ByteOffset + 2 * i);
                    strResult.AppendFormat("{0:X4} ", values[i]);
                }
                return strResult.ToString().Trim();
            }
            else
            {
                return BitConverter.ToUInt16(blockData, paramItem.ByteOffset).ToString();
            }
        }

        /// <summary>
        /// A single element is shown as signed decimal. In the array form, X4 prints a negative
        /// value in two's complement, so -1 gives "FFFF".
        /// </summary>
        private string ReadShortParamValue(byte[] blockData, ParamItem paramItem)
        {
            if (1 < paramItem.DataLength)
            {
                StringBuilder strResult = new StringBuilder();
                short[] values = new short[paramItem.DataLength];
                for (int i = 0; i < paramItem.DataLength; i++)
                {
                    values[i] = BitConverter.ToInt16(blockData, paramItem.ByteOffset + 2 * i);
                    strResult.AppendFormat("{0:X4} ", values[i]);
                }
                return strResult.ToString().Trim();
            }
            else
            {
                return BitConverter.ToInt16(blockData, paramItem.ByteOffset).ToString();
            }
        }

        /// <summary>
        /// DataLength counts 4-byte elements. A single element is shown as decimal; several are
        /// shown as space-separated eight-digit hex.
        /// </summary>
        private string ReadUintParamValue(byte[] blockData, ParamItem paramItem)
        {
            if (1 < paramItem.DataLength)
            {
                StringBuilder strResult = new StringBuilder();
                uint[] values = new uint[paramItem.DataLength];
                for (int i = 0; i < paramItem.DataLength; i++)
                {
                    values[i] = BitConverter.ToUInt32(blockData, paramItem.ByteOffset + 4 * i);
                    strResult.AppendFormat("{0:X8} ", values[i]);
                }
                return strResult.ToString().Trim();
            }
            else
            {
                return BitConverter.ToUInt32(blockData, paramItem.ByteOffset).ToString();
            }
        }

        /// <summary>
        /// A single element is shown as signed decimal. In the array form, X8 prints a negative
        /// value in two's complement, so -1 gives "FFFFFFFF".
        /// </summary>
        private string ReadIntParamValue(byte[] blockData, ParamItem paramItem)
        {
            if (1 < paramItem.DataLength)
            {
                StringBuilder strResult = new StringBuilder();
                int[] values = new int[paramItem.DataLength];
                for (int i = 0; i < paramItem.DataLength; i++)
                {
                    values[i] = BitConverter.ToInt32(blockData, paramItem.ByteOffset + 4 * i);
                    strResult.AppendFormat("{0:X8} ", values[i]);
                }
                return strResult.ToString().Trim();
            }
            else
            {
                return BitConverter.ToInt32(blockData, paramItem.ByteOffset).ToString();
            }
        }

        /// <summary>
        /// Several floats are shown with four decimals each; for example, 1.5 and 2 give "1.5000
        /// 2.0000". A single float uses default formatting. Both forms follow the current culture,
        /// so the decimal separator may be a comma.
        /// </summary>
        private string ReadFloatParamValue(byte[] blockData, ParamItem paramItem)
        {
            if (1 < paramItem.DataLength)
            {
                StringBuilder strResult = new StringBuilder();
                float[] values = new float[paramItem.DataLength];
                for (int i = 0; i < paramItem.DataLength; i++)
                {
                    values[i] = BitConverter.ToSingle(blockData, paramItem.ByteOffset + 4 * i);
                    strResult.AppendFormat("{0:0.0000} ", values[i]);
                }
                return strResult.ToString().Trim();
            }
            else
            {
                return BitConverter.ToSingle(blockData, paramItem.ByteOffset).ToString();
            }
        }
        #endregion

        #region Union Param Cached Data in Dictionary
        /// <summary>
        /// Returns the cached layout for the block, building and storing it on first use. A cached
        /// null entry is rebuilt and replaced as well.
        /// </summary>
        private Dictionary<int, ParamItem> GetParamPositionItems(DBBlock dbBlock)
        {
            Dictionary<int, ParamItem> paramPosition = null;
            if (!_blockParamItems.ContainsKey(dbBlock.Id))
            {
                paramPosition = CreateParamPositionItems(dbBlock);
                _blockParamItems.Add(dbBlock.Id, paramPosition);
            }
            else
            {
                paramPosition = _blockParamItems[dbBlock.Id];
                if (paramPosition == null)
                {
                    paramPosition = CreateParamPositionItems(dbBlock);
                    _blockParamItems[dbBlock.Id] = paramPosition;
                }
            }

            return paramPosition;
        }
        #endregion

        #region Calculate Union Param Position
        /// <summary>
        /// Builds the layout for every param that is neither assist nor zero-length, using offsets
        /// from DBConfigCommon. Only Bit params get a bit offset within their bytes. A block
        /// without params yields an empty map, so decoding it produces no values.
        /// </summary>
        private Dictionary<int, ParamItem> CreateParamPositionItems(DBBlock dbBlock)
        {
            Dictionary<int, ParamItem> paramPositions = new Dictionary<int, ParamItem>();

            if (dbBlock.Params == null || !dbBlock.Params.Any())
            {
                return paramPositions;
            }

            foreach (var param in dbBlock.Params)
            {
                if (!param.IsAssistParam && param.Len != 0)
                {
                    int offset = DBConfigService.DBConfigCommon.CalulateParamOffset(param, dbBlock);

                    ParamItem pi = new ParamItem();

                    // Casts the stored type code onto DataType, so it depends on the enum's
                    // declaration order.
                    pi.DataType = (DataType)param.DataUnitType;
                    pi.ByteOffset = offset;
                    // The item is added before its remaining fields are set. The dictionary holds
                    // the same object, so it still sees those later assignments.
                    paramPositions.Add(param.Id, pi);
                    if (pi.DataType == DataType.Bit)
                    {
                        int bitOffset = DBConfigService.DBConfigCommon.GetBitParamBitOffset(param, dbBlock);
                        pi.BitOffset = bitOffset;
                        pi.DataLength = param.Len;
                    }
                    else
                    {
                        pi.DataLength = param.Len;
                    }
                }
            }
            return paramPositions;
        }
        #endregion

        #endregion
    }
}
