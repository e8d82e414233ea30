namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Radio operating mode: DRANONO is 0 and DMO is 1.
    /// </summary>
    public enum Mode
    {
        DRANONO = 0,
        DMO = 1,
        // members the 056 rules use
        Element = DMO, Template = DRANONO,
    }
}
