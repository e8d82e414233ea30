/*
 * Checks whether a dial id appears in the background group list block of a template. IsInBackGroup
 * compares against each row's UiValue, while the private IsInBackGroupValue compares against the
 * stored Value. Both return false for a null template, a block that is not a list view, or a row
 * template without the user id parameter.
 */
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using static DBService.Common.EnumsDefine;

namespace WELRITO.ComplexRule
{
    public class MPT_IdIsInBackGroup
    {
        private const int BackGroup_BlockId = 726;
        private const int BackGroup_UserId = 2976;

        public static bool IsInBackGroup(string dialId, TemplateBase template)
        {
            if (template == null)
            {
                return false;
            }
            var blockData = BlockDataFactory.Instance.FindBlockData(BackGroup_BlockId, template);
            // Only a list view block is scanned through its Table rows.
            if (blockData.BlockType!= BlockType.Listview)
            {
                return false;
            }

            // Checking the row template first means each row is expected to carry BackGroup_UserId
            // before the per-row lookup.
            var paramBase = blockData.Table.DataTemplate.GetParamByParamId(BackGroup_UserId);
            if (paramBase == null)
            {
                return false;
            }

            // Matching is an exact, case-sensitive string comparison on the shown text, so "0123"
            // and "123" differ.
            var formatDialIds = blockData.Table.RowParams.Select(x => x.GetParamByParamId(BackGroup_UserId).UiValue);
            return formatDialIds.Contains(dialId);
        }

        private static bool IsInBackGroupValue(string airId, TemplateBase template)
        {
            if (template == null)
            {
                return false;
            }
            var blockData = BlockDataFactory.Instance.FindBlockData(BackGroup_BlockId, template);
            if (blockData.BlockType != BlockType.Listview)
            {
                return false;
            }
            var paramBase = blockData.Table.DataTemplate.GetParamByParamId(BackGroup_UserId);
            if (paramBase == null)
            {
                return false;
            }
            var ids = blockData.Table.RowParams.Select(x => x.GetParamByParamId(BackGroup_UserId).Value);
            return ids.Contains(airId);
        }
    }
}
