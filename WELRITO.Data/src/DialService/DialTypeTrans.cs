using System;

namespace WELRITO.Data.DialService
{
    /// <summary>
    /// 拨号ID类型转换
    /// </summary>
    public enum DialTypeTrans
    {
        /// <summary>
        /// Values are the DialIdType value plus one, negated, for 0 to 8: Group 1 becomes -2.
        /// NoneGroup and None are only negated, so 254 becomes -254.
        /// </summary>
        Private = -1,           //---> P2P normal call     
        Group = -2,             //---> GC normal call， 742=0x2E6=0010 1110 0110
        NormalAll = -3,         //---> 0100 1010 1011 1010 
        PSTN = -4,              //---> N/A N/A
        PABX = -5,              //---> N/A N/A
        Alter = -6,             //---> 0x55 = 0101 0101
        EmergencyAll = -7,      //---> 0x25 = 0010 0101
        PriorityAll = -8,       //---> 0x26 = 0010 0110
        CrossTeamGroup = -9,    //---> DRANONO Cross Team Group Call
        NoneGroup = -254,       //---> NoneGroup
        None = -255,            //---> None                       
    }
}
