/*
 * Static helpers that convert between bytes and hexadecimal text; they share no state.
 */
using System;
using System.Linq;
using System.Text;

namespace WELRITO.Data.Helpers
{
    public class CommonFunction
    {
        /// <summary>
        /// 转换为字节数组 
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static byte[] HexStringToByteArray(string s)
        {
            // Two hex characters make one byte, so s must have even length; ab12 gives {0xAB,
            // 0x12}, the reverse of ByteArrayToString.
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
                buffer[i / 2] = System.Convert.ToByte(s.Substring(i, 2), 16);
            return buffer;
        }

        /// <summary>
        /// 字符串转HEX字符串.
        /// </summary>
        /// <param name="str">字符串</param>
        /// <param name="isSingleByte"></param>
        /// <returns>HEX字符串</returns>
        public static string StringToHexString(string str, bool isSingleByte)
        {
            var result = "";
            // ISO-8859-1 gives one byte per character and Encoding.Unicode two, low byte first, so
            // A becomes "41 " or "41 00 ". Every byte, the last included, is followed by a space.
            var listBytes = isSingleByte ? Encoding.GetEncoding("iso-8859-1").GetBytes(str).ToList() : Encoding.Unicode.GetBytes(str).ToList();
            foreach (var x in listBytes)
            {
                result += x.ToString("X2") + " ";
            }
            return result;
        }

        /// <summary>
        /// 字节数组转字符串
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        public static string ByteArrayToString(byte[] buf)
        {
            string ret = "";
            foreach (byte b in buf)
            {
                // Uppercase pairs with no separator: {0x10, 0xFF} gives 10FF.
                ret += b.ToString("X2");
            }
            return ret;
        }
    }
}
