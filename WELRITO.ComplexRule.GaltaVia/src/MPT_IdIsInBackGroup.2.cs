/*
 * Checks whether a given id appears in one column across the rows of a fixed block of a template,
 * with IsInBackGroup matching the column's UiValue and IsInBackGroupValue matching its Value.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataManager;
using System;
using System.Linq;

namespace WELRITO.ComplexRule
{
    public class MPT_IdIsInBackGroup
    {
        const int BackGroup_BlockId = 726;
        const int BackGroup_UserId = 2976;//MPT中文名称
        public static bool IsInBackGroup(string dialId, TemplateBase template)
        {
            if (null == template)
            {
                return false;
            }

            var queryData = BlockDataFactory.Instance.FindBlockData(BackGroup_BlockId, template, false);
            // Only a Child2DBlock carries the row table scanned below; any other block type counts
            // as not found.
            if (queryData.BlockType != DBService.Common.EnumsDefine.BlockType.Child2DBlock)
            {
                return false;
            }

            // The column is checked on the table template first, so a template without it returns
            // false rather than reaching the per-row lookups.
            var first = queryData.Table.DataTemplate.GetParamByParamId(BackGroup_UserId);
            if (null == first)
            {
                return false;
            }

            var value = queryData.Table.RowParams.Select((x => x.GetParamByParamId(BackGroup_UserId).UiValue));
            // Exact, case-sensitive string match against any row.
            return value.Contains(dialId);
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
