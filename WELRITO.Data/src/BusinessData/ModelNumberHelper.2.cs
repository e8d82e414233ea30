/*
 * Reads fixed character positions of a model number to answer feature questions. The two
 * characters at index 15 select a frequency band, and the digit at index 1 selects a region with
 * its list of allowed language ids. The characters at indexes 5, 19 and 21 flag options. Language
 * checks pair the region list with a second table keyed by language package id, and both lists
 * must contain the id. This class never changes the tables, so results depend only on the inputs.
 */
using System.Linq;
using System.Collections.Generic;
using System;
namespace WELRITO.Data.BusinessData
{
    public class ModelNumberHelper
    {
        /// <summary>
        /// Maps the two-character band code taken from index 15 of a model number to a display
        /// string. Keys are case-sensitive.
        /// </summary>
        private static Dictionary<string, string> FrequencyRangeDic = new Dictionary<string, string>()
        {
            {"U1","400-470MHZ" }, 
            {"V1","136-174MHZ" },
            {"U3","350-400MHZ" },
            {"B2","245-246MHZ" },
            {"B1","446-448MHz" },
            {"B3","430-440Mhz" },
            {"B4","462-468Mhz" }
        };

        /// <summary>
        /// Keyed by the region digit at index 1 of the model number. Digits with no entry here,
        /// such as 1, 3, 4 or 7, make the lookups below throw.
        /// </summary>
        private static Dictionary<int, List<int>> RegionLanDic = new Dictionary<int, List<int>>()
        {
            {0, new List<int>(){1033,2052}}, 
            {2, new List<int>(){1033,1036,1034}},
            {5, new List<int>(){1033,1036,1055,1040,2070,1034,1118,1049,1045,1031,1029,1087}},
            {6, new List<int>(){1033,2070,1034}},
            {8, new List<int>(){1033,1042,1041,1054,1028,1057}},
            {9, new List<int>(){1033,1065,1025,1037,1056}}
        };

        /// <summary>
        /// Keyed by language package id. IsLanguageSupport needs the language id to appear both in
        /// this list and in the region's list.
        /// </summary>
        private static Dictionary<int, List<int>> LanguagePackageRegionDic = new Dictionary<int, List<int>>()
        {
            {1, new List<int>(){1033,2052}}, 
            {2, new List<int>(){1033,1036,1055,1040,2070,1034,1118}},
            {3, new List<int>(){1033,1049,1045,1031,1029,1087}},
            {4, new List<int>(){1033,1065,1025,1037}},
            {5, new List<int>(){1033,1056}},
            {6, new List<int>(){1033,1036,1034}},
            {7, new List<int>(){1033,2070,1034}},
            { 8, new List<int>(){1033,1042}},
            { 9, new List<int>(){1033,1041}},
            { 10, new List<int>(){1033,1054}},
            { 11, new List<int>(){1033,1028}},
            { 12, new List<int>(){1033,1057}}
        };

    

        public static string GetFrequencyRange(string modelNumber)
        {
            string fCode = string.Empty;
            // Only null, empty or shorter-than-83 input gives an empty result, and longer strings
            // are accepted. A code missing from FrequencyRangeDic throws KeyNotFoundException.
            // Example: "V1" at index 15 returns "136-174MHZ".
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 83) return string.Empty;
            fCode = modelNumber.Substring(15, 2);
            return FrequencyRangeDic[fCode];
        }

        public static bool IsMatchModelNumber(string modelnumber1, string modelnumber2)
        {
            if (string.IsNullOrEmpty(modelnumber1) || modelnumber1.Length < 83)
                return false;
            if (string.IsNullOrEmpty(modelnumber2) || modelnumber2.Length < 83)
               return false;
            if (modelnumber1.Length != modelnumber2.Length)
                return false;

            for (int index = 0; index < modelnumber1.Length; index++)
            {
                // Index 1, the region digit, and indexes 12 to 14 are ignored, so two numbers that
                // differ only at those positions still match.
                if (index == 1 || index == 12 || index == 13 || index == 14)
                    continue;
                if (modelnumber1[index] != modelnumber2[index])
                    return false;
            }

            return true;
        }


        /// <summary>
        /// Is Option HP2
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public static bool IsHP2(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
                return false;
            // Needs at least six characters, because only null or empty input is rejected before
            // index 5 is read.
            if (modelNumber[5] == 'A')
                return true;
            return false;
        }

        public static bool HasSupportRegionLaguange(string modelNumber, string languageId)
        {
            if (string.IsNullOrEmpty(modelNumber)) return false;

            // A non-digit at index 1 makes int.Parse throw, and a digit with no entry in
            // RegionLanDic throws KeyNotFoundException. Ids are compared as strings. Example:
            // region '2' with languageId "1036" returns true.
            int key = int.Parse(modelNumber[1].ToString());

            var languageIds = RegionLanDic[key];
            if (languageIds == null || languageIds.Count == 0) return false;

            int index = languageIds.FindIndex((id) => { return id.ToString() == languageId; });
            if (index != -1) return true;

            return false;
        }

        /// <summary>
        /// Is the language package support the region and language
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <param name="languageId"></param>
        /// <param name="languagePackageId"></param>
        /// <returns></returns>
        public static bool IsLanguageSupport(string modelNumber, string languageId, UInt16 languagePackageId)
        {
            if (string.IsNullOrEmpty(modelNumber)) return false;

            int key = int.Parse(modelNumber[1].ToString());

            var languageIds = RegionLanDic[key];
            if (languageIds == null || languageIds.Count == 0) return false;

            int index = languageIds.FindIndex((id) => { return id.ToString() == languageId; });
            if (index == -1)
                return false;

            // The package id must be a key of LanguagePackageRegionDic. Example: region 5 with
            // language "1049" passes the region check, and then package 3 returns true while
            // package 2 returns false.
            if (!LanguagePackageRegionDic[(int)languagePackageId].Contains(Convert.ToInt32(languageId)))
                return false;

            return true;
        }

        public static bool HasScreen(string modelNumber)
        {
            // Requires exactly 83 characters, unlike the at-least-83 check in GetFrequencyRange
            // and IsMatchModelNumber.
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length != 83)
                return false;

            if ('0' == modelNumber[19])
                return false;
            return true;
        }

        public static bool HasNBBT(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length != 83)
                return false;

            // 0 is not support the NBBT  
            if (modelNumber[21] == '0')
                return false;
            else return true;

        }


      
    }

}
