using CommonBase.BaseDefine;
using WELRITO.Data;
using DBService.DBData;
using WELRITO.Service;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 表参数集合控件Topic定义
    /// </summary>
    public enum TableParamCtlTopic
    {
        /// <summary>
        /// 向前导航
        /// </summary>
        Prev,

        /// <summary>
        /// 向后导航
        /// </summary>
        Next
    }
}
