/*
 * Named container of ParamInfo entries; the constructor starts the list empty, so ParamInfos is
 * non-null unless reassigned.
 */
using System.Collections.Generic;
namespace WELRITO.Plug.Excle.IService
{
    public class Group
    {
        public Group(string name)
        {
            Name = name;
            ParamInfos = new List<ParamInfo>();
        }
        public virtual string Name
        {
            get;
            set;
        }
        public virtual List<ParamInfo> ParamInfos
        {
            get;
            set;
        }
    }
}
