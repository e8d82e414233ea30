/*
 * Hosts the main window as a lazily created singleton, sizes it to screen proportions and fills
 * its ParentWindow panel with the content of the lowest-indexed menu plug. The first fill is
 * triggered both by the WPF Loaded event and by a Loaded message on the default messenger, and the
 * isLoaded flag makes the second trigger do nothing once a fill has succeeded. A
 * LanguageSettingCompleted message forces a refill regardless of that flag, and a StateChanged
 * message syncs StateButton with the window state. The three messenger registrations made in the
 * constructor are removed in OnClosed.
 */
using GalaSoft.MvvmLight.Messaging;
using GFramework.BlankWindow;
using WELRITO.Framework.Common;
using WELRITO.Framework.Helpers;
using WELRITO.PlugFrame;
using WELRITO.Main;
using DotNet.Log4Net.LogBuilder;
using WELRITO.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GalaSoft.MvvmLight.Helpers;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace WELRITO.BaseMain
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class MainView : GFramework.BlankWindow.BlankWindow
    {
        private static object _lockObj = new object();
        private static MainView _instance = null;

        private bool isLoaded;

        /// <summary>
        /// 单例
        /// </summary>
        public static MainView Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from each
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

        public MainView()
        {
            InitializeComponent();
            // Each registration uses a MessageId constant as its token, so only messages sent with
            // that token reach the handler.
            Messenger.Default.Register<WindowCommandMessage>(this, MessageId.Loaded, MessengerLoaded);
            Messenger.Default.Register<WindowCommandMessage>(this, MessageId.StateChanged, MessengerStateChanged);
            Messenger.Default.Register<bool>(this, MessageId.LanguageSettingCompleted, MessengerLanguageSettingCompleted);
            this.Loaded += (sender, e) =>
            {
                // The handle is read in Loaded because by then the window has its native handle.
                WindowInteropHelper helper = new WindowInteropHelper(this);
                GlobalVraiable.MainWindowHandle = helper.Handle;
                LoadedView();
            };
            this.SizeChanged += MainView_SizeChanged;
            // The design sizes are 1200x650 minimum and 1440x900 initial, scaled by the
            // screen-to-ResolutionHelper ratio; with a screen height of 1080 and a helper Height
            // of 1080 the minimum height stays 650.
            MinHeight = SystemParameters.PrimaryScreenHeight * 650d / ResolutionHelper.GetInstance.Height;
            MinWidth = SystemParameters.PrimaryScreenWidth * 1200d / ResolutionHelper.GetInstance.Width;
            Height = SystemParameters.PrimaryScreenHeight * 900d / ResolutionHelper.GetInstance.Height;
            Width = SystemParameters.PrimaryScreenWidth * 1440d / ResolutionHelper.GetInstance.Width;
        }

        private void MainView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Inverse of the constructor's scaling; a 900-high window on a 1080 screen with a
            // helper Height of 1200 gives a grid 1000 high.
            mainViewGrid.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            mainViewGrid.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        private void MessengerLoaded(WindowCommandMessage e)
        {
            LoadedView();
        }

        private void MessengerStateChanged(WindowCommandMessage e)
        {
            OnStateChanged();
        }

        private void MessengerLanguageSettingCompleted(bool e)
        {
            ReLoadView();
        }

        protected override void OnClosed(EventArgs e)
        {
            Messenger.Default.Unregister<WindowCommandMessage>(this, MessageId.Loaded, MessengerLoaded);
            Messenger.Default.Unregister<WindowCommandMessage>(this, MessageId.StateChanged, MessengerStateChanged);
            Messenger.Default.Unregister<bool>(this, MessageId.LanguageSettingCompleted, MessengerLanguageSettingCompleted);
            base.OnClosed(e);
        }

        private void LoadedView()
        {
            // isLoaded stays false when no plugs are found or an exception is caught, so a later
            // Loaded trigger tries again.
            if (!isLoaded)
            {
                SetBizMenu();
            }
        }

        private void ReLoadView()
        {
            SetBizMenu();
        }

        private void OnStateChanged()
        {
            StateButton.IsChecked = WindowState == WindowState.Maximized;
        }

        /// <summary>
        /// 加载业务菜单
        /// </summary>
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
                // OrderBy keeps the collector's order for equal Index values; for indexes 3, 1 and
                // 2 the plug with Index 1 is shown.
                List<IMenuPlug> orderedPlugs = menuPlugs.OrderBy(x => x.Index).ToList();
                IMenuPlug firstPlug = orderedPlugs.FirstOrDefault();
                if (firstPlug != null)
                {
                    MenuIcon menuIcon = new MenuIcon();
                    menuIcon.Title = firstPlug.MenuName;
                    menuIcon.Tag = firstPlug.FrmType;
                    menuIcon.AttachObject = firstPlug;
                    StartNewParentWindow(menuIcon);
                }
                // Set before the content is actually created, since StartNewParentWindow only
                // queues that work.
                isLoaded = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The content is built on the UI thread through Dispatcher.Invoke from a pool task, so it
        /// appears after SetBizMenu has returned and exceptions raised there are not seen by
        /// SetBizMenu's catch.
        /// </summary>
        private void StartNewParentWindow(MenuIcon menu)
        {
            Task.Factory.StartNew(() =>
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    ParentWindow.Children.Clear();
                    // The plug's FrmType needs a parameterless constructor for
                    // Activator.CreateInstance to build it.
                    System.Windows.Controls.UserControl content = Activator.CreateInstance(menu.Tag as Type) as System.Windows.Controls.UserControl;
                    ParentWindow.Children.Add(content);
                }));
            });
        }
    }

    /// <summary>
    /// 消息ID枚举
    /// </summary>
    public static class MessageId
    {
        /// <summary>
        /// 状态改变消息标识
        /// </summary>
        public const int StateChanged = 1;
        /// <summary>
        /// 加载消息标识
        /// </summary>
        public const int Loaded = 2;
        /// <summary>
        /// 窗口关闭消息标识
        /// </summary>
        public const int Closed = 3;
        /// <summary>
        /// 设置消息标识
        /// </summary>
        public const int SettingCompleted = 5;
        /// <summary>
        /// 语言设置完毕
        /// </summary>
        public const int LanguageSettingCompleted = 6;
    }
}
