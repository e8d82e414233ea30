namespace WELRITO.Data.Language
{
    /// <summary>
    /// The LanguageSetting.CurrentLanguage value of Chinese (056's rules pick the parameters' Chinese defaults by it).
    /// </summary>
    public static class LanguageCN
    {
        public const int CN = 0;
    }
}
