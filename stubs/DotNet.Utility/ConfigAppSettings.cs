// Stand-in for the outside library DotNet.Utility (not in this tree, not served by a registry):
// reads and writes the running program's appSettings through System.Configuration.
using System.Configuration;

namespace DotNet.Utility
{
    public static class ConfigAppSettings
    {
        public static string GetAppSetting(string key, string defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            return value ?? defaultValue;
        }

        public static bool GetAppSettingBoolean(string key, bool defaultValue)
        {
            return bool.TryParse(ConfigurationManager.AppSettings[key], out var value) ? value : defaultValue;
        }

        public static void SetAppSetting(string key, string value)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
