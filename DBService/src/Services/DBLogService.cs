/*
 * A single, lazily created instance that holds a DBUsers list, plus private helpers. The helpers
 * turn lists and ints into text for SQL conditions and build a dictionary of ids. GetDataService
 * builds the instance on its first call and returns the same one afterwards. The private
 * constructor starts DBUsers empty.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using DBService.Common;
using DBService.DBData;
using DBService.Services.ServiceInterface;

namespace DBService.Services
{
    /// <summary>
    /// 日志业务数据库访问
    /// </summary>
    public class DBLogService
    {




        public List<DBUser> DBUsers { get; set; }


        /// <summary>
        ///  获取数据实体服务
        /// </summary>
        /// <returns></returns>
        public static DBLogService GetDataService()
        {
            if (_dbLogService == null)
            {
                _dbLogService = new DBLogService();
            }
            return _dbLogService;
        }

        private static DBLogService _dbLogService;

        /// <summary>
        /// 数据服务
        /// </summary>
        private DBLogService()
        {

            DBUsers = new List<DBUser>();

        }

        /// <summary>
        /// 将产品ID和用户ID列表赋值给查询参数字典
        /// </summary>
        /// <param name="type"></param>
        /// <param name="listParam"></param>
        /// <returns></returns>
        private Dictionary<int, int> ListToDictionary(int type, List<int> listParam)
        {
            // Each id maps to the same type value, and repeated ids collapse into one key. Ids [4,
            // 4, 7] with type 2 give {4: 2, 7: 2}, and a null list gives an empty dictionary.
            var paramDictionary = new Dictionary<int, int>();
            if (listParam == null)
            {
                return paramDictionary;
            }
            foreach (var item in listParam)
            {
                paramDictionary[item] = type;
            }
            return paramDictionary;
        }

        /// <summary>
        /// 格式化列表数据，用于sql语句中in的条件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="paramList"></param>
        /// <returns></returns>
        private string FormatListToSelectIn<T>(List<T> paramList)
        {
            // Doubles any single quote inside each item, then wraps the item in single quotes. A
            // comma follows each item whose first IndexOf position is not the last index. [1, 2]
            // gives '1','2', and a null list gives an empty string.
            string format = string.Empty;
            if (paramList == null)
            {
                return format;
            }
            int lastIndex = paramList.Count - 1;
            foreach (T item in paramList)
            {
                format = format + "'" + Convert.ToString(item).Replace("'", "''") + "'";
                if (paramList.IndexOf(item) != lastIndex)
                {
                    format += ",";
                }
            }
            return format;
        }

        /// <summary>
        /// 格式化intCondition
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private string FormatIntConditon(int param)
        {
            // int.MinValue yields an empty string; any other value becomes its decimal text, so 15
            // gives 15.
            string result = string.Empty;
            if (param == int.MinValue)
            {
                return result;
            }
            result = param.ToString();
            return result;
        }
    }
}
