/*
 * Call contact kinds, numbered 0, 1 and 3; no member has the value 2.
 */
namespace WELRITO.ComplexRule.LinkRule.MPT
{
    enum ContactType
    {
        PrivateCall = 0,
        GroupCall = 1,
        AllCall = 3,
    }
}
