using WELRITO.Data.BusinessData;
using GalaSoft.MvvmLight.Messaging;
using System;
namespace WELRITO.ParamControls
{
    /// <summary>
    /// 请求数据消息的基类 使用泛型 以及回调函数来处理 异步请求
    /// </summary>
    /// <typeparam name="TResponse"> 异步请求的消息类型 </typeparam>
    public class RequestDataMessage<TResponse>
    {
        /// <summary>
        /// 消息头 用于判断该消息属于哪个文件
        /// </summary>
        public object RequestHeader { get; set; }

        /// <summary>
        /// 所希望处理的消息回调函数 用户只能看到参数TResponse 不需要考虑传信中的过程
        /// </summary>
        public Action<TResponse> Callback { get; private set; }

        /// <summary>
        /// 构造函数初始化 消息回调函数  
        /// </summary>
        /// <param name="callback"></param>
        public RequestDataMessage(Action<TResponse> callback)
        {
            // The callback can only be set here; RequestHeader stays free to set, so a reply can
            // be matched to its file.
            this.Callback = callback;
        }
    }
}
