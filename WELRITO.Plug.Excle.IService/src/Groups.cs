/*
 * Sheet data holding Group objects; the constructor creates an empty list so callers can add
 * without null checks.
 */
using System.Collections.Generic;
namespace WELRITO.Plug.Excle.IService
{
    public class Groups : ExcleDataBase
    {
        public Groups()
        {
            GroupList = new List<Group>();
        }
        public virtual List<Group> GroupList
        {
            get;
            set;
        }
    }
}
