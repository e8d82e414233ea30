/*
 * Decides whether deleting selected contact rows may proceed. It collects the GrcoupCallID values
 * of the rows left after removing the selected indexes, and drops any value listed under
 * BackGroupId in the block fetched by BackGroup. A localized failure is returned when no value
 * remains, and a missing block skips the check.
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
    public class TrunkGroupContactDeleteLimit
    {
        private const int GrcoupCallID = 291; // 中继群呼-业务-联系人-联系方式
        private const int BackGroup = 617; // 中继群呼-列表-中继群组
        private const int BackGroupId = 1171;
        

        public static SpecialResult Delete(TemplateBase template, TableParam table, List<int> selectIndexs)
        {
            SpecialResult result = new SpecialResult();
            var block = BlockDataFactory.Instance.FindBlockData((int)BackGroup, template);
            if (block == null) return result;
            List<RowItemParam> selectRows = new List<RowItemParam>();
            selectIndexs.ForEach(rowIndex =>
                {
                    selectRows.Add(table.RowParams.ElementAt(rowIndex)); 
                });
            // Except also collapses duplicate remaining rows into one.
            var newRows=table.RowParams.Except(selectRows);
            List<string> BackGroupCallIds=newRows.Select(x => x.GetParamByParamId(GrcoupCallID).UiValue).ToList();
            var BackGroupIDs = block.Table.RowParams.Select(x => x.GetParamByParamId(BackGroupId).UiValue);
            // Example: remaining values 5 and 6 against IDs 5 and 6 leave nothing, so the delete
            // fails. A remaining 7 lets the delete proceed.
            BackGroupCallIds.RemoveAll(x => BackGroupIDs.Contains(x));
            if (!BackGroupCallIds.Any())
            {
                result.IsSucesses = false;
                result.Msg =LanguagePackage.FindKey("GroupCallLimit_AddBackGroup");
                return result;
            }
            return result;
        }

    }
}
