/*
 * Named group of parameters with a display flag; Params starts empty.
 */
using System.Collections.Generic;

namespace WELRITO.FileDataDefine
{
    public class GroupData : DisplayBase
    {
        public GroupData() 
        {
            Params = new List<ParamData>();
        }

        public string Alias { get; set; }

        public List<ParamData> Params { get; set; }
    }
}
