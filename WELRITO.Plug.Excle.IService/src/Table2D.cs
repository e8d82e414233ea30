/*
 * Sheet data made of several Table objects, with the list created empty by the constructor.
 */
using System.Collections.Generic;
namespace WELRITO.Plug.Excle.IService
{
    public class Table2D : ExcleDataBase
    {
        public Table2D()
        {
            Tables = new List<Table>();
        }
        public virtual List<Table> Tables
        {
            get;
            set;
        }
    }
}
