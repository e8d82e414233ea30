namespace WELRITO.Config
{
    /// <summary>
    /// The program editions LanguageSetting.CurrentCpsVersion holds (1 by default, 2 for the
    /// international edition, as BaseApp and the NRM service set it); 059's page widens its
    /// operations column for EN.
    /// </summary>
    public enum CPS_VERTION
    {
        CN = 1,
        EN = 2,
    }
}
