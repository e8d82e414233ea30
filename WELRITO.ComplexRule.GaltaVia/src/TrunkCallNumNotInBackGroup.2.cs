/*
 * Looks up values in one column across the rows of a fixed block of a template: IsInBackGroup
 * tests an id against each row's UiValue, and GetEmergenceNum_GroupType uses IsInBackGroupValue,
 * which tests against Value, to find the first number not already taken.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using System;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class TrunkCallNumNotInBackGroup
    {

        const int BackGroup_BlockId = 617;
        const int BackGroup_UserId = 1171;
        public static bool IsInBackGroup(string dialId, TemplateBase template)
        {
            if (null == template)
            {
                return false;
            }

            var queryData = BlockDataFactory.Instance.FindBlockData(BackGroup_BlockId, template, false);
            if (queryData.BlockType != DBService.Common.EnumsDefine.BlockType.Child2DBlock)
            {
                return false;
            }

            var first = queryData.Table.DataTemplate.GetParamByParamId(BackGroup_UserId);
            if (null == first)
            {
                return false;
            }

            var value = queryData.Table.RowParams.Select((x => x.GetParamByParamId(BackGroup_UserId).UiValue));
            return value.Contains(dialId);
        }

        public static string GetEmergenceNum_GroupType(string defaultValue, TemplateBase template)
        {
            // Parsed before the template check, so a non-numeric defaultValue throws even when
            // template is null; with a null template the original string is returned unchanged.
            var id = int.Parse(defaultValue);
            if (null == template)
            {
                return defaultValue;
            }
            var auotoExit = true;
            // Counts up from the default until a number is absent from the column; e.g. default
            // "100" with rows holding 100 and 101 returns "102". The block is looked up again on
            // every step, and the result loses any leading zeros, so "007" is checked and returned
            // as "7".
            while (auotoExit)
            {
                if (IsInBackGroupValue(id.ToString(), template))
                {
                    id++;
                }
                else
                {
                    auotoExit = false;
                }
            }
            return id.ToString();
        }

        static bool IsInBackGroupValue(string airId, TemplateBase template)
        {
            if (null == template)
            {
                return false;
            }

            var queryData = BlockDataFactory.Instance.FindBlockData(BackGroup_BlockId, template, false);
            if (queryData.BlockType != DBService.Common.EnumsDefine.BlockType.Child2DBlock)
            {
                return false;
            }

            var first = queryData.Table.DataTemplate.GetParamByParamId(BackGroup_UserId);
            if (null == first)
            {
                return false;
            }

            var value = queryData.Table.RowParams.Select((x => x.GetParamByParamId(BackGroup_UserId).Value));
            return value.Contains(airId);
        }

    }
}
