/*
 * Dial ID kinds numbered 0 to 9 in order, with NoneGroup at 254 and None at 255.
 */
using WELRITO.Data.BusinessData;

namespace WELRITO.Data.DialService
{
    public enum DialIdType
    {
        Private,
        Group,
        NormalAll,
        PSTN,
        PABX,
        Alter,
        EmergencyAll,
        PriorityAll,
        CrossTeamGroup,
        RadioIDGroup,
        NoneGroup = 254,
        None = 255
    }
}
