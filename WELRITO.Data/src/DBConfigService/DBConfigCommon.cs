/*
 * Works out how many bytes a parameter occupies and where it sits in its block, either as a byte
 * offset or as a bit position inside a run of bit parameters. It also maps numeric type codes to
 * sort ranks and element sizes. Every type check looks up the param's DataUnitType in the
 * DBService.Common.EnumDatas.DataUnitTypes name table. The offset helpers sort the block's Params
 * by Index and walk them until the param with the target Id. All members are static and share no
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DBService;
using WELRITO.Data.BusinessData;

namespace WELRITO.Data.DBConfigService
{
    public class DBConfigCommon
    {
        /// <summary>
        /// Gives the byte length of a single param: the element size times Len. For example, a
        /// Short with Len 3 gives 6. Assist params, Bit params and any type not listed here (such
        /// as Complex) give 0, and Union asks the param for its own total byte size.
        /// </summary>
        public static int CalculateParamLen(DBService.DBData.DBParam paramInfo)
        {
            if (paramInfo.IsAssistParam)
                return 0;

            var isCoordinate = CurProductTypeManager.GetCurProductType() == ProductType.PT3X.ToString();
            // A Bit param's size only counts once its whole bit run is closed, and the offset
            // methods below handle that, so it returns 0 here.
            if ("Bit" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
                return 0;//Bit不需要这种计算方式
            
            if ("Char" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "Byte" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "AsciiString" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
                return paramInfo.Len;
            
            if ("Short" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "Ushort" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "UnicodeString" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
                return 2 * paramInfo.Len;

            if ("Uint" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "Int" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "Float" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            return 4 * paramInfo.Len;

            if ("Union" == DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType])//Union Type
                return paramInfo.GetTotalByteSize();

            //Complex自需考虑自身内部N个Param的总大小
            return 0;
        }

        /// <summary>
        /// Sums the byte lengths of all params that come before the target in Index order. If no
        /// param matches the Id, it returns the size of the whole block. Bits are added up across a
        /// run and turned into bytes only when an End-flagged param closes the run. For example,
        /// runs of 3, 4 and 1 bits give 8 bits, which adds 1 byte. A run with no End adds nothing.
        /// </summary>
        public static int CalulateParamOffset(DBService.DBData.DBParam paramInfo, DBService.DBData.DBBlock blockInfo)
        {
            int defLen = 0;
            int bitLen = 0;
            foreach (DBService.DBData.DBParam param in (from x in blockInfo.Params orderby x.Index select x).ToList())
            {
                if (param.Id == paramInfo.Id)
                    break;

                if ("Bit" == DBService.Common.EnumDatas.DataUnitTypes[param.DataUnitType])//Bit区单独处理
                {
                    if (param.BitFlag == (int)DBService.Common.EnumsDefine.BitFlag.Start
                        || param.BitFlag == (int)DBService.Common.EnumsDefine.BitFlag.Nortmal)
                        bitLen += param.Len;

                    if (param.BitFlag == (int)DBService.Common.EnumsDefine.BitFlag.End)
                    {
                        bitLen += param.Len;
                        // Integer division drops any bits that do not fill a whole byte.
                        defLen += bitLen / 8;
                        bitLen = 0;
                    }
                }
                else
                {
                    defLen += CalculateParamLen(param);
                }
            }

            return defLen;
        }

        /// <summary>
        /// Returns where the target Bit param starts within its current run, counted in bits. It
        /// returns -1 when the param is not a Bit or is not in the block. Non-bit params in between
        /// leave the count unchanged. For example, Start 3 and Normal 4 before the target give 7.
        /// </summary>
        public static int GetBitParamBitOffset(DBService.DBData.DBParam paramInfo, DBService.DBData.DBBlock blockInfo)
        {
            if ("Bit" != DBService.Common.EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
                return -1;

            List<DBService.DBData.DBParam> paramList = (from x in blockInfo.Params orderby x.Index select x).ToList();
            int bitOffset = 0;
            foreach (DBService.DBData.DBParam param in paramList)
            {
                if (param.Id == paramInfo.Id)
                    return bitOffset;

                if ("Bit" == DBService.Common.EnumDatas.DataUnitTypes[param.DataUnitType])//Bit区单独处理
                {
                    if (param.BitFlag == (int)DBService.Common.EnumsDefine.BitFlag.Start
                        || param.BitFlag == (int)DBService.Common.EnumsDefine.BitFlag.Nortmal)
                        bitOffset += param.Len;

                    // After an End param the next run starts at 0, so the End param's own length
                    // is not counted.
                    if (param.BitFlag == (int)DBService.Common.EnumsDefine.BitFlag.End)
                        bitOffset = 0;
                }
            }

            return -1;
        }

        /// <summary>
        /// Fills startPos with the target's bit position inside its run. Once the End param of that
        /// run is reached, it also fills bitFieldLen with the run's total length in bytes. For
        /// example, Start 3, then the target with Normal 4, then End 1 gives startPos 3 and
        /// bitFieldLen 1. If no End follows the target, bitFieldLen keeps the caller's value.
        /// </summary>
        public static void CalculateBitParamInfo(DBService.DBData.DBParam paramInfo, 
            DBService.DBData.DBBlock blockInfo, ref int startPos, ref int bitFieldLen)
        {
            int bitLen = 0;
            bool findStatrPos = false;
            foreach(DBService.DBData.DBParam param in (from x in blockInfo.Params orderby x.Index select x).ToList())
            {
                if (param.Id == paramInfo.Id)
                {
                    findStatrPos = true;
                    // It is set before the target's own length is added, so it holds the bits that
                    // come before the target.
                    startPos = bitLen;
                }

                if ("Bit" == DBService.Common.EnumDatas.DataUnitTypes[param.DataUnitType])//Bit区单独处理
                {
                    if (param.BitFlag == (int)DBService.Common.EnumsDefine.BitFlag.Start
                        || param.BitFlag == (int)DBService.Common.EnumsDefine.BitFlag.Nortmal)
                        bitLen += param.Len;

                    if (param.BitFlag == (int)DBService.Common.EnumsDefine.BitFlag.End)
                    {
                        bitLen += param.Len;
                        if (findStatrPos)
                        {
                            bitFieldLen = bitLen / 8;
                            break;
                        }
                        else
                            bitLen = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 用于类型排序的转换方法，用于参数数据按类型的分类排序
        /// </summary>
        /// <param name="i_type">源类型值</param>
        /// <returns>转换之后的新类型值</returns>
        public static int SortType(int i_type)
        {
            // Codes that are not listed get rank 0, so they sort before Bit.
            int i_newType;
            switch (i_type)
            {
                case 1:
                    i_newType = 1;//Bit Type
                    break;
                case 5:
                    i_newType = 2;//Char Type
                    break;
                case 8:
                    i_newType = 3;//Byte Type
                    break;
                case 2:
                    i_newType = 4;//Short
                    break;
                case 6:
                    i_newType = 5;//Ushort
                    break;
                case 9:
                    i_newType = 6;
                    break;
                case 3:
                    i_newType = 7;//Uint
                    break;
                case 7:
                    i_newType = 8;//Float
                    break;
                default:
                    i_newType = 0;
                    break;
            }
            return i_newType;
        }
        /// <summary>
        /// Gives the byte size of one element for a type code. Codes 1, 5, 8 and 9 give 1, codes 2
        /// and 6 give 2, codes 3 and 7 give 4, and any other code gives 0.
        /// </summary>
        public static int TypetoSize(int i_type)
        {
            int i_toSize;
            switch (i_type)
            {
                case 1:
                case 5:
                case 8:
                case 9:
                    i_toSize = 1;
                    break;
                case 2:
                case 6:
                    i_toSize = 2;
                    break;
                case 3:
                case 7:
                    i_toSize = 4;
                    break;
                default:
                    i_toSize = 0;
                    break;
            }
            return i_toSize;
        }

    }
}
