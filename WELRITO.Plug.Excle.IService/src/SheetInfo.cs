/*
 * Describes one sheet by its name, a SheetType tag, and SheetData, whose runtime type can be
 * Groups, Table or Table2D.
 */
namespace WELRITO.Plug.Excle.IService
{
    public class SheetInfo
    {
        public virtual string Name
        {
            get;
            set;
        }
        public virtual ExcleDataBase SheetData
        {
            get;
            set;
        }
        public virtual SheetType SheetType
        {
            get;
            set;
        }
    }
}
