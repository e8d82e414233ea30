/*
 * Call-type codes that DeleteTableRowsHelper compares against row values written as integer text.
 */
namespace WELRITO.ComplexRule.LinkRule.MPT
{
    internal enum ContactType
    {
        PrivateCall = 0,
        GroupCall = 1,
        AllCall = 3,
    }
}
