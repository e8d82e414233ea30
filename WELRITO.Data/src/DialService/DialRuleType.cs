namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 拨号规则类型
    /// </summary>
    public enum DialRuleType
    {
        /// <summary>
        /// 0 is the default of an unset field, not a usable rule.
        /// </summary>
        None = 0,                    //never be used
        Flat = 1,                    //直线拨号
        P3Dial = 2,                  //基地拨号
        ZJDial = 3,                  //浙江省秃顶拨号
        CPSX = 4,                    //CPSX 拨号
        MPT1343 = 5,                 //MPT1343 拨号
        MPT1327 = 6,                 //MPT1327 拨号
        // the names the parameter editor (045) uses
        // with no counterpart above
        CenterRule_BTS1 = 100, CenterRule_BTS2, CenterRule_CNCS, NormalDiaRule1, NormalDiaRule2, NormalDiaRule5, NormalDiaRule6, CEI,
        IcmIcm = 200, IcmMf, TwoByte, ThreeByte, FourByte, DialRuleTypeACK, // the data check's (037) rules with no counterpart above
        // members the 056 rules use
        CPSXDial = CPSX, FlatDial = Flat, P3 = P3Dial, ZJ = ZJDial,
        ConvP3 = 7, Default, DesignedPhone, DirectNumber, GTEMT, Identity, Index, LandPhoneDial, ListCpsgro, ListCpsx,
        MFS_VHF_MS, Normal, Old_Calviria, P3_Comp, SpecialRule, SquadPhone, StandardDial, TerminalLongNumber,
        TerminalNumber, UnknowDial, Ptt, E1Trunk, ImsSIPTrunk, SIPTrunk, // and the trunk kinds of 048's P3InnerTableParam
        P3InternalTable = 300, // and 038's
    }
}
