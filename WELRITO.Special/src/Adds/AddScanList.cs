/*
 * Appends selected rows to a scan-list table only when they all share one channel kind, read from
 * parameter ChannelType ("0" digital, "1" analog), and that kind matches the kind the table
 * already holds. A mixed or mismatching selection is refused with a localized message, and nothing
 * is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.Special.Adds
{
    class AddScanList
    {
        const int ChannelType = 4313;
        const string DigitalType = "0";
        const string AnalogType = "1";


        public static SpecialResult Add(TableParam table,List<RowItemParam> selectRows)
        {
            SpecialResult result = new SpecialResult();

            var addParam = selectRows.Select(x => x.GetParamByParamId(ChannelType));

            var addDigitalRow = addParam.Where(x => x.Value == DigitalType);
            var addAnalogRow = addParam.Where(x => x.Value == AnalogType);

            string value = null;
            // The table's kind comes from its second row (index 1). A table of zero or one rows
            // therefore counts as empty and accepts either kind.
            if (table.RowParams.Count() >1)
                value = table.RowParams[1].GetParamByParamId(ChannelType).Value;

            // Example: the table holds "0" and every selected row is "0", so the rows are
            // appended. If any selected row is "1", the selection is refused.
            if (!addDigitalRow.Any() || !addAnalogRow.Any())
            {
                if (string.IsNullOrEmpty(value) ||
                    ((addDigitalRow.Any() && value == DigitalType) ||
                    (addAnalogRow.Any() && value == AnalogType)))
                {
                    selectRows.ToList().ForEach(x => table.RowParams.Add(x));
                    return result;
                }
            }

            result.IsSucesses = false;
            result.Msg = DotNet.Language.LanguagePackage.FindKey("ScanListAddChannelTip");
            
            
            
            return result;
        }
    }
}
