/*
 * Guards row deletion in one parameter table block by checking that the rows left after the chosen
 * indexes are removed still include a row of each call type with a positive fleet length. One
 * shared instance, reached through Instance, exposes the check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;

namespace WELRITO.ComplexRule.Helpers.Common
{
    public class DeleteTableRowsHelper
    {
        private const int MPT1343SchemeBlockId = 732;
        private const int MPT1343Scheme_FleetNumber = 3033;
        private const int MPT1343Scheme_BaseID = 3034;
        private const int MPT1343Scheme_StartNumber = 3035;
        private const int MPT1343Scheme_FleetLength = 3036;
        private const int MPT1343Scheme_CallType = 3037;
        private const int MPT1343Scheme_FleetSize = 3039;

        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        private static DeleteTableRowsHelper _instance;

        public static DeleteTableRowsHelper Instance {
            get
            {
                if (_instance == null)
                {
                    _instance = new DeleteTableRowsHelper();
                }
                return _instance;
            }
        }

        private DeleteTableRowsHelper()
        { }

        public bool CanDeleteMPT1343SchemeRows(TableParam currentTable, ICollection<int> deleteIndexs)
        {
            if (deleteIndexs == null || currentTable == null)
            {
                return true;
            }

            //非MPT1343方案模块，无需检测
            if (currentTable.BlockID != MPT1343SchemeBlockId)
            {
                return true;
            }



            // Keeps the rows whose index is not being deleted; the query is lazy and is enumerated
            // again by each Count below.
            var validRowItems = currentTable.RowParams.Where(x => deleteIndexs.Contains(currentTable.GetIndex(x)) == false);
            // A row counts only when CallType is "1" and FleetLength parses above zero.
            var validStandbySchemes = validRowItems.Count(x => 
                x.GetParamByParamId(MPT1343Scheme_CallType).Value == 1.ToString() &&
                Convert.ToInt32(x.GetParamByParamId(MPT1343Scheme_FleetLength).Value) > 0);
            var validActiveSchemes = validRowItems.Count(x =>
                x.GetParamByParamId(MPT1343Scheme_CallType).Value == 0.ToString() &&
                Convert.ToInt32(x.GetParamByParamId(MPT1343Scheme_FleetLength).Value) > 0);

            //删除后若不存在有效的待机方案或通话方案，则删除失败
            if (validActiveSchemes <= 0 || validStandbySchemes <= 0)
            {
                // Example: the remaining rows are CallType 0 with FleetLength 2 and CallType 1
                // with FleetLength 0, so the standby count is 0 and deletion is refused.
                return false;
            }
            return true;
        }
    }
}
