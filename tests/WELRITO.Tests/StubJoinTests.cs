using System;
using System.Configuration;
using DotNet.Utility;
using Xunit;

namespace WELRITO.Tests
{
    public class StubJoinTests
    {
        // The language switch saves CurrentLanguage (MainViewViewModel) and the next start reads it
        // back with zh-CN as the default (BaseApp); HasLogo is read with true as the default.
        [Fact]
        public void AppSettingsGiveTheDefaultWhenMissingAndReadBackAWrite()
        {
            var language = "CurrentLanguage." + Guid.NewGuid().ToString("N");
            var hasLogo = "HasLogo." + Guid.NewGuid().ToString("N");
            try
            {
                Assert.Equal("zh-CN", ConfigAppSettings.GetAppSetting(language, "zh-CN"));
                Assert.True(ConfigAppSettings.GetAppSettingBoolean(hasLogo, true));

                ConfigAppSettings.SetAppSetting(language, "en-US");
                ConfigAppSettings.SetAppSetting(hasLogo, "False");

                Assert.Equal("en-US", ConfigAppSettings.GetAppSetting(language, "zh-CN"));
                Assert.False(ConfigAppSettings.GetAppSettingBoolean(hasLogo, true));
            }
            finally
            {
                // The writes went to the test host's own config file: take them out again.
                var map = new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
                var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                config.AppSettings.Settings.Remove(language);
                config.AppSettings.Settings.Remove(hasLogo);
                config.Save(ConfigurationSaveMode.Full);
            }
        }
    }
}
