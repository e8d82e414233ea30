/*
 * A process-wide string cache shared through one static SafeDictionary. It comes with public
 * key-name strings that callers use as dictionary keys.
 */
using Sharp.Common;

namespace WELRITO.Data.BusinessData
{
    public class TemplateCacheData
    {
        public static string DmoIssiText = "dmoIssi";
        public static string DmoCurrentIssiText = "dmoCurrentIssi";
        public static string DranonoIssiText = "dranonoIssi";
        public static string DranonoCurrentIssiText = "dranonoCurrentIssi";
        public static string RadioIdText = "radioID";
        public static string CurrentRadioIdText = "currentRadioID";

        /// <summary>
        /// Created once when the type is first used. CacheData always returns this same instance.
        /// </summary>
        private static SafeDictionary<string, string> _cachedata = new SafeDictionary<string, string>();

        public static SafeDictionary<string, string> CacheData
        {
            get
            {
                return _cachedata;
            }
        }
    }
}
