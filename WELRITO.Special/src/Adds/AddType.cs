/*
 * Block IDs that AddService compares with TableParam.BlockID to choose special add handling.
 */
namespace WELRITO.Special.Adds
{
    public enum AddType
    {
        ScanList = 835,
    }
}
