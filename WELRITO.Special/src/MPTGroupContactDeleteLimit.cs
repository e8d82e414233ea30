/*
 * Checks whether a delete of selected contact rows may go ahead. It reads one parameter value from
 * each row that would remain and removes any value that matches an ID listed in the rows of the
 * block fetched by BackGroup. If no value is left, it returns a failed result with a localized
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.DataBaseService;
using DotNet.Language;
using WELRITO.Data;

namespace WELRITO.Special
{
    public class MPTGroupContactDeleteLimit
    {
        private const int GrcoupCallID = 2974; // 群呼-业务-联系人-联系方式
        private const int BackGroup = 726; // 列表-业务-后台群呼组
        private const int BackGroupId = 2976; // 列表-业务-后台群呼组

        public static SpecialResult Delete(TemplateBase template, TableParam table, List<int> selectIndexs)
        {
            SpecialResult result = new SpecialResult();
            var block = BlockDataFactory.Instance.FindBlockData((int)BackGroup, template);
            if (block == null) return result;
            List<RowItemParam> selectRows = new List<RowItemParam>();
            selectIndexs.ForEach(rowIndex =>
                {
                    // ElementAt throws if an index is outside the row list, so indexes must be
                    // zero-based and in range.
                    selectRows.Add(table.RowParams.ElementAt(rowIndex)); 
                });
            var newRows = table.RowParams.Except(selectRows);
            List<string> BackGroupCallIds = newRows.Select(x => x.GetParamByParamId(GrcoupCallID).UiValue).ToList();
            var BackGroupIDs = block.Table.RowParams.Select(x => x.GetParamByParamId(BackGroupId).UiValue);
            // Example: remaining values A and B against IDs A and B leave nothing, so the delete
            // fails. A remaining C lets it pass. Deleting every row also fails.
            BackGroupCallIds.RemoveAll(x => BackGroupIDs.Contains(x));
            if (!BackGroupCallIds.Any())
            {
                result.IsSucesses = false;
                result.Msg = LanguagePackage.FindKey("GroupCallLimit_AddBackGroup");
                return result;
            }
            return result;
        }

    }
}
