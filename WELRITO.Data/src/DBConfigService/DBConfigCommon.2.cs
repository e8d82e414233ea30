/*
 * Computes byte layout figures for parameters inside a DB block: byte length by data unit type, a
 * parameter's byte offset, its bit offset, and the size of the bit field holding it. The offset
 * methods sort the block's params by Index and walk them up to the target. In that walk,
 * consecutive Bit params form one packed field, where BitFlag 0 or 1 continues the field and
 * BitFlag 2 closes it. Two further helpers map numeric type codes to a sort rank and to a byte
 * size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using G2CPS.DBService;
using DBService.Common;
using WELRITO.DataBaseService;
using WELRITO.Data.BusinessData;
using WELRITO.Data;
using DBService.DBData;

namespace WELRITO.Data.DBConfigService
{
    public class DBConfigCommon
    {
        #region DBBlock
        /// <summary>
        /// Calcultate param length
        /// </summary>
        /// <param name="paramInfo"></param>
        /// <returns></returns>
        public static int CalculateParamLen(DBParam paramInfo)
        {
            // Assist params take up no bytes in the block layout.
            if (paramInfo.IsAssistParam)
                return 0;

            var curProductType = BusinessData.CurProductTypeManager.GetCurProductType();

            // Bit params give 0 here because their bytes are counted per closed field by the
            // offset methods. For the other types, Len is the element count times the element
            // width: Len 3 of Short gives 6 and Len 3 of Float gives 12. Unit type names not
            // listed give 0.
            if ("Bit" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                return 0;
            }
            else if ("Char" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "Byte" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "AsciiString" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                return paramInfo.Len;
            }
            else if ("Short" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "Ushort" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "UnicodeString" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                return paramInfo.Len * 2;
            }
            else if ("Uint" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "Int" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType] ||
                "Float" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                return paramInfo.Len * 4;
            }
            else if ("Union" == EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                // A union's size comes from the param itself rather than from Len.
                return paramInfo.GetTotalByteSize();
            }

            return 0;
        }

        /// <summary>
        /// Calculate param start position
        /// </summary>
        /// <param name="paramInfo"></param>
        /// <param name="blockInfo"></param>
        /// <returns></returns>
        public static int CalulateParamOffset(DBParam paramInfo, DBBlock blockInfo)
        {
            // offset counts bytes, while tmpTotalbitLen counts the bits of the bit field currently
            // open.
            var offset = 0;
            var tmpTotalbitLen = 0;

            // Sorting by Index gives the layout order regardless of the order of the Params list.
            List<DBParam> orderedList = new List<DBParam>(blockInfo.Params.OrderBy(x => x.Index));

            foreach (var param in orderedList)
            {
                // Only params before the target add to the offset; if the target is not in the
                // block, every param is summed.
                if (param.Id == paramInfo.Id)
                {
                    /* find the param */
                    break;
                }

                // Example: Bit params of Len 3 (BitFlag 1), 5 (BitFlag 0) and 8 (BitFlag 2) bring
                // the bit count to 3, 8 and then 16, and the closing one moves the offset by 16/8
                // = 2 bytes. Bits of a field still open when the target is reached are not added.
                if ("Bit" == EnumDatas.DataUnitTypes[param.DataUnitType])
                {
                    /* Bit type */
                    if (param.BitFlag == 0 || 1 == param.BitFlag)
                    {
                         /* first bit param */
                        tmpTotalbitLen += param.Len;
                    }
                    else
                    {
                        /* same bit param */
                        if (2 == param.BitFlag)
                        {
                            tmpTotalbitLen += param.Len;
                            // Integer division drops any bits left over beyond whole bytes.
                            offset += tmpTotalbitLen/8;
                            tmpTotalbitLen = 0;
                        }
                    }
                }
                else
                {
                    /* Non bit type */
                    offset += CalculateParamLen(param);
                }

            }

            return offset;
        }

        public static int GetBitParamBitOffset(DBParam paramInfo, DBBlock blockInfo)
        {
            // Stays -1 when the param is not of Bit type or is not found in the block.
            int bitOffset = -1;

            if ("Bit" != EnumDatas.DataUnitTypes[paramInfo.DataUnitType])
            {
                return -1;
            }

            List<DBParam> orderedList = new List<DBParam>(blockInfo.Params.OrderBy(x => x.Index));

            // totalLen counts the bits seen since the last closed field; non-Bit params do not
            // change it.
            int totalLen = 0;
            foreach (var param in orderedList)
            {
                if (param.Id == paramInfo.Id)
                {
                    bitOffset = totalLen;
                    break; // got to last
                }
                else
                {
                    /* the bit type params before */
                    if ("Bit" == EnumDatas.DataUnitTypes[param.DataUnitType])
                    {
                        // Example: earlier Bit params of Len 3 (BitFlag 1) and 5 (BitFlag 0) give
                        // the target bit offset 8. A BitFlag 2 param resets the count to 0 without
                        // adding its own bits, so a param after a closed field starts again at bit
                        // 0.
                        if (param.BitFlag == 0 || 1 == param.BitFlag)
                        {
                            totalLen += param.Len;
                        }
                        else if (2 == param.BitFlag)
                        {
                            totalLen = 0; // reset totalLen
                        }
                    }
                }
            }

            return bitOffset;
        }

        /// <summary>
        /// If current param is in bit field, return bitfield info
        /// </summary>
        /// <param name="paramInfo"></param>
        /// <param name="blockInfo"></param>
        /// <param name="bitFieldLen"></param>
        /// <returns></returns>
        public static void CalculateBitParamInfo(DBParam paramInfo, DBBlock blockInfo, ref int startPos, ref int bitFieldLen)
        {
            // Walks on past the target until its field closes; startPos receives the target's bit
            // position within its field and bitFieldLen the field's size in bytes. Example: Bit
            // params of Len 3 (BitFlag 1), the target of Len 5 (BitFlag 0) and Len 8 (BitFlag 2)
            // give startPos 3 and bitFieldLen 16/8 = 2. If no BitFlag 2 param follows the target,
            // bitFieldLen keeps the caller's value.
            int offset = 0;
            bool isParaInto = false;

            List<DBParam> orderedList = new List<DBParam>(blockInfo.Params.OrderBy(x => x.Index));

            foreach (var param in orderedList)
            {
                if (param.Id == paramInfo.Id)
                {
                    /* find the param */
                    isParaInto = true;
                    // startPos is the bit count of the field open at this point, since offset
                    // restarts at 0 after each closed field.
                    startPos = offset;
                }

                if ("Bit" == EnumDatas.DataUnitTypes[param.DataUnitType])
                {
                    /* Bit type */
                    if (param.BitFlag == 0 || 1 == param.BitFlag)
                    {
                        /* first bit param */
                        offset += param.Len;
                    }
                    else
                    {
                        /* same bit param */
                        if (2 == param.BitFlag)
                        {
                            offset += param.Len;

                            if (isParaInto)
                            {
                                /* get bit field len */
                                bitFieldLen = offset / 8;
                                break;
                            }

                            /* reset offset */
                            offset = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// From database Param[DataUnitType](1:UINT8,2:UINT16,3:UINT32,5:INT8,6:INT16,7:INT32,8:CHAR,9:UCHAR，0:non parse type) 
        /// to sorting index
        /// </summary> 
        public static int SortType(int i_type) //change for sorting the data type.
        {
            // Codes not listed, including 0, rank 0; for example, code 5 ranks 2 and code 2 ranks
            // 4.
            int i = 0;
            int k;
            k = i_type;
            switch (k)
            {
                case 1:
                    i = 1;
                    break;
                case 2:
                    i = 4;
                    break;
                case 3:
                    i = 7;
                    break;
                case 5:
                    i = 2;
                    break;
                case 6:
                    i = 5;
                    break;
                case 7:
                    i = 8;
                    break;
               case 8:
                    i = 3;
                    break;
                case 9:
                    i = 6;
                    break;
            }
            return i;
        }

        public static int TypetoSize(int i_type)
        {
            // Type codes 1, 5, 8 and 9 are one byte, 2 and 6 are two bytes, and 3 and 7 are four
            // bytes; any other code, including 0, gives 0.
            if ((i_type == 1) || (i_type == 5)|| i_type == 8 || i_type == 9)
            {
                return 1;
            }
            else if ((i_type == 2) || (i_type == 6))
            {
                return 2;
            }
            else if ((i_type == 3)||(i_type == 7))
            {
                return 4;
            }
            else return 0;
        }
        #endregion
    }
}
