/*
 * Displays a live clock. At construction, a one-second DispatcherTimer starts writing DateTime.Now
 * into the Time dependency property. Two bindings made in code push Time through TimeConverter
 * into TxtTime and through DateConverter into TxtDate. Each change of Time also raises the
 * bubbling TimeUpdated routed event with the old and new values, so parent elements can react to
 * every tick.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System;
using System.Windows.Data;
using System.Globalization;
using DotNet.Language;

namespace WELRITO.Controls
{
    /// <summary>
    /// Interaction logic for ClockControl.xaml
    /// </summary>
    public partial class ClockControl : UserControl
    {
        /// <summary>
        /// The default DateTime.Now is evaluated once, when the static field is initialised. A
        /// control shows that time until its first tick, up to a second after it is created.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time",
            typeof(DateTime), typeof(ClockControl),
            new FrameworkPropertyMetadata(DateTime.Now,
            new PropertyChangedCallback(TimePropertyChangedCallback)));

        private DispatcherTimer innerTimer;

        public DateTime Time
        {
            get
            {
                return (DateTime)GetValue(TimeProperty);
            }

            set
            {
                SetValue(TimeProperty, value);
            }
        }

        public ClockControl()
        {
            InitializeComponent();

            this.SetClockData();
        }

        public void SetClockData()
        {
            // This DispatcherTimer constructor starts the timer at once. It ticks on this
            // control's dispatcher at Loaded priority. Each call creates a new timer.
            this.innerTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), System.Windows.Threading.DispatcherPriority.Loaded, InnerTimerCallback, this.Dispatcher);

            SetBinding();
        }

        private void InnerTimerCallback(object obj, EventArgs arg)
        {
            this.Time = DateTime.Now;
        }

        private void SetBinding()
        {
            Binding timeBonding = new Binding();
            timeBonding.Source = this;
            timeBonding.Path = new PropertyPath(ClockControl.TimeProperty);
            timeBonding.Converter = new TimeConverter();
            // The binding is one-way into the TextBlock, which is why both converters' ConvertBack
            // can simply return null.
            this.TxtTime.SetBinding(TextBlock.TextProperty, timeBonding);

            Binding dateBinding = new Binding();
            dateBinding.Source = this;
            dateBinding.Path = new PropertyPath(ClockControl.TimeProperty);
            dateBinding.ConverterCulture = CultureInfo.CreateSpecificCulture("zh-CN");
            dateBinding.Converter = new DateConverter();
            this.TxtDate.SetBinding(TextBlock.TextProperty, dateBinding);
        }

        private static void TimePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            // The property system calls this only when the new value differs from the old, so
            // TimeUpdated fires once per changed tick.
            if (null != sender && sender is ClockControl)
            {
                ClockControl clock = sender as ClockControl;
                clock.OnTimeUpdated((DateTime)arg.OldValue, (DateTime)arg.NewValue);
            }
        }

        /// <summary>
        /// Bubble routing lets any ancestor handle ClockControl.TimeUpdated without a reference to
        /// the clock.
        /// </summary>
        public static readonly RoutedEvent TimeUpdatedEvent = EventManager.RegisterRoutedEvent(
            "TimeUpdated", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<DateTime>),
            typeof(ClockControl));

        public event RoutedPropertyChangedEventHandler<DateTime> TimeUpdated
        {
            add { AddHandler(TimeUpdatedEvent, value); }
            remove { RemoveHandler(TimeUpdatedEvent, value); }
        }

        protected virtual void OnTimeUpdated(DateTime oldValue, DateTime newValue)
        {
            RoutedPropertyChangedEventArgs<DateTime> args =
            new RoutedPropertyChangedEventArgs<DateTime>(oldValue, newValue, TimeUpdatedEvent);
            RaiseEvent(args);
        }

        public class TimeConverter : IValueConverter
        {
            #region 方法
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // ToLocalTime leaves a Local-kind value such as DateTime.Now unchanged. The short
                // time string follows the current thread culture, e.g. "14:05" or "2:05 PM".
                return ((DateTime)value).ToLocalTime().ToShortTimeString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }
            #endregion
        }

        public class DateConverter : IValueConverter
        {
            #region 方法
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                DateTime time = ((DateTime)value).ToLocalTime();
                // The result is the short date in the current culture, a space, then the full
                // weekday name in the LanguagePackage culture, e.g. "Monday" for an English
                // culture name. CreateSpecificCulture throws for a name it does not recognise.
                return time.ToShortDateString() + " " + time.ToString("dddd", CultureInfo.CreateSpecificCulture(LanguagePackage.CurrentLanguageType));
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }
            #endregion
        }
    }
}
