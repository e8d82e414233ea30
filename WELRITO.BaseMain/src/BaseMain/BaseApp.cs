/*
 * Sets up the WPF application shell. The constructor merges two shared resource dictionaries,
 * starts logging, hooks the startup, exit and unhandled-exception events, initializes the
 * MvvmLight dispatcher helper and starts a 30-second forced garbage collection timer. On Startup
 * it reads the language and version settings, refuses to run beside another copy of the same
 * executable, then starts the process monitoring timer. Exit stops that timer, disposes the device
 * manager and terminates the process. Unhandled exceptions on the UI dispatcher are logged and
 * marked handled; those on other threads are only logged.
 */
namespace WELRITO.BaseMain
{
    using GalaSoft.MvvmLight.Threading;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using WELRITO.Service.DeviceService;
    using WELRITO.Controls;
    using DotNet.Language;
    using DotNet.Utility;
    using WELRITO.Service;
    using WELRITO.Data.Language;
    using WELRITO.DataManager;

    public class BaseApp : Application
    {
        /// <summary>
        /// Initializes a new instance of the BaseApp class.
        /// </summary>
        public BaseApp()
        {
            // Application.Current already refers to this instance here, because the base
            // Application constructor has run. The boolean result of LoadResource is ignored, so a
            // failed merge is only logged.
            LoadResource("pack://application:,,,/G2CPS.Controls;component/Style/Resources.xaml");
            LoadResource("pack://application:,,,/G2CPS.ParamControls;component/Style/Generic.xaml");
            DotNet.Log4Net.LogBuilder.Logger.InitLogger("MainLogger", true);
            // With OnMainWindowClose, the application ends when whichever window is MainWindow
            // closes. InitializeView makes MainView the MainWindow before it closes itself.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            Application.Current.Startup += new StartupEventHandler(this.Current_Startup);
            Application.Current.DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(this.App_DispatcherUnhandledException);
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.Current.Exit += new ExitEventHandler(this.App_Exit);

            // DispatcherHelper.Initialize captures the dispatcher of the calling thread, so it has
            // to run on the UI thread, as it does here.
            DispatcherHelper.Initialize();
            StartGC();
        }
        #region 固定资源
        /// <summary>
        /// 加载资源。
        /// </summary>
        /// <param name="resource">需要加载的资源。</param>
        bool LoadResource(string resource)
        {
            try
            {
                var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
                lock (mergedDictionaries)
                {
                    // A dictionary whose Source string starts with the requested URI counts as
                    // already loaded, so repeated calls with the same URI merge it only once. Null
                    // entries and entries without a Source are skipped.
                    if (mergedDictionaries.Where(p => p != null && p.Source != null && p.Source.OriginalString.StartsWith(resource)).FirstOrDefault() == null)
                    {
                        Uri res = new Uri(resource, UriKind.RelativeOrAbsolute);
                        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = res });
                    }
                }
            }
            catch (Exception exp)
            {
                DotNet.Log4Net.LogBuilder.Logger.Error("LoadResource error :" + exp.ToString());
                // Any failure, such as a URI that cannot be resolved, is logged and reported as
                // false instead of being thrown.
                return false;
            }

