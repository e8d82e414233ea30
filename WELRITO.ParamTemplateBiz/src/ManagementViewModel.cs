/*
 * Opens an external update tool or, if this view model already launched one that is still running,
 * brings its window to the front. The ids of started processes are kept in externalToolIds, so
 * only instances launched here are reused. Cleanup later looks up each recorded id and closes the
 * matching Process objects.
 */
using WELRITO.Controls;
using WELRITO.PlugFrame;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace WELRITO.ParamTemplateBiz
{
    
    
    public class ManagementViewModel : ViewModelBase
    {
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        public ICommand UpgradeCommand { get; private set; }

        /// <summary>
        /// Maps the id of each process this view model started to its process name.
        /// </summary>
        Dictionary<int, string> externalToolIds = new Dictionary<int, string>();

        public ManagementViewModel()
        {
            UpgradeCommand = new RelayCommand(Upgrade);

        }

        private void Upgrade()
        {
            // An UpdateTool_NS process started outside this view model is never matched, so a new
            // copy is launched.
            Process process = this.RunningInstance("UpdateTool_NS");
            if (process == null)
            {
                Process p = new Process();
                var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update_CT");
                // The search covers every subfolder of Update_CT and takes the first file named
                // exactly UpdateTool_NS.exe, compared case-sensitively.
                var search = Directory.GetFiles(dir, "*.exe", SearchOption.AllDirectories);
                var target = search.FirstOrDefault(x => Path.GetFileName(x) == "UpdateTool_NS.exe");
                p.StartInfo.FileName = target;
                p.Start();
                // An earlier process may have ended and its id been reused, and Add throws on a
                // duplicate key, so any stale entry is removed first.
                if (externalToolIds.ContainsKey(p.Id))
                    externalToolIds.Remove(p.Id);
                externalToolIds.Add(p.Id, "UpdateTool_NS");
            }
            else
                HandleRunningInstance(process);
        }

        private Process RunningInstance(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (var item in processes)
            {
                // Both the id and the recorded name must match, so an unrelated process that
                // reuses an id is ignored.
                if (externalToolIds.ContainsKey(item.Id) && externalToolIds[item.Id] == processName)
                    return item;
            }
            return null;
        }

        private static void HandleRunningInstance(Process instance)
        {
            ShowWindowAsync(instance.MainWindowHandle, 1); //显示
            SetForegroundWindow(instance.MainWindowHandle); //当到最前端
        }
        public override void Cleanup()
        {
            base.Cleanup();
            foreach (var item in externalToolIds)
            {
                Process p;
                try
                {
                    // GetProcessById throws ArgumentException when no process has that id, and
                    // that case is treated as a process that has already exited.
                    p = Process.GetProcessById(item.Key);
                }
                catch (ArgumentException)
                {
                    p = null;
                }
                // The name check skips any process that now runs under a reused id.
                if (p != null && p.ProcessName == item.Value)
                    p.Close();
            }
        }
    }
}
