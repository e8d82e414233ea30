/*
 * Carries a param whose value is being queried, tagged QueryParamData. The unique code is the
 * param's Id, while GetBlockId is not overridden and so returns 0.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 参数查询值，在通用赋值逻辑中时时发出。
    /// </summary>
    public class QueryParamDataArgs : BaseSourceArgs, IAffectedParamBase
    {
        public ParamBase CurrentParamBase
        {
            get; private set;
        }

        public QueryParamDataArgs(ParamBase parambase)
        {
            CurrentParamBase = parambase;
            Source = UpdateSource.QueryParamData;
        }

        public override string UniqueCode()
        {
            return CurrentParamBase.Id.ToString();
        }
    }
}
