using static DBService.Common.EnumsDefine;
using WELRITO.Data.DialService;
using WELRITO.Data.Params;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Data.Helpers;
using WELRITO.Data.XMLStructData;
using Sharp.Common;


namespace WELRITO.Data.BusinessData
{
    /// <summary>
    /// 操作类型
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// 常规的
        /// </summary>
        Normal = 0,

        /// <summary>
        /// 检查UI值
        /// </summary>
        CheckUiValue
    }
}
