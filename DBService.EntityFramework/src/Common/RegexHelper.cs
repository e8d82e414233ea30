using System.Text.RegularExpressions;

namespace DBService.Common
{
    public class RegexHelper
    {
        /// <summary>
        /// 判断 value 值是否以 start 开头，比如：判断是否 以 / 开头
        /// </summary>
        /// <param name="value"></param>
        /// <param name="start"></param>
        /// <returns></returns>
        public static bool IsStartWith(string value, string start)
        {
            if (value == null) return true;
            // start is escaped before it is used as a regex fragment, and "+" repeats its last
            // element: "/" gives "^/+". A null value counts as a match.
            return Regex.IsMatch(value, string.Format("^{0}+", Regex.Escape(start)));
        }

        /// <summary>
        /// 匹配是否为数字（包含小数）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNumeric(string value)
        {
            if (value == null) return false;
            // Accepts "1." and "-2.5"; rejects ".5" and empty text. In .NET, \d also matches
            // non-ASCII Unicode digits.
            return Regex.IsMatch(value, @"^[+-]?\d+[.]?\d*$");
        }

        /// <summary>
        /// 判断字符串是否为一个整形
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsInt(string value)
        {
            if (value == null) return false;
            return Regex.IsMatch(value, @"^[+-]?\d+$");
        }

        /// <summary>
        /// 验证是否为无符号数（可含小数）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsUnsign(string value)
        {
            if (value == null) return false;
            // Every part is optional, so empty text and "." match.
            return Regex.IsMatch(value, @"^\d*[.]?\d*$");
        }

        /// <summary>
        /// 验证是否为电话号码
        /// </summary>
        public static bool IsTel(string value)
        {
            if (value == null) return false;
            // The pattern is unanchored, so a match anywhere in longer text passes.
            return Regex.IsMatch(value, @"\d{3}-\d{8}|\d{4}-\d{7}");
        }

        /// <summary>
        /// 判断是否为16进制数，并且以0x开头
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsHex(string value)
        {
            if (value == null) return false;
            // Only a lowercase "0x" prefix matches; "0X1F" fails.
            return Regex.IsMatch(value,"^0x{1}[0-9a-fA-F]+$");
        }

        /// <summary>
        /// 判断是否为二进制数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsBinary(string value)
        {
            if (value == null) return false;
            return Regex.IsMatch(value,"^[01]+[01]*$");
        }

        /// <summary>
        /// 判断是否为英文
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool convertEn(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return true;
            // Null or whitespace passes; otherwise at least one ASCII letter or digit is needed,
            // mixed only with spaces and underscores.
            return Regex.IsMatch(value, @"^[0-9a-z _A-Z]*[0-9a-zA-Z]+[0-9a-z _A-Z]*$");
        }

        ///<summary>
        ////判断是否为英文
        ////包含空格|space
        ////增值字符 ()+*/$%*.:-,
        /// </summary>
        public static bool convertEnSpecial(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return true;
            // Null or whitespace passes; spaces and underscores are also allowed.
            return Regex.IsMatch(value, @"^[0-9a-z _A-Z\.:\-()\+\/\$%\*,]*$");
        }

        /// <summary>
        /// 判断是否为中文
        /// </summary>
        /// <param name="Chstr"></param>
        /// <returns></returns>
        public static bool convertCh(string Chstr)
        {
            if (Chstr == null) return true;
            // True as soon as any single character falls in U+4E00 to U+9FA5; null gives true and
            // empty gives false.
            Regex reg = new Regex("^[\u4E00-\u9FA5]$");
            char[] array = Chstr.ToCharArray();
            for (int i = 0; i < array.Length; i++)
            {
                if (reg.IsMatch(array[i] + ""))
                {
                    return true; ;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断字符串是否为数字与增值字符（有‘-’、‘\’、‘.’、‘:’、‘(’、‘)’、‘+’、‘/’、‘$’、‘%’、‘*’）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNumericOrSymbol(string value)
        {
            if (value == null) return false;
            // Empty text matches; null does not.
            return Regex.IsMatch(value, @"^[0-9\.:\-()\+\/\$%\*\\]*$");
        }
    }
}
