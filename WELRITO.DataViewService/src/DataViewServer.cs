/*
 * A lazily created singleton that drives the import/export shell window from any thread by
 * marshalling work onto the WPF dispatcher. OpenShellWindow creates the single
 * ImportExportMainView. Content is then shown in it by sending a ViewInfo over the Messenger
 * singleton on the ShowContent topic, with ViewType choosing the wait, import or export view. When
 * called off the UI thread, OpenDataImportView and OpenDataExportView block on a shared
 * AutoResetEvent until View_Closed sets it, then read IsSave and Result from the ViewInfo they
 * sent. OpenFileDialog uses the same event to pass a file name back from the dispatcher thread.
 * Closing the window clears every Messenger registration and nulls _mainView, so the next call
 * builds a fresh window.
 */
using System;
using System.Windows;
using System.Threading;
using WELRITO.Framework.Common;
using WELRITO.Framework.Helpers;
using WELRITO.DataViewService.ViewModels;
using WELRITO.DataViewService.Views;
using WELRITO.BusinessData;
using WELRITO.Data.BusinessData;
using WELRITO.DataViewService.Models;
using WELRITO.DataIntegrityService;
using WELRITO.DataViewService.Models.Message;
using Sharp.Common;
using WELRITO.DataViewService.Helpers;
using Microsoft.Win32;

