/*
 * Two fleet sizes, with big as 0 and samll as 1.
 */
namespace WELRITO.ComplexRule
{
    enum FleetSize
    {
        big = 0,
        samll = 1
    }
}
