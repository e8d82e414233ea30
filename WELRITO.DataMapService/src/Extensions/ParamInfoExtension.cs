/*
 * Builds an unnamed ParamGroupInformation from one row of ParamInfo cells, copying each cell's
 * name and value in array order; an empty array gives a group with no parameters.
 */
using WELRITO.BusinessData;
using WELRITO.Plug.Excle.IService;

namespace WELRITO.DataMapService.Extensions
{
    public static class ParamInfoExtension
    {
        public static ParamGroupInformation ToParamGroup(this ParamInfo[] row)
        {
            ParamGroupInformation paramGroup = new ParamGroupInformation();
            for (var i = 0; i < row.Length; i++)
            {
                paramGroup.ParamsData.Add(new ParamInformation
                {
                    Name = row[i].Name,
                    Value = row[i].Value
                });
            }
            return paramGroup;
        }
    }
}
