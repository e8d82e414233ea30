/*
 * Converts between a text form of a code sequence and a list of byte codes, in both directions.
 * Single characters outside parentheses map one-to-one to bytes through one table. Text inside
 * parentheses is read as two-character tokens through a second table. Decoding uses the reverse
 * tables and wraps each run of bracket-table bytes in one pair of parentheses. Both public methods
 * return false on failure and leave in the out value what they had built up to that point.
 */
using System;
using System.Collections.Generic;

namespace GenFile
{
    public static class DataConvertHelper
    {
        /// <summary>
        /// 根據所給字符串，獲取出相對應的位碼
        /// </summary>
        /// <param name="str"></param>
        /// <param name="valueByteArr"></param>
        /// <returns></returns>
        public static bool GetSequenceCodeNumByteArr(string str, out List<byte> valueByteArr)
        {
            // The list is filled as parsing goes, so a false return leaves the bytes read before
            // the bad character, and an empty string returns true with an empty list. For example,
            // "1(A1S2)G" gives 0x01, 0x14, 0x1F, 0x32.
            valueByteArr = new List<byte>();

            //遍歷字符出現到左括號時便將以下中的內容組成字符串傳遞到來獲取裡面字符串的配置值
            for (int i = 0; i < str.Length; i++)
            {
                //左括號之中的字段為需要解析的值
                if (str[i] == '(')
                {
                    int tempArrIndex = i + 1;
                    string tempInsideStr = string.Empty;
                    // Scanning stops at the first ')' or at the end of the string, so an unclosed
                    // "(" takes the rest of the string as its content; "()" adds nothing and
                    // succeeds.
                    while (tempArrIndex < str.Length && str[tempArrIndex] != ')')
                    {
                        tempInsideStr += str[tempArrIndex];
                        tempArrIndex++;
                    }
                    List<byte> insideValueArr;
                    if (!GetInsideBracketStrValue(tempInsideStr, out insideValueArr))
                    {
                        return false;
                    }
                    valueByteArr.AddRange(insideValueArr);
                    // Leaves i on the ')', or past the end, so the loop's increment steps over the
                    // closing parenthesis.
                    i = tempArrIndex;
                }
                else 
                {
                    // This lookup is case-sensitive, so a lowercase 'a' outside parentheses fails,
                    // while text inside parentheses is uppercased first. A stray ')' also fails
                    // here.
                    if (!OutOfBracketValueDic.ContainsKey(str[i]))
                    {
                        return false;
                    }
                    else
                    {
                        valueByteArr.Add(OutOfBracketValueDic[str[i]]);
                    }
                }
            }
            return true;
        }

