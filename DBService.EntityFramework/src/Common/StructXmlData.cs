namespace DBService.Common
{
    /// <summary>
    /// 结构体构件xml文件定义
    /// </summary>
    public class StructXmlData
    {
        /// <summary>
        /// root
        /// </summary>
        public static string root = "Data";

        /// <summary>
        /// 版本号
        /// </summary>
        public static string ver = "ver";

        /// <summary>
        /// 结构体ID
        /// </summary>
        public static string id = "id";

        /// <summary>
        /// Field name for the struct size; like the other names it is a mutable static shared by
        /// all users.
        /// </summary>
        public static string size = "size";


    }
}
