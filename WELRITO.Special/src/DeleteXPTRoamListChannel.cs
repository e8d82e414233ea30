/*
 * Rejects deleting XPT roam list rows when any selected row's ChannelListId parameter (3547) holds
 * "65535", returning FirstRowError. Rows without that parameter are ignored. Indexes must be
 * within table.RowParams, or ElementAt throws.
 */
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Special
{
    public class DeleteXPTRoamListChannel
    {
        const int ChannelListId = 3547;
        const string NoDeleteNum = "65535";
        public static SpecialResult Delete(TemplateBase template, TableParam table, List<int> selectIndexs)
        {
            SpecialResult result = new SpecialResult();

            List<RowItemParam> selectRows = new List<RowItemParam>();
            selectIndexs.ForEach(rowIndex => selectRows.Add(table.RowParams.ElementAt(rowIndex)));

            if (selectRows.Select(x => x.GetParamByParamId(ChannelListId)).Any(x => null != x && x.Value == NoDeleteNum))
            {
                result.IsSucesses = false;
                result.Msg = LanguagePackage.FindKey("FirstRowError");
                return result;
            }

            return result;
        }
    }
}