        public static bool GetStrFromNumByteArr(byte[] byteArr, out string uiString)
        {
            uiString = string.Empty;
            // Bracket and non-bracket byte values do not overlap, so the order of the two checks
            // below does not change the result.
            for (int i = 0; i < byteArr.Length; i++)
            {
                //帶有括號內的字符
                if (ReflectionInsideOfBracketValueDic.ContainsKey(byteArr[i]))
                {
                    string temp = string.Empty;
                    int temArrIndex = i;
                    // Consecutive bracket-table bytes join into one group, so 0x14, 0x1F becomes
                    // "(A1S2)". As a result, "(A1)(S2)" encodes and then decodes back as "(A1S2)".
                    while (temArrIndex < byteArr.Length && ReflectionInsideOfBracketValueDic.ContainsKey(byteArr[temArrIndex]))
                    {
                        temp += ReflectionInsideOfBracketValueDic[byteArr[temArrIndex]];
                        temArrIndex++;
                    }
                    uiString = uiString + string.Format("({0})", temp);
                    // Minus one because the for loop then increments i onto the first byte after
                    // the group.
                    i = temArrIndex - 1;
                }
                else if (ReflectionOutOfBracketValueDic.ContainsKey(byteArr[i]))
                {
                    uiString += ReflectionOutOfBracketValueDic[byteArr[i]];
                }
                else
                {
                    // A byte found in neither reverse table stops decoding, and uiString keeps the
                    // text built before it.
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 将括号之內的參數轉為序列碼
        /// </summary>
        /// <param name="insideStr"></param>
        /// <param name="insedeNumByteArr"></param>
        /// <returns></returns>
        static bool GetInsideBracketStrValue(string insideStr, out List<byte> insedeNumByteArr)
        {
            // The content is read in pairs, so an odd length such as "A1S" is rejected before any
            // lookup.
            insedeNumByteArr = new List<byte>();
            //长度应为偶数
            if (insideStr.Length % 2 != 0)
            {
                return false;
            }
            // Uppercasing lets "a1" match "A1".
            insideStr = insideStr.ToUpper();
            for (int i = 0; i < insideStr.Length; i += 2)
            {
                string tempStr = insideStr.Substring(i, 2);
                if (!InsideOfBracketValueDic.ContainsKey(tempStr))
                {
                    return false;
                }
                else
                {
                    insedeNumByteArr.Add(InsideOfBracketValueDic[tempStr]);
                }
            }
            return true;
        }
        /// <summary>
        /// 括号之外的值
        /// </summary>
        static Dictionary<char, byte> OutOfBracketValueDic = new Dictionary<char, byte>()
        {
            {'0' , 0x00},
            {'1' , 0x01 },
            {'2' , 0x02},
            {'3' , 0x03},
            {'4' , 0x04},
            {'5' , 0x05},
            {'6' , 0x06},
            {'7' , 0x07},
            {'8' , 0x08},
            {'9' , 0x09},
            {'A' , 0x0a},
            {'B' , 0x0b},
            {'C' , 0x0c},
            {'D' , 0x0d},
            {'E' , 0x0e},
            {'F' , 0x0f},
            {'G' , 0x32},
            {'R' , 0x33}
        };
        /// <summary>
        /// 括号内的值
        /// </summary>

        static Dictionary<string, byte> InsideOfBracketValueDic = new Dictionary<string, byte>()
        {
            {"A1", 0x14 },
            {"A2" , 0x15},
            {"A3" , 0x16},
            {"A4" , 0x17},
            {"A5" , 0x18},
            {"A6" , 0x19},
            {"A7" , 0x1A},
            {"A8" , 0x1B},
            {"S1", 0x1E },
            {"S2" , 0x1F},
            {"S3" , 0x20}
        };

        /// <summary>
        /// Reverse of InsideOfBracketValueDic, used when decoding; the two tables must stay in step
        /// for values to round-trip.
        /// </summary>
        static Dictionary<byte, string> ReflectionInsideOfBracketValueDic = new Dictionary<byte, string>()
        {
            {0x14 , "A1"},
            {0x15 , "A2" },
            {0x16 , "A3" },
            {0x17 , "A4" },
            {0x18 , "A5"},
            {0x19 , "A6" },
            {0x1A , "A7"},
            {0x1B , "A8"},
            {0x1E , "S1"},
            {0x1F , "S2"},
            {0x20 , "S3" }
        };

        /// <summary>
        /// Reverse of OutOfBracketValueDic; letters always decode in uppercase.
        /// </summary>
        static Dictionary<byte, char> ReflectionOutOfBracketValueDic = new Dictionary<byte, char>()
        {
            {0x00, '0' },
            {0x01, '1'  },
            {0x02, '2' },
            {0x03, '3' },
            {0x04 , '4' },
            {0x05 , '5' },
            {0x06 , '6' },
            {0x07 , '7' },
            {0x08 , '8' },
            {0x09 , '9' },
            {0x0a , 'A' },
            {0x0b , 'B' },
            {0x0c , 'C' },
            {0x0d , 'D' },
            {0x0e , 'E' },
            {0x0f , 'F' },
            {0x32 , 'G' },
            {0x33 , 'R' }
        };
    }
}
