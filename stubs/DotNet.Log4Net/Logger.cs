// Stand-in for the outside library DotNet.Log4Net (not in this tree, not served by a registry):
// only the members the tree calls, handing every call on to log4net.
using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace DotNet.Log4Net.LogBuilder
{
    /// <summary>The form some callers use: LogBuilder.Logger is the logger itself.</summary>
    public static class LogBuilder
    {
        public static ILog Logger => DotNet.Log4Net.LogBuilder.Logger.Log;
    }

    public static class Logger
    {
        private static ILog log = LogManager.GetLogger("MainLogger");

        internal static ILog Log => log;

        /// <summary>Points the logger at the named log4net logger; with a config file, reads it, else logs to Log/&lt;name&gt;.log beside the program.</summary>
        public static void InitLogger(string configPath, string loggerName, bool enabled)
        {
            if (!string.IsNullOrEmpty(configPath) && File.Exists(configPath))
            {
                XmlConfigurator.Configure(new FileInfo(configPath));
            }
            else
            {
                var hierarchy = (Hierarchy)LogManager.GetRepository();
                if (!hierarchy.Configured)
                {
                    var layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
                    layout.ActivateOptions();
                    var appender = new RollingFileAppender
                    {
                        File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", loggerName + ".log"),
                        AppendToFile = true,
                        Layout = layout,
                    };
                    appender.ActivateOptions();
                    BasicConfigurator.Configure(hierarchy, appender);
                }
            }
            ((Hierarchy)LogManager.GetRepository()).Threshold = enabled ? log4net.Core.Level.All : log4net.Core.Level.Off;
            log = LogManager.GetLogger(loggerName);
        }

        /// <summary>The program's start (BaseApp): log4net.config beside the program, as the NRM host names it, when it is there.</summary>
        public static void InitLogger(string loggerName, bool enabled) =>
            InitLogger(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config"), loggerName, enabled);

        public static void Debug(this object message) => log.Debug(message);
        public static void DebugFormat(string format, params object[] args) => log.DebugFormat(format, args);
        public static void Info(this object message) => log.Info(message);
        public static void InfoFormat(string format, params object[] args) => log.InfoFormat(format, args);
        public static void Warn(this object message) => log.Warn(message);
        public static void Error(object message) => log.Error(message);
        public static void Error(object message, Exception ex) => log.Error(message, ex);
        public static void ErrorFormat(this string format, params object[] args) => log.ErrorFormat(format, args);
        public static void FatalFormat(string format, params object[] args) => log.FatalFormat(format, args);
    }
}
