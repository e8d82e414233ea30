/*
 * Public static strings shared as element and attribute names, plus checks that sort integer block
 * type codes into one- or two-dimensional; the enum overloads cast to Int32 and reuse the integer
 * checks.
 */
using System;

namespace WELRITO.Data
{
    public class APXMLData
    {
        public static String root = "APXmlData";

        public static String dbparam = "dbparam";
        /// <summary>
        /// Holds the same "id" text as listId.
        /// </summary>
        public static String paramId = "id";
        public static String name_cn = "name_cn";
        public static String name_en = "name_en";
        public static String value = "value";
        public static String type = "type";
        //----------------------------list
        public static String dblist = "dblist";
        public static String listId = "id";
        //----------------------------table
        public static String APRow = "dbparams";
        public static String row = "row";
        public static String dbblockid = "dbblockid";
        public static String table = "table";
        public static string tables = "tables";
        public static string subtable = "subtable";
        //----------------------------table
        public static string tableinfos = "tableinfos";
        public static string tableinfo = "tableinfo";

        public static string index = "index";
        public static string flag = "flag";
    }

    public class BlockTypeBase
    {
        /// <summary>
        /// Codes 1, 3 and 5 count as one-dimensional; 2, 0, 4 or negative codes return false.
        /// </summary>
        public static bool IsBlockOneDimen(Int32 blockType)
        {
            if (blockType == 3 || blockType == 1 || blockType == 5)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only 2 qualifies, so a code like 4 is neither one- nor two-dimensional.
        /// </summary>
        public static bool IsBlockTwoDimen(Int32 blockType)
        {
            return blockType == 2;
        }

        /// <summary>
        /// The cast means the enum member's numeric value decides the result.
        /// </summary>
        public static bool IsBlockTwoDimen(DBService.Common.EnumsDefine.BlockType blockType)
        {
            return IsBlockTwoDimen((Int32)blockType);
        }

        public static bool IsBlockOneDimen(DBService.Common.EnumsDefine.BlockType blockType)
        {
            return IsBlockOneDimen((Int32)blockType);
        }
    }
}
