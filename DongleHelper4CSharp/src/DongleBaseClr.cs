/*
 * Wraps a native DongleBase pointer held in _instance, and frees it through ReleaseInstance
 * whether Dispose is called explicitly, reached with disposing=false, or pinvoke_shutdown runs.
 */
using System;
using System.Runtime.InteropServices;

namespace DongleHelper4CSharp
{
    /// <summary>
    /// 授权信息
    /// </summary>
    public partial class DongleBaseClr : IDisposable
    {
        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call ReleaseInstance, so the native object is freed the same way on
            // either path.
            if (disposing)
            {
                ReleaseInstance();
            }
            else
            {
                ReleaseInstance();
            }
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Runs after release, so the runtime skips finalizing an object whose native side is
            // gone.
            GC.SuppressFinalize(this);
        }

        protected unsafe DongleBase* _instance;

        private void pinvoke_shutdown()
        {
            ReleaseInstance();
        }
    }
}
