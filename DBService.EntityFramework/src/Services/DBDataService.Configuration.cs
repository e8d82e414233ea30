/*
 * Looks up an integer setting by key in the configuration entities and returns the caller's
 * default when no row matches or the query throws.
 */
using System;
using System.Linq;
using DBService.DBData;
using DBService.Entities;


namespace DBService.Services
{
    public partial class DBDataService : DBCoreData
    {

        #region 系统配置数据获取
        /// <summary>
        /// 依据传入的Key值返回相应的配置值
        /// </summary>
        /// <param name="key">键值</param>
        /// <param name="defaultret">找不到指定key值对应的value时返回的默认返回值</param>
        /// <returns>返回指定key对应的数据，若没有找到指定key对应的数据返回传入的默认返回值</returns>
        public int GetConfigurationValue(int key, int defaultret)
        {
            int result = defaultret;
            try {
                // If several rows share the key, the first row the store returns is used.
                var temp = _entities.ConfigurationEntities.FirstOrDefault(x => x.key == key);
                if (null != temp) {
                    result = temp.value;
                }
            } catch (Exception e) {
                // The exception is logged and swallowed, so a failed query returns defaultret,
                // e.g. GetConfigurationValue(5, 0) yields 0.
                DotNet.Log4Net.LogBuilder.Logger.Error(string.Format("GetConfigurationValue:\n{0}", e));
            }
            return result;
        }
        #endregion


        #region 版本兼容性处理

        /// <summary>
        /// 此系统版本的CPS.xml版本
        /// </summary>
        private static int _CPSVersion = 1;

        #endregion

    }
}
