/*
 * Declares VirtualIdDefine, an enum in which every member has an explicit negative value: one run
 * from -1 to -41 with -60 placed among them, then a separate run from -136 to -139.
 */
namespace WELRITO.Data.Params
{
    /// <summary>
    /// No member equals 0, so default(VirtualIdDefine) or an uninitialized field holds a value that
    /// matches no name.
    /// </summary>
    public enum VirtualIdDefine
    {
        ConvertionalRxListAlias =-1,
        TrunkingSubGroupAlias  =-2,
        TrunkingSubgroupListAlias =-3,
        TrunkAckGroupAlias  =-4,
        ZoneChannelName =-5,
        ConventionalRoamListMemberAlias =-6,
        ConventionalScanListMemberAlias =-7,
        ConventionaXPTRxListMemberAlias =-8,
        TrunkingAckGroupMemberAlias     =-9,
        TrunkingBgGroupMemberAlias      =-10,
        TrunkingSubGroupMemberAlias    =-11,
        TrunkingGroupListMemberAlias    =-12,
        DMOFolderMemberAlias    =-13,
        DRANONOBgGroupMemberAlias   =-14,
        DRANONOFolderMemberAlias    =-15,
        DRANONOScanListMemberAlias  =-16,
        CPSXPriCallStartNo      =-17,
        CPSXPriCallNumber       =-18,
        CPSXGroupCallStartNo    =-19,
        CPSXGroupNumber         =-20,
        MPTHuntListMemberAlias  =-21,
        TrunkScanGroupListMemberAlias = -22,
        /// <summary>
        /// This member is declared between -22 and -23 but has the value -60. Because every member
        /// has an explicit value, moving this line changes nothing, and sorting by value places it
        /// after -41.
        /// </summary>
        TrunkHomeGroupListMemberAlias=-60,
        MPTBackGroupListMemberAlias   =-23,
        MPTSubGroupMemberAlias        =-24,
        MPTSubGroupListMemberAlias    =-25,
        MPTAckGroupListMemberAlias    =-26,
        MPTSafeguardGroupListMemberAlias =-27,
        TMOATGListMemberAlias            =-28,
        TMODGNAFolderMemberAlias         =-29,
        UpLoadStartTime         =-30,
        UpLoadEndTime         =-31,
        UpLoadRangeTime         =-32,
        UpLoadStartTime1         =-33,
        UpLoadEndTime1         =-34,
        UpLoadRangeTime1         =-35,
        PTERoamListChannelName      =-36,
        XPTSiteVoicelist            =-37,
        XPTSiteDatalist           =-38,
        XPTRxGroupList             =-39,
        DTTeamHuntList            =-40,
        LorbenoDynamicScanListMem   =-41,


        /// <summary>
        /// The values jump from -41 to -136, leaving -42 to -135 unused except for -60.
        /// </summary>
        PT3DRANONOFolderMember=-136,
        PT3DMOFolderMember=-137,
        PT3DRANONOFavFolderMember=-138,
        PT3DMOFavFolderMember=-139,
    }
}
