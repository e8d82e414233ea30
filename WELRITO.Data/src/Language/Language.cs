namespace WELRITO.Data.Language
{
    /// <summary>
    /// Values of LanguageSetting.CurrentLanguage: 0 is Chinese (CN), as LanguageSetting and
    /// SpecialParamCenter test.
    /// </summary>
    public static class Language
    {
        public const int CN = 0;
        public const int Chinese = CN, English = 1;
    }
}
