/*
 * Shows a short message in a modal window that closes itself about one second after it loads. The
 * static ShowDialog builds the window on the application dispatcher, and the window binds to its
 * own Message property. While one is open, further calls do nothing. Loading starts the timer, and
 * the first tick closes the window. ShowDialog then returns and the static field is cleared for
 * the next message.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace WELRITO.Controls
{
    /// <summary>
    /// Interaction logic for AutoCloseWindow.xaml
    /// </summary>
    public partial class AutoCloseWindow : BaseDialogWindow
    {
        /// <summary>
        /// One-shot timer. It is armed in DialogLoaded and stopped on its first tick, so Close runs
        /// once.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();

        public AutoCloseWindow()
        {
            InitializeComponent();
            // The base constructor runs first, so BaseDialogWindow's own Loaded handler runs
            // before this one.
            this.Loaded += DialogLoaded;
            this.DataContext = this;
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register(
            "Message",
            typeof(string),
            typeof(AutoCloseWindow));

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        private void DialogLoaded(object sender, RoutedEventArgs re)
        {
            // One second from loading until the window closes.
            _timer.Interval = new TimeSpan(0, 0, 1);
            this._timer.Tick += (s, e) =>
            {
                this._timer.Stop();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.Close();
                }), System.Windows.Threading.DispatcherPriority.Normal);
            };
            this._timer.Start();
        }

        /// <summary>
        /// Non-null only while a window from ShowDialog is open. It acts as the gate that drops
        /// overlapping calls rather than queuing them.
        /// </summary>
        private static AutoCloseWindow _autoCloseWindow = null;
        public static void ShowDialog(string message, double height = 100, double width = 300)
        {
            if (null == _autoCloseWindow)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    _autoCloseWindow = new AutoCloseWindow();
                    _autoCloseWindow.Height = height;
                    _autoCloseWindow.Width = width;
                    _autoCloseWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    _autoCloseWindow.Message = message;
                    _autoCloseWindow.ShowDialog();
                    // Window.ShowDialog blocks until the timer closes the window, so the field is
                    // cleared only after the message is gone.
                    _autoCloseWindow = null;
                }));
            }
        }
    }
}
