/*
 * A dialog window that shows a message and closes itself about one second after it loads. The
 * static ShowDialog builds the window on the application dispatcher and keeps it in a static field
 * while it is open. It returns at once if that field is set or the busy flag is raised. The window
 * is its own DataContext, so XAML bindings read the Message dependency property.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace WELRITO.Controls
{
    public partial class AutoCloseWindow : BaseDialogWindow
    {
        public AutoCloseWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(DialogLoaded);
            // Binding against itself lets the XAML reach Message without a separate view model.
            this.DataContext = this;            
        }
        private DispatcherTimer _timer = new DispatcherTimer();

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static  readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(AutoCloseWindow), null);
        private void DialogLoaded(object sender, RoutedEventArgs re)
        {
            // The Tick handler stops the timer before closing, so the close runs once per tick
            // sequence; each Loaded event adds another handler to the same timer.
            _timer.Interval = new TimeSpan(0, 0, 1);
            _timer.Tick += delegate(object s, EventArgs e)
            {
                _timer.Stop();//先暂停
                this.Dispatcher.Invoke(new Action(
                    delegate
                    {
                        this.Close();
                    }), DispatcherPriority.Normal);
            };
            _timer.Start();
        }

        //确保一个线程访问该方法，所以静态，防止多线程
        private static AutoCloseWindow _autoCloseWindow = null;

        private static bool IsUsing = false;

        public static  void ShowDialog(string message, double height = 100, double width = 300)
        {
            //确保多线程中只有一个窗口显示
            if (_autoCloseWindow != null) return;//窗口已经存在，直接返回
            // Dispatcher.Invoke blocks until the modal ShowDialog inside returns, so IsUsing stays
            // true for the whole time the window is open and is cleared only afterwards.
            if (IsUsing) return;//判断是否存在多线程
            IsUsing = true;
            Application.Current.Dispatcher.Invoke(new Action(
                delegate
                {
                    _autoCloseWindow = new AutoCloseWindow();
                    _autoCloseWindow.Height = height;
                    _autoCloseWindow.Width = width;
                    _autoCloseWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    _autoCloseWindow.Message = message;
                    _autoCloseWindow.ShowDialog();
                    // Clearing the field after the modal window closes lets the next call create a
                    // fresh window.
                    _autoCloseWindow = null;
                }));
            IsUsing = false;
        }
    }
}
