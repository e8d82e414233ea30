/*
 * Checks dial ids against the trunk call number list block of a template and finds the first free
 * number from a starting value. IsInBackGroup matches shown values (UiValue) and is the check
 * GaltaViaPlug registers under FuncReturn. GetEmergenceNum_GroupType counts upward from the
 * default, using the stored-value check. Any block that BlockTypeBase reports as one-dimensional
 * is accepted.
 */
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.Data.DialService;
using WELRITO.DataBaseService;
using WELRITO.DataManager;
using static DBService.Common.EnumsDefine;

namespace WELRITO.ComplexRule
{
    public class TrunkCallNumNotInBackGroup
    {
        private const int BackGroup_BlockId = 617;
        private const int BackGroup_UserId = 1171;

        public static bool IsInBackGroup(string dialId, TemplateBase template)
        {
            if (template == null)
            {
                return false;
            }
            var blockData = BlockDataFactory.Instance.FindBlockData(BackGroup_BlockId, template);
            if (!WELRITO.Data.BlockTypeBase.IsBlockOneDimen((int)blockData.BlockType))
            {
                return false;
            }

            var paramBase = blockData.Table.DataTemplate.GetParamByParamId(BackGroup_UserId);
            if (paramBase == null)
            {
                return false;
            }

            // Matching is exact and case-sensitive on each row's shown text.
            var formatDialIds = blockData.Table.RowParams.Select(x => x.GetParamByParamId(BackGroup_UserId).UiValue);
            return formatDialIds.Contains(dialId);
        }

        public static string GetEmergenceNum_GroupType(string defaultValue, TemplateBase template)
        {
            // Parsing runs before the null-template check, so a non-numeric default throws even
            // when the template is null.
            int v = int.Parse(defaultValue);
            if (template == null)
            {
                return defaultValue;
            }
           
            bool isTaken = true;
            // Counts up one at a time until a value is free, re-reading the block on each step.
            // For example, with stored values 5 and 6 and a default of "5", it checks 5 and 6,
            // then returns "7".
            while(isTaken)
            {
                if (IsInBackGroupValue(v.ToString(), template))
                {
                    v++;
                }
                else
                {
                    isTaken = false;
                }
            }
            return v.ToString();
        }

        private static bool IsInBackGroupValue(string airId, TemplateBase template)
        {
            if (template == null)
            {
                return false;
            }
            var blockData = BlockDataFactory.Instance.FindBlockData(BackGroup_BlockId, template);
            if (!WELRITO.Data.BlockTypeBase.IsBlockOneDimen((int)blockData.BlockType))
            {
                return false;
            }
            var paramBase = blockData.Table.DataTemplate.GetParamByParamId(BackGroup_UserId);
            if (paramBase == null)
            {
                return false;
            }
            // Compares stored Values rather than shown text, so the free number is judged in its
            // stored form.
            var ids = blockData.Table.RowParams.Select(x => x.GetParamByParamId(BackGroup_UserId).Value);
            return ids.Contains(airId);
        }
    }
}
