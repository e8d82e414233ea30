/*
 * Dispatches a request to append selected rows to a table by the table's block ID. A scan-list
 * table goes through AddScanList's channel-kind rule, and any other table gets every selected row
 * appended with a success result.
 */
using WELRITO.Data.BusinessData;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.Special.Adds
{
    public class AddService
    {
        static AddService _instance;

        internal static AddService Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new AddService();
                return _instance;
            }
        }

        public SpecialResult Add(TableParam table, List<RowItemParam> selectRows)
        {
            SpecialResult result = new SpecialResult();

            // A null table or selection gets a success result without any rows being added.
            if (table == null || selectRows == null)
                return result;

            switch ((AddType)table.BlockID)
            {
                case AddType.ScanList:
                    result = AddScanList.Add(table, selectRows);
                    break;
                default:

                    selectRows.ToList().ForEach(x => table.RowParams.Add(x));
                    break;
            }

            return result;

        }
    }
}