            return true;
        }
        #endregion

        #region 全局程序异常检测
        /// <summary>
        /// Application.Current.Startup
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">程序启动事件参数</param>
        private void Current_Startup(object sender, StartupEventArgs e)
        {

            try
            {
                // The result is discarded. The line makes the DeviceManager.Instance getter run at
                // startup, before the language and version settings are read.
                DeviceManager.Instance.GetType();
                SetLanguage();
                // A missing setting defaults to "1" and selects Version1. Any other stored text,
                // for example "2" or "v1", selects Version2.
                LanguageSetting.CurrentCpsVersion = ConfigAppSettings.GetAppSetting("CurrentCpsVersion", "1")=="1"?(int)CpsVersions.Version1:(int)CpsVersions.Version2;
                Process[] processes = Process.GetProcessesByName(System.Windows.Forms.Application.ProductName);
                Process currentProcess = Process.GetCurrentProcess();
                string currentName = currentProcess.ProcessName;
                foreach (Process p in processes)
                {
                    // When the current process name contains vshost, any listed process whose
                    // executable lies in the same folder as the current one shows the CompileError
                    // text and ends this process. The folder is the path up to and including the
                    // last backslash.
                    if (currentName.Contains("vshost"))
                    {
                        int index = p.MainModule.FileName.LastIndexOf('\\');
                        string currentpath = p.MainModule.FileName.Substring(0, index + 1);

                        int currentIndex = currentProcess.MainModule.FileName.LastIndexOf('\\');
                        string process = currentProcess.MainModule.FileName.Substring(0, currentIndex + 1);
                        if (currentpath == process)
                        {
                            string errors = LanguagePackage.FindKey("CompileError");
                            AutoCloseWindow.ShowDialog(errors, 100, 300);

                            DotNet.Log4Net.LogBuilder.Logger.Error(errors);
                            currentProcess.Kill();
                            return;
                        }
                    }
                    // Another process without vshost in its name whose executable path matches
                    // this one, ignoring case, means a second copy is running. The SingleInstance
                    // message is shown and this process kills itself.
                    if (p.Id != currentProcess.Id && !p.ProcessName.Contains("vshost") && p.MainModule.FileName.ToLower() == currentProcess.MainModule.FileName.ToLower())
                    {
                        string errors = LanguagePackage.FindKey("SingleInstance");
                        AutoCloseWindow.ShowDialog(errors, 100, 300);

                        DotNet.Log4Net.LogBuilder.Logger.Error(errors);
                        currentProcess.Kill();
                        return;
                    }
                }

                DotNet.Log4Net.LogBuilder.Logger.Info("G2CPS Opened !");

              
                ProcessMonitoringTimer.Instance.Start();
            }
            catch (Exception ex)
            {
                // Startup failures are only logged, so the application keeps running with whatever
                // steps finished before the exception.
                DotNet.Log4Net.LogBuilder.Logger.Error("G2CPS Start Exception !", ex);
            }
        }

		private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject can be an object that is not an Exception; the as-cast then passes
			// null to the logger.
			DotNet.Log4Net.LogBuilder.Logger.Error("Unhandled Domain Exception:",e.ExceptionObject as Exception);
		}

        /// <summary>
        /// Application.Current.DispatcherUnhandledException
        /// </summary>
        /// <param name="sender">事件发布者</param>
        /// <param name="e">异常事件参数</param>
        private void App_DispatcherUnhandledException(object sender,DispatcherUnhandledExceptionEventArgs e)
        {
            DotNet.Log4Net.LogBuilder.Logger.Error("Unhandled App Dispatcher Exception", e.Exception);
            // Marking the exception handled keeps the dispatcher and the application running after
            // the error is logged.
            e.Handled = true;
        }
        /// <summary>
        /// Application.Current.Exit
        /// </summary>
        /// <param name="sender">事件发布者</param>
        /// <param name="e">程序退出事件参数</param>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // The monitoring timer is stopped before the devices are disposed. The finally
                // block terminates the process even when either step throws.
                ProcessMonitoringTimer.Instance.Stop();
                //驱动设备关闭，释放对应资源
                WELRITO.Service.DeviceService.DeviceManager.Instance.Dispose();
                DotNet.Log4Net.LogBuilder.Logger.Info("G2CPS Closed !");

            }
            catch (Exception ex)
            {
                DotNet.Log4Net.LogBuilder.Logger.Warn(ex.Message);
            }
            finally
            {
                Process.GetCurrentProcess().Kill();
                Environment.Exit(0);
            }

        }
        #endregion

        #region 全局参数加载

        /// <summary>
        /// 设置语言包。
        /// </summary>
        void SetLanguage()
        {
            // Only the exact, case-sensitive value en-US selects English. A missing setting, zh-CN
            // or any other text, such as en-us, selects Chinese.
            if (ConfigAppSettings.GetAppSetting("CurrentLanguage", "zh-CN") == "en-US")
            {
                LanguageSetting.CurrentLanguage = (int)Language.English;
            }
            else
            {
                LanguageSetting.CurrentLanguage = (int)Language.Chinese;
            }
        }
        /// <summary>
        /// 设置数据库路径。
        /// </summary>
        void SetDataBasePath()
        {
            string dbName = ConfigAppSettings.GetAppSetting("DataBaseName", "XMLToolCompactData.sdf");
        }
        #endregion

        #region 强制GC回收
        /// <summary>
        /// Created during field initialization on the constructing thread, so its Tick handler runs
        /// on that thread's dispatcher.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer GCTimer = new DispatcherTimer();
        
        private void StartGC()
        {
            GCTimer.Interval = TimeSpan.FromSeconds(30);
            GCTimer.Start();
            RegestGCTimerEvent();
        }

        private void RegestGCTimerEvent()
        {
            GCTimer.Tick += new EventHandler(Collecting);
        }
        /// <summary>
        /// Detaching Collecting stops the forced collections, while the timer itself keeps ticking.
        /// </summary>
        public void UnRegestGCTimerEvent()
        {
            GCTimer.Tick -= Collecting;
        }

        /// <summary>
        /// The second Collect reclaims objects whose finalizers ran during
        /// WaitForPendingFinalizers; the first pass could only queue those objects for
        /// finalization.
        /// </summary>
        private void Collecting(object sender,EventArgs e)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }


        #endregion
    }
}
