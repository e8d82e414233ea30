/*
 * Kinds of sheet layout a SheetInfo can be tagged with.
 */
namespace WELRITO.Plug.Excle.IService
{
    public enum SheetType
    {
        Normal,
        Table,
        Table2D
    }
}
