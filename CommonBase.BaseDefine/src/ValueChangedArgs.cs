/*
 * Carries a param's new value, tagged ValueChanged. The unique code is the param's Id, so repeated
 * changes to one param share a code, and GetBlockId is not overridden and returns 0.
 */
using WELRITO.Data.BusinessData;
using WELRITO.Data;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 参数值改变
    /// </summary>
    public class ValueChangedArgs : BaseSourceArgs, IAffectedParamBase
    {
        /// <summary>
        /// 改变之后的值
        /// </summary>
        public string ChangedValue{get; private set;}
        /// <summary>
        /// 当前参数基类，这个参数必不可少
        /// </summary>
        public ParamBase CurrentParamBase { get; private set; }

        public ValueChangedArgs(ParamBase parambase,string changedValue)
        {
            CurrentParamBase = parambase;
            ChangedValue = changedValue;
            Source =  UpdateSource.ValueChanged;
        }

        public override string UniqueCode()
        {
            // Requires a non-null param, since its Id is read here.
            return CurrentParamBase.Id.ToString();
        }
    }
}
