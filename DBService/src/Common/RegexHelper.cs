using System;
using System.Text.RegularExpressions;

namespace DBService.Common
{
    /// <summary>
    /// 正则表达式辅助类
    /// </summary>
    public class RegexHelper
    {
        /// <summary>
        /// 是否以指定字符串打头
        /// </summary>
        /// <param name="value"></param>
        /// <param name="start"></param>
        /// <returns></returns>
        public static bool IsStartWith(string value, string start)
        {
            // Null counts as starting with anything.
            if (value == null)
            {
                return true;
            }
            // start is escaped before it is placed into the pattern, so it matches literally.
            // The "+" repeats only its last character: "ab" gives "^ab+", which still
            // accepts any text starting "ab".
            return Regex.IsMatch(value, string.Format(@"^{0}+", Regex.Escape(start)));
        }

        /// <summary>
        /// 判断一个字符串的值是否整数或小数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNumeric(string value)
        {
            if (value == null)
            {
                return false;
            }
            // Needs at least one digit before the dot. "1", "1." and "-2.50" match, but ".5" does
            // not.
            return Regex.IsMatch(value, @"^[+-]?\d+[.]?\d*$");
        }

        /// <summary>
        /// 是否整数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsInt(string value)
        {
            if (value == null)
            {
                return false;
            }
            return Regex.IsMatch(value, @"^[+-]?\d+$");
        }

        /// <summary>
        /// 是否无符号整数或小数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsUnsign(string value)
        {
            if (value == null)
            {
                return false;
            }
            // Every part is optional, so "" and "." also match.
            return Regex.IsMatch(value, @"^\d*[.]?\d*$");
        }

        /// <summary>
        /// 是否电话号码
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsTel(string value)
        {
            if (value == null)
            {
                return false;
            }
            // Not anchored, so a match anywhere in the text counts, e.g. "tel 010-12345678 ext".
            return Regex.IsMatch(value, @"\d{3}-\d{8}|\d{4}-\d{7}");
        }

        /// <summary>
        /// 判断一个字符串是否为合法的十六进制
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsHex(string value)
        {
            if (value == null)
            {
                return false;
            }
            // Accepts lowercase x only: "0x1F" passes and "0X1F" fails.
            return Regex.IsMatch(value, @"^0x{1}[0-9a-fA-F]+$");
        }

        /// <summary>
        /// 判断一个字符串是否为合法的八进制
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsBinary(string value)
        {
            if (value == null)
            {
                return false;
            }
            // Matches one or more 0/1 characters. The empty string fails.
            return Regex.IsMatch(value, @"^[01]+[01]*$");
        }

        /// <summary>
        /// 判断一个字符串是否为合法英文名称
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool convertEn(String value)
        {
            // Blank or null input counts as valid. Otherwise at least one letter or digit is
            // required, so "_ _" fails.
            if (string.IsNullOrWhiteSpace(value))
            {
                return true;
            }
            return Regex.IsMatch(value, @"^[0-9a-z _A-Z]*[0-9a-zA-Z]+[0-9a-z _A-Z]*$");

        }

        /// <summary>
        /// 判断一个字符串是否为合法英文名称（可支持特殊符号）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool convertEnSpecial(String value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return true;
            }
            // Letters, digits, space, underscore and the listed symbols only. No letter is
            // required.
            return Regex.IsMatch(value, @"^[0-9a-z _A-Z\.:\-()\+\/\$%\*,]*$");

        }
        /// <summary>
        /// 判断一个字符串是否为合法中文名称
        /// </summary>
        /// <param name="Chstr"></param>
        /// <returns></returns>
        public static bool convertCh(String Chstr)
        {
            // Null counts as valid, but "" returns false because the loop never runs.
            if (Chstr == null)
            {
                return true;
            }

            Regex r = new Regex("^[\u4e00-\u9fa5]$");
            char[] C = Chstr.ToCharArray();             //把这个字符串转换成数组

            for (int i = 0; i < C.Length; i++)               //遍历整个数组的元素
            {
                // One character in U+4E00–U+9FA5 is enough, so mixed text passes.
                if (r.IsMatch(C[i].ToString()))              //看是否等于正则规则的值
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断一个字符串只有数字符号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNumericOrSymbol(string value)
        {
            if (value == null)
            {
                return false;
            }
            // The empty string matches. Letters never do.
            return Regex.IsMatch(value, @"^[0-9\.:\-()\+\/\$%\*\\]*$");
        }
    }
}
