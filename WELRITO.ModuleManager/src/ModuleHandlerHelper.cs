using System;

namespace WELRITO.ModuleManager
{
    /// <summary>
    /// 全局模块处理，实现模块间数据处理，以及系统通知处理，供模块使用
    /// </summary>
    public class ModuleHandlerHelper
    {
        /// <summary>
        /// 监听数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="action"></param>
        public static void Regist<T>(Action<T> action)
        {
            // Listeners are never removed, and registering the same action twice makes it run
            // twice per send.
            ModuleHandle<T>.OnHandler += new ModuleHandler<T>(action);
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <param name="NoneCallBack"></param>
        public static void Send<T>(T data, Action NoneCallBack)
        {
            var isHandled = ModuleHandle<T>.Hander(data);

            // NoneCallBack runs only when no listener exists, and must then be non-null.
            if (!isHandled)
            {
                //无处理动作
                NoneCallBack();
            }
        }

    }
}
