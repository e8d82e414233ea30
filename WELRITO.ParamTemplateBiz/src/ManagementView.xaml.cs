/*
 * Shows a tab strip that hosts the frequency-reading page, builds the template page on demand, and
 * can launch an external upgrade tool or bring it to the front. Loaded wires the tab handler,
 * restores the last tab index from a static field, hooks the owning window's Closing once, and
 * sets tab widths by language. Unloaded only detaches child handlers. The window's Closing runs
 * Dispose, which disposes the child pages and the database adapter and kills each tracked external
 * process. Launched processes are kept in a static dictionary by process id, and each is removed
 * when it exits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using WELRITO.Data;
using WELRITO.Data.Language;
using WELRITO.DataBaseService;
using WELRITO.Controls;

namespace WELRITO.ParamTemplateBiz
{
    public partial class ManagementView : UserControl, IDisposable
    {
        /// <summary>
        /// Static so the chosen tab survives the control being recreated; it is written on each
        /// selection change and restored in Loaded.
        /// </summary>
        private static int _tabSelectIndex = 0;

        private TemplatePageView templatePageView = null;

        public ManagementView()
        {
            InitializeComponent();
            this.Loaded += ManagementView_Loaded;
            this.Unloaded += ManagementView_Unloaded;
        }

        private void ManagementView_Loaded(object sender, RoutedEventArgs e)
        {
            this.expandTabControl.SelectionChanged += ExpandTabControl_SelectionChanged;
            // The handler is attached first, so restoring a different index runs it and can create
            // the template page.
            this.expandTabControl.SelectedIndex = _tabSelectIndex;

            // window is static, so Closing is hooked only for the first window any instance is
            // loaded into; later instances reuse that reference.
            if (window == null) {
                window = Window.GetWindow(this);
                window.Closing += Window_Closing;
            }

            // Language 0 gets wider radio and tool tabs and a narrower template tab than any other
            // language.
            if (LanguageSetting.CurrentLanguage == 0) {
                this.tabRadio.Width = 80;
                this.tabTemplate.Width = 80;
                this.tabTool.Width = 100;
            }
            else {
                this.tabRadio.Width = 60;
                this.tabTemplate.Width = 85;
                this.tabTool.Width = 60;
            }

            Logger.Info("ManagementView Loaded...");
        }

        //ManagementView窗口被卸载时响应
        private void ManagementView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both handlers are removed on the first unload, so reloading the same instance does
            // not repeat the Loaded setup.
            this.Loaded -= ManagementView_Loaded;
            this.Unloaded -= ManagementView_Unloaded;

            //调用子UserControl的释放方法
            this.readFrequencyView.DoUnloaded();
            if (templatePageView != null)
                templatePageView.DoUnloaded();

            Logger.Info("ManagementView Unloaded...");
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            window.Closing -= Window_Closing;
            Dispose();
        }

        public void Dispose()
        {
            //调用子UserControl的释放方法
            this.readFrequencyView.Dispose();
            if (templatePageView != null)
                templatePageView.Dispose();

            DataBaseAdapter.Instance.Dispose();

            // The values are copied first because the exit-watching tasks remove entries from the
            // dictionary, which would break direct enumeration.
            var processList = new List<System.Diagnostics.Process>(externalProcess.Values);
            for (int i = 0; i < processList.Count;i++) {
                processList[i].Kill();
            }
            externalProcess.Clear();

            Logger.Info("ManagementView Disposed...");
        }

        private void ExpandTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ExpandTabControl conTab = sender as ExpandTabControl;
            _tabSelectIndex = conTab.SelectedIndex;

            // The template page is built only on the first visit to tab index 1 while the dock
            // panel is empty, so each instance creates it at most once.
            if (dockPanel.Children.Count == 0 && conTab.SelectedIndex == 1)
            {
                templatePageView = new TemplatePageView();
                dockPanel.Children.Add(templatePageView);
            }
        }

        private static Window window = null;
        private static Dictionary<int, System.Diagnostics.Process> externalProcess = new Dictionary<int, System.Diagnostics.Process>();

        private void btnUpgrade_Click(object sender, RoutedEventArgs e)
        {
            this.btnUpgrade.IsEnabled = false;

            // Only processes started by this control are searched, matched by process name.
            var instance = externalProcess.Values.FirstOrDefault(x => x.ProcessName == "UpdateTool_NS");
            if (instance == null)
            {
                // Searches the Update_CT folder under the application base directory, including
                // subfolders, and takes the first file with that exact name.
                var programFileName = Directory
                  .GetFiles(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update_CT"), "*.exe", System.IO.SearchOption.AllDirectories)
                  .FirstOrDefault(x => System.IO.Path.GetFileName(x) == "UpdateTool_NS.exe");

                StartProcessByPath(programFileName);
            }
            else
                HandleRunningInstance(instance);

            this.btnUpgrade.IsEnabled = true;
        }

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private static void HandleRunningInstance(System.Diagnostics.Process instance)
        {
            // Show command 1 restores and shows the window before it is brought to the foreground.
            ShowWindowAsync(instance.MainWindowHandle, 1);
            SetForegroundWindow(instance.MainWindowHandle);
        }

        private void StartProcessByPath(string path)
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = path;

            process.Start();
            // Keyed by process id so the watcher task can remove the entry after the process
            // exits.
            externalProcess.Add(process.Id, process);

            Task.Factory.StartNew(() =>
            {
                // The id is read before Close, because Process members can no longer be queried
                // after Close releases the process.
                int id = process.Id;
                process.WaitForExit();
                process.Close();

                externalProcess.Remove(id);
            });
        }
    }
}
