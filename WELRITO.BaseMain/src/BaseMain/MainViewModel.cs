/*
 * Holds the main window's view model, the message type it sends, and a singleton timer that logs
 * process statistics. ProcessMonitoringTimer writes the current process Id, name, working set and
 * thread count to the log every five minutes, and GetProcessThreadInfomation builds a per-thread
 * report on request. MainViewViewModel exposes window and help commands and sends
 * WindowCommandMessage objects through the MvvmLight messenger. On a language change it updates
 * LanguageSetting, saves the CurrentLanguage setting that BaseApp reads at startup, broadcasts the
 * change and reloads template files.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Threading;
using WELRITO.DataManager;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WELRITO.PlugFrame;
using DotNet.Language;
using DotNet.Log4Net;
using WELRITO.Data.Language;
using System.Diagnostics;
using DotNet.Utility;
using WELRITO.Service;

namespace WELRITO.BaseMain
{
    /// <summary>
    /// Payload sent through the messenger; MainViewViewModel puts a command code in Type and uses
    /// the same code as the send token.
    /// </summary>
    public class WindowCommandMessage
    {
        public int Type { get; private set; }

        public WindowCommandMessage(int type)
        {
            this.Type = type;
        }
    }

    public class ProcessMonitoringTimer
    {
        static ProcessMonitoringTimer _Instance = null;
        static object _thisLock = new object();
        /// <summary>
        /// Double-checked lazy creation: the second null test inside the lock keeps two threads
        /// from each building an instance.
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

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the logging in
        /// _Timer_Elapsed does not run on the UI thread.
        /// </summary>
        System.Timers.Timer _Timer;
        readonly int Interval = 300000;
        ProcessMonitoringTimer()
        {
            _Timer = new System.Timers.Timer();
            _Timer.Elapsed += _Timer_Elapsed;
            _Timer.Interval = Interval;//300000毫秒 = 5分钟
            _Timer.AutoReset = true;
            // Setting Enabled starts the timer as soon as the instance exists. Start enables it
            // again after a Stop and writes a log line.
            _Timer.Enabled = true;
        }

        public void Start()
        {
            _Timer.Start();
            DotNet.Log4Net.LogBuilder.Logger.Info("线程监控定时器启动成功 ！");
        }
        /// <summary>
        /// Called from App_Exit. Because AutoReset is true, the timer otherwise fires every
        /// interval until it is stopped.
        /// </summary>
        public void Stop()
        {
            _Timer.Stop();
            DotNet.Log4Net.LogBuilder.Logger.Info("线程监控定时器停止 ！");
        }

        void _Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var pInfo = MonitoringProcessInfo(Process.GetCurrentProcess());
            DotNet.Log4Net.LogBuilder.Logger.Info(pInfo);
        }

        /// <summary>
        /// Builds one line with Id, name, working set and thread count. If a read throws, for
        /// example after the process has exited, the fields gathered so far are kept and the error
        /// text is appended. The working set uses integer division by 1024, so 52,430,848 bytes
        /// gives 51202KB.
        /// </summary>
        string MonitoringProcessInfo(Process currentProcess)
        {
            StringBuilder sbInfo = new StringBuilder();
            try
            {
                sbInfo.Append("进程标识： " + currentProcess.Id.ToString());
                sbInfo.Append("  进程名称： " + currentProcess.ProcessName.ToString());
                sbInfo.Append("  占用内存： " + (currentProcess.WorkingSet64 / 1024).ToString() + "KB");
                sbInfo.Append("  线程数量： " + currentProcess.Threads.Count.ToString());
            }
            catch (Exception ex)
            {
                sbInfo.Append("其他信息：无法获取 " + ex.Message);
            }
            return sbInfo.ToString();
        }

        /// <summary>
        /// Writes one line per thread: id, priorities, start address, start time, user CPU time and
        /// state. A state missing from the switch leaves the state label empty, and a wait reason
        /// is added only for threads in the Wait state. Exceptions from reading thread data
        /// propagate to the caller.
        /// </summary>
        public string GetProcessThreadInfomation(Process currentProcess)
        {
            StringBuilder sbInfo = new StringBuilder();
            sbInfo.AppendLine("程序进程的线程详细信息如下：");

            // Process keeps the Threads collection from its first read, so the count and the
            // indexed reads see the same snapshot.
            int _threadCount = currentProcess.Threads.Count;
            for (int i = 0; i < _threadCount; i++)
            {
                ProcessThread item = currentProcess.Threads[i];
                sbInfo.Append("标识符：" + item.Id.ToString());
                sbInfo.Append("  基本优先级：" + item.BasePriority.ToString());
                sbInfo.Append("  当前优先级：" + item.CurrentPriority.ToString());
                // ToInt64 holds the full address in both 32-bit and 64-bit processes.
                sbInfo.Append("  内存地址：" + item.StartAddress.ToInt64());
                sbInfo.Append("  启动时间：" + item.StartTime.ToString());
                sbInfo.Append("  使用时间：" + item.UserProcessorTime.ToString());
                sbInfo.Append("  当前状态：");
                switch (item.ThreadState)
                {
                    case System.Diagnostics.ThreadState.Initialized:
                        sbInfo.Append("线程已经初始化但尚未启动");
                        break;
                    case System.Diagnostics.ThreadState.Ready:
                        sbInfo.Append("线程准备在下一个可用的处理器上运行");
                        break;
                    case System.Diagnostics.ThreadState.Running:
                        sbInfo.Append("当前正在使用处理器");
                        break;
                    case System.Diagnostics.ThreadState.Standby:
                        sbInfo.Append("线程将要使用处理器");
                        break;
                    case System.Diagnostics.ThreadState.Terminated:
                        sbInfo.Append("线程已完成执行并退出");
                        break;
                    case System.Diagnostics.ThreadState.Transition:
                        sbInfo.Append("线程在可以执行钱等待处理器之外的资源");
                        break;
                    case System.Diagnostics.ThreadState.Unknown:
                        sbInfo.Append("状态未知");
                        break;
                    case System.Diagnostics.ThreadState.Wait:
                        sbInfo.Append("正在等待外围操作完成或者资源释放");
                        break;
                }
                if (item.ThreadState == System.Diagnostics.ThreadState.Wait)
                {
                    sbInfo.Append(";等待原因：");
                    switch (item.WaitReason)
                    {
                        case System.Diagnostics.ThreadWaitReason.EventPairHigh:
                            sbInfo.Append("线程正在等待事件对高");
                            break;
                        case System.Diagnostics.ThreadWaitReason.EventPairLow:
                            sbInfo.Append("线程正在等待事件对低");
                            break;
                        case System.Diagnostics.ThreadWaitReason.ExecutionDelay:
                            sbInfo.Append("线程执行延迟");
                            break;
                        case System.Diagnostics.ThreadWaitReason.Executive:
                            sbInfo.Append("线程正在等待计划程序");
                            break;
                        case System.Diagnostics.ThreadWaitReason.FreePage:
                            sbInfo.Append("线程正在等待可用的虚拟内存页");
                            break;
                        case System.Diagnostics.ThreadWaitReason.LpcReceive:
                            sbInfo.Append("线程正在等待本地过程调用到达");
                            break;
                        case System.Diagnostics.ThreadWaitReason.LpcReply:
                            sbInfo.Append("线程正在等待对本地过程调用的回复到达");
                            break;
                        case System.Diagnostics.ThreadWaitReason.PageIn:
                            sbInfo.Append("线程正在等待虚拟内存页到达内存");
                            break;
                        case System.Diagnostics.ThreadWaitReason.PageOut:
                            sbInfo.Append("线程正在等待虚拟内存页写入磁盘");
                            break;
                        case System.Diagnostics.ThreadWaitReason.Suspended:
                            sbInfo.Append("线程执行暂停");
                            break;
                        case System.Diagnostics.ThreadWaitReason.SystemAllocation:
                            sbInfo.Append("线程正在等待系统分配");
                            break;
                        case System.Diagnostics.ThreadWaitReason.Unknown:
                            sbInfo.Append("线程因位置原因而等待");
                            break;
                        case System.Diagnostics.ThreadWaitReason.UserRequest:
                            sbInfo.Append("线程正在等待用户请求");
                            break;
                        case System.Diagnostics.ThreadWaitReason.VirtualMemory:
                            sbInfo.Append("线程正在等待系统分配虚拟内存");
                            break;
                    }
                }
                sbInfo.AppendLine();

            }
            return sbInfo.ToString();
        }

    }

    public class MainViewViewModel : ViewModelBase
    {
        int _languageSelectedIndex;
        Visibility _imgVisiable;

        public int LanguageSelectedIndex
        {
            get { return _languageSelectedIndex; }
            set
            {
                _languageSelectedIndex = value;
                this.RaisePropertyChanged(() => LanguageSelectedIndex);
            }
        }

        public Visibility ImgVisiable
        {
            get { return _imgVisiable; }
            set
            {
                _imgVisiable = value;
                this.RaisePropertyChanged(() => ImgVisiable);
            }
        }

        public string Version { get { return VersionInfo.Version; } }
        public RelayCommand WindowStateChangedCommand { get; private set; }
        public RelayCommand WindowLoadedCommand { get; private set; }
        public RelayCommand HelpCommand { get; private set; }

        /// <summary>
        /// LanguageSelectedIndex copies LanguageSetting.CurrentLanguage, which BaseApp set from
        /// config at startup (0 for Chinese, 1 for English). A missing HasLogo setting means the
        /// logo is shown; Hidden still reserves the image's layout space.
        /// </summary>
        public MainViewViewModel()
        {
            WindowStateChangedCommand = new RelayCommand(OnWindowStateChangedCommand);
            WindowLoadedCommand = new RelayCommand(OnWindowLoadedCommand);
            HelpCommand = new RelayCommand(OnHelpCommand);
            SetSelectCurrentLanguage();
            bool hasLogo = ConfigAppSettings.GetAppSettingBoolean("HasLogo", true);
            ImgVisiable = hasLogo ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// Opens Help_CN.pdf for language 0 or Help_EN.pdf for language 1 from the application
        /// folder; any other value does nothing. A failure to start, such as a missing file, is
        /// shown with the full exception text.
        /// </summary>
        void OnHelpCommand()
        {
            try
            {
                if (LanguageSetting.CurrentLanguage == 0)
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\Help_CN.pdf");
                }
                else if (LanguageSetting.CurrentLanguage == 1)
                {
                    Process.Start(AppDomain.CurrentDomain.BaseDirectory + "\\Help_EN.pdf");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        void SetSelectCurrentLanguage()
        {
            LanguageSelectedIndex = LanguageSetting.CurrentLanguage;
        }
        void OnWindowStateChangedCommand()
        {
            // The literal 1 is both the message type and the token, so only receivers registered
            // for token 1 get it.
            Messenger.Default.Send(new WindowCommandMessage(1), 1);
        }


        void OnWindowLoadedCommand()
        {
            // The WindowLoaded code serves as both the message type and the token.
            Messenger.Default.Send(new WindowCommandMessage((int)WindowCommandType.WindowLoaded), (int)WindowCommandType.WindowLoaded);
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }

        ComboBoxItem _selectedItem;

        /// <summary>
        /// Choosing a different item maps its text to a culture code and sets LanguageSetting to 1
        /// for en-US or 0 otherwise. It writes the choice back to config so the next start uses it.
        /// Receivers registered for the LanguageChanged token then get true, and the template files
        /// are reloaded.
        /// </summary>
        public ComboBoxItem SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Reassigning the same item does nothing, so no message is sent and no reload
                // happens.
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    this.RaisePropertyChanged(() => SelectedItem);

                    // Expects a non-null item, since its Content is read right after the
                    // assignment.
                    var selectLanguage = GetLanguageValue(SelectedItem.Content.ToString());
                    LanguageSetting.CurrentLanguage = selectLanguage == "en-US" ? 1 : 0;
                    ConfigAppSettings.SetAppSetting("CurrentLanguage", selectLanguage == "en-US" ? "en-US" : "zh-CN");

                    Messenger.Default.Send(true, (int)WindowCommandType.LanguageChanged);
                    TemplateFactory.Instance.LoadRCDBFiles();
                }
            }
        }

        /// <summary>
        /// Compares the item text with the Chinese and English resources; text that matches
        /// neither, or a missing resource, falls back to zh-CN. For example, if the English
        /// resource is the string "English" and the item reads "English", the result is en-US.
        /// </summary>
        string GetLanguageValue(string content)
        {
            string language = "zh-CN";
            if (content.Equals(Application.Current.TryFindResource("Chinese")) && Application.Current.TryFindResource("Chinese") != null)
            {
                language = "zh-CN";
            }
            else if (content.Equals(Application.Current.TryFindResource("English")) && Application.Current.TryFindResource("English") != null)
            {
                language = "en-US";
            }
            return language;
        }
    }
}
