/*
 * Serves as the base for the source-argument classes here. Each subclass sets Source in its
 * constructor and may override GetBlockId and UniqueCode.
 */
using WELRITO.Data.BusinessData;
using CommonBase.BaseDefine;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 基本源参数
    /// </summary>
    public class BaseSourceArgs
    {
        public UpdateSource Source
        {
            get;
            set;
        }
        /// <summary>
        /// 获得区块ID
        /// </summary>
        /// <returns></returns>
        public virtual int GetBlockId()
        {
            // Subclasses that do not override this, such as ValueChangedArgs and
            // QueryParamDataArgs, report block 0.
            return 0;
        }
        /// <summary>
        /// 获得当前参数的唯一ID
        /// </summary>
        /// <returns></returns>
        public virtual string UniqueCode()
        {
            // Subclasses without an override, such as InsertRowArgs or RowMoveArgs, all share this
            // empty code.
            return string.Empty;
        }
    }
}
