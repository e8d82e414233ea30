using DotNet.Language;

namespace WELRITO.Data.Language
{
    public class LanguageSetting
    {
        public const int ChineseSimplified = 0; // the value of CurrentLanguage that selects Chinese (InitBase of 056)

        public static int _currentLanguage = 0;   // 当前语言

        /// <summary>
        /// Not used by the language switch; setting it changes no text.
        /// </summary>
        public static int CurrentCpsVersion = 1;    // 当前语言版本，默认为1  // OBD有2.0 版本

        /// <summary>
        /// 当前语言
        /// </summary>
        public static int CurrentLanguage
        {
            get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
                // Only 0 selects Chinese; every other value selects English.
                string languageString = _currentLanguage == 0 ? "zh-CN" : "en-US";
                LanguagePackage.SetLanguage(languageString);
            }
        }
    }
}
