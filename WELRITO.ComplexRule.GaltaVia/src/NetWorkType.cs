/*
 * Network kinds; the values skip 2, with PublicPhone at 3 and MPTT at 4.
 */
namespace WELRITO.ComplexRule
{
    public enum NetworkType
    {
        Trunking  = 0,
        Convention = 1,
        PublicPhone = 3,
        MPTT = 4
    }
}
