/*
 * Translates the numeric data unit type codes of parameters into byte sizes, sort ranks and struct
 * field type names, all through static switches over EnumsDefine.DataUnitType. GetTypeString
 * builds its names from unit sizes through GetUnitTypeStringInStruct, and
 * OrderDbParamsByDescending orders a block's parameters by SortType rank. Codes without a case
 * fall through to 0 or an empty string instead of raising an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DBService.DBData;

namespace DBService.Common
{
    /// <summary>
    /// 公共辅助类
    /// </summary>
    public class PublicHelper
    {
        /// <summary>
        /// 根据类型返回大小
        /// </summary>
        /// <param name="i_type"></param>
        /// <returns></returns>
        public static int TypetoSize(int i_type)
        {
            // Returns the size in bytes of one unit. String types count one byte per unit, Float
            // counts the 4 bytes of a C float, and unlisted types return 0.
            switch (i_type)
            {
                case (int)EnumsDefine.DataUnitType.Char:
                case (int)EnumsDefine.DataUnitType.AsciiString:
                case (int)EnumsDefine.DataUnitType.Byte:
                case (int)EnumsDefine.DataUnitType.UnicodeString:
                    return sizeof(byte);
                case (int)EnumsDefine.DataUnitType.Short:
                case (int)EnumsDefine.DataUnitType.Ushort:
                    return sizeof(ushort);
                case (int)EnumsDefine.DataUnitType.Int:
                case (int)EnumsDefine.DataUnitType.Uint:
                    return sizeof(uint);
                case (int)EnumsDefine.DataUnitType.Float:
                    return sizeof(float);
            }
            return 0;
        }

        /// <summary>
        /// Maps a unit type to its sort rank. Float has no case, so Float, Union and any unlisted
        /// code all get 0.
        /// </summary>
        public static int SortType(int i_type)
        {
            switch (i_type)
            {
                case (int)EnumsDefine.DataUnitType.Char:
                    return (int)EnumsDefine.SortType.Char;
                case (int)EnumsDefine.DataUnitType.Byte:
                    return (int)EnumsDefine.SortType.Byte;
                case (int)EnumsDefine.DataUnitType.UnicodeString:
                    return (int)EnumsDefine.SortType.UnicodeString;
                case (int)EnumsDefine.DataUnitType.Short:
                    return (int)EnumsDefine.SortType.Short;
                case (int)EnumsDefine.DataUnitType.Ushort:
                    return (int)EnumsDefine.SortType.Ushort;
                case (int)EnumsDefine.DataUnitType.AsciiString:
                    return (int)EnumsDefine.SortType.AsciiString;
                case (int)EnumsDefine.DataUnitType.Int:
                    return (int)EnumsDefine.SortType.Int;
                case (int)EnumsDefine.DataUnitType.Uint:
                    return (int)EnumsDefine.SortType.Uint;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// 通过否枚举获取结构体中的类型
        /// </summary>
        /// <param name="dbParam"></param>
        /// <returns></returns>
        public static string GetTypeString(DBParam dbParam)
        {
            string typeStr = string.Empty;
            switch ((EnumsDefine.DataUnitType)dbParam.DataUnitType)
            {
                case EnumsDefine.DataUnitType.AsciiString:
                case EnumsDefine.DataUnitType.Char:
                case EnumsDefine.DataUnitType.Byte:
                    typeStr = GetUnitTypeStringInStruct(sizeof(byte));
                    break;
                // Unicode strings also map to uint8 because the unit size passed is one byte,
                // which matches TypetoSize.
                case EnumsDefine.DataUnitType.UnicodeString:
                    typeStr = GetUnitTypeStringInStruct(sizeof(byte));
                    break;
                case EnumsDefine.DataUnitType.Float:
                    typeStr = "float";
                    break;
                case EnumsDefine.DataUnitType.Short:
                case EnumsDefine.DataUnitType.Ushort:
                    typeStr = GetUnitTypeStringInStruct(sizeof(ushort));
                    break;

                case EnumsDefine.DataUnitType.Int:
                case EnumsDefine.DataUnitType.Uint:
                    typeStr = GetUnitTypeStringInStruct(sizeof(uint));
                    break;
                // Union and unlisted types yield an empty name, so callers must handle a missing
                // type string.
                case EnumsDefine.DataUnitType.Union:
                    typeStr = string.Empty;
                    break;
                default:
                    break;
            }
            return typeStr;
        }

        /// <summary>
        /// Converts a size in bytes to an unsigned type name: 1 gives uint8, 2 gives uint16 and 4
        /// gives uint32; any other size gives an empty string.
        /// </summary>
        private static string GetUnitTypeStringInStruct(int size)
        {
            switch (size)
            {
                case sizeof(byte):
                    return "uint8";
                case sizeof(ushort):
                    return "uint16";
                case sizeof(uint):
                    return "uint32";
            }
            return string.Empty;
        }
        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="dbBlock"></param>
        /// <returns></returns>
        public static IEnumerable<DBParam> OrderDbParamsByDescending(DBBlock dbBlock)
        {
            // Sorts by SortType rank, largest first, so rank-0 types such as Float come last;
            // OrderByDescending keeps the input order among equal ranks. The query is deferred and
            // sorts again each time it is enumerated.
            return from item in dbBlock.Params
                   orderby SortType(item.DataUnitType) descending
                   select item;
        }
    }
}
