/*
 * Copies a spreadsheet Group into a ParamGroupInformation, keeping the group name and each
 * parameter's name and value in order; ids stay unset until id mapping fills them.
 */
using WELRITO.Plug.Excle.IService;
using WELRITO.BusinessData;


namespace WELRITO.DataMapService.Extensions
{
    public static class GroupExtension
    {
        public static ParamGroupInformation ToParamGroup(this Group group)
        {
            ParamGroupInformation info = new ParamGroupInformation();
            info.GroupName = group.Name;
            group.ParamInfos.ForEach(x =>
            {
                info.ParamsData.Add(new ParamInformation
                {
                    Name = x.Name,
                    Value = x.Value
                });
            });
            return info;
        }
    }
}
