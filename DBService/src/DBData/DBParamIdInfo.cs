/*
 * Carries four public integer fields and no behaviour: Param_id, GroupId, ParaTableIndex and
 * BitFlag.
 */
using System.Linq.Expressions;
using DBService.Common;

namespace DBService.DBData
{
    public class DBParamIdInfo
    {
        public int Param_id;
        public int GroupId;
        public int ParaTableIndex;
        public int BitFlag;
    }
}
