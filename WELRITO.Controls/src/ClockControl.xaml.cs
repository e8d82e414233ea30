/*
 * A user control that shows the current time and date in two text blocks. A DispatcherTimer sets
 * Time to DateTime.Now once a second. Each change goes through the property-changed callback,
 * which raises the bubbling TimeUpdated routed event with the old and new values. Two bindings
 * created in code feed Time through the nested converters into TxtTime and TxtDate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Data;
using System.Globalization;
using DotNet.Language;

namespace WELRITO.Controls
{
    public partial class ClockControl : UserControl
    {
        /// <summary>
        /// The default DateTime.Now is evaluated once, when the static field is initialised, and is
        /// shown until the timer first sets Time.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(System.DateTime), typeof(ClockControl), new FrameworkPropertyMetadata(DateTime.Now, new PropertyChangedCallback(TimePropertyChangedCallback)));
        public static readonly RoutedEvent TimeUpdatedEvent = EventManager.RegisterRoutedEvent("TimeUpdated", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<DateTime>), typeof(ClockControl));//方式: 类注册

        private DispatcherTimer innerTimer;

        public ClockControl()
        {
            InitializeComponent();
            this.SetClockData();


        }
        public void SetClockData()
        {
            // This DispatcherTimer constructor overload starts the timer immediately, so no Start
            // call is needed; calling SetClockData again assigns a new timer and adds new
            // bindings.
            innerTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Loaded, InnerTimerCallback, this.Dispatcher);
            this.SetBinding();
        }

        private void InnerTimerCallback(object obj, EventArgs arg)
        {
            this.Time = DateTime.Now;
        }
        private void SetBinding()
        {
            Binding dateTime1 = new Binding();
            dateTime1.Source = this;
            dateTime1.Path = new PropertyPath(TimeProperty);
            dateTime1.Converter = new TimeConverter();
            this.TxtTime.SetBinding(TextBlock.TextProperty, dateTime1);

            Binding dateTime2 = new Binding();
            dateTime2.Source = this;
            dateTime2.Path = new PropertyPath(TimeProperty);
            // DateConverter ignores the culture argument this sets and takes the weekday culture
            // from LanguagePackage instead.
            dateTime2.ConverterCulture = CultureInfo.CreateSpecificCulture("zh-CN");
            dateTime2.Converter = new DateConverter();
            this.TxtDate.SetBinding(TextBlock.TextProperty, dateTime2);
        }
        public DateTime Time
        {
            get { return (DateTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }
        private static void TimePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            // The is test is already false for null, so the null check adds nothing.
            if (sender != null && sender is ClockControl)
            {
                ClockControl clock = sender as ClockControl;
                clock.OnTimeUpdated((DateTime)arg.OldValue, (DateTime)arg.NewValue);
            }
        }

        public event RoutedPropertyChangedEventHandler<DateTime> TimeUpdated
        {
            add { AddHandler(ClockControl.TimeUpdatedEvent, value); }
            remove { RemoveHandler(ClockControl.TimeUpdatedEvent, value); }
        }

        /// <summary>
        /// Derived controls can override this to change or suppress the routed event raised on
        /// every Time change.
        /// </summary>
        protected virtual void OnTimeUpdated(DateTime oldValue, DateTime newValue)
        {
            RoutedPropertyChangedEventArgs<DateTime> args = new RoutedPropertyChangedEventArgs<DateTime>(oldValue, newValue, ClockControl.TimeUpdatedEvent);
            RaiseEvent(args);
        }

        public class TimeConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // A value that is not a DateTime throws here. ToLocalTime leaves a Local value
                // such as DateTime.Now unchanged, but treats an Unspecified value as UTC and
                // shifts it.
                DateTime dateTime = (DateTime)value;
                //转化为本地时间：
                return dateTime.ToLocalTime().ToShortTimeString();
            }
            /// <summary>
            /// Both bindings only push Time into TextBlock.Text, so ConvertBack is never needed and
            /// returns null.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }
        }
        public class DateConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                DateTime dateTime = ((DateTime)value).ToLocalTime();
                // The result is the short date in the thread's current culture, a space, then the
                // full weekday name in the language culture, such as Monday for an English
                // culture. An unknown culture name makes CreateSpecificCulture throw.
                return dateTime.ToShortDateString() + " " + dateTime.ToString("dddd", CultureInfo.CreateSpecificCulture(LanguagePackage.CurrentLanguageType));
            }
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return null;
            }
        }
    }
}
