/*
 * Runs the application's main window. Its size is set from the primary screen against
 * ResolutionHelper's Height and Width. On the first Loaded event or Loaded message it shows the
 * control type of the lowest-Index menu plug inside ParentWindow, and a language-change message
 * shows it again. Messenger handlers are registered in the constructor and removed in OnClosed. On
 * closing it writes the current language into the starter's config two directories up and asks
 * whether to launch that starter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GFramework.BlankWindow;
using WELRITO.Controls;
using WELRITO.DataManager;
using WELRITO.PlugFrame;
using WELRITO.Controls.Control;
using System.Windows.Interop;
using WELRITO.Framework.Common;
using WELRITO.Framework.Helpers;
using GalaSoft.MvvmLight.Messaging;
using DotNet.Language;
using WELRITO.Main;
using System.Diagnostics;
using DotNet.Log4Net.LogBuilder;
using System.IO;
using System.Xml;

namespace WELRITO.BaseMain
{
    public partial class MainView : BlankWindow
    {
        private static object _lockObj = new object();
        private static MainView _instance = null;
        /// <summary>
        /// Set only when SetBizMenu gets through the plug list. If no plugs are found or an
        /// exception occurs it stays false, so a later Loaded event or message tries again.
        /// </summary>
        private bool isLoaded = false;//登录成功后，只加载一次主界面
        public static MainView Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the window exists,
                // and the inner test stops two threads that both passed the outer test from each
                // creating a window.
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        if (_instance == null)
                        {
                            _instance = new MainView();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// ///主界面构造函数
        /// </summary>
        public MainView()
        {
            InitializeComponent();

            // The tokens come from MessageId and must match the Unregister calls in OnClosed
            // exactly, or the messenger keeps calling this window.
            Messenger.Default.Register<WindowCommandMessage>(this, MessageId.Loaded, MessengerLoaded);
            Messenger.Default.Register<WindowCommandMessage>(this, MessageId.StateChanged, MessengerStateChanged);
            Messenger.Default.Register<Boolean>(this, MessageId.LanguageSettingCompleted, MessengerLanguageSettingCompleted); //修改语种后消息  
            Loaded += delegate
            {
                // The window handle is read here because it is only available once the window has
                // been created and loaded.
                WindowInteropHelper interopHelper = new WindowInteropHelper(this);
                GlobalVraiable.MainWindowHandle = interopHelper.Handle;

                // Closing is hooked only after loading, so a window closed before Loaded skips the
                // language write and the restart prompt.
                this.Closing += Window_Closing;
                base.WindowState = System.Windows.WindowState.Maximized;//设置此窗体在开始放大方式
                LoadedView();
            };
            this.SizeChanged += MainView_SizeChanged;
            // Scales the 650 by 1200 design size by the screen size over ResolutionHelper's size.
            // For example, a 2160-high screen with a helper Height of 1080 gives 650 * 2160 / 1080
            // = 1300.
            this.MinHeight = System.Windows.SystemParameters.PrimaryScreenHeight * 650 / ResolutionHelper.GetInstance.Height;
            this.MinWidth = System.Windows.SystemParameters.PrimaryScreenWidth * 1200 / ResolutionHelper.GetInstance.Width;
            this.Height = System.Windows.SystemParameters.PrimaryScreenHeight * 650 / ResolutionHelper.GetInstance.Height;
            this.Width = System.Windows.SystemParameters.PrimaryScreenWidth * 1200 / ResolutionHelper.GetInstance.Width;
        }
        void MainView_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // This is the inverse of the constructor's scaling. A 1300-high window on a 2160
            // screen with a helper Height of 1080 gives a grid of 650, so the grid keeps its
            // design size. Then the state button is updated, because maximizing also fires
            // SizeChanged.
            mainViewGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / System.Windows.SystemParameters.PrimaryScreenHeight;
            mainViewGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / System.Windows.SystemParameters.PrimaryScreenWidth;
            OnStateChanged();
        }

        private void MessengerLoaded(WindowCommandMessage e)
        {
            LoadedView();
        }

        private void MessengerStateChanged(WindowCommandMessage e)
        {
            OnStateChanged();
        }
        private void MessengerLanguageSettingCompleted(Boolean e)
        {
            ReLoadView();
        }

        #region 窗口关闭事件
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Detaching first makes this run once. Calling OnClosed here drops the messenger
            // registrations and the SizeChanged handler before the dialog is shown.
            this.Closing -= Window_Closing;
            this.OnClosed(e);

            #region 修改语种
            // GetDirectoryName strips the trailing separator, and the last two segments are then
            // dropped. For example, C:\A\B\C\ becomes C:, A, B, C, which is joined back as C:\A.
            string[] directoryPath = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory).Split('\\');
            var splitChar = Path.DirectorySeparatorChar;
            string starCPSPath = string.Join(splitChar.ToString(), directoryPath.Take(directoryPath.Length - 2));//截取应用级目录
            ChangeStarterLanguage(starCPSPath);
            #endregion
            // The restart prompt runs on the UI dispatcher and is shown even if writing the config
            // failed.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //询问用户重新启动对话框
                if (CMessageBox.Show(LanguagePackage.FindKey("ChangeCPSVersion"), CMessageBoxButton.YesNo) == CMessageBoxResult.Yes)
                {
                    //启动starter
                    StarCPSStar(starCPSPath);
                }
            }));
        }

        private void ChangeStarterLanguage(string starCPSPath)
        {
            try
            {
                // Only en-US is kept as is; every other language is written as zh-CN.
                var currentType = LanguagePackage.CurrentLanguageType.ToString() == "en-US".ToString() ? "en-US" : "zh-CN";
                var filePath = System.IO.Path.Combine(starCPSPath, "SCPSStarter.exe.Config");
                System.Xml.XmlDocument xDoc = new XmlDocument();
                xDoc.Load(filePath);
                foreach (System.Xml.XmlNode node in xDoc.SelectNodes("configuration/appSettings/add"))
                {
                    // Every add element whose key is CurrentLanguage is updated. A missing file or
                    // a missing key or value attribute throws, and the catch below logs it instead
                    // of passing it on.
                    if (node.Attributes["key"].Value == "CurrentLanguage")
                    {
                        node.Attributes["value"].Value = currentType;
                    }
                }
                xDoc.Save(filePath);
            }
            catch (Exception ex)
            {
                Logger.Error("Change SCPSStarter.exe.Config Error:" + ex.Message);
            }
        }

        private void StarCPSStar(string path)
        {
            // If the directory is missing, an error box is shown and nothing is started.
            if (!Directory.Exists(path))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    CMessageBox.Show("CPS path failurePath:" + path, "Error", CMessageBoxButton.OK, CMessageBoxImage.Error);
                }));
                return;
            }
            Process proc = new Process();
            proc.StartInfo.WorkingDirectory = path;
            proc.StartInfo.FileName = "SCPSStarter.exe";
            proc.Start();
        }
        #endregion

        protected override void OnClosed(EventArgs e)
        {
            Messenger.Default.Unregister<WindowCommandMessage>(this, MessageId.Loaded, MessengerLoaded);
            Messenger.Default.Unregister<WindowCommandMessage>(this, MessageId.StateChanged, MessengerStateChanged);
            Messenger.Default.Unregister<Boolean>(this, MessageId.LanguageSettingCompleted, MessengerLanguageSettingCompleted);
            this.SizeChanged -= MainView_SizeChanged;
            base.OnClosed(e);
        }

        /// <summary>
        /// 获取菜单列表
        /// </summary>
        private void LoadedView()
        {
            // Only the first load is guarded; ReLoadView bypasses this guard so the menu view is
            // rebuilt after a language change.
            if (!isLoaded)
            {
                SetBizMenu();
            }
        }
        private void ReLoadView()
        {
            SetBizMenu();
        }

        /// <summary>
        /// 设置标题栏按钮显示
        /// </summary>
        private void OnStateChanged()
        {
            // The toggle is checked only while the window is maximized.
            StateButton.IsChecked = (this.WindowState == WindowState.Maximized);
        }

        private void SetBizMenu()
        {
            try
            {
                List<IMenuPlug> menuPlugs = PlugCollector._Instance.MenuPlugs;
                if (menuPlugs == null || menuPlugs.Count <= 0)
                {
                    Logger.Info("WELRITO Terminal load menu failed:can not find plug！");
                    return;
                }

                //加载菜单列表
                var menus = menuPlugs.OrderBy(x => x.Index).ToList();

                // Only the plug with the smallest Index is shown. The MenuIcon is not displayed;
                // it only carries FrmType in Tag to StartNewParentWindow.
                var menu = menus.FirstOrDefault();
                if (menu != null)
                {
                    var btn = new MenuIcon();
                    btn.Title = menu.MenuName;
                    btn.Tag = menu.FrmType;
                    btn.AttachObject = menu;
                    StartNewParentWindow(btn);
                }

                isLoaded = true;
            }
            catch (Exception ex)
            {
                // Errors appear in a message box, and isLoaded stays false.
                MessageBox.Show(ex.Message);
            }
        }

        private void StartNewParentWindow(MenuIcon menu)
        {
            // The work is queued on a task but marshalled back through Dispatcher.Invoke, because
            // ParentWindow may only be touched on the UI thread. Clearing first keeps a single
            // hosted control, so a reload replaces the old one.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ParentWindow.Children.Clear();
                    var win = Activator.CreateInstance(menu.Tag as Type) as UserControl;
                    ParentWindow.Children.Add(win);
                }));
            });
        }
        private void btn_About_Click(object sender, RoutedEventArgs e)
        {
            Window aboutWin = new AboutView();
            // Opens modally, centred over this window.
            aboutWin.Owner = this;
            aboutWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            aboutWin.ShowDialog();
        }
    }
}
