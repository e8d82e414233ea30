/*
 * Groups fixed numeric identifiers into structs that hold nothing but constants, so each number is
 * read as Struct.Member and no instance is ever needed. Most structs pair a BlockId with the ids
 * of fields inside that block. A few carry only a BlockId, only field ids, or two block numbers.
 * Being const, the values are copied into calling code when it compiles, so changing one needs a
 * rebuild of the code that uses it. No two BlockId constants here share a number.
 */
using System;

namespace WELRITO.Data.XMLStructData
{
    public struct GroupCallStruct
    {
        /// <summary>
        /// This struct and the three after it use block numbers 545 to 548.
        /// </summary>
        public const int BlockId = 547;
        /// <summary>
        /// 呼叫ID
        /// </summary>
        public const int GroupCallID = 291;
    }

    public struct PrivateCallStruct
    {
        public const int BlockId = 546;
        public const int PrivateCgalsaRexs = 279;
        public const int PrivateCallType = 280;
        public const int PrivateCallID = 283;
    }

    public struct SubGroupListStruct
    {
        public const int BlockId = 548;
        public const int SubgroupIndex = 292;
    }

    public struct SubGroupStruct
    {
        public const int BlockId = 545;
        public const int ContactID = 277;
        public const int ContactType = 278;
    }

    /// <summary>
    /// 数字通道
    /// </summary>
    public struct DigitalChannelStruct
    {
        public const int BlockId = 1;
        /// <summary>
        /// RxFrequency has the same number as ZoneStruct.BlockId, so a lookup keyed by number alone
        /// would mix them.
        /// </summary>
        public const int RxFrequency = 7;
        public const int TxFrequency = 8;
        public const int ScanListRoamList = 19;
        public const int UseScanListRoamList = 29;
        public const int ChannelModeStatus = 31;
    }

    /// <summary>
    /// 漫游列表
    /// </summary>
    public struct RoamListStruct
    {
        public const int BlockId = 575;
        public const int ChannelList = 823;
    }

    /// <summary>
    /// PDC漫游列表
    /// </summary>
    public struct PDCScanListStruct
    {
        public const int BlockId = 835;
        public const int ChannelList = 4312;
    }

    /// <summary>
    /// 扫描列表
    /// </summary>
    public struct ScanListStruct
    {
        public const int BlockId = 619;
        public const int ChannelList = 1182;
    }

    /// <summary>
    /// zone参数
    /// </summary>
    public struct ZoneStruct
    {
        public const int BlockId = 7;
        public const int ChannelIndex = 135;
    }

    /// <summary>
    /// Rx组列表
    /// </summary>
    public struct RxGroupListStruct
    {
        /// <summary>
        /// Only the block number is defined here; no field ids go with it.
        /// </summary>
        public const int BlockId = 607;
    }

    public struct ScanChannelList
    {
        public const int BlockId = 34;
        public const int Frequency = 2112;
    }

    public struct DRANONODuplexSpacingCustomizeStruct
    {
        public const int BlockId = 35;
        public const int FlexsibleDuplexSpace = 52;

    }

    public struct DRANONOGroupSettingStruct
    {
        public const int BlockId = 37;
        public const int DefaultIndex = 991;
        public const int SelectedFolderIndex = 993; //<T:dec>  选中的组文件夹索引  <L>   <R:key="Index" index=0 f=0 len=16>0</R>
    }

    /// <summary>
    /// TMO背景组
    /// </summary>
    public struct TMOBGGroupStruct
    {
        public const int BlockId = 36;
        public const int GrpIndex = 281;
    }

    public struct BackGroupStruct
    {
        /// <summary>
        /// BackGroupStruct and AckGroupStruct sit in blocks 617 and 616 with field ids 1171 and
        /// 1172, so block and field order run opposite ways.
        /// </summary>
        public const int BlockId = 617;
        public const int BackGroupID = 1171;
    }

    public struct AckGroupStruct
    {
        public const int BlockId = 616;
        public const int AckGroupID = 1172;
    }

