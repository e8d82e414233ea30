namespace WELRITO.Data.DialService
{
    /// <summary>
    /// Results of the P3 dial rule (P3Dial). Succeed is 0; every failure is negative, as the
    /// callers of CalcAirId / CalcDialId (ParamBase, ParamBaseHelper) test.
    /// </summary>
    public enum EResult
    {
        Succeed = 0,
        InvalidIDType = -1,
        InputRule_IDLengthError = -2,
        InputRule_ZoneNoOutOfRange = -3,
        InputRule_GroupNoOutOfRange = -4,
        InputRule_GroupZuNoOutOfRange = -5,
        InputRule_DialIdOutOfRange = -6,
        InputRule_DialIdTypeNotMatchIdType = -7,
        InputRule_AirIdOutOfRange = -8,
        InputRule_AllIdOutOfRange = -9,
        InputRule_GroupIdOutOfRange = -10,
        InputRule_PrefixIDError = -11,
        CalcIDFailedNotRadioDialId = -12,
        CalcID_PSTNorPABX_AirIdLenError = -13,
        CalcID_PSTNNumbersFormatError = -14,
        CalcID_PABXNumbersFormatError = -15
    }
}
