using System;
using System.IO;
using System.Reflection;

namespace WELRITO.Service
{
    /// <summary>
    /// The versions the program shows and compares: its own (the started program's assembly
    /// version) and the RCDB version it carries, the value after ':' on the first line of
    /// RCDB/Revison.txt in the program folder (read as 017's CPSPlugStarter reads it).
    /// </summary>
    public static class VersionInfo
    {
        public static string Version
        {
            get { return (Assembly.GetEntryAssembly() ?? typeof(VersionInfo).Assembly).GetName().Version.ToString(); }
        }

        public static string RCDBVersion
        {
            get
            {
                string firstLine = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RCDB", "Revison.txt"))[0];
                return firstLine.Substring(firstLine.IndexOf(":") + 1);
            }
        }
    }
}
