/*
 * Holds the serial settings shared by every port that HostConsole opens, and offers two helpers
 * that run a call on another thread and give up after a timeout. The static constructor sets
 * 921600 baud, 8 data bits, no parity, one stop bit, XON/XOFF flow control and 220 ms timeouts.
 * Afterwards, only the timeout, the handshake and the buffer sizes can be changed.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace Ralmevik.Host.HostSerialPort
{
    public class HostPort
    {
        static HostPort()
        {
            StopBits = System.IO.Ports.StopBits.One;
            Parity = System.IO.Ports.Parity.None;
            BaudRate = 921600;
            DataBits = 8;
            // HostConsole uses this as both ReadTimeout and WriteTimeout, so a read or write that
            // stalls longer than this throws a TimeoutException.
            WaitMiniSecs = 220;
            // XON/XOFF flow control uses the bytes 0x11 and 0x13 on the wire, and HostWrite
            // escapes those values inside frames.
            Handshake = Handshake.XOnXOff;
            ReadBufferSize = 4096;
            WriteBufferSize = 4096;
        }

        #region 属性定义

        public static System.IO.Ports.StopBits StopBits
        {
            get;
            private set;
        }

        public static System.IO.Ports.Parity Parity
        {
            get;
            private set;
        }

        public static int BaudRate
        {
            get;
            private set;
        }

        public static int DataBits
        {
            get;
            private set;
        }

        /// <summary>
        /// 等待毫秒
        /// </summary>
        public static int WaitMiniSecs
        {
            get;
            set;
        }

        public static System.IO.Ports.Handshake Handshake
        {
            get;
            set;
        }

        public static int ReadBufferSize { get;  set; }

        public static int WriteBufferSize { get;  set; }

        #endregion



        /// <summary>
        /// 阻塞串口读取函数，可以设置超时
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="func"></param>
        /// <param name="timeoutMilliseconds"></param>
        /// <returns></returns>
        public static T CallWithTimeout<T>(Func<T> func, int timeoutMilliseconds)
        {
            Thread threadToKill = null;
            // The wrapper records the thread it runs on so that this thread can be aborted on
            // timeout. The variable is still null if the call has not started yet, and then
            // nothing is aborted.
            Func<T> wrappedFunc = () =>
            {
                threadToKill = Thread.CurrentThread;
                threadToKill.IsBackground = true;
                return func();
            };

            // BeginInvoke runs the call on a thread-pool thread, and EndInvoke returns its result
            // or rethrows the exception it raised.
            IAsyncResult result = wrappedFunc.BeginInvoke(null, null);
            if (result.AsyncWaitHandle.WaitOne(timeoutMilliseconds))
            {
                return wrappedFunc.EndInvoke(result);
            }
            else
            {
                if (threadToKill != null)
                    threadToKill.Abort();
                // On expiry the caller gets a TimeoutException whether or not an abort took place.
                throw new TimeoutException();
            }
        }


        /// <summary>
        /// 阻塞串口写入函数，可以设置超时
        /// </summary>
        /// <param name="action"></param>
        /// <param name="timeoutMilliseconds"></param>
        public static void CallWithTimeout(Action action, int timeoutMilliseconds)
        {
            Thread threadToKill = null;
            Action wrappedAction = () =>
            {
                threadToKill = Thread.CurrentThread;
                threadToKill.IsBackground = true;
                action();
            };

            // Same pattern as the generic overload, with no result to return.
            IAsyncResult result = wrappedAction.BeginInvoke(null, null);
            if (result.AsyncWaitHandle.WaitOne(timeoutMilliseconds))
            {
                wrappedAction.EndInvoke(result);
            }
            else
            {
                if (threadToKill != null)
                    threadToKill.Abort();
                throw new TimeoutException();
            }
        }
    }
}
