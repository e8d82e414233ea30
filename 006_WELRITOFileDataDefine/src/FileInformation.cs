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
        /// An empty pattern accepts any version. Otherwise null or empty text never matches. The
        /// regex is rebuilt on every call.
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

        //Temply not use COMMA because it is key word in CSV file.
        public string GetUid()
        {
            // Parts are joined with hyphens, e.g. SecondGeneration, [Trunk, DMO] and Version "2"
            // give "SecondGeneration-Trunk-DMO-2". DataTypes must not be null.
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
