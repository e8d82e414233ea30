/*
 * Holds the shared string names for the root, parameter, block list, row and table nodes and
 * attributes of the AP XML data, so code that reads and writes that data uses the same names.
 */
using WELRITO.Data.BusinessData;
using DBService;
using GenFile;

namespace WELRITO.Data
{
    public class APXMLData
    {
        public static string root = "APXmlData";
		public static string dbparam = "dbparam";
		public static string paramId = "id";
		public static string name_cn = "name_cn";
		public static string name_en = "name_en";
		public static string value = "value";
		public static string type = "type";
		//dblock
		public static string dblist = "dblist";
		/// <summary>
		/// listId and paramId both hold "id". The fields are static but not readonly, so assigning
		/// one at run time changes it for all code that reads it.
		/// </summary>
		public static string listId = "id";
		public static string APRow = "dbparams";// DB块行数据
		public static string row = "row";
		
		//ddblock Save
		public static string dbblockid = "dbblockid";

        public static string table = "table";
        public static string tables = "tables";
        public static string subtable = "subtable";
        public static string tableinfos = "tableinfos";
        public static string tableinfo = "tableinfo"; 
        public static string index = "index";
        public static string flag = "flag";
    }
}
