/*
 * Builds Rcdb2 objects from product files by writing their stored parameter values into the byte
 * layout of the matching configuration database file. ConvertToRcdbs walks param stores,
 * optionally filtered by key, and hands each product file to ConvertProductFile. That method looks
 * up the DBFile, reorders each block's parameters, creates an Rcdb2 from the bytes MakeRcdb
 * generates, and converts every listed block. ConvertBlock picks the basic, 1D or 2D path from the
 * Rcdb2 block type, and each path fills byte buffers through WriteParamValue before writing them
 * back. A negative result travels up as -1 and then as null, and ConvertProductFile disposes the
 * Rcdb2 before returning that null.
 */
#region Includes

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using DBService.Common;
using DBService.DBData;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DBConfigService;
using WELRITO.Data.Helpers;

#endregion

namespace WELRITO.Data.DataConvertService
{
    /// <summary>
    ///     参数配置数据的转换器
    /// </summary>
    public class ParamDataConverter
    {
        #region Fields

        private readonly DBFile _dbFile;

        #endregion

        #region Constructors

        /// <summary>
        ///     初始化参数数据转换器
        /// </summary>
        /// <param name="dbFile">参数配置数据库</param>
        public ParamDataConverter(DBFile dbFile)
        {
            _dbFile = dbFile;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     将挡位数据转换成Rcdb格式
        /// </summary>
        /// <param name="model">挡位数据</param>
        /// <returns>Rcdb集合</returns>
        public static List<Rcdb2CLR.Rcdb2> ConvertToRcdbs(TemplateBase model)
        {
            // Every product file of every param store is converted in order. The first failed
            // conversion drops the list built so far and returns null, so callers must test for
            // null rather than for a short list. A model with no stores or files gives an empty
            // list.
            var rcdbs = new List<Rcdb2CLR.Rcdb2>();

            foreach (ParamStore paramStore in model.ParamStores)
            {
                foreach (ProductDataService.ProductFile productFile in paramStore.ProductFiles)
                {
                    Rcdb2CLR.Rcdb2 rcdb = ConvertProductFile(productFile);
                    if (rcdb == null)
                    {
                        return null;
                    }
                    rcdbs.Add(rcdb);
                }
            }
            return rcdbs;
        }

        /// <summary>
        ///     将交机产品数据转换成Rcdb格式
        /// </summary>
        public static List<Rcdb2CLR.Rcdb2> ConvertToRcdbs(List<ParamStore> datas, List<ParamStoreKey> productKeys)
        {
            var rcdbs = new List<Rcdb2CLR.Rcdb2>();
            try
            {
                // Null or empty datas gives an empty list, not null, so a null result from this
                // overload means a conversion failed or threw.
                if (datas == null || datas.Count <= 0)
                {
                    return rcdbs;
                }

                foreach (ParamStore paramStore in datas)
                {
                    // A store is converted only if productKeys holds at least one key equal to its
                    // Key. Duplicate keys do not convert a store twice, because Any only tests for
                    // presence. A null productKeys throws inside Where and ends in the catch
                    // below.
                    IEnumerable<ParamStoreKey> selectedStores = productKeys.Where(x => x.Key == paramStore.Key);
                    //if the current paramstore exists in selectedStores, then the product files in the paramstore should be released
                    if (selectedStores != null && selectedStores.Any())
                    {
                        foreach (ProductDataService.ProductFile productFile in paramStore.ProductFiles)
                        {
                            Rcdb2CLR.Rcdb2 rcdb = ConvertProductFile(productFile);
                            if (rcdb == null)
                            {
                                return null;
                            }
                            rcdbs.Add(rcdb);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and null is returned, so the caller never receives a
                // partial list.
                Logger.Error("[Exception]:ConvertToRcdbs exception. " + ex.Message);
                return null;
            }
            return rcdbs;
        }

        /// <summary>
        /// MakeRcdb.CreateFile produces the byte image for the DBFile into buf, and that image is
        /// then loaded into a new Rcdb2. buf starts at 128 bytes and is passed by ref, so
        /// CreateFile may replace it. IsLorbenoPT3 is set before CreateFile so the flag can affect
        /// generation. ConvertProductFile uses the default type 0.
        /// </summary>
        private static Rcdb2CLR.Rcdb2 CreateRcdb(DBFile dbFile, int type = 0)
        {
            var buf = new byte[128];
            var retlen = 0;
            var makeRcdb = new GenFile.MakeRcdb();
            //PT3特殊处理
            if (type == 3)
            {
                makeRcdb.IsLorbenoPT3 = true;
            }

            if (!makeRcdb.CreateFile(dbFile, ref buf, ref retlen, 1))
            {
                return null;
            }
            var rcdb = new Rcdb2CLR.Rcdb2();
            rcdb.LoadRcdb(buf);
            return rcdb;
        }

        /// <summary>
        ///     把数据表里的参数数据转换成Rcdb2对象
        /// </summary>
        /// <param name="productFile">产品文件对象</param>
        /// <returns>Rcdb2对象</returns>
        public static Rcdb2CLR.Rcdb2 ConvertProductFile(ProductDataService.ProductFile productFile)
        {
            // Null is returned when the adapter has no DBFile for productFile.Id.
            DBFile dbFile = DataBaseService.DataBaseAdapter.Instance.FindFile(productFile.Id);
            if (dbFile == null)
            {
                return null;
            }
            var curPlatform = CurProductTypeManager.GetCurProductType();
            // Each block's Params collection is reordered in place, so the same collection
            // instance carries the new order into CreateRcdb and into the offset calculations of
            // the block converters.
            foreach (DBBlock block in dbFile.Blocks)
            {
                block.Params.ToList();
                List<DBParam> newParams = null;
                // On the PT3X platform, params are ordered by PublicHelper.SortType of their data
                // unit type, largest first. On other platforms they are ordered by ascending
                // Index. Both LINQ sorts are stable, so params with equal keys keep their previous
                // relative order.
                if (curPlatform == ProductType.PT3X.ToString())
                {
                    newParams = block.Params.OrderByDescending(item => PublicHelper.SortType(item.DataUnitType)).ToList();
                }
                else
                {
                    newParams = block.Params.OrderBy(x => x.Index).ToList();
                }
                // newParams was materialised with ToList before Clear. A lazy query here would
                // enumerate the collection after it had been emptied.
                block.Params.Clear();
                newParams.ForEach(block.Params.Add);
            }

            Rcdb2CLR.Rcdb2 rcdb = CreateRcdb(dbFile);
            if (rcdb == null)
            {
                return null;
            }
            // blockIds is a 255-slot buffer passed by ref to GetBlockIdList. A negative return is
            // a failure, and the Rcdb2 is disposed before returning null.
            var blockIds = new short[255];
            int getBlockIdListRet = rcdb.GetBlockIdList(ref blockIds);
            if (getBlockIdListRet < 0)
            {
                rcdb.Dispose();
                return null;
            }

            // If any block fails to convert, the Rcdb2 is disposed and null is returned, so a
            // caller never gets a partly converted object.
            foreach (short blockId in blockIds)
            {
                int convertRet = ConvertBlock(productFile, rcdb, blockId, dbFile);
                if (convertRet < 0)
                {
                    rcdb.Dispose();
                    return null;
                }
            }
            return rcdb;
        }

        /// <summary>
        /// The conversion path is chosen from the block type the Rcdb2 reports, not from the
        /// DBFile. Basic blocks are one buffer read and written whole, the three 1D kinds hold a
        /// list of entries, and 2D blocks hold pages of entries. Any other type leaves retVal at
        /// -1, which ConvertProductFile treats as failure.
        /// </summary>
        private static int ConvertBlock(ProductDataService.ProductFile productFile, Rcdb2CLR.Rcdb2 rcdb, int blockId,
            DBFile dbFile)
        {
            int retVal = -1;
            int blockType = rcdb.GetBlockType(blockId);
            switch (blockType)
            {
                case (int) (BlockType.BlockBasic):
                    retVal = ConvertBlockBasic(productFile, rcdb, blockId, dbFile);
                    break;
                case (int) (BlockType.Block1d):
                case (int) (BlockType.Block1dValue):
                case (int) (BlockType.BlockSex1d):
                    retVal = ConvertBlock1D(productFile, rcdb, blockId, dbFile);
                    break;
                case (int) (BlockType.Block2d):
                    retVal = ConvertBlock2D(productFile, rcdb, blockId, dbFile);
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// The block's current bytes are read, each configured param is overwritten from
        /// productFile, and the buffer is written back. SetBlockData's result is returned. Every
        /// DBParam of the block needs a productFile param with the same Id, or -1 is returned and
        /// nothing is written back. Exceptions are logged with the block id and rethrown to the
        /// caller.
        /// </summary>
        private static int ConvertBlockBasic(ProductDataService.ProductFile productFile, Rcdb2CLR.Rcdb2 rcdb,
            int blockId, DBFile dbFile)
        {
            try
            {
                DBBlock blockInfo = dbFile.FindBlock(blockId);
                if (blockInfo == null)
                {
                    return -1;
                }
                var paramInfos = new List<DBParam>(blockInfo.Params);
                var blockDataBuf = new byte[128];
                // blockDataBuf starts at 128 bytes and is passed by ref, so GetBlockData may
                // supply a buffer of another size. Bytes not covered by a param keep the values
                // already in the block.
                int getBlockDataRet = rcdb.GetBlockData(blockId, ref blockDataBuf);
                if (getBlockDataRet < 0)
                {
                    return -1;
                }
                foreach (DBParam paramInfo in paramInfos)
                {
                    if (!productFile.Params.Exists(p => p.Id == paramInfo.Id))
                    {
                        return -1;
                    }
                    ParamBase param = productFile.Params.Find(p => p.Id == paramInfo.Id);
                    if (0 > WriteParamValue(param, blockDataBuf, paramInfo, blockInfo))
                    {
                        return -1;
                    }
                }
                return rcdb.SetBlockData(blockId, blockDataBuf);
            }
            catch (Exception ex)
            {
                Logger.Error("[Exception]:ConvertBlockBasic save exception: " + ex.Message + " ,blockId: " + blockId +
                             " ,");
                throw ex;
            }
        }

        /// <summary>
        /// Existing entries are removed first, so afterwards the block holds only the table's rows.
        /// A missing or empty table returns 0 and leaves the block empty. Unlike the basic block,
        /// each row starts as a zeroed buffer, so bytes that no param covers are written as 0.
        /// </summary>
        private static int ConvertBlock1D(ProductDataService.ProductFile productFile, Rcdb2CLR.Rcdb2 rcdb, int blockId,
            DBFile dbFile)
        {
            DBBlock blockInfo = dbFile.FindBlock(blockId);
            if (blockInfo == null)
            {
                return -1;
            }
            if ((rcdb.GetBlockIeCount(blockId) > 0) && (rcdb.RemoveIe(blockId, 0, rcdb.GetBlockIeCount(blockId)) < 0))
            {
                return -1;
            }
            TableParam tableData = productFile.Tables.FirstOrDefault(x => x.BlockID == blockId);
            if ((tableData == null) || !tableData.RowParams.Any())
            {
                return 0;
            }

            // One buffer is made per row, each GetBlockIeSize bytes long. For example, 3 rows with
            // an entry size of 16 give three 16-byte buffers. All of them are added in one AddIe
            // call, whose result is returned.
            var ieData = new byte[tableData.RowParams.Count][];
            int ieSize = rcdb.GetBlockIeSize(blockId, -1);
            var paramInfos = new List<DBParam>(blockInfo.Params);
            for (int i = 0; i < tableData.RowParams.Count; i++)
            {
                ieData[i] = new byte[ieSize];
                foreach (DBParam paramInfo in paramInfos)
                {
                    // Every DBParam must be present in every row. One missing param fails the
                    // whole block.
                    ParamBase param = tableData.RowParams[i].GetParamByParamId(paramInfo.Id);
                    if (param == null)
                    {
                        return -1;
                    }
                    if (WriteParamValue(param, ieData[i], paramInfo, blockInfo) < 0)
                    {
                        return -1;
                    }
                }
            }

            return rcdb.AddIe(blockId, ieData);
        }

        /// <summary>
        /// All existing Oe pages are removed, then one Oe is added per Table2D page. The index
        /// AddOe returns addresses that page in GetBlockIeSize and AddIe. The method returns 0 once
        /// every page is written.
        /// </summary>
        private static int ConvertBlock2D(ProductDataService.ProductFile productFile, Rcdb2CLR.Rcdb2 rcdb, int blockId,
            DBFile dbFile)
        {
            DBBlock blockInfo = dbFile.FindBlock(blockId);
            if (blockInfo == null)
            {
                return -1;
            }

            if ((rcdb.GetBlockOeCount(blockId) > 0) && (rcdb.RemoveOe(blockId, 0, rcdb.GetBlockOeCount(blockId)) < 0))
            {
                return -1;
            }
            ObservableCollection<DBParam> paramInfos = blockInfo.Params;
            for (int i = 0; i < productFile.Table2D.GetPageCount(); i++)
            {
                int index = rcdb.AddOe(blockId);
                if (0 > index)
                {
                    return -1;
                }
                // A page with no rows is still added as an empty Oe, so the page count in the
                // Rcdb2 matches Table2D.
                if (1 > productFile.Table2D.GetRowCountInPage(i))
                {
                    continue;
                }

                // The entry size is read for this Oe index. Each row of the page becomes one
                // zeroed buffer of that size, and all of the page's rows are added in a single
                // AddIe call.
                int ieBufLen = rcdb.GetBlockIeSize(blockId, index, -1);
                var ieDatas = new byte[productFile.Table2D.GetRowCountInPage(i)][];
                for (int j = 0; j < productFile.Table2D.GetRowCountInPage(i); j++)
                {
                    ieDatas[j] = new byte[ieBufLen];
                    foreach (DBParam paramInfo in paramInfos)
                    {
                        ParamBase param = productFile.Table2D.GetRow(i, j).GetParamList().Find(p => p.Id == paramInfo.Id);
                        if (param == null)
                        {
                            return -1;
                        }
                        if (0 > WriteParamValue(param, ieDatas[j], paramInfo, blockInfo))
                        {
                            return -1;
                        }
                    }
                }
                if (0 > rcdb.AddIe(blockId, index, ieDatas))
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// The data unit type name is looked up through EnumDatas.DataUnitTypes. Bit params go to
        /// WriteBitParamValue, which computes its own offset and bit position. Other params are
        /// written at CalulateParamOffset through WriteBasicParamValue. Parse and copy exceptions
        /// are logged with the param's aliases and value, then rethrown.
        /// </summary>
        private static int WriteParamValue(ParamBase param, byte[] blockData, DBParam paramInfo, DBBlock blockInfo)
        {
            try
            {
                if ("Bit" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
                {
                    return WriteBitParamValue(param, blockData, paramInfo, blockInfo);
                }
                int paramOffset = DBConfigCommon.CalulateParamOffset(paramInfo, blockInfo);
                WriteBasicParamValue(param, blockData, paramInfo, paramOffset);

                return 0;
            }
            catch (Exception ex)
            {
                Logger.Error("[Exception]:WriteParamValue save exception: " + ex.Message + " ,AliasEn: " +
                             param.AliasEn + " ,AliasCn: " + param.AliasCn + " ,Value: " + param.Value);
                throw ex;
            }
        }

        /// <summary>
        /// Assist params and params with Len 0 write nothing and leave the existing bytes. A Len of
        /// 1 or less means one decimal value. A larger Len means an array written as text: hex
        /// tokens for Byte and Char, hex digit runs for the integer types, and decimal tokens for
        /// Float.
        /// </summary>
        private static void WriteBasicParamValue(ParamBase param, byte[] blockData, DBParam paramInfo, int paramOffset)
        {
            if (paramInfo.IsAssistParam || (0 == paramInfo.Len))
            {
                return;
            }
            if (("Byte" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType]) ||
                ("Char" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType]))
            {
                if (1 >= paramInfo.Len)
                {
                    if ("Byte" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
                    {
                        blockData[paramOffset] = byte.Parse(param.Value);
                    }
                    else
                    {
                        // Char is parsed as sbyte and stored as its raw byte, so "-1" is written
                        // as 0xFF.
                        blockData[paramOffset] = (byte) sbyte.Parse(param.Value);
                    }
                }
                else
                {
                    // Multi-byte Byte and Char values are space-separated hex tokens. For example,
                    // "1A 2B" with Len 3 writes 0x1A, 0x2B, 0x00. Tokens beyond Len are ignored.
                    string[] tmp = param.Value.Trim().Split(' ');
                    if (param.Id == 5720 || param.Id == 5721)
                    {
                        // For these two ids an unspaced string is also accepted and split into
                        // pairs, e.g. "0AFF" gives "0A","FF"; with an odd length the last
                        // character is not used.
                        if (param.Value.IndexOf(' ') == -1)
                        {
                            int i = 0;
                            tmp = new string[param.Value.Length / 2];
                            for (; i < tmp.Length; i++)
                            {
                                tmp[i] = param.Value.Substring(i * 2, 2);
                            }
                        }
                    }

                    for (int i = 0; i < paramInfo.Len; i++)
                    {
                        if (i < tmp.Length && tmp[i] != "")
                        {
                            // TryParse sets the byte to 0 when a token is not valid hex, so a bad
                            // token writes 0 instead of throwing.
                            byte.TryParse(tmp[i], NumberStyles.AllowHexSpecifier, null, out blockData[paramOffset + i]);
                        }
                        else
                        {
                            blockData[paramOffset + i] = byte.Parse("0");
                        }
                    }
                }
            }
            else if ("Ushort" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                if (1 >= paramInfo.Len)
                {
                    BitConverter.GetBytes(UInt16.Parse(param.Value)).CopyTo(blockData, paramOffset);
                }
                else
                {
                    param.Value.Trim().Split(' ');
                    int i = 0;
                    // Spaces are removed and each 4 hex digits fill one 2-byte element at offset
                    // 2*i. For example, "0102 0304" with Len 2 gives the chunks "0102" and "0304"
                    // at offsets 0 and 2. The loop stops when the text runs out, and later
                    // elements keep their existing bytes.
                    string str = param.Value.Replace(" ", "");
                    for (; i < paramInfo.Len; i++)
                    {
                        if ((i * 4) >= str.Length)
                        {
                            break;
                        }
                        CommonFunction.HexStringToByteArray(str.Substring(i * 4, 4)).CopyTo(blockData,
                            paramOffset + (2*i));
                    }
                }
            }
            else if ("Short" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                if (1 >= paramInfo.Len)
                {
                    BitConverter.GetBytes(Int16.Parse(param.Value)).CopyTo(blockData, paramOffset);
                }
                else
                {
                    param.Value.Trim().Split(' ');
                    int i = 0;
                    // Uses the same 4-digit chunking as Ushort, taking exactly Len chunks.
                    string str = param.Value.Replace(" ", "");
                    for (; i < paramInfo.Len; i++)
                    {
                        CommonFunction.HexStringToByteArray(str.Substring(i*4, 4)).CopyTo(blockData,
                            paramOffset + (2*i));
                    }
                }
            }
            else if ("Uint" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                if (1 >= paramInfo.Len)
                {
                    // The value is parsed as a long and cast to uint, so "-1" is stored as
                    // 0xFFFFFFFF and values up to uint.MaxValue are accepted.
                    BitConverter.GetBytes((uint) Convert.ToInt64(param.Value)).CopyTo(blockData, paramOffset);
                }
                else
                {
                    param.Value.Trim().Split(' ');
                    int i = 0;
                    // Each 8 hex digits fill one 4-byte element at offset 4*i.
                    string str = param.Value.Replace(" ", "");
                    for (; i < paramInfo.Len; i++)
                    {
                        CommonFunction.HexStringToByteArray(str.Substring(i*8, 8)).CopyTo(blockData,
                            paramOffset + (4*i));
                    }
                }
            }
            else if ("Int" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                if (1 >= paramInfo.Len)
                {
                    BitConverter.GetBytes(Int32.Parse(param.Value)).CopyTo(blockData, paramOffset);
                }
                else
                {
                    param.Value.Trim().Split(' ');
                    int i = 0;
                    string str = param.Value.Replace(" ", "");
                    for (; i < paramInfo.Len; i++)
                    {
                        CommonFunction.HexStringToByteArray(str.Substring(i * 8, 8)).CopyTo(blockData,
                            paramOffset + (4 * i));
                    }
                }
            }
            else if ("Float" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                if (1 >= paramInfo.Len)
                {
                    // Single.Parse uses the current culture, so the decimal separator follows it.
                    BitConverter.GetBytes(Single.Parse(param.Value)).CopyTo(blockData, paramOffset);
                }
                else
                {
                    // Space-separated decimal tokens fill 4-byte floats, and any element without a
                    // token is written as 0.
                    string[] tmp = param.Value.Trim().Split(' ');
                    for (int i = 0; i < paramInfo.Len; i++)
                    {
                        if (i < tmp.Length)
                        {
                            BitConverter.GetBytes(Single.Parse(tmp[i])).CopyTo(blockData, paramOffset + (4*i));
                        }
                        else
                        {
                            BitConverter.GetBytes((Single) 0).CopyTo(blockData, paramOffset + (4*i));
                        }
                    }
                }
            }
            else if ("UnicodeString" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                // The whole field is cleared first so a shorter string is zero-padded; the copy
                // is clipped to len.
                int len = DBConfigCommon.CalculateParamLen(paramInfo);
                Array.Clear(blockData, paramOffset, len);
                // UTF-16 little-endian uses two bytes per character. For example, "AB" with len 3
                // writes 41 00 42.
                byte[] tmp = Encoding.Unicode.GetBytes(param.Value);
                Array.Copy(tmp, 0, blockData, paramOffset, Math.Min(tmp.Length, len));
            }
            else if ("AsciiString" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                int len = DBConfigCommon.CalculateParamLen(paramInfo);
                Array.Clear(blockData, paramOffset, len);
                byte[] tmp = null;
                // For this id the value is read as hex digit pairs, not as text. For example,
                // "0AFF" gives 0x0A, 0xFF, and the bytes are logged as "0xa,0xff".
                if (param.Id == 6132)
                {
                    tmp = new byte[Math.Min((param.Value.Length/2), len)];
                    string debugStr = string.Empty;
                    for (int j = 0; j < param.Value.Length; j += 2)
                    {
                        string strHex = param.Value.Substring(j, 2);
                        tmp[j/2] = (byte)Convert.ToInt32(strHex, 16);
                        debugStr += "0x" + Convert.ToString(tmp[j/2], 16);
                        if (j < param.Value.Length - 2)
                        {
                            debugStr += ",";
                        }
                    }
                    Logger.Info("密文存储:" + debugStr);
                }
                else
                {
                    // Encoding.ASCII replaces characters outside ASCII with '?'. The copy is
                    // clipped to len, and the rest of the cleared field stays zero.
                    tmp = Encoding.ASCII.GetBytes(param.Value);
                }

                Array.Copy(tmp, 0, blockData, paramOffset, Math.Min(tmp.Length, len));
            }
            else if ("BCD" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                int len = DBConfigCommon.CalculateParamLen(paramInfo);
                Array.Clear(blockData, paramOffset, len);
                byte[] tmp = null;
                // Phone numbers are packed by ParamBaseHelper.Convert2BCD into a zeroed len-byte
                // buffer. Other values are copied as ASCII bytes.
                if (param.UiType == ParamUiType.PhoneNumerType)
                {
                    tmp = new byte[len];
                    byte[] bcdData = ParamBaseHelper.Convert2BCD(Encoding.Default.GetBytes(param.Value));
                    Array.Copy(bcdData, 0, tmp, 0, Math.Min(bcdData.Length, len));
                }
                else
                {
                    tmp = Encoding.ASCII.GetBytes(param.Value);
                }

                // This copy is clipped to the end of blockData, not to len.
                Array.Copy(tmp, 0, blockData, paramOffset, Math.Min(tmp.Length, blockData.Length - paramOffset));
            }
        }

        /// <summary>
        /// CalculateBitParamInfo supplies the bit position and the width of the containing word,
        /// which is 1, 2 or 4 bytes. A mask of Len one-bits is shifted to bitOffset and inverted to
        /// clear the field, and then the shifted value is ORed in. For example, with Len 3,
        /// bitOffset 2, byte 0xFF and value 5, the mask is 0xE3 and the result is 0xE3 | 0x14 =
        /// 0xF7. Any other width writes nothing.
        /// </summary>
        private static int WriteBitParamValue(ParamBase param, byte[] blockData, DBParam paramInfo, DBBlock blockInfo)
        {
            int paramOffset = DBConfigCommon.CalulateParamOffset(paramInfo, blockInfo); //参数偏移地址
            int bitOffset = 0;
            int byteNum = 0;
            DBConfigCommon.CalculateBitParamInfo(paramInfo, blockInfo, ref bitOffset, ref byteNum); //获取数据拆分信息

            if (1 == byteNum)
            {
                byte byTemp = blockData[paramOffset];
                byte byMask = 0;
                for (int i = 0; i < paramInfo.Len; i++)
                {
                    byMask = (byte) ((byMask << 1) + 1);
                }
                byMask = (byte) ~(byMask << bitOffset);
                blockData[paramOffset] = (byte) ((byTemp & byMask) | ((byte) (uint.Parse(param.Value) << bitOffset)));
            }

            if (2 == byteNum)
            {
                // The 2- and 4-byte words are read and written with BitConverter, which uses the
                // machine's byte order.
                ushort usBlockData = BitConverter.ToUInt16(blockData, paramOffset);
                ushort usTemp = 0;
                for (int i = 0; i < paramInfo.Len; i++)
                {
                    usTemp = (ushort) ((usTemp << 1) + 1);
                }
                usTemp = (ushort) ~(usTemp << bitOffset);
                usBlockData = (ushort) ((usBlockData & usTemp) | ((ushort) (uint.Parse(param.Value) << bitOffset)));
                Array.Copy(BitConverter.GetBytes(usBlockData), 0, blockData, paramOffset, 2);
            }

            if (4 == byteNum)
            {
                uint unBlockData = BitConverter.ToUInt32(blockData, paramOffset);
                uint unTemp = 0;
                for (int i = 0; i < paramInfo.Len; i++)
                {
                    unTemp = (unTemp << 1) + 1;
                }
                unTemp = ~(unTemp << bitOffset);
                unBlockData = (unBlockData & unTemp) | (uint.Parse(param.Value) << bitOffset);
                Array.Copy(BitConverter.GetBytes(unBlockData), 0, blockData, paramOffset, 4);
            }
            return 0;
        }
        #endregion
    }
}
