namespace WELRITO.Data.Params
{ /// <summary>
    /// 常用的虚拟Id定义
    /// </summary>
    public enum VirtualIdDefine
    {
        /// <summary>
        /// 传统转接上的参数ID
        /// </summary>
        ConvertionalRxListAlias =-1,
        /// <summary>
        /// 集群子群组参数ID
        /// </summary>
        TrunkingSubGroupAlias = -2,
        /// <summary>
        /// 集群转接子群组参数ID
        /// </summary>
        TrunkingSubgroupListAlias = -3,
        /// <summary>
        /// 集群接收组参数ID
        /// </summary>
        TrunkAckGroupAlias = -4,
        /// <summary>
        /// 区域信道名称参数ID
        /// </summary>
        ZoneChannelName = -5,
        /// <summary>
        /// 传统漫游成员的别名参数ID
        /// </summary>
        ConventionalRoamListMemberAlias = -6,
        /// <summary>
        /// 传统扫描成员的别名参数ID
        /// </summary>
        ConventionalScanListMemberAlias = -7,
        /// <summary>
        /// 传统接收组成员的别名参数ID
        /// </summary>
        ConventionaXPTRxListMemberAlias = -8,
        /// <summary>
        /// 集群接收组成员的别名参数ID
        /// </summary>
        TrunkingAckGroupMemberAlias = -9,
        /// <summary>
        /// 集群背景组成员的别名参数ID
        /// </summary>
        TrunkingBgGroupMemberAlias = -10,
        /// <summary>
        /// 集群子组成员的别名参数ID
        /// </summary>
        TrunkingSubGroupMemberAlias = -11,
        /// <summary>
        /// 群组列表成员的别名参数ID
        /// </summary>
        TrunkingGroupListMemberAlias = -12,
        /// <summary>
        /// DMO文件夹的参数ID
        /// </summary>
        DMOFolderMemberAlias = -13,
        /// <summary>
        /// TMO背景组的参数ID
        /// </summary>
        DRANONOBgGroupMemberAlias = -14,
        /// <summary>
        /// TMO文件夹的参数ID
        /// </summary>
        DRANONOFolderMemberAlias = -15,
        /// <summary>
        /// TMO扫描列表的参数ID
        /// </summary>
        DRANONOScanListMemberAlias = -16,
        /// <summary>
        /// CPSX呼叫起始号码
        /// </summary>
        CPSXPriCallStartNo = -17,
        /// <summary>
        /// CPSX呼叫个数
        /// </summary>
        CPSXPriCallNumber = -18,
        /// <summary>
        /// CPSX组呼起始号码
        /// </summary>
        CPSXGroupCallStartNo = -19,
        /// <summary>
        /// CPSX组呼个数
        /// </summary>
        CPSXGroupNumber = -20,
        /// <summary>
        /// MPT目标组参数ID
        /// </summary>
        MPTHuntListMemberAlias = -21,

        /// <summary>
        /// 集群业务主组ID
        /// </summary>
        TrunkHomeGroupListMemberAlias = -60,
        /// <summary>
        /// 集群业务备用组ID
        /// </summary>
        TrunkScanGroupListMemberAlias = -22,
        /// <summary>
        /// MPT备用组ID
        /// </summary>
        MPTBackGroupListMemberAlias = -23,
        /// <summary>
        /// MPT子组成员ID
        /// </summary>
        MPTSubGroupMemberAlias = -24,

        /// <summary>
        /// MPT子组列表成员ID
        /// </summary>
        MPTSubGroupListMemberAlias = -25,
        /// <summary>
        /// MPT接收组列表成员ID
        /// </summary>
        MPTAckGroupListMemberAlias = -26,
        /// <summary>
        /// MPT固守组列表成员ID
        /// </summary>
        MPTSafeguardGroupListMemberAlias = -27,

        /// <summary>
        /// TMOATG列表成员ID
        /// </summary>
        TMOATGListMemberAlias = -28,
        /// <summary>
        /// TMOGNA文件夹的参数ID
        /// </summary>
        TMODGNAFolderMemberAlias = -29,
        
        /// <summary>
        /// ToSam上传起始时间
        /// </summary>
        UpLoadStartTime = -30,
        /// <summary>
        /// ToSam上传结束时间
        /// </summary>
        UpLoadEndTime = -31,
        /// <summary>
        /// ToSam上传时间段
        /// </summary>
        UpLoadRangeTime = -32,
        /// <summary>
        /// ToSam上传起始时间
        /// </summary>
        UpLoadStartTime1 = -33,
        /// <summary>
        /// ToSam上传结束时间
        /// </summary>
        UpLoadEndTime1 = -34,
        /// <summary>
        /// ToSam上传时间段
        /// </summary>
        UpLoadRangeTime1 = -35,

        /// <summary>
        /// PTE漫游成员别名
        /// </summary>
        PTERoamListChannelName = -36,

        /// <summary>
        /// Ids here are negative and must stay unique. They are out of order: -60 sits between -21
        /// and -22, and the PT3 ids start at -136. Check a new value against the whole list, not
        /// just the entry above it.
        /// </summary>
        XPTSiteVoicelist = -37,
        XPTSiteDatalist = -38,
        XPTRxGroupList = -39,
        DTTeamHuntList=-40,
        LorbenoDynamicScanListMem = -41,

        //PT3使用虚拟参数
        PT3DRANONOFolderMember = -136,
        /// <summary>
        /// PT3 ids continue down from -136 without gaps.
        /// </summary>
        PT3DMOFolderMember = -137,
        PT3DRANONOFavFolderMember = -138,
        PT3DMOFavFolderMember = -139,

    }
}
