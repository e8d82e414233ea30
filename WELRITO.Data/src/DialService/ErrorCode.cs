/*
 * Lists result codes for dial number handling. Success is zero, and every failure is a distinct
 * negative value; the values run without gaps from -1 to -28, with the last six under the
 * E_DIALRULE prefix. Any negative value therefore means failure, and a new code would continue at
 * -29.
 */
namespace WELRITO.Data.DialService
{
    public enum ErrorCode
    { 
        Success = 0x0,
        DialIdLengtheError=-1,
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
        FormatError= -22,
        // Codes of the flat dial rule (FlatDial).
        E_DIALRULE_NOT_SUPPORT_ID_TYPE = -23,
        E_DIALRULE_INVALID_PARAM = -24,
        E_DIALRULE_INVALID_DIALID = -25,
        E_DIALRULE_HANGZHOU_INVALID_DIALID = -26,
        E_DIALRULE_HANGZHOU_INVALID_PSTN = -27,
        E_DIALRULE_HANGZHOU_INVALID_PABX = -28
    }

}
