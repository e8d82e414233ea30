/*
 * Defines dialing enums: ErrorCode uses 0 for success and the negative values -1 to -22 for
 * failures, DialTypeTrans tags call types with negative values, and TeamLevel numbers team levels
 * 1 through 5.
 */
namespace WELRITO.Data.DialService
{
    public enum ErrorCode
    {
        Success = 0,

        /// <summary>
        /// Any result below zero is a failure, so callers can test the sign before matching a
        /// specific code.
        /// </summary>
        DialIdLengtheError = -1,
        NpOutRangeError = -2,              
        FinOutRangeError = -3,         
        UnOutRangeError = -4,         
        FgnOutRangeError = -5,           
        GnOutRangeError = -6,          
        DialTypeNotSupport = -7,
        SsiOutRangeError = -8,             
        AllCallFormatError = -9,           
        AllCallNotSupport = -10, 
        RadioIdNotFind = -11,
        FlatNumOutRangeError = -12,          
        PSTNprefixError = -13,         
        PABXprefixError = -14,         
        AirIdLengthError = -15,
        PrefixError = -16,
        IdentError = -17,
        IdentNotExist = -18,
        FormationCoefficientError = -19,
        CreatFormPlanError = -20,
        IllegalDialNumber = -21,
        FormatError = -22
    }

    public enum DialTypeTrans
    {
        Private = -1,
        Group = -2,
        NormalAll = -3,
        PSTN = -4,
        PABX = -5,
        Alter = -6,
        EmergencyAll = -7,
        PriorityAll = -8,
        CrossTeamGroup = -9,
        /// <summary>
        /// These two sit well apart from the -1 to -9 call types.
        /// </summary>
        NoneGroup = -254,
        None = -255
    }

    /// <summary>
    /// 队组身份
    /// </summary>
    public enum TeamLevel
    { 
        FirstTeam = 1,
        SecondTeam = 2,
        ThirdTeam = 3,
        FourTeam = 4,
        EmptyTeam = 5
    }
}
