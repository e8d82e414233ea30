/*
 * Two static text helpers: one strips surrounding whitespace and every space character, and the
 * other turns commas, tabs and line breaks into semicolons so the text fits one CSV field.
 */
using System;

namespace DBService.Common
{
    public class StringTextHelper
    {
        public static string TrimAllWhiteSpace(string text)
        {
            var value = text.Trim();
            var newText = value.Replace(" ", "");
            return newText;
        }

        public static string CreateCsvString(string text)
        {
            if (text == null) return string.Empty;
            string replaceString = text.Replace(",", ";")
                .Replace("\n", ";")
                .Replace("\t", ";")
                .Replace("\r", ";");
            return replaceString;
        }
    }
}
