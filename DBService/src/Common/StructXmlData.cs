/*
 * Static, writable string keys shared by all callers; assigning one changes it for every user.
 */
using DBService.DBData;

namespace DBService.Common
{
    /// <summary>
    /// 根据XML算法定义数据格式
    /// </summary>
    public class StructXmlData
    {
        public static string root = "Data";
        public static string ver = "ver";
        public static string id = "id";
        public static string size = "size";
    }
}
