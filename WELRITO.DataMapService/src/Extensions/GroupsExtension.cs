/*
 * Converts every group in a Groups collection to a ParamGroupInformation through ToParamGroup,
 * keeping their order; an empty GroupList gives an empty list.
 */
using System.Collections.Generic;
using WELRITO.Plug.Excle.IService;
using WELRITO.BusinessData;

namespace WELRITO.DataMapService.Extensions
{
    public static class GroupsExtension
    {
        public static List<ParamGroupInformation> ToParamGroups(this Groups groups)
        {
            List<ParamGroupInformation> infos = new List<ParamGroupInformation>();
            groups.GroupList.ForEach(x =>
            {
                infos.Add(x.ToParamGroup());
            });
            return infos;
        }
    }
}