namespace WELRITO.DataViewService
{
    /// <summary>
    /// 导入导出模块服务类
    /// </summary>
    public class DataViewServer
    {
        #region Instance
        /// <summary>
        /// Created on first access to Instance and kept for the life of the process.
        /// </summary>
        static DataViewServer _instance = null;
        static readonly object _thisLock = new object();
        /// <summary>
        /// 实例
        /// </summary>
        public static DataViewServer Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_thisLock)
                    {
                        // The second check, made inside the lock, means two threads racing on
                        // first access build only one instance.
                        if (null == _instance)
                        {
                            _instance = new DataViewServer();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion

        #region Field
        /// <summary>
        /// The one shell window, or null when none is open. It is set in OpenShellWindow on the
        /// dispatcher thread and cleared in View_Closed.
        /// </summary>
        ImportExportMainView _mainView;
        /// <summary>
        /// Starts unsignalled. The file-dialog action sets it when the dialog returns, and
        /// View_Closed sets it when the shell window closes.
        /// </summary>
        private AutoResetEvent _autoResetEvent = new AutoResetEvent(false);  
        private int _workThreadId;
        /// <summary>
        /// Guards the teardown in View_Closed.
        /// </summary>
        readonly object lockobj = new object();
        #endregion

        #region Public functions
        /// <summary>
        /// 打开文件选择界面
        /// </summary>
        /// <returns></returns>
        public string OpenFileDialog(bool isSave = false)
        {
            string fileName = null;
            // On the dispatcher thread the dialog is shown directly, because waiting on the event
            // here would block the very thread that has to run the dialog.
            if (System.Windows.Application.Current.Dispatcher.Thread.ManagedThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                return OpenFileDialogHander(isSave);
            }
            // From any other thread the dialog is queued on the dispatcher and the caller waits
            // for the queued action to set the event. fileName is written inside the closure and
            // stays null if the user cancels.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                fileName = OpenFileDialogHander(isSave);
                _autoResetEvent.Set();
            }), null);
            _autoResetEvent.Reset();
            _autoResetEvent.WaitOne();
            return fileName;
        }

        /// <summary>
        /// 打开壳窗口
        /// </summary>
        public void OpenShellWindow(string title)
        {
            // Invoke is synchronous, so _mainView exists by the time this returns. If a window is
            // already open, nothing changes, not even its title.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (_mainView != null)
                {
                    return;
                }
                _mainView = new ImportExportMainView();
                // Closed tears the window down and releases waiters. Loaded registers the handler
                // for the CloseWindow message.
                _mainView.Closed += View_Closed;
                _mainView.Loaded += View_Loaded;
                // 标题
                _mainView.TitleName = title;
                // 打开窗口
                _mainView.Show();
            }), null);
        }

        /// <summary>
        /// 关闭壳窗口
        /// </summary>
        public void CloseShellWindow()
        {
            if (System.Windows.Application.Current.Dispatcher.Thread.ManagedThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                if (_mainView != null)
                {
                    _mainView.Close();
                }
            }
            // Off the UI thread the close is only queued, so this returns before the window has
            // actually closed.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_mainView != null)
                {
                    _mainView.Close();
                }
            }), null);
        }

        /// <summary>
        /// 打开等待窗口
        /// </summary>
        /// <param name="isImport">是否时导入，false为导出</param>
        public void OpenWaitView(bool isImport = true)
        {
            if (_mainView == null)
            {
                // With no shell open, one is created first, titled from the language-package key
                // ImportTitle or ExportTitle.
                OpenShellWindow(isImport ? DotNet.Language.LanguagePackage.FindKey("ImportTitle") : DotNet.Language.LanguagePackage.FindKey("ExportTitle"));
            }
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ViewInfo viewInfo = new ViewInfo()
                {
                    ViewType = ViewType.OpenWait,
                    Window = _mainView
                };
                // The wait view is not built here. The ViewInfo goes to whatever has registered
                // for ShowContent, carrying the window to show it in. The Messenger runs those
                // callbacks through PLINQ ForAll and returns once all have run.
                InstanceBase<Helpers.Messenger>.Instance.Send(viewInfo, MessageTopic.ShowContent);
            }), null);
        }
        /// <summary>
        /// 关闭等待窗口
        /// </summary>
        public void CloseWaitView()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                ViewInfo viewInfo = new ViewInfo()
                {
                    ViewType = ViewType.CloseWait,
                    Window = _mainView
                };
                InstanceBase<Helpers.Messenger>.Instance.Send(viewInfo, MessageTopic.ShowContent);
            }), null);
        }

        /// <summary>
        /// 打开导入界面
        /// </summary>
        /// <param name="data"></param>
        public bool OpenDataImportView(FileBusinessData businessData)
        {
            ViewInfo viewInfo = null;
            //要切换的
            if (System.Windows.Application.Current.Dispatcher.Thread.ManagedThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                // On the dispatcher thread IsSave is read right after the message is sent, without
                // waiting for the window to close.
                OpenDataImportViewHander(businessData, ref viewInfo);
                return viewInfo.IsSave;
            }
            // Off the UI thread the message is sent synchronously, then the caller blocks until
            // View_Closed sets the event. IsSave is therefore read only after the shell window has
            // closed.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                OpenDataImportViewHander(businessData, ref viewInfo);
            }), null);

            _autoResetEvent.Reset();
            _autoResetEvent.WaitOne();
            return viewInfo.IsSave;
        }

        /// <summary>
        /// 打开导出界面
        /// </summary>
        /// <returns></returns>
        public ExportItem OpenDataExportView(TemplateBase template)
        {
            ViewInfo viewInfo = null;
            if (System.Windows.Application.Current.Dispatcher.Thread.ManagedThreadId == System.Threading.Thread.CurrentThread.ManagedThreadId)
            {
                // On the dispatcher thread the result is read right after sending, with no wait
                // for the window to close.
                OpenDataExportViewHander(template, ref viewInfo);   
                if (!viewInfo.IsSave)
                {
                    return null;
                }
                // Returns null when IsSave is false. Otherwise Result is cast to ExportItem, which
                // throws if Result holds any other type.
                return (ExportItem)viewInfo.Result;
            }
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                OpenDataExportViewHander(template,ref viewInfo);
            }), null);

            _autoResetEvent.Reset();
            // Blocks until View_Closed sets the event, so IsSave and Result are read after the
            // export window has closed.
            _autoResetEvent.WaitOne();
            if (!viewInfo.IsSave)
            {
                return null;
            }
            return (ExportItem)viewInfo.Result;
           
        }


        #endregion

        #region Private functions

        /// <summary>
        /// Must run on the dispatcher thread. It returns the chosen path, or null on cancel, and
        /// limits the choice to .xls and .xlsx files.
        /// </summary>
        string OpenFileDialogHander(bool isSave = false)
        {
            string fileName = null;
            FileDialog fileDialog;
            if (isSave)
            {
                fileDialog = new SaveFileDialog();
            }
            else
            {
                fileDialog = new OpenFileDialog();
            }
            IntPtr hwnd = new IntPtr();
            // The owner is CurrentWindowHandle when that is non-zero, otherwise MainWindowHandle.
            if (GlobalVraiable.CurrentWindowHandle == IntPtr.Zero)
            {
                hwnd = GlobalVraiable.MainWindowHandle;
            }
            else
            {
                hwnd = GlobalVraiable.CurrentWindowHandle;
            }
            // The owner is disabled while the modal dialog is up and re-enabled afterwards, so the
            // user cannot interact with it meanwhile.
            Win32Helper.EnableWindowByHandle(hwnd, false);
            fileDialog.Filter = "Excel|*.xls;*.xlsx";
            if (fileDialog.ShowDialog() == true)
            {
                fileName = fileDialog.FileName;
            }
            Win32Helper.EnableWindowByHandle(hwnd, true);
            return fileName;
        }

        /// <summary>
        /// 打开导入界面
        /// </summary>
        /// <param name="data"></param>
        private void OpenDataImportViewHander(FileBusinessData businessData, ref ViewInfo viewInfo)
        {
            // OpenShellWindow runs synchronously, so _mainView is set before it is placed into the
            // ViewInfo below.
            if (_mainView == null)
            {
                OpenShellWindow(DotNet.Language.LanguagePackage.FindKey("ImportTitle"));
            }
            ViewInfo info = new ViewInfo()
            {
                ViewType = ViewType.ImportView,
                FileBusinessData = businessData,
                Window = _mainView,
            };

            InstanceBase<Helpers.Messenger>.Instance.Send(info, MessageTopic.ShowContent);
            // The ViewInfo is handed back through ref so the caller can read IsSave from the same
            // object once the window closes.
            viewInfo = info;
        }

        /// <summary>
        /// 打开导出界面
        /// </summary>
        /// <returns></returns>
        private void OpenDataExportViewHander(TemplateBase template, ref ViewInfo viewInfo)
        {
            if (_mainView == null)
            {
                OpenShellWindow(DotNet.Language.LanguagePackage.FindKey("ExportTitle"));
            }
            ViewInfo info = new ViewInfo()
            {
                ViewType = ViewType.ExportView,
                Template = template,
                Window = _mainView,
            };
            // The shell is resized to 400 by 300 each time the export view is opened.
            _mainView.Width = 400;
            _mainView.Height = 300;
            InstanceBase<Helpers.Messenger>.Instance.Send(info, MessageTopic.ShowContent);
            viewInfo =  info;
        }

        /// <summary>
        /// The bool payload is ignored, so any CloseWindow message closes the shell.
        /// </summary>
        void CloseWindow(bool b)
        {
            this.CloseShellWindow();
        }
        #endregion

        #region Event handlers
        void View_Loaded(object sender, RoutedEventArgs e)
        {
            // Registered each time the view loads. The Clear call in View_Closed removes this
            // registration again.
            InstanceBase<Helpers.Messenger>.Instance.Register<bool>(this, MessageTopic.CloseWindow, CloseWindow);
        }

        void View_Closed(object sender, EventArgs e)
        {
            //释放消息链
            InstanceBase<Helpers.Messenger>.Instance.Clear();
            lock (lockobj)
            {
                // Returns if teardown has already run, so a second Closed event has no further
                // effect.
                if (_mainView == null)
                {
                    return;
                }
                _mainView.Closed -= View_Closed;
                _mainView.Loaded -= View_Loaded;
                // Nulling the window lets the next OpenShellWindow build a new one. Setting the
                // event releases an Open*View caller waiting on another thread.
                _mainView = null;
                _autoResetEvent.Set();
            }
        }
        #endregion

    }
}
