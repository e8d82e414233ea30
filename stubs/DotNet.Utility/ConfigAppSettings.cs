// Stand-in for the outside library DotNet.Utility (not in this tree, not served by a registry):
// reads and writes the running program's appSettings (the config file of the current AppDomain)
// through System.Configuration; a missing or unreadable value gives the caller's default. A value
// written here is read back at once (Mono does not reload the section after RefreshSection).
using System;
using System.Collections.Concurrent;
using System.Configuration;

namespace DotNet.Utility
{
    public static class ConfigAppSettings
    {
        private static readonly ConcurrentDictionary<string, string> written = new ConcurrentDictionary<string, string>();

        private static string Read(string key)
        {
            return written.TryGetValue(key, out var value) ? value : ConfigurationManager.AppSettings[key];
        }

        public static string GetAppSetting(string key, string defaultValue)
        {
            return Read(key) ?? defaultValue;
        }

        public static bool GetAppSettingBoolean(string key, bool defaultValue)
        {
            return bool.TryParse(Read(key), out var value) ? value : defaultValue;
        }

        public static void SetAppSetting(string key, string value)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
            written[key] = value;
        }
    }
}
