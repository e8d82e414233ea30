namespace DBService.Common
{
    /// <summary>
    /// ap的数据条目的字段串
    /// </summary>
    public class ApXmlDataColoum
    {
        /// <summary>
        /// 根节点
        /// </summary>
        public static string root = "APXmlData";

        //参数
        /// <summary>
        /// 参数节点名
        /// </summary>
        public static string dbparam = "dbparam";
        /// <summary>
        /// 参数ID
        /// </summary>
        public static string paramId = "id";
        /// <summary>
        /// 中文名称
        /// </summary>
        public static string name_cn = "name_cn";
        /// <summary>
        /// 英文名称
        /// </summary>
        public static string name_en = "name_en";
        /// <summary>
        /// 值
        /// </summary>
        public static string value = "value";
        /// <summary>
        /// 数据类型
        /// </summary>
        public static string type = "type";

        //list
        /// <summary>
        /// 列表项
        /// </summary>
        public static string dblist = "dblist";
        /// <summary>
        /// 列表ID，用来判定list列表是否存在
        /// </summary>
        public static string listId = "id";

        /// <summary>
        /// 参数按行顺序索引
        /// </summary>
        public static string APRow = "dbparams";
        /// <summary>
        /// 行数字段
        /// </summary>
        public static string row = "row";
        /// <summary>
        /// 节点ID
        /// </summary>
        public static string dbblockid = "dbblockid";
        /// <summary>
        /// 工程参数的版本记录
        /// </summary>
        public static string version = "version";
        /// <summary>
        /// 产品名称
        /// </summary>
        public static string product = "product";
    }
}
