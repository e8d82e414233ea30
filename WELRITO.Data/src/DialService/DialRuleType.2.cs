/*
 * Seven dial numbering rules in declared order, where None is 0.
 */
using WELRITO.Data.BusinessData;

namespace WELRITO.Data.DialService
{
    public enum DialRuleType
    {
        None,
        Flat,
        P3Dial,
        ZJDial,
        CPSX,
        MPT1343,
        MPT1327
    }
}
