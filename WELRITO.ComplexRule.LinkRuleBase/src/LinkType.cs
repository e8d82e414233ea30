namespace WELRITO.ComplexRule
{
    /// <summary>
    /// Link types (ComplexLink.LinkType in ParamTemplate.config) that rules name instead of a
    /// number. The values are the numbers the rules' numbered copies return for the same rule.
    /// </summary>
    public enum LinkType
    {
        NrmAddress = 1001,
        ConvOneTouchDialRule = 2040,
        ConventionalZoneChannelRule = 2087,
        ConventionalSingleGPSRule = 2088,
        PSTNToPABXRule = 3018,
        TrunkOneTouchContactIdRule = 3032,
        TrunkEmergencyRule = 3004,
        DRANONOPreChannelFrequency = 4015,
        ROIPSynchronization = 1003,
        MacAddress = 1005,
        LockScreen = 1007,
        TableCanMove = 6,
        Table2DCanMove = 7,
        PoliceAuthenticationRule = 2013,
        PresetZoneToPresetChannel = 2094,
        CommonCalLinkSetting = 3009,
        PrivateCallIdChangedSyncRule = 3022,
        G2OMC_LINKRULE_DUPLEXSPACING = 4001,
        G2OMC_LINKRULE_GROUPSETTING = 4016,
        DMOHomeParamRule = 4022,
        MPT1343_Passitivity_OneTouchCall_TypeChange = 8020,
        MPT1343_Passitivity_AttachInformation_Init = 8022,
        FlowServiceSystemEnableRule = 8025
    }
}
