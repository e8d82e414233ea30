namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 拨号ID类型
    /// </summary>
    public enum DialIdType
    {
        Private = 0,            //---> P2P normal call
        Group = 1,
        NormalAll = 2,          //---> 0100 1010 1011 1010 
        PSTN = 3,               //---> N/A N/A
        PABX = 4,               //---> N/A N/A
        Alter = 5,              //---> 0x55 = 0101 0101
        EmergencyAll = 6,       //---> 0x25 = 0010 0101
        PriorityAll = 7,        //---> 0x26 = 0010 0110
        CrossTeamGroup = 8,     //---> DRANONO Cross Team Group Call
        RadioIDGroup = 9,       //---> Radio ID Group Call
        /// <summary>
        /// NoneGroup and None take the top byte values, 254 and 255, apart from 0 to 9.
        /// </summary>
        NoneGroup = 254,        //---> NoneGroup
        None = 255,             //---> None                       
        // the names the parameter editor (045) uses
        SingleCall = Private, GroupCall = Group, WholeCall = NormalAll,
        // with no counterpart above
        SPCCSingleCall = 100, NotSupported, Normal, Fixed, Temporary, Special, Imsi, VbsGid,
        All = 200, GroupAll, OneBlockAll, IdPhone, IdPhone1, IdPhone0Phone1, ExtentionIsContact, ExtentionHasRadioId, // the data check's (037) kinds with no counterpart above
        // members the 056 rules use
        AllCall = NormalAll, GroupContact = Group, GroupId = Group, Indiv = Private, Null = None, PSTNPhone = PSTN,
        Pabx = PABX, PrivateCall = Private, Pstn = PSTN, dialAll = NormalAll, NoNum = None,
        TelephoneNum = AllCall, SubscriberId = Private, TelephoneNumber = PABX, NotAllocate = None, // as the copies .2 of TrunkingEmergencyRule, TrunkOneTouchContactIdRule, PSTNToPABXRule name them
        CpsxPrivateContactId = Private, CpsxGroupContactId = Group, FormationChannelNum = CrossTeamGroup, FormationGroupCallNum = NormalAll,
        Active = 10, BroadcastGroup, CallIdType, Contact, ContactIds, Control, Coordinate, Customize, Dealy, Default,
        Dispatcher, Id, InterrogationCall, LocalDial, Maintain, MasterNumber, MicPhone, Mobile, NotSort,
        PTTNumber, Radio, RadioDial, StationPhoneDial, SystemLocalDial, Tel,
        ZonePhoneDial, dialID, GroupAddress, IPAddress, PhoneNumber, // and the trunk kinds of 048's P3InnerTableParam
        AllDial = NormalAll, SingleDial = Private, // and 060's
        IndivudualTrunking = 300, GroupTrunking, // and 038's
    }
    
}
