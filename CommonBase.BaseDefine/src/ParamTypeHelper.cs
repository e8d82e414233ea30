/*
 * Classifies a parameter by which of its two ids are set. Both ids nonzero gives 1, both zero
 * gives 3, only the block id nonzero gives 2, and only the param id nonzero gives 0. For example,
 * (5, 0) falls through every branch to 0.
 */
using WELRITO.Data;
using CommonBase.CommonLib;

namespace CommonBase.BaseDefine
{
    /// <summary>
    /// 参数类型帮助类，这里方便获得基础类型的参数定义
    /// </summary>
    public class ParamTypeHelper : InstanceBase<ParamTypeHelper>
    {
        /// <summary>
        /// 获得参数类型
        /// </summary>
        /// <param name="paramID">普通参数Id</param>
        /// <param name="blockID">区块参数Id，包括表格</param>
        /// <returns></returns>
        public int GetParamType(int paramID, int blockID)
        {
            if (paramID != 0 && blockID != 0)
            {
                return 1;
            }
            else if (paramID == 0 && blockID == 0)
            {
                return 3;
            }
            else if (blockID != 0)
            {
                // Reached only when paramID is 0 and blockID is not, because both-nonzero and
                // both-zero were handled above.
                return 2;
            }
            return 0;
        }
    }
}