    /// <summary>
    /// 号码本
    /// </summary>
    public struct ContactStruct
    {
        /// <summary>
        /// Carries a field id without a BlockId.
        /// </summary>
        public const int CallType = 74;
    }

    /// <summary>
    /// TMO组别名
    /// </summary>
    public struct DRANONOGroupStruct
    {
        public const int BlockId = 12;
        public const int GSSI = 895;
        public const int NAME = 893;
        public const int COU = 187;
    }

    public struct DRANONOFolderListStruct
    {
        public const int BlockId = 13;
        public const int PreIndex = 157;
    }

    public struct DRANONOFolderMemberStruct
    {
        public const int BlockId = 25;
        public const int Index =    234;
    }

    public struct DRANONOScanListMemberStruct
    {
        public const int BlockId = 584;
        public const int GrpIndex = 908;
        public const int COU = 909;
    }

    public struct TrunkPSDeveloperConfigStruct
    {
        public const int BlockId = 557;
        public const int AllCallIDVersion = 471;
    }

    public struct CallSettingStruct
    {
        public const int BlockId = 642;
        /// <summary>
        /// The three admit ids run from 1728 to 1730 in private, group, all order.
        /// </summary>
        public const int PrivateCallTXAdmit = 1728;
        public const int GroupCallTXAdmit = 1729;
        public const int AllCallTXAdmit = 1730;
    }

    /// <summary>
    /// 应急服务号码
    /// </summary>
    public struct EmergencyServiceStruct
    {
        public const int BlockId = 640;
        public const int EmergencyNumber = 1662;
        public const int CallType = 1664;
        public const int PhoneNumber = 2831;
    }

    /// <summary>
    /// 集群呼叫服务
    /// </summary>
    public struct CallServiceStruct
    {
        public const int BlockId = 558;
        //IXSANIX Call 
        public const int AllCallInStation = 467;
        /// <summary>
        /// The four AllCallIn ids run consecutively from 467 to 470; the id below stands apart at
        /// 1738.
        /// </summary>
        public const int AllCallInArea = 468;
        public const int AllCallInRegion = 469;
        public const int AllCallInSystem = 470;

        //PT3.5 CallID
        public const int AllCallInPrefix = 1738;

    }

    /// <summary>
    /// 呼叫类型
    /// </summary>
    public struct CallTypeStruct
    {
        public const int AllCall = 2;//EnhanceStartValue
    }

    /// <summary>
    /// 电源开关
    /// </summary>
    public struct PoweronOffStruct
    {
        public const int BlockId = 593;
        public const int NBPoweronMode = 984;    //<T:dec>  0-Off Mode 1-On Mode                       <L>   <R:key="Power On Off Mode" index=1 f=0 len=1>1</R>
    }

    public struct FixedTSCCListStruct
    {
        public const int BlockId = 555;
        public const int ChannelNumber = 333;
        /// <summary>
        /// The flexible list below reuses these four names with 340 to 343 in a different order, so
        /// one list's ids cannot be derived from the other's by an offset.
        /// </summary>
        public const int StationNumber = 334;
        public const int StationAlias = 335;
        public const int SystemCode = 336;
    }

    public struct FlexibleTSCCListStruct
    {
        public const int BlockId = 556;
        public const int ChannelNumber = 342;
        public const int StationNumber = 341;
        public const int StationAlias = 340;
        public const int SystemCode = 343;
    }

    public struct FavouriteFolder
    {
        public const int BlockId = 839;
    }

    public struct MPTContact
    {
        /// <summary>
        /// Unlike the other structs there is no BlockId member; private and group contacts have one
        /// block number each.
        /// </summary>
        public const int PriBlockId = 723;
        public const int GroupBlockId = 724;
    }



    public struct DialConfigurationStruct
    {
        public const int BlockId = 578;
        public const int RadioId = 847;//<R:key="Radio ID" index=2048 f=0 len=32>exId,AirId</R>
    }
}
