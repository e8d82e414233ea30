/*
 * Static helpers that convert between bytes and hexadecimal text.
 */
using System;
using System.Linq;
using System.Text;

namespace WELRITO.Data.Helpers
{
    public class CommonFunction
    {
        public static byte[] HexStringToByteArray(string s)
        {
            // Reads two hex digits per byte with no separators, so "0AFF" gives 0x0A and 0xFF; an
            // odd length or a non-hex digit throws.
            byte[] bytes = new byte[s.Length / 2];
            for (int i = 0; i < s.Length; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            }
            return bytes;
        }

        public static string StringToHexString(string str, bool isSingleByte)
        {
            var result = "";
            const string code = "iso-8859-1";
            // Single-byte mode encodes with ISO-8859-1, otherwise UTF-16 little endian; every byte
            // is followed by a space, so "A" gives "41 " or "41 00 ".
            var chars = isSingleByte ? Encoding.GetEncoding(code).GetBytes(str).ToList()
                : Encoding.Unicode.GetBytes(str).ToList();
            foreach (var ch in chars)
            {
                result = result + ch.ToString("X2") + " ";
            }
            return result;
        }

        public static string ByteArrayToString(byte[] buf)
        {
            string hex = "";
            foreach (byte b in buf)
            {
                // Uppercase hex with no separators, which HexStringToByteArray can read back.
                hex += b.ToString("X2");
            }
            return hex;
        }
    }
}
