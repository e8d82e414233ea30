/*
 * Logs the current process's id, name, working set and thread count every five minutes from a
 * single, lazily created timer instance. BaseApp starts it after the startup checks pass and stops
 * it on exit. Each tick runs on a thread-pool thread and writes one line through the shared
 * logger. A separate public method formats a per-thread report with priorities, start address,
 * start time, processor time, state and, for waiting threads, the wait reason.
 */
#region Using Derectives

using LogBuilder = DotNet.Log4Net.LogBuilder;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Timers;



#endregion

namespace WELRITO.BaseMain
{
	// 程序进程监视计时器
	public class ProcessMonitoringTimer
	{
		#region Field

        /// <summary>
        /// Created on the first access to Instance. The lock plus the second null check stop two
        /// concurrent first accesses from creating two instances.
        /// </summary>
        static ProcessMonitoringTimer _Instance = null;
        private static object _thisLock = new object();

        private System.Timers.Timer _Timer;
        /// <summary>
        /// Milliseconds, as System.Timers.Timer expects; 300000 ms is five minutes between log
        /// lines.
        /// </summary>
        readonly int Interval  = 300000;

		#endregion

        #region Property
        /// <summary>
        /// 单例模式
        /// </summary>
        internal static ProcessMonitoringTimer Instance
        {
            get
            {
                if (_Instance == null)
                {
                    lock (_thisLock)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new ProcessMonitoringTimer();
                        }
                    }
                }

