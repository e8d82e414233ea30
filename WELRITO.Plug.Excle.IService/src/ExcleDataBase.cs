/*
 * Empty base type letting SheetInfo.SheetData hold Groups, Table or Table2D.
 */
namespace WELRITO.Plug.Excle.IService
{
    public class ExcleDataBase
    {
        public ExcleDataBase() { }
    }
}
