/*
 * Checks whether rows may be deleted from one table block. Deletion passes unless the rows left
 * would lack either a group call row or a private call row with a positive fleet length. A
 * singleton created on first access exposes the single check, and call types are matched against
 * ContactType values written as integer strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELRITO.Data.BusinessData;
using WELRITO.DataManager;
using WELRITO.Data;
using WELRITO.ComplexRule.LinkRule.MPT;

namespace WELRITO.ComplexRule.Helpers.Common
{
    public class DeleteTableRowsHelper
    {
        private static DeleteTableRowsHelper _instance;

        private const int MPT1343SchemeBlockId = 732;
        private const int MPT1343Scheme_FleetNumber = 3033; //车队号码
        private const int MPT1343Scheme_BaseID = 3034; //基础ID
        private const int MPT1343Scheme_StartNumber = 3035; //起始号码
        private const int MPT1343Scheme_FleetLength = 3036; //车队长度
        private const int MPT1343Scheme_CallType = 3037; //车队类型
        private const int MPT1343Scheme_FleetSize = 3039; //车队大小
        
        public static DeleteTableRowsHelper Instance
        {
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
        {
        }

        /// <summary>
        /// Rows are kept by the index currentTable.GetIndex gives them. Example: rows with call
        /// type 1 and fleet length 5, type 0 and length 0, and type 0 and length 3. Deleting the
        /// third leaves no private row with a positive length, so the result is false.
        /// </summary>
        public bool CanDeleteMPT1343SchemeRows(TableParam currentTable, ICollection<int> deleteIndexs)
        {
            //删除行的索引为空，或者表为空，则通过验证
            if (deleteIndexs == null || currentTable == null) return true;
            //如果不是MPT1343半双工方案的表，则通过验证
            if (currentTable.BlockID != MPT1343SchemeBlockId)
            {
                return true;
            }

            // restRows is lazy, so each of the two counts below reruns the index filter over all
            // rows.
            IEnumerable<RowItemParam> restRows = currentTable.RowParams.Where(x => !deleteIndexs.Contains(currentTable.GetIndex(x)));
            //删除后剩余的行中，必须同时存在车队长度大于零的组呼方案和个呼方案
            int remainTeamGroupCPSXNum = restRows.Count(x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == ((int)ContactType.GroupCall).ToString() && Convert.ToInt32(x.GetParamByParamId(MPT1343Scheme_FleetLength).Value) > 0);
            int remainTeamPrivateCPSXRowNum = restRows.Count(x => x.GetParamByParamId(MPT1343Scheme_CallType).Value == ((int)ContactType.PrivateCall).ToString() && Convert.ToInt32(x.GetParamByParamId(MPT1343Scheme_FleetLength).Value) > 0);
            
            if (remainTeamPrivateCPSXRowNum <= 0 || remainTeamGroupCPSXNum <= 0)
            {
                return false;
            }
            return true;
        }
    }
}
