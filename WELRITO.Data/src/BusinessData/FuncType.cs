/*
 * Four enum members, numbered 0 to 3 in declared order.
 */
namespace WELRITO.Data.BusinessData {
    public enum FuncType
    {
        GetUserIdByAirID_Func,
        GetCPSXSchedules,
        DialIdIsUseable,
        FuncReturn
    }
}
