/*
 * Derives product facts from fixed character positions of a model number string. Position 1 is
 * read as a region digit, position 3 marks S35 when it is '6', positions 15–16 and 17–18 hold band
 * codes, and later positions hold region variants. IsLanguageSupport combines two tables. The
 * region digit picks the allowed language IDs, and a language package ID must also list the
 * language. Most methods check only for null or empty, so short strings make Substring or the
 * indexer throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Data.BusinessData
{
    public static class ModelNumberHelper
    {
        /// <summary>
        /// Keys are the two characters at index 15–16. GetFrequencyRange returns the matching
        /// display string.
        /// </summary>
        private static Dictionary<string, string> FrequencyRangeDic = new Dictionary<string, string>()
        {
            {"U1","400-470MHZ"},
            {"V1","136-174MHZ"},
            {"U3","350-400MHZ"},
            {"B2","245-246MHZ"},
            {"B1","446-448MHz"},
            {"B3","430-440Mhz"},
            {"B4","462-468Mhz"},
            {"U9","440-480MHZ"}
        };

        /// <summary>
        /// Keys are the region digit at index 1. Digits 3, 4 and 7 have no entry, so the indexer
        /// lookup throws KeyNotFoundException for them.
        /// </summary>
        private static Dictionary<int, List<int>> RegionLanDic = new Dictionary<int, List<int>>()
        {
            {0,new List<int>(){1033,2052}},
            {1,new List<int>(){1033,2052}},
            {2,new List<int>(){1033,1036,1034}},
            {5,new List<int>(){1033,1036,1055,1040,2070,1034,1118,1049,1045,1031,1029,1087}},
            {6,new List<int>(){1033,2070,1034}},
            {8,new List<int>(){1033,1042,1041,1054,1028,1057}},
            {9,new List<int>(){1033,1065,1025,1037,1056}}
        };

        /// <summary>
        /// Matches RegionLanDic except for region 1, which adds 1042. Only S35 model numbers use
        /// this table.
        /// </summary>
        private static Dictionary<int, List<int>> S35RegionLanDic = new Dictionary<int, List<int>>()
        {
            {0,new List<int>(){1033,2052}},
            {1,new List<int>(){1033,2052,1042}},
            {2,new List<int>(){1033,1036,1034}},
            {5,new List<int>(){1033,1036,1055,1040,2070,1034,1118,1049,1045,1031,1029,1087}},
            {6,new List<int>(){1033,2070,1034}},
            {8,new List<int>(){1033,1042,1041,1054,1028,1057}},
            {9,new List<int>(){1033,1065,1025,1037,1056}}
        };
        /// <summary>
        /// Maps a language package ID (1–12) to the language IDs it contains. IsLanguageSupport
        /// requires the language to be in both this list and the region list.
        /// </summary>
        private static Dictionary<int, List<int>> LanguagePackageRegionDic = new Dictionary<int, List<int>>()
        {
            {1,new List<int>(){1033,2052,1042}},
            {2,new List<int>(){1033,1036,1055,1040,2070,1034,1118}},
            {3,new List<int>(){1033,1049,1045,1031,1029,1087}},
            {4,new List<int>(){1033,1065,1025,1037}},
            {5,new List<int>(){1033,1056}},
            {6,new List<int>(){1033,1036,1034}},
            {7,new List<int>(){1033,2070,1034}},
            {8,new List<int>(){1033,1042}},
            {9,new List<int>(){1033,1041}},
            {10,new List<int>(){1033,1054}},
            {11,new List<int>(){1033,1028}},
            {12,new List<int>(){1033,1057}}
        };

        /// <summary>
        /// Selected in place of LanguagePackageRegionDic when the model number is S35. Its entries
        /// equal that table.
        /// </summary>
        private static Dictionary<int, List<int>> S35LanguagePackageRegionDic = new Dictionary<int, List<int>>()
        {
            {1,new List<int>(){1033,2052,1042}},
            {2,new List<int>(){1033,1036,1055,1040,2070,1034,1118}},
            {3,new List<int>(){1033,1049,1045,1031,1029,1087}},
            {4,new List<int>(){1033,1065,1025,1037}},
            {5,new List<int>(){1033,1056}},
            {6,new List<int>(){1033,1036,1034}},
            {7,new List<int>(){1033,2070,1034}},
            {8,new List<int>(){1033,1042}},
            {9,new List<int>(){1033,1041}},
            {10,new List<int>(){1033,1054}},
            {11,new List<int>(){1033,1028}},
            {12,new List<int>(){1033,1057}}
        };
        /// <summary>
        /// Band codes at index 17–18 that IsS35CustomMN treats as custom frequency tables.
        /// </summary>
        private static List<string> S35CustomFrequencyBund = new List<string>() { "B1", "U1", "B6", "U9", "B7", "B3" };

        public static string GetFrequencyRange(string modelNumber)
        {
            string frequencyCode = string.Empty;

            // Anything shorter than 83 characters returns an empty string instead of a range.
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length < 83)
            {
                return string.Empty;
            }

            frequencyCode = modelNumber.Substring(15, 2);

            // A code missing from the map throws KeyNotFoundException. For example, "V1" at index
            // 15–16 returns "136-174MHZ".
            return FrequencyRangeDic[frequencyCode];
        }

        /// <summary>
        /// Two model numbers match when every character agrees except positions 1 and 12–14, so
        /// they may differ in the region digit and those three characters. Both must be at least 83
        /// characters and of the same length.
        /// </summary>
        public static bool IsMatchModelNumber(string modelnumber1,string modelnumber2)
        {
            if (string.IsNullOrEmpty(modelnumber1) || modelnumber1.Length < 83)
            {
                return false;
            }

            if (string.IsNullOrEmpty(modelnumber2) || modelnumber2.Length < 83)
            {
                return false;
            }

            if (modelnumber1.Length != modelnumber2.Length)
            {
                return false;
            }

            // The loop compares every index, so a difference at index 0 returns false while
            // differences at 1, 12, 13 and 14 are ignored.
            for (int i = 0; i < modelnumber1.Length; i++)
            {
                if (i == 1)
                {
                    continue;
                }

                if (i == 12)
                {
                    continue;
                }

                if (i == 13)
                {
                    continue;
                }

                if (i == 14)
                {
                    continue;
                }

                if (modelnumber1[i] != modelnumber2[i])
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsHP2(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            // Only index 5 is read. A non-empty string shorter than 6 characters throws
            // IndexOutOfRangeException.
            if (modelNumber[5] == 'A')
            {
                return true;
            }

            return false;
        }

        public static bool HasSupportRegionLaguange(string modelNumber, string languageId)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            // A non-digit at index 1 throws FormatException here, and a digit with no table entry
            // throws at the next lookup. This method does not catch either.
            int regionDigit = int.Parse(modelNumber[1].ToString());

            List<int> items = RegionLanDic[regionDigit];

            if (items == null || items.Count == 0)
            {
                return false;
            }

            // Matching compares string forms, so languageId "1033" matches but " 1033" or "01033"
            // does not.
            if (items.FindIndex(n => n.ToString() == languageId) != -1)
            {
                return true;
            }

            return false;
        }

        public static bool IsLanguageSupport(string modelNumber, string languageId,ushort languagePackageId)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            // Every parse or lookup failure below is caught and reported as false.
            try
            {
                int index = int.Parse(modelNumber[1].ToString());

                //获取支持的语言集合、语言集合与语言包的对应关系
                List<int> supportedLanIdCollection = new List<int>();
                Dictionary<int, List<int>> LanguagePackageWithLanguageIdDic = new Dictionary<int, List<int>>();
                //判断是否是S35，如果是S35则调用使用S35的的集合
                if (IsS35(modelNumber))
                {
                    supportedLanIdCollection = S35RegionLanDic[index];
                    LanguagePackageWithLanguageIdDic = S35LanguagePackageRegionDic;
                }
                else
                {
                    supportedLanIdCollection = RegionLanDic[index];
                    LanguagePackageWithLanguageIdDic = LanguagePackageRegionDic;
                }

                if (supportedLanIdCollection == null || supportedLanIdCollection.Count == 0)
                {
                    return false;
                }

                //判断区域支持的语言中是否存在此语言
                if (supportedLanIdCollection.FindIndex(n => n.ToString() == languageId) == -1)
                {

                    return false;
                }

                //将区域语言和语言包关系对应起来，根据他匹配语言包
                if (!LanguagePackageWithLanguageIdDic.ContainsKey(languagePackageId))
                {
                    return false;
                }

                // Convert.ToInt32 cannot fail at this point, because languageId already equalled
                // the string form of an int in the region list.
                if (!LanguagePackageWithLanguageIdDic[languagePackageId].Contains(Convert.ToInt32(languageId)))
                {
                    return false;

                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool IsS35B1OrU1(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            // Needs at least 19 characters, or Substring throws.
            return modelNumber.Substring(3, 1) == "6" && (modelNumber.Substring(17, 2) == "B1" || modelNumber.Substring(17, 2) == "U1");
        }

        /// <summary>
        /// An extension method, so it can be called as modelNumber.IsS35().
        /// </summary>
        public static bool IsS35(this string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            return modelNumber.Substring(3, 1) == "6";
        }
        /// <summary>
        /// 获取当前频带型号
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public static string GetFrequencyBandCode(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return "";
            }
            // This reads index 17–18, while GetFrequencyRange reads its code from 15–16.
            return modelNumber.Substring(17, 2);
        }

        /// <summary>
        /// 获取当前型号是否是定制频表
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public static bool IsS35CustomMN(this string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }
            // True only for S35 models whose band code at 17–18 is in S35CustomFrequencyBund, such
            // as "B6".
            return modelNumber.Substring(3, 1) == "6" && S35CustomFrequencyBund.Contains(modelNumber.Substring(17, 2));
        }
        public static bool IsS35B3(this string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            return modelNumber.Substring(3, 1) == "6" && modelNumber.Substring(17, 2) == "B3";
        }
        /// <summary>
        /// 是否是S35B1的型号
        /// </summary>
        /// <param name="modelNumber"></param>
        /// <returns></returns>
        public static bool IsS35B1(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            return modelNumber.Substring(3, 1) == "6" && modelNumber.Substring(17, 2) == "B1";
        }

        public static bool IsS35B6_KR(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            // Combines the S35 marker, band "B6" at 17–18 and "011" at index 37–39. The string
            // needs at least 40 characters.
            return modelNumber.Substring(3, 1) == "6" && modelNumber.Substring(17, 2) == "B6" && modelNumber.Substring(37, 3) == "011";
        }

        public static bool IsS35U1(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            return modelNumber.Substring(3, 1) == "6" && modelNumber.Substring(17, 2) == "U1";
        }

        public static bool IsS35U1KR(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            // The region variant here is the two characters at 39–40, so the string needs at least
            // 41 characters.
            return modelNumber.Substring(3, 1) == "6" && modelNumber.Substring(17, 2) == "U1" && modelNumber.Substring(39, 2) == "11";
        }

        public static bool IsS35U1B7(this string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            // Both band fields must agree: "U1" at 15–16 and "B7" at 17–18.
            return modelNumber.Substring(3, 1) == "6" && modelNumber.Substring(15, 2) == "U1" && modelNumber.Substring(17, 2) == "B7";
        }

        public static bool IsS35U9AU(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber))
            {
                return false;
            }

            // Same layout as IsS35U1KR, with band "U9" and variant "41" at 39–40.
            return modelNumber.Substring(3, 1) == "6" && modelNumber.Substring(17, 2) == "U9" && modelNumber.Substring(39, 2) == "41";
        }
        public static bool IsAP3(string modelNumber)
        {
            // Unlike most checks here, this one demands exactly 83 characters, so longer model
            // numbers return false.
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length != 83)
            {
                return false;
            }

            var c0 = modelNumber.Substring(0, 1);
            var c3 = modelNumber.Substring(3, 1);
            var c5 = modelNumber.Substring(5, 1);

            // All three positions must match: '3' at 0, '2' at 3 and 'A' at 5.
            return c0 == "3" && c3 == "2" && c5 == "A";
        }
        public static bool IsBP3(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length != 83)
            {
                return false;
            }

            var c0 = modelNumber.Substring(0, 1);
            var c3 = modelNumber.Substring(3, 1);
            var c5 = modelNumber.Substring(5, 1);

            // Same positions as IsAP3 with different values: '3' at 0, '8' at 3 and 'B' at 5.
            return c0 == "3" && c3 == "8" && c5 == "B";
        }
        public static bool IsCallaZo(string modelNumber)
        {
            if (string.IsNullOrEmpty(modelNumber) || modelNumber.Length != 83)
            {
                return false;
            }

            // The S35 marker at index 3 is not checked. Only band "U1" at 17–18 and "031" at 38–40
            // decide the result.
            return modelNumber.Substring(17, 2) == "U1" && modelNumber.Substring(38, 3) == "031";
        }
    }
}
