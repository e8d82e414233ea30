using System;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    /// <summary>
    /// Date and time input of the parameter editor (DataUnitControlFactory binds a six-part date
    /// parameter's UI value to DateTime, two way). Written from its callers: a DatePicker whose
    /// picked day replaces the date part of DateTime and keeps its time of day.
    /// </summary>
    public class CalendarPicker : DatePicker
    {
        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime?), typeof(CalendarPicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => ((CalendarPicker)d).SelectedDate = ((DateTime?)e.NewValue)?.Date));

        public CalendarPicker()
        {
            SelectedDateChanged += (s, e) =>
            {
                if (SelectedDate == null)
                    return;
                TimeSpan time = DateTime.HasValue ? DateTime.Value.TimeOfDay : TimeSpan.Zero;
                DateTime? picked = SelectedDate.Value.Date + time;
                if (picked != DateTime)
                    DateTime = picked;
            };
        }

        public DateTime? DateTime
        {
            get { return (DateTime?)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }
    }
}
