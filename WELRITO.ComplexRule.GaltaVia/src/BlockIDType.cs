namespace WELRITO.ComplexRule
{
    /// <summary>
    /// S35 block ids, as 045's editor reads them: the channel table of zone type "0" (parameter 6999), the one of
    /// zone type "1" (parameter 7000), and the zone 2D table.
    /// </summary>
    public enum BlockIDType
    {
        errLogCfg = 1,
        errLogCfg_Digital = 4,
        zoneCfg = 7,
    }
}
