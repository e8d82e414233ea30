/*
 * Kinds of check that CheckService.CheckCanAdd can run; any other value yields a default success.
 */
namespace WELRITO.Special.Checks
{
    public enum CheckType
    {
        CanAdd=0,
    }
}
