/*
 * Maps the integer data unit type of a parameter to its byte size, a sort rank and a C type name,
 * and orders a block's parameters by that rank. GetTypeString reuses the same 1/2/4-byte grouping
 * as TypetoSize to choose an unsigned fixed-width name, and OrderDbParamsByDescending relies on
 * SortType to put the widest integer types first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DBService.DBData;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DBService.Common
{
    /// <summary>
    /// AP工具中常用的帮助静态类
    /// </summary>
    public class PublicHelper
    {
        #region 将参数根据数据类型转换为字节数目
        /// <summary>
        /// 将参数根据数据类型转换为字节数目
        /// </summary>
        /// <param name="i_type">参数类型</param>
        /// <returns>1表示char 2表示short 4表示int 0表示不支持 </returns>
        public static int TypetoSize(int i_type)
        {
            // Float counts as 4 bytes, the size of the C float it is emitted as.
            switch (i_type)
            {
                // All string kinds count one byte per unit, the same as Char and Byte.
                case (int)EnumsDefine.DataUnitType.AsciiString:
                case (int)EnumsDefine.DataUnitType.Byte:
                case (int)EnumsDefine.DataUnitType.UnicodeString:
                case (int)EnumsDefine.DataUnitType.Utf8:
                case (int)EnumsDefine.DataUnitType.Char:
                    return 1;

                case (int)EnumsDefine.DataUnitType.Short:
                case (int)EnumsDefine.DataUnitType.Ushort:
                    return 2;

                case (int)EnumsDefine.DataUnitType.Uint:
                case (int)EnumsDefine.DataUnitType.Int:
                case (int)EnumsDefine.DataUnitType.Float:
                    return 4;

                // Union and any value not listed yield 0, which callers receive as the unsupported
                // size.
                case (int)EnumsDefine.DataUnitType.Union:
                default:
                    return 0;
            }
        }
        #endregion

        #region 按数据类型排序，byte-ushort-int
        /// <summary>
        /// Ranks run from 1 to 8, narrow to wide; Float, Union and unknown values get 0.
        /// </summary>
        public static int SortType(int i_type)
        {
            switch (i_type)
            {
                case (int)EnumsDefine.DataUnitType.Byte:
                    return 1;
                case (int)EnumsDefine.DataUnitType.Char:
                    return 2;
                case (int)EnumsDefine.DataUnitType.AsciiString:
                    return 3;
                case (int)EnumsDefine.DataUnitType.Short:
                    return 4;
                case (int)EnumsDefine.DataUnitType.Ushort:
                    return 5;
                // The two wide string kinds share rank 6, so between them the stable sort keeps
                // their source order.
                case (int)EnumsDefine.DataUnitType.Utf8:
                case (int)EnumsDefine.DataUnitType.UnicodeString:
                    return 6;
                case (int)EnumsDefine.DataUnitType.Int:
                    return 7;
                case (int)EnumsDefine.DataUnitType.Uint:
                    return 8;
                default:
                    return 0;
            }
        }
        #endregion

        #region 获取参数的C类型
        public static string GetTypeString(DBParam dbParam)
        {
            string typeString = String.Empty;
            // The stored int is cast without a range check; a value matching no case below leaves
            // the empty string.
            var enumDt = (EnumsDefine.DataUnitType)dbParam.DataUnitType;

            if (enumDt == EnumsDefine.DataUnitType.AsciiString ||
                enumDt.Equals(EnumsDefine.DataUnitType.Char) ||
                enumDt.Equals(EnumsDefine.DataUnitType.Byte))
            {
                typeString = GetUnitTypeStringInStruct(1);
            }
            else if (enumDt == EnumsDefine.DataUnitType.UnicodeString || enumDt == EnumsDefine.DataUnitType.Utf8)
            {
                typeString = GetUnitTypeStringInStruct(1);
            }
            else if (enumDt == EnumsDefine.DataUnitType.Float)
            {
                // Float is the only type not resolved through the size table.
                typeString = "float";
            }
            else if (enumDt == EnumsDefine.DataUnitType.Short || enumDt == EnumsDefine.DataUnitType.Ushort)
            {
                typeString = GetUnitTypeStringInStruct(2);
            }
            else if (enumDt == EnumsDefine.DataUnitType.Int || enumDt == EnumsDefine.DataUnitType.Uint)
            {
                typeString = GetUnitTypeStringInStruct(4);
            }
            else if (enumDt == EnumsDefine.DataUnitType.Union)
            {
                typeString = string.Empty;
            }

            return typeString;
        }

        /// <summary>
        /// Signed and unsigned types alike get the unsigned name, e.g. Short becomes uint16; sizes
        /// other than 1, 2 or 4 give an empty string.
        /// </summary>
        private static string GetUnitTypeStringInStruct(int size)
        {
            switch (size)
            {
                case 1: return "uint8";
                case 2: return "uint16";
                case 4: return "uint32";
                default: return string.Empty;
            }
        }
        #endregion

        public static IEnumerable<DBParam> OrderDbParamsByDescending(DBBlock dbBlock)
        {
            // OrderByDescending is stable and deferred, so Uint parameters come first and Byte
            // comes last before rank-0 types such as Float; ties keep their Params order, and the
            // query runs only when enumerated.
            return dbBlock.Params.OrderByDescending(item => SortType(item.DataUnitType));
        }
    }
}
