/*
 * Tabular sheet data made of an optional header ParamInfo array, a list of row arrays, a name and
 * attached Groups. The constructor creates empty AttachGroups and RowItems, but HeaderItems and
 * Name stay null until set.
 */
using System.Collections.Generic;
namespace WELRITO.Plug.Excle.IService
{
    public class Table : ExcleDataBase
    {
        public Table()
        {
            AttachGroups = new Groups();
            RowItems = new List<ParamInfo[]>();
        }
        public virtual Groups AttachGroups
        {
            get;
            set;
        }
        public virtual ParamInfo[] HeaderItems
        {
            get;
            set;
        }
        public virtual List<ParamInfo[]> RowItems
        {
            get;
            set;
        }
        public virtual string Name
        {
            get;
            set;
        }
    }
}