                return _Instance;
            }
        }
        #endregion 

		#region Construction

		private ProcessMonitoringTimer()
		{
			_Timer = new System.Timers.Timer();
			_Timer.Elapsed += new System.Timers.ElapsedEventHandler(_Timer_Elapsed);
			_Timer.Interval = Interval;
			_Timer.AutoReset = true;
			// Enabled is set here, so the timer runs from the first access to Instance, before
			// Start is called.
			_Timer.Enabled = true;
		}
		#endregion

		#region Method

        /// <summary>
        /// 启动计时器
        /// </summary>
        public void Start()
        {
           _Timer.Start();
           LogBuilder.Logger.Info("线程监控定时器启动成功 ！");
        }
        /// <summary>
        /// 停止计时器
        /// </summary>
		public void Stop()
		{
			// Stopping does not release the timer; a later Start resumes ticking with the same
			// interval.
			_Timer.Stop();
            LogBuilder.Logger.Info("线程监控定时器停止 ！");
		}

        private void _Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed is raised on a thread-pool thread, so the process snapshot and the log call
            // run off the UI thread.
            string msg = MonitoringProcessInfo(Process.GetCurrentProcess());
            LogBuilder.Logger.Info(msg);
        }
		
		/// <summary>
        /// 获取指定进程的基本信息
        /// </summary>
        /// <param name="currentProcess"></param>
        /// <returns></returns>
        private string MonitoringProcessInfo(Process currentProcess)
        {
            StringBuilder result = new StringBuilder();

            try
            {
                // If a step fails part-way, the fields already appended are kept and the exception
                // message is added after them.
                result.Append("进程标识： " + currentProcess.Id.ToString());
                result.Append("  进程名称： " + currentProcess.ProcessName.ToString());
                // Working set bytes are divided by 1024 with integer division; 104,857,600 bytes
                // gives 102400KB.
                result.Append("  占用内存： " + (currentProcess.WorkingSet64 / 1024).ToString() + "KB");
                result.Append("  线程数量： " + currentProcess.Threads.Count.ToString());
            }
            catch (Exception ex)
            {
                result.Append("其他信息：无法获取 " + ex.Message);
            }
            return result.ToString();
        }


        /// <summary>
        /// 获取指定进程中线程的详细信息
        /// </summary>
        /// <param name="currentProcess"></param>
        /// <returns></returns>
        public string GetProcessThreadInfomation(Process currentProcess)
        {

            StringBuilder result = new StringBuilder();
            result.AppendLine("程序进程的线程详细信息如下：");
            // The thread count is read once, and the collection is indexed up to that count.
            int threadCount = currentProcess.Threads.Count;

            for (int i = 0; i < threadCount; i++)
            {

                ProcessThread thread = currentProcess.Threads[i];
                result.Append("标识符：" + thread.Id.ToString());
                result.Append("  基本优先级：" + thread.BasePriority.ToString());
                result.Append("  当前优先级：" + thread.CurrentPriority.ToString());
                // StartAddress is printed as a decimal 64-bit integer.
                result.Append("  内存地址：" + thread.StartAddress.ToInt64().ToString());
                result.Append("  启动时间：" + thread.StartTime.ToString());
                result.Append("  使用时间：" + thread.UserProcessorTime.ToString());
                result.Append("  当前状态：");

                // ThreadState here is System.Diagnostics.ThreadState, the operating system thread
                // state, not the managed System.Threading enum.
                switch (thread.ThreadState)
                {
                    case ThreadState.Initialized:
                        result.Append("线程已经初始化但尚未启动");
                        break;
                    case ThreadState.Ready:
                        result.Append("线程准备在下一个可用的处理器上运行");
                        break;
                    case ThreadState.Running:
                        result.Append("当前正在使用处理器");
                        break;
                    case ThreadState.Standby:
                        result.Append("线程将要使用处理器");
                        break;
                    case ThreadState.Terminated:
                        result.Append("线程已完成执行并退出");
                        break;
                    case ThreadState.Transition:
                        result.Append("线程在可以执行钱等待处理器之外的资源");
                        break;
                    case ThreadState.Unknown:
                        result.Append("状态未知");
                        break;
                    case ThreadState.Wait:
                        result.Append("正在等待外围操作完成或者资源释放");
                        break;
                }

                // The wait reason is appended only for waiting threads, after a semicolon. Each
                // thread's entry ends with a line break.
                if (thread.ThreadState == ThreadState.Wait)
                {
                    result.Append(";等待原因：");

                    switch (thread.WaitReason)
                    {
                        case ThreadWaitReason.EventPairHigh:
                            result.Append("线程正在等待事件对高");
                            break;
                        case ThreadWaitReason.EventPairLow:
                            result.Append("线程正在等待事件对低");
                            break;
                        case ThreadWaitReason.ExecutionDelay:
                            result.Append("线程执行延迟");
                            break;
                        case ThreadWaitReason.Executive:
                            result.Append("线程正在等待计划程序");
                            break;
                        case ThreadWaitReason.FreePage:
                            result.Append("线程正在等待可用的虚拟内存页");
                            break;
                        case ThreadWaitReason.LpcReceive:
                            result.Append("线程正在等待本地过程调用到达");
                            break;
                        case ThreadWaitReason.LpcReply:
                            result.Append("线程正在等待对本地过程调用的回复到达");
                            break;
                        case ThreadWaitReason.PageIn:
                            result.Append("线程正在等待虚拟内存页到达内存");
                            break;
                        case ThreadWaitReason.PageOut:
                            result.Append("线程正在等待虚拟内存页写入磁盘");
                            break;
                        case ThreadWaitReason.Suspended:
                            result.Append("线程执行暂停");
                            break;
                        case ThreadWaitReason.SystemAllocation:
                            result.Append("线程正在等待系统分配");
                            break;
                        case ThreadWaitReason.Unknown:
                            result.Append("线程因位置原因而等待");
                            break;
                        case ThreadWaitReason.UserRequest:
                            result.Append("线程正在等待用户请求");
                            break;
                        case ThreadWaitReason.VirtualMemory:
                            result.Append("线程正在等待系统分配虚拟内存");
                            break;

                    }
                }

                result.AppendLine();
            }

            return result.ToString();
        }
		#endregion
	}
}
