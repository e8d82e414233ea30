/*
 * Defines result codes, each fixed to an explicit hexadecimal value, with Successfully as zero.
 */
namespace WELRITO.Service.AppService
{
    /// <summary>
    /// Product Mode DLL Result code
    /// </summary>
        public enum ResultCode
        {
            Successfully = 0x00,
            Failed = 0x01,
            InputDataError = 0x02,
            /// <summary>
            /// Values exceed one byte, for example 0xA03 is 2563, so the enum keeps its default int
            /// backing.
            /// </summary>
            DBError = 0xA03,                                //    DB_ERROR
            NoResponse = 0x202,	                            //    NO_RESPONSE
            Retry = 0x203,                                  //    RETRY
            DataError = 0x204,                              //    DATA_ERROR
            Exception = 0x2FC,                              //    EXCEPTION
            CpsChannelNotFound = 0xFD,                       //    CPS_CHANIFAMAX_NOT_FOUND
            /// <summary>
            /// Reserved and Resersve both equal 0xFF, so they compare equal.
            /// </summary>
            Reserved = 0xFF,                                //    RESERVED
            UnKnownException = 0xFE,                        //   UNKOWN_EXCEPTION
            Resersve = 0xFF
        }
}
