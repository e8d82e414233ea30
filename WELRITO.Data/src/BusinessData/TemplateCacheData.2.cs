/*
 * Provides one static string-to-string cache shared by every caller, plus key names such as
 * "dmoIssi" and "radioID" for entries stored in it.
 */
using Sharp.Common;


namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// Cache template data for template inner use
    /// </summary>
    public class TemplateCacheData
    {
        public static string DmoIssiText = "dmoIssi";
        public static string DmoCurrentIssiText = "dmoCurrentIssi";
        public static string DranonoIssiText = "dranonoIssi";
        public static string DranonoCurrentIssiText = "dranonoCurrentIssi";
        public static string RadioIdText = "radioID";
        public static string CurrentRadioIdText = "currentRadioID";

        /// <summary>
        /// Created once for the process, and CacheData returns this same object, so any write
        /// through it is seen by every reader.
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
