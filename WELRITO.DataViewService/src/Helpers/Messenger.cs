using Sharp.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WELRITO.DataViewService.Helpers
{
    public class Messenger : InstanceBase<Messenger>
    {
        /// <summary>
        /// The list is not synchronised; registering or clearing while Send runs on another thread
        /// can fail.
        /// </summary>
        List<IMessageData> _map = new List<IMessageData>();

        /// <summary>
        /// 注册消息
        /// </summary>
        /// <typeparam name="TMessage">添加消息时需添加TMessage类型参数</typeparam>
        /// <param name="recipient">接受者</param>
        /// <param name="token">标记</param>
        /// <param name="action">消息触发时的回调 </param>
        public void Register<TMessage>(object recipient, object token,Action<TMessage> action)
        {
            // A null recipient or callback is ignored without error.
            if (recipient == null || action == null)
            {
                return;
            }
            var messagedata = new MessageData<TMessage>()
            {
                ParamType = typeof(TMessage),
                Recipient = recipient,
                Token = token,
                CallBack = action
            };
            _map.Add(messagedata);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <typeparam name="TMessage">消息参数</typeparam>
        /// <param name="message">消息体</param>
        /// <param name="token">标记</param>
        public void Send<TMessage>(TMessage message, object token)
        {
            // Matching needs the exact generic type, not a base type, plus a token equal by
            // Equals; null tokens match only a null token.
            var messageDatas = _map.Where(x => x.ParamType == typeof(TMessage) && object.Equals(x.Token, token)).Cast<MessageData<TMessage>>();
            //线程池
            messageDatas.AsParallel().ForAll(messageData =>
            {
                messageData.CallBack(message);
            });
        }

       /// <summary>
       /// 删除接受者
       /// </summary>
       /// <param name="recipient"></param>
        public void Unregister(object recipient)
        {
            _map.RemoveAll(x => x.Recipient == recipient);
        }
       /// <summary>
       /// 删除同一个标识的接受者
       /// </summary>
       /// <param name="recipient"></param>
       /// <param name="token"></param>
        public void Unregister(object recipient, object token)
        {
            // Here the tokens are compared by Equals, as in Send.
            _map.RemoveAll(x => x.Recipient == recipient && object.Equals(x.Token, token));
        }
       /// <summary>
       /// 删除同一个标识且消息参数相同的接受者
       /// </summary>
       /// <typeparam name="TMessage"></typeparam>
       /// <param name="recipient"></param>
       /// <param name="token"></param>
        public void Unregister<TMessage>(object recipient, object token)
        {
            _map.RemoveAll(x => x.Recipient == recipient && object.Equals(x.Token, token) && x.ParamType == typeof(TMessage));
        }
       /// <summary>
       /// 同上，但需添加action相等
       /// </summary>
       /// <typeparam name="TMessage"></typeparam>
       /// <param name="recipient"></param>
       /// <param name="token"></param>
       /// <param name="action"></param>
        public void Unregister<TMessage>(object recipient, object token, Action<TMessage> action)
        {
            // The action argument is not compared, so every matching callback is removed.
            _map.RemoveAll(x => x.Recipient == recipient && object.Equals(x.Token, token) && x.ParamType == typeof(TMessage));
        }

        public void Clear()
        {
            _map.Clear();
        }
        
    }

    class MessageData<TMessage> : IMessageData
    {
        /// <summary>
        /// 参数类型
        /// </summary>
        public Type ParamType { get; set; }
        /// <summary>
        /// 消息接受者
        /// </summary>
        public object Recipient { get; set; }
        /// <summary>
        /// 消息标识
        /// </summary>
        public object Token { get; set; }
        /// <summary>
        /// 回调函数
        /// </summary>
        public Action<TMessage> CallBack { get; set; }
    }
}
