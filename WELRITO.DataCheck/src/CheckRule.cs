namespace WELRITO.DataCheck
{
    /// <summary>
    /// Numbering groups rules by thousands: 1xxx conventional, 2xxx trunking, 3xxx DMO, 4xxx DRANONO,
    /// 5xxx import.
    /// </summary>
    public enum CheckRule
    {
        ConventionalParmas=1001,
        ConventionalContact = 1002,
        ConventionalRxList = 1003,

        TrunkingParams=2001,
        TrunkingPrivateContact = 2002,
        TrunkingGroupContact = 2003,
        TrunkingSubGroup = 2004,
        TrunkingSubGroupList = 2005,
        TrunkingAckGroup = 2006,
        TrunkingBackGroup = 2007,

        DMOGroup=3001,
        DMOFolder=3002,

        DRANONOGroup=4001,
        DRANONOFolder=4002,

        ConventionalImport=5001,
        TrunkingImport=5002,
        DMOGroupImport=5003,
        DRANONOGroupImport=5004
    }
}
