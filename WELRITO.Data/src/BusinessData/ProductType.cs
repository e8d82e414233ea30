namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 产品类型（应用上层）
    /// </summary>
    public enum ProductType
    {
        /// <summary>
        /// These three enums share names but not numbers. S31S10 is 2 here and 7 as a subtype, so
        /// do not cast between them.
        /// </summary>
        IXSANIX = 1,
        S31S10 = 2,
        LORBENO = 3,
        RVM = 4,
        PDC = 5,
        PT3X = 6,
        // the names the parameter editor (045) uses
        // with no counterpart above (the editor's defaults before the template's type is parsed)
        TV = 100, apx800pm = 101,
        // members the 056 rules use
        G2 = 7,
    }

    /// <summary>
    /// 底层的协议类型
    /// </summary>
    public enum ProtocolType
    {
        IXSANIX_Protocol = 1,
        QEU_Protocol = 2,
        LORBENO_Protocol = 3,
        PT3X_Protocol = 4
    }

    /// <summary>
    /// 产品子类型
    /// </summary>
    public enum SubProductType
    {
        NONE = 0,
        IXSANIX = 1,
        QEU = 2,
        LORBENO = 3,
        RVM = 4,
        PDC = 5,
        PT3X = 6,
        S31S10 = 7,
        P = 8, S = 9, M = 10, // the kinds 059's template search lists
        // members the 056 rules use
        Milefen_Edu = 11, NBDMP3, Nb, OPU1D,
        Trunking, // and 040's
    }
}
