/*
 * Converts product parameter data into Rcdb2 binary databases. For each ProductFile,
 * ConvertProductFile loads its DBFile layout and reorders each block's parameter definitions. It
 * then builds an empty Rcdb2 from that layout through MakeRcdb and fills each block by type: basic
 * blocks as one data area, 1D blocks as a list of row items, and 2D blocks as groups of row items.
 * Every block writer relies on WriteParamValue, which places each value at the offset the layout
 * gives, either as a whole field or as bits inside a shared unit. Failures come back as negative
 * codes or null, and a null for any file makes the ConvertToRcdbs overloads return null.
 */
using LogBuilder = DotNet.Log4Net.LogBuilder;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DBConfigService;
using WELRITO.Data.Helpers;
using WELRITO.Data.ProductDataService;
using WELRITO.DataBaseService;
using GenFile;
using Rcdb2CLR;
using DBService;
using DBService.DBData;
using DBService.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WELRITO.Data.DataConvertService
{
	/// <summary>
	/// 参数数据转换器
	/// </summary>
	public class ParamDataConverter
	{
		#region 字段

		private DBFile _dbFile;

		#endregion

		#region 属性
		#endregion

		#region 构造函数

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="dbFile"></param>
		public ParamDataConverter(DBFile dbFile)
		{
			_dbFile = dbFile;
		}

		#endregion

		#region 方法

		#region public

        /// <summary>
        /// 转换成Rcdbs数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static List<Rcdb2> ConvertToRcdbs(TemplateBase  model)
        {
            // Walks every product file of every param store in order; the first file that fails to
            // convert makes the whole result null.
            var rcdbs = new List<Rcdb2>();

            foreach (var paramHierachy in model.ParamStores)
                foreach (var paramBlock in paramHierachy.ProductFiles)
                {
                    var rcdb = ConvertProductFile(paramBlock);
                    if (rcdb == null)
                        return null;

                    rcdbs.Add(rcdb);
                }

            return rcdbs;
        }

        /// <summary>
        /// Like the other overload, but converts only the stores whose Key appears in productKeys;
        /// a null or empty datas gives an empty list, not null.
        /// </summary>
        public static List<Rcdb2> ConvertToRcdbs(List<ParamStore> datas, List<ParamStoreKey> productKeys)
        {
            var rcdbs = new List<Rcdb2>();

            try
            {
                if (datas == null || datas.Count <= 0)
                    return rcdbs;

                foreach (var   ps in datas)
                {
                     // A store with no matching key is skipped without any log.
                     var keys = productKeys.Where(x => x.Key == ps.Key);
                     if (keys == null || keys.Any( ) == false)
                             continue;
                    foreach(var paramBlock in ps.ProductFiles)
                        {
                            var rcdb = ConvertProductFile(paramBlock);
                            // A failed file returns null. Exceptions are logged and also return
                            // null.
                            if (rcdb == null)
                                return null;

                            rcdbs.Add(rcdb);

                        }
                }
                      
            }
            catch (Exception ex)
            {
                // Any exception, including one rethrown from the block writers, is logged here and
                // turns into a null result.
                LogBuilder.Logger.Error("[Exception]:ConvertToRcdbs exception. " + ex.Message);
                return null;
            }
           

            return rcdbs;
        }


		/// <summary>
		/// MakeRcdb writes a file image for the DBFile layout into cbuf, which is passed by ref
		/// together with its length, and Rcdb2 then loads that image; a false from CreateFile gives
		/// null.
		/// </summary>
		private static Rcdb2 CreateRcdb(DBFile dbFile, int type = 0)
		{
            var cbuf = new byte[128];
			int cbuflen = 0;

			var rcdbMaker = new MakeRcdb();
			// Only type 3 sets IsLorbenoPT3. ConvertProductFile uses the default type 0.
			if (type == 3)
				rcdbMaker.IsLorbenoPT3 = true;
			if (false == rcdbMaker.CreateFile(dbFile, ref cbuf, ref cbuflen, 1, null))
				return null;

			var rcdb = new Rcdb2();
			rcdb.LoadRcdb(cbuf);
			return rcdb;
		}


		public static Rcdb2 ConvertProductFile(ProductFile productFile)
		{
			// The product file's Id selects its layout from the DataBaseAdapter singleton; with no
			// layout nothing can be built.
			DBFile dbFile = DataBaseService.DataBaseAdapter.Instance.FindFile(productFile.Id);
			if (dbFile == null)
				return null;

			var curProductType = CurProductTypeManager.GetCurProductType();
			// Params of each block are reordered in place in the DBFile before CreateRcdb reads
			// it: for PT3X by descending PublicHelper.SortType of the data unit type, otherwise by
			// ascending Index.
			foreach (var block in dbFile.Blocks)
			{
				List<DBService.DBData.DBParam> dataSource = null;
				if (curProductType == ProductType.PT3X.ToString())
				{
					dataSource = block.Params.OrderByDescending(item => PublicHelper.SortType(item.DataUnitType)).ToList();
				}
				else
				{
					dataSource = block.Params.OrderBy(x => x.Index).ToList();
				}

				// Clearing and re-adding changes the order while keeping the same Params list
				// object.
				block.Params.Clear();

				dataSource.ForEach(block.Params.Add);
			}

			var rcdb = CreateRcdb(dbFile);
			if (rcdb == null)
				return null;

			// GetBlockIdList fills up to 255 ids; a negative count means failure, and the rcdb
			// built so far is disposed.
			var bolkIdList = new short[255];
			int nBlockCount = rcdb.GetBlockIdList(ref  bolkIdList);
			if (nBlockCount < 0)
			{
				rcdb.Dispose();
				return null;
			}

			// Each entry of the id array is converted in turn; nBlockCount is reused for the
			// per-block result, and any negative result disposes rcdb and fails the file.
			foreach (var blockId in bolkIdList)
			{
				nBlockCount = ConvertBlock(productFile, rcdb,blockId, dbFile);
				if (nBlockCount < 0)
				{
					rcdb.Dispose();
					return null;
				}
			}

			return rcdb;
		}

		#endregion

		#region private

		/// <summary>
		/// Dispatches on the block type that rcdb reports: 0 is a basic block, 1, 3 and 5 are
		/// one-dimensional tables, 2 is a two-dimensional table. Any other type leaves ret at -1,
		/// which fails the whole product file.
		/// </summary>
		private static int ConvertBlock(ProductFile productFile, Rcdb2 rcdb, int blockId, DBFile dbFile)
		{
			int ret = -1;
			switch (rcdb.GetBlockType(blockId))
			{
				case 0:
					ret = ConvertBlockBasic(productFile, rcdb, blockId, dbFile);
					break;
				case 1:
				case 3:
				case 5:
					ret = ConvertBlock1D(productFile, rcdb, blockId, dbFile);
					break;
				case 2:
					ret = ConvertBlock2D(productFile, rcdb, blockId, dbFile);
					break;
			}

			return ret;
		}

		private static int ConvertBlockBasic(ProductFile productFile, Rcdb2 rcdb, int blockId, DBFile dbFile)
		{
            // Reads the block's current data area, writes every parameter the layout defines into
            // it, then stores it back; each layout parameter must have a value in
            // productFile.Params with the same Id, or the block fails with -1.
            try
            {
                var blockInfo = dbFile.FindBlock(blockId);
                if (blockInfo == null)
                    return -1;

                var paramInfos = new List<DBService.DBData.DBParam>(blockInfo.Params);

                // Starts at 128 bytes; GetBlockData takes it by ref and returns the length,
                // negative on failure.
                var blockData = new byte[128];
                var nLen = rcdb.GetBlockData(blockId,  ref blockData);
                if (0 > nLen)
                    return -1;

                foreach (var paramInfo in paramInfos)
                {
                    if (!productFile.Params.Exists(p => p.Id == paramInfo.Id))
                        return -1;

                    var param = productFile.Params.Find(p => p.Id == paramInfo.Id);

                    var ret = WriteParamValue(param, blockData, paramInfo, blockInfo);
                    if (0 > ret)
                        return -1;
                }

                // The result of SetBlockData becomes the block result, so a negative code from it
                // fails the file.
                return rcdb.SetBlockData(blockId, blockData);
            }
            catch (Exception ex)
            {
                // The exception is logged with the block id and rethrown to the caller.
                LogBuilder.Logger.Error($"[Exception]:ConvertBlockBasic save exception: {ex.Message} ,blockId: {blockId} ,");
                throw ex;
            }
            
        }


		private static int ConvertBlock1D(ProductFile productFile, Rcdb2 rcdb, int blockId, DBFile dbFile)
		{
          
			// Rewrites a one-dimensional block from the product table whose BlockID matches: each
			// table row becomes one item of GetBlockIeSize bytes, and all rows are added in one
			// AddIe call.
			var blockInfo = dbFile.FindBlock(blockId);
			if (blockInfo == null)
				return -1;

			//向rcdb中写入参数数据时,需要通过AddIe接口，如果该Block中已经有数据了，则会堆加数据，所以这里需要先清理该Block中的数据
			if (0 < rcdb.GetBlockIeCount(blockId))
			{
				if (0 > rcdb.RemoveIe(blockId, 0, rcdb.GetBlockIeCount(blockId)))
					return -1;
			}

			// No matching table or no rows counts as success and leaves the block empty after the
			// removal above.
			var tableParam = productFile.Tables.FirstOrDefault(x => x.BlockID == blockId);
			if (tableParam == null || !tableParam.RowParams.Any())
				return 0;

			var ieDatas = new byte[tableParam.RowParams.Count][];

			int ieItemSize = rcdb.GetBlockIeSize(blockId, -1);

            var paramInfos = new List<DBService.DBData.DBParam>(blockInfo.Params);
			for (int i = 0; i < tableParam.RowParams.Count; i++)
			{
				// Each row buffer starts zeroed, so bytes that belong to no parameter stay 0, and
				// bit fields share their unit only with fields of the same row.
				ieDatas[i] = new byte[ieItemSize];
				//用来保存该行的数据...
				foreach (var paramInfo in paramInfos)
				{
					// Every layout parameter must be present in the row; a missing one fails the
					// block.
					ParamBase param = tableParam.RowParams[i].GetParamByParamId(paramInfo.Id);
					if (param == null)
						return -1;

					if (WriteParamValue(param, ieDatas[i], paramInfo, blockInfo) < 0)
						return -1;
				}
			}

			return rcdb.AddIe(blockId, ieDatas);
		}

		private static int ConvertBlock2D(ProductFile productFile, Rcdb2 rcdb, int blockId, DBFile dbFile)
		{
			// Removes existing OE entries, then gives every table in productFile.Table2D a new OE
			// entry whose row items are built the same way as for a 1D block and added under that
			// OE row number.
			DBBlock blockInfo = dbFile.FindBlock(blockId);
			if (blockInfo == null)
				return -1;

			if (0 < rcdb.GetBlockOeCount(blockId))
			{
				if (0 > rcdb.RemoveOe(blockId, 0, rcdb.GetBlockOeCount(blockId)))
					return -1;
			}

			var paramInfos = blockInfo.Params;

			for (int i = 0; i < productFile.Table2D.TableParams.Count; i++)
			{
				var tableParam = productFile.Table2D.TableParams[i];

				//构建oe数据区
				int nOeRowNo = rcdb.AddOe(blockId);
				if (0 > nOeRowNo)
					return -1;

				// An empty table still keeps its OE entry, only with no row items.
				if (1 > tableParam.RowParams.Count)
					continue;

				// The item size is asked for each OE row number separately.
				int nIeItemLen = rcdb.GetBlockIeSize(blockId, nOeRowNo, -1);
				var ieDatas = new byte[tableParam.RowParams.Count][];
				for (int x = 0; x < tableParam.RowParams.Count; x++)
				{
					ieDatas[x] = new byte[nIeItemLen];
					//用来保存该行的数据...
					foreach (var paramInfo in paramInfos)
					{
						var param = tableParam.RowParams[x].GetParamList().Find(p => p.Id == paramInfo.Id);
						if (param == null)
							return -1;

						if (WriteParamValue(param, ieDatas[x], paramInfo, blockInfo) < 0)
							return -1;
					}
				}

				if ((0 == tableParam.RowParams.Count) == false)
				{
					if (0 > rcdb.AddIe(blockId, nOeRowNo, ieDatas))
						return -1;
				}
			}

			// Returns 0 once all tables are added; only a failing AddOe, a missing parameter, a
			// failed write or a failed AddIe returns -1.
			return 0;
		}

		/// <summary>
		/// 将参数内容写入在Block数据区，不管是1D还是BASIC的Block都要先定位数据
		/// </summary>
		/// <param name="param"></param>
		/// <param name="blockData"></param>
		/// <param name="paramInfo"></param>
		/// <param name="blockInfo"></param>
		/// <returns></returns>
		private static int WriteParamValue(ParamBase param, byte[] blockData, DBService.DBData.DBParam paramInfo, DBBlock blockInfo)
		{
            try {

                // Bit types go to WriteBitParamValue, which works out its own offset; all other
                // types get their offset from CalulateParamOffset and report 0, so that path fails
                // only by exception, which is logged with the parameter's aliases and value and
                // then rethrown.
                if ("Bit" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
                {
                    return WriteBitParamValue(param, blockData, paramInfo, blockInfo);
                }
                else
                {
                    int paramOffset = DBConfigCommon.CalulateParamOffset(paramInfo, blockInfo);
                    WriteBasicParamValue(param, blockData, paramInfo, paramOffset);
                    return 0;
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error($"[Exception]:WriteParamValue save exception: {ex.Message} ,AliasEn: {param.AliasEn} ,AliasCn: {param.AliasCn} ,Value: {param.Value}");
                throw ex;
            }
            
        }

        private  static void WriteBasicParamValue(ParamBase param, byte[] blockData, DBService.DBData.DBParam paramInfo, int paramOffset)
		{
            // Assist params and zero-length params write nothing and leave the block bytes as they
            // were.
            if (paramInfo.IsAssistParam )
                return;
            if( paramInfo.Len == 0)
            {
                return;
            }

			if ("Byte" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
				"Char" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
			{
				// Len 0 is excluded above, so Len 1 is a scalar and any larger Len is an array.
				if (1 >= paramInfo.Len)//判断是否数组
				{
					// A scalar Byte is read as a decimal 0-255; a Char is read as a signed byte,
					// so "-1" stores 0xFF.
					if ("Byte" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
					blockData[paramOffset] = Byte.Parse(param.Value);
					else
					blockData[paramOffset] = (byte)SByte.Parse(param.Value);
				}
				else
				{
					// Array values are hex bytes split on single spaces. A token that does not
					// parse stores 0, and missing tokens zero-fill, so "0A 1B" with Len 3 writes
					// 0x0A, 0x1B, 0x00.
					var strTempVal = param.Value.Trim().Split(' ');
					// For these two ids a value with no spaces is split into two-character pairs.
					// For example, "0A1B" becomes "0A" and "1B". With an odd length the last
					// character is not used.
					if (param.Id == 5720 || param.Id == 5721)
					{
						if (param.Value.IndexOf(' ') == -1)
						{
							var index = 0;
							strTempVal = new string[param.Value.Length / 2];
							for (; index < strTempVal.Length; index++)
							{
								strTempVal[index] = param.Value.Substring(index * 2, 2);
							}
						}
					}
					int i;
					for (i = 0; i < paramInfo.Len; i++)
					{
						if (i < strTempVal.Length)
						    byte.TryParse(strTempVal[i], System.Globalization.NumberStyles.AllowHexSpecifier, null, out blockData[paramOffset + i]);
						else
							blockData[paramOffset + i] = 0;
					}
				}
			}
			else if ("Ushort" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
			{
				if (1 >= paramInfo.Len)//判断是否数组
				{
					// Scalars are parsed as decimal and written in the machine's byte order by
					// BitConverter.
					BitConverter.GetBytes(UInt16.Parse(param.Value)).CopyTo(blockData,paramOffset);
				}
				else
				{
					int i;
					// Spaces are removed and each element takes four hex digits, placed 2 bytes
					// apart: "1234 5678" gives chunks "1234" and "5678". If the text runs out the
					// loop stops, and the rest of the field keeps its earlier bytes.
					var hexValues=param.Value.Replace(" ","");
					for (i = 0; i < paramInfo.Len; i++)
					{
						if (i * 4 >= hexValues.Length) break;
						CommonFunction.HexStringToByteArray(hexValues.Substring(i * 4, 4))
							.CopyTo(blockData,paramOffset + 2* i);
					}
				}
			}
			else if ("Short" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
			{
				if (1 >= paramInfo.Len)//判断是否数组
				{
					BitConverter.GetBytes(Int16.Parse(param.Value)).CopyTo(blockData,paramOffset);
				}
				else
				{
					int i;
					// The value must supply four hex digits for each of the Len elements.
					var hexValues=param.Value.Replace(" ","");
					for (i = 0; i < paramInfo.Len; i++)
					{
						CommonFunction.HexStringToByteArray(hexValues.Substring(i * 4, 4))
							.CopyTo(blockData,paramOffset+ 2* i);
					}
				}
			}
			else if ("Uint" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
			{
				if (1 >= paramInfo.Len)//判断是否数组
				{
					// Parsed through a 64-bit integer and then cast to uint.
					BitConverter.GetBytes((uint)Convert.ToInt64(param.Value)).CopyTo(blockData,paramOffset);
				}
				else
				{
					int i;
					// Each 4-byte element takes eight hex digits, and the value must hold all Len
					// elements.
					var hexValues=param.Value.Replace(" ","");
					for (i = 0; i < paramInfo.Len; i++)
					{
						CommonFunction.HexStringToByteArray(hexValues.Substring(i * 8, 8))
							.CopyTo(blockData,paramOffset + 4 * i);
					}
				}
			}

			else if ("Int" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
			{
				if (1 >= paramInfo.Len)//判断是否数组
				{
					BitConverter.GetBytes(Int32.Parse(param.Value)).CopyTo(blockData,paramOffset);
				}
				else
				{
					int i;
					// Same layout as Uint arrays: eight hex digits per element, written 4 bytes
					// apart.
					var hexValues=param.Value.Replace(" ","");
					for (i = 0; i < paramInfo.Len; i++)
					{
						CommonFunction.HexStringToByteArray(hexValues.Substring(i * 8, 8))
							.CopyTo(blockData,paramOffset + 4 * i);
					}
				}
			}
			else if ("Float" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
			{
				if (1 >= paramInfo.Len)//判断是否数组
				{
					// float.Parse uses the current culture, and the 4 bytes come from
					// BitConverter.
					BitConverter.GetBytes(float.Parse(param.Value)).CopyTo(blockData, paramOffset);
				}
				else
				{
					// Array elements are decimals separated by spaces; missing ones are written as
					// 0f.
					var strTempVal = param.Value.Trim().Split(' ');
					for  (int i = 0; i < paramInfo.Len; i++)
					{
						if (i < strTempVal.Length)
							BitConverter.GetBytes(float.Parse(strTempVal[i])).CopyTo(blockData, paramOffset + 4 * i);
						else
							BitConverter.GetBytes(0f).CopyTo(blockData, paramOffset + 4 * i);
					}
				}
			}
			else if ("UnicodeString" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])//字符串
            {
                // The field is zeroed first, then the UTF-16 little-endian bytes are copied and
                // cut at arrLen, so "AB" fills 4 bytes and the rest stay 0.
                var arrLen = DBConfigCommon.CalculateParamLen(paramInfo);
				Array.Clear(blockData, paramOffset, arrLen);

                var bytes = Encoding.Unicode.GetBytes(param.Value);
				Array.Copy(bytes, 0, blockData, paramOffset, Math.Min(bytes.Length, arrLen));

			}
            else if ("AsciiString" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])//字符串
            {
                var arrLen = DBConfigCommon.CalculateParamLen(paramInfo);
                Array.Clear(blockData, paramOffset, arrLen);
                
                byte[] bytes = null;
                     // For parameter 6132 the value is read as hex byte pairs: "0A1B" stores 0x0A,
                     // 0x1B and logs "0xa,0x1b". The value needs an even length and at most arrLen
                     // bytes, since bytes is sized to the smaller of the two.
                     if (param.Id == 6132)
                     {
                         // 需要固定长度的字符串
                         bytes = new byte[Math.Min(param.Value.Length / 2,arrLen)];
                         
                         string str = string.Empty;
                         for (int nIndex = 0; nIndex < param.Value.Length; nIndex += 2)
                         {
                             string strTemp = param.Value.Substring(nIndex,2 );
                             
                             bytes[nIndex / 2] = (byte)Convert.ToInt32(strTemp, 16);
                             
                             str = str + "0x" + Convert.ToString(bytes[nIndex / 2],16);
                             if (nIndex < param.Value.Length - 2)
                             {
                                 str += ",";
                             }
                         }
                         LogBuilder.Logger.Info("密文存储:" + str);
                     }
                     else
                     {
                         // Other values are ASCII-encoded; the copy below cuts them at arrLen and
                         // leaves the zeroed tail as padding.
                         bytes = Encoding.ASCII.GetBytes(param.Value);
                     }
				 
				Array.Copy(bytes, 0, blockData, paramOffset, Math.Min(bytes.Length , arrLen));
			}
			else if ("BCD" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
			{
				var paramLen= DBConfigCommon.CalculateParamLen(paramInfo);
				Array.Clear(blockData, paramOffset, paramLen);
				byte[] bytes=null;
				// Phone numbers are packed to BCD from their default-encoding bytes into a
				// paramLen buffer, which truncates or zero-pads them; other values are written as
				// raw ASCII bytes.
				if (param.UiType == ParamUiType.PhoneNumerType)
				{
					bytes = new byte[paramLen];
					var converted = ParamBaseHelper.Convert2BCD(Encoding.Default.GetBytes( param.Value));
					Array.Copy(converted, 0, bytes, 0, Math.Min(converted.Length, paramLen));
				}
				else
				{
					bytes = Encoding.ASCII.GetBytes(param.Value);
				}
				
				// This copy is bounded by the space left in blockData.
				Array.Copy(bytes, 0, blockData, paramOffset, Math.Min(bytes.Length, blockData.Length - paramOffset));
			}
		}

		/// <summary>
		/// 该Bit型参数在Block中肯定是和其他参数占用一个字节或者2个字节，这里需要，在blockData中读取该字节，
		///      该字节中其他参数的值采用已经存在的值，如param.OffsetbytesNum + param.Len bit会刷新为productData中的值。
		///	     Bit类型参数不会为数组！！！
		/// </summary>
		/// <param name="param"></param>
		/// <param name="blockData"></param>
		private static int WriteBitParamValue(ParamBase param, byte[] blockData, DBService.DBData.DBParam paramInfo, DBBlock blockInfo)
		{
			// Reads the 1, 2 or 4 byte unit that holds the field, clears Len bits starting at
			// bitStep and ORs in the new value, keeping the other fields of that unit. Example
			// with Len 3 and bitStep 2: the mask 0b111 shifts to 0b11100 and inverts to 0xE3, so
			// an old byte 0xFF and a value of 5 give 0xE3 | 0x14 = 0xF7.
			int nOffSet = DBConfigCommon.CalulateParamOffset(paramInfo, blockInfo);

			//获取Bit数据定位信息...
			int bitStep = 0;   //Bit数据在所在数据单元内的Bit偏移值...
			int nDataLen = 0;  //Bit数据所在数据单元的字节长度...
			DBConfigCommon.CalculateBitParamInfo(paramInfo, blockInfo,
															 ref bitStep,
															 ref nDataLen);

			if (1 == nDataLen)
			{
				byte temp = blockData[nOffSet];
				byte tempAssist = 0;
				for (int i = 0; i < paramInfo.Len; i++)
				{
					tempAssist = (byte)((tempAssist << 1) + 1);
				}
				tempAssist = (byte)~(tempAssist << bitStep);
				// The parsed value is not masked before the OR, so it must fit in Len bits to
				// leave neighbouring bits unchanged.
				blockData[nOffSet] = (byte)(temp & tempAssist | (byte)(UInt32.Parse(param.Value) << bitStep));
			}
			if (2 == nDataLen)
			{
				// Two-byte and four-byte units are read and written back in BitConverter's machine
				// byte order.
				var temp = BitConverter.ToUInt16(blockData, nOffSet);
				UInt16 tempAssist = 0;
				for (int i = 0; i < paramInfo.Len; i++)
				{
					tempAssist = (UInt16)((tempAssist << 1) + 1);
				}
				tempAssist = (UInt16)~(tempAssist << bitStep);
				temp = (UInt16)(temp & tempAssist | (UInt16)(UInt32.Parse(param.Value) << bitStep));
				Array.Copy(BitConverter.GetBytes(temp), 0, blockData, nOffSet, 2);
			}
			if (4 == nDataLen)
			{
				var temp = BitConverter.ToUInt32(blockData, nOffSet);
				UInt32 tempAssist = 0;
				for (int i = 0; i < paramInfo.Len; i++)
				{
					tempAssist = (tempAssist << 1) + 1;
				}
				tempAssist = ~(tempAssist << bitStep);

				temp = temp & tempAssist | (UInt32.Parse(param.Value) << bitStep);
				Array.Copy(BitConverter.GetBytes(temp), 0, blockData, nOffSet, 4);
			}

			// Any other nDataLen leaves blockData unchanged, and the result is 0 in every case.
			return 0;
		}

		#endregion

		#endregion
	}
}
