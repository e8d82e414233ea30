/*
 * Static helpers that strip spaces from text and fit text into a single CSV field.
 */
using System;

namespace DBService.Common
{
    public class StringTextHelper
    {
        /// <summary>
        /// 去掉前后和内部的空格
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string TrimAllWhiteSpace(string text)
        {
            string trimStartEnd = text.Trim();
            // Only the space character is removed inside the text; tabs stay, so "a\tb c" becomes
            // "a\tbc".
            string trimAll = trimStartEnd.Replace(" ", "");
            return trimAll;
        }

        /// <summary>
        /// 为Csv文件创建字符串
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string CreateCsvString(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            // Commas, tabs and line breaks become ';' so that a value cannot split a row; "\r\n"
            // becomes ";;".
            string csvValue = text.Replace(",", ";")
                .Replace("\n", ";")
                .Replace("\t", ";")
                .Replace("\r", ";");
            return csvValue;
        }
    }
}
