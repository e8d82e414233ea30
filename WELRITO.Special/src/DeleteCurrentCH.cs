/*
 * Rejects a deletion when any selected row has either DeleteParamId parameter equal to
 * Int32.MaxValue as text ("2147483647"). IDs are checked in array order, and the first hit returns
 * the FirstRowError message. For example, a selected row whose 4336 value is "2147483647" blocks
 * the delete even if its 4312 value differs. Missing parameters are skipped.
 */
using DotNet.Language;
using WELRITO.Data;
using WELRITO.Data.BusinessData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Special
{
    public class DeleteCurrentCH
    {
        private static int[] DeleteParamId = new int[] { 4312, 4336 };
        private static string NoDeleteNum = Int32.MaxValue.ToString();

        public static SpecialResult Delete(TemplateBase template, TableParam table, List<int> selectIndexs)
        {
            SpecialResult result = new SpecialResult();
            List<RowItemParam> selectRows = new List<RowItemParam>();

            selectIndexs.ForEach(rowIndex => selectRows.Add(table.RowParams.ElementAt(rowIndex)));
            for (int i = 0; i < DeleteParamId.Count(); i++)
            {
                if (selectRows.Select(x => x.GetParamByParamId(DeleteParamId[i]))
                    .Any(x => null != x && x.Value == NoDeleteNum))
                {
                    result.IsSucesses = false;
                    result.Msg = LanguagePackage.FindKey("FirstRowError");
                    return result;
                }
            }
            return result;
        } 
    }
    
}
