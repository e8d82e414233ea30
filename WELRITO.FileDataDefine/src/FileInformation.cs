/*
 * Describes a file's generation type, data types and version, and checks and compares version
 * strings. IsMatchedVersion treats an unset pattern as matching anything. CompareVersion orders
 * dotted version strings part by part. GetUid joins the type and version fields with hyphens into
 * a single key.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WELRITO.FileDataDefine
{
    public class FileInformation
    {
        public FileGenerationType GenerationType { get; set; }

        public List<FileDataType> DataTypes { get; set; }

        public string Version { get; set; }

        public string VersionMatchRegex { get; set; }

        /// <summary>
        /// An empty pattern accepts any text, null included. With a pattern set, null or empty text
        /// is rejected before the regex runs, and an unanchored pattern may match anywhere in the
        /// text.
        /// </summary>
        public bool IsMatchedVersion(string versionText)
        {
            if (string.IsNullOrEmpty(VersionMatchRegex))
            {
                return true;
            }

            if (string.IsNullOrEmpty(versionText))
            {
                return false;
            }

            Regex regex = new Regex(VersionMatchRegex);
            return regex.IsMatch(versionText);
        }

        /// <summary>
        /// Compares two versions part by part, numerically where both parts are numbers once a
        /// leading 'V' is dropped ("V2.0.10" above "V2.0.9", "10.0" above "9.0"), else as text.
        /// </summary>
        public static int CompareVersion(string left, string right)
        {
            // With a null side, string.Compare puts null before any string and treats two nulls as
            // equal.
            if (left == null || right == null)
            {
                return string.Compare(left, right, StringComparison.CurrentCulture);
            }

            string[] leftParts = left.Split('.');
            string[] rightParts = right.Split('.');
            // The shorter version is padded with "0" parts, so "1.2" and "1.2.0" compare equal.
            for (int i = 0; i < Math.Max(leftParts.Length, rightParts.Length); i++)
            {
                string l = i < leftParts.Length ? leftParts[i] : "0";
                string r = i < rightParts.Length ? rightParts[i] : "0";
                long ln, rn;
                // If either part fails to parse as a number, both parts are compared as
                // culture-sensitive text; "1a" against "2" is a text comparison.
                int cmp = long.TryParse(l.TrimStart('V'), out ln) && long.TryParse(r.TrimStart('V'), out rn) ? ln.CompareTo(rn) : l.CompareTo(r);
                if (cmp != 0)
                {
                    return cmp;
                }
            }

            return 0;
        }

        //Temply not use COMMA because it is key word in CSV file.
        public string GetUid()
        {
            // The result has the form GenerationType-DataType-...-Version, so DataTypes must be
            // non-null.
            string uid = GenerationType.ToString();
            foreach (var dataType in DataTypes)
            {
                uid += ("-" + dataType.ToString());
            }
            uid += "-" + Version;

            return uid;
        }
    }
}
