using System.Reflection;
using WELRITO.DataBaseService;

namespace WELRITO.Service
{
    /// <summary>
    /// The versions the program reports (059 stamps imported templates with RCDBVersion, 062 logs
    /// Version): the RCDB version of the model database in use, and the program's own version.
    /// </summary>
    public static class VersionInfo
    {
        public static string RCDBVersion
        {
            get { return DataBaseAdapter.Instance.GetCurrentRcdbVersion() ?? string.Empty; }
        }

        public static string Version
        {
            get { return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString(); }
        }
    }
}
