/*
 * Holds process-wide language and build-type settings; setting CurrentLanguage also switches the
 * language package.
 */
using DotNet.Language;

namespace WELRITO.Data.Language
{
    public class LanguageSetting
    {
        public static int _currentLanguage = (int)LanguageType.Chinese;

        public static int CurrentLanguage
        {
            get => _currentLanguage;
            // Any value other than Chinese selects en-US; writing _currentLanguage directly skips
            // this switch.
            set
            {
                _currentLanguage = value;
                if (_currentLanguage == (int) LanguageType.Chinese)
                {
                    LanguagePackage.SetLanguage("zh-CN");
                }
                else
                {
                    LanguagePackage.SetLanguage("en-US");
                }
            }
        }
        public static int CurrentCpsVersion = (int)BuildType.Normal;
    }
}
