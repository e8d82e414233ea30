/*
 * Sets up the WPF application object. The constructor merges two shared resource dictionaries,
 * starts the logger, subscribes to startup, unhandled-exception and exit events, and starts a
 * forced garbage collection timer. On startup, Current_Startup creates the device manager and
 * reads language, database and CPS version settings from the app config. It then ends the process
 * if another copy of the same executable is running, and otherwise starts the process monitoring
 * timer. App_Exit stops that timer, disposes the device manager and kills the process.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using LogBuilder = DotNet.Log4Net.LogBuilder;
using GalaSoft.MvvmLight.Threading;
using WELRITO.Controls;
using WELRITO.Data.Language;
using WELRITO.Service.DeviceService;
using DotNet.Utility;
using DotNet.Language;
using System.Diagnostics;
using WELRITO.DataBaseService;

namespace WELRITO.BaseMain
{
    public class BaseApp : Application
    {
        /// <summary>
        /// Created in a field initializer, so it is bound to the dispatcher of the thread that
        /// builds the app, and its Tick handler runs on that UI thread.
        /// </summary>
        DispatcherTimer GCTimer = new DispatcherTimer();
        public BaseApp()
        {
            LoadResource("pack://application:,,,/WELRITO.Controls;component/Style/Resources.xaml");
            LoadResource("pack://application:,,,/WELRITO.ParamControls;component/Style/Generic.xaml");
            LogBuilder.Logger.InitLogger("MainLogger", true);
            Application.Current.Startup += Current_Startup;
            Application.Current.DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            Application.Current.Exit += App_Exit;
            DispatcherHelper.Initialize();
            StartGC();
        }

        /// <summary>
        /// Adds the dictionary at the given pack URI only if no merged dictionary's source already
        /// starts with that string, so repeated calls add no duplicates. Logs and returns false if
        /// building or adding the dictionary throws, otherwise returns true.
        /// </summary>
        private bool LoadResource(string resource)
        {
            try
            {
                var dictionaries = Application.Current.Resources.MergedDictionaries;
                lock (dictionaries)
                {
                    ResourceDictionary resDictionary = dictionaries.Where(p => p != null && p.Source != null && p.Source.OriginalString.StartsWith(resource)).FirstOrDefault();
                    if (resDictionary == null)
                    {
                        Uri addResourceUri = new Uri(resource, UriKind.RelativeOrAbsolute);
                        Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = addResourceUri });
                    }
                }
            }
            catch (Exception ex)
            {
                LogBuilder.Logger.Error("LoadResource error :" + ex.ToString());
                return false;
            }
            return true;
        }

        void Current_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // Reading Instance creates the device manager singleton before the checks below;
                // the value itself is not used.
                var v = DeviceManager.Instance;
                SetLanguage();
                SetDataBasePath();

                var cpsVersion = ConfigAppSettings.GetAppSetting("CurrentCpsVersion", "1");
                // Only the exact string "1" maps to 1; any other value, for example "3", maps to
                // 2.
                LanguageSetting.CurrentCpsVersion = cpsVersion == "1" ? 1 : 2;

                string appName = System.Windows.Forms.Application.ProductName;
                Process[] processes = Process.GetProcessesByName(appName);
                Process currentProcess = Process.GetCurrentProcess();
                string currentProcessName = currentProcess.ProcessName;
                foreach (Process item in processes)
                {
                    // Under the vshost host, any same-named process started from the same folder
                    // ends this process. The folder is the path up to and including the last
                    // backslash, so C:\App\tool.exe gives C:\App\.
                    if (currentProcessName.Contains("vshost"))//disable vshost compile
                    {
                        int lastindex = item.MainModule.FileName.LastIndexOf('\\');
                        var processFolder = item.MainModule.FileName.Substring(0, lastindex + 1);
                        var currentLastIndex = currentProcess.MainModule.FileName.LastIndexOf('\\');
                        var currentFolder = currentProcess.MainModule.FileName.Substring(0, currentLastIndex + 1);
                        if (processFolder == currentFolder)
                        {
                            var msg = LanguagePackage.FindKey("CompileError");
                            AutoCloseWindow.ShowDialog(msg, 100, 300);
                            DotNet.Log4Net.LogBuilder.Logger.Error(msg);
                            currentProcess.Kill();
                            return;
                        }
                    }
                    // Another process with a different Id, not a vshost host, whose executable
                    // path matches this one ignoring case, triggers the message, a log entry and
                    // an immediate kill.
                    if (item.Id != currentProcess.Id && !item.ProcessName.Contains("vshost") && item.MainModule.FileName.ToLower() == currentProcess.MainModule.FileName.ToLower())
                    {
                        var msg = LanguagePackage.FindKey("SingleInstance");
                        AutoCloseWindow.ShowDialog(msg, 100, 300);
                        DotNet.Log4Net.LogBuilder.Logger.Error(msg);
                        currentProcess.Kill();
                        return;
                    }
                }
                DotNet.Log4Net.LogBuilder.Logger.Info("WELRITO Opened !");
                ProcessMonitoringTimer.Instance.Start();
            }
            catch (Exception ex)
            {
                // Failures, such as a MainModule read that throws, are only logged. The "Opened"
                // log line and the monitoring timer start are then skipped, and the app keeps
                // running.
                DotNet.Log4Net.LogBuilder.Logger.Error("WELRITO Start Exception !", ex);
            }
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            DotNet.Log4Net.LogBuilder.Logger.Error("Unhandled Domain Exception:", e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Marking the exception handled keeps the dispatcher running, so UI-thread exceptions are
        /// logged instead of ending the app.
        /// </summary>
        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            DotNet.Log4Net.LogBuilder.Logger.Error("Unhandled App Dispatcher Exception", e.Exception);
            e.Handled = true;
        }

        void App_Exit(object sender, ExitEventArgs e)
        {
            // Cleanup failures are only logged as warnings; the finally block kills the process
            // whether or not cleanup succeeded.
            try
            {
                ProcessMonitoringTimer.Instance.Stop();
                DeviceManager.Instance.Dispose();
                DotNet.Log4Net.LogBuilder.Logger.Info("WELRITO Closed !");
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
        void SetLanguage()
        {
            var curLanguage = ConfigAppSettings.GetAppSetting("CurrentLanguage", "zh-CN");
            // "en-US" gives 1; any other value, including the "zh-CN" default, gives 0.
            LanguageSetting.CurrentLanguage = curLanguage == "en-US" ? 1 : 0;
        }

        void SetDataBasePath()
        {
            var dbFileName = ConfigAppSettings.GetAppSetting("DataBaseName", "XMLToolCompactData.sdf");
            DataBaseAdapter.SetDataBasePath(dbFileName);
        }

        void StartGC()
        {
            GCTimer.Interval = TimeSpan.FromSeconds(30);
            GCTimer.Start();
            // The handler is attached right after Start, still before the first tick, because the
            // dispatcher delivers no tick until 30 seconds later.
            RegestGCTimerEvent();
        }

        void RegestGCTimerEvent()
        {
            GCTimer.Tick += Collecting;
        }

        public void UnRegestGCTimerEvent()
        {
            GCTimer.Tick -= Collecting;
        }

        /// <summary>
        /// Collects, waits for finalizers, then collects again so objects released by those
        /// finalizers are reclaimed in the same tick. This runs on the UI thread and blocks it
        /// while it works.
        /// </summary>
        void Collecting(object sender, EventArgs e)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }
    }
}
