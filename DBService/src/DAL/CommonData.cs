namespace XMLStudio.DBService.DAL
{
    /// <summary>
    /// Which database generation the loaded file is, from its RCDB version (DBDataService.Load):
    /// below 2.501 V251, below 3.007 V250, below 3.501 V36, else V40.
    /// </summary>
    public enum CpsDbVersionMapperType
    {
        V251,
        V250,
        V36,
        V40
    }

    public static class CommonData
    {
        public static CpsDbVersionMapperType dbVersionMapperType;
    }
}
