using System;

namespace WELRITO.DataViewService.Helpers
{
    /// <summary>
    /// 消息数据接口
    /// </summary>
    internal interface IMessageData
    {
        #region Property
        /// <summary>
        /// 接收者
        /// </summary>
        object Recipient { get; set; }

        /// <summary>
        /// 消息主题
        /// </summary>
        object Token { get; set; }

        /// <summary>
        /// 参数类型
        /// </summary>
        Type ParamType { get; set; }
        #endregion

    }
}
