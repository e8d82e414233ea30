/*
 * Routes data to listeners by type: each closed ModuleHandle<T> has its own static event, so
 * listeners for one T never receive data sent as another T, while the non-generic ModuleHandle
 * carries a signal with no data.
 */
using DotNet.Log4Net.LogBuilder;
using WELRITO.ModuleManager;
using System;

namespace WELRITO.ModuleManager
{
    internal delegate void ModuleHandler<T>(T data);

    internal class ModuleHandle<T>
    {
        public static event ModuleHandler<T> OnHandler;

        /// <summary>
        /// 数据处理处理
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool Hander(T data)
        {
            if (OnHandler != null)
            {
                try
                {
                    OnHandler?.Invoke(data);

                }
                catch (Exception ex)
                {
                    //总的异常处理
                    Logger.Error("WELRITO.ModuleManager.Hander", ex);
                }

                // True means at least one listener existed, even if one threw; the exception is
                // logged and the listeners after it in the invocation list do not run.
                return true;
            }

            return false;
        }
    }

    internal delegate void ModuleHandler();

    internal class ModuleHandle
    {
        public static event ModuleHandler OnHandler;

        /// <summary>
        /// 数据处理处理
        /// </summary>
        public static void Hander()
        {
            if (OnHandler != null)
            {
                OnHandler();
            }
        }
    }

}
