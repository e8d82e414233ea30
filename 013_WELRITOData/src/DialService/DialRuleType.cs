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
        IcmIcm = 200, IcmMf, TwoByte, ThreeByte, FourByte, DialRuleTypeACK, // the data check's (037) rules with no counterpart above
    }
}
