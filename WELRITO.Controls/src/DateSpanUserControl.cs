/*
 * A templated WPF control that edits a duration as day, hour, minute and second fields and
 * publishes them joined into one string. The four string dependency properties share one change
 * callback, which rebuilds DateTimeStr in the form "dd hh:mm:ss" once the control is loaded. Each
 * CLR getter zero-pads its stored value to two digits. OnApplyTemplate finds the four up-down
 * parts by name and sets their ranges. Changes made before loading do not reach DateTimeStr until
 * a later property change.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
   /// <summary>
    /// 日，时，分，秒设置
   /// </summary>
    public class DateSpanUserControl : ContentControl
    {
        /// <summary>
        /// Template parts fetched in OnApplyTemplate; each stays null if the template has no part
        /// of that name.
        /// </summary>
        MathIntgerUpDown _DayTb = null;
        MathIntgerUpDown _HourTb = null;
        MathIntgerUpDown _MinTb = null;
        MathIntgerUpDown _SecTb = null;

        /// <summary>
        /// The default "0000" does not follow the "dd hh:mm:ss" form written by DateTimerChanged
        /// and holds until the first change after loading.
        /// </summary>
        public static readonly DependencyProperty DateTimeStrProperty =
            DependencyProperty.Register("DateTimeStr", typeof(string), typeof(DateSpanUserControl),
            new PropertyMetadata("0000"));

        /// <summary>
        /// 组合后的时间字符串
        /// </summary>
        public string DateTimeStr
        {
            get { return (string)GetValue(DateTimeStrProperty); }
            set { SetValue(DateTimeStrProperty, value); }
        }

        /// <summary>
        /// The dependency property stores the raw string as set; only the CLR getter below pads it,
        /// so code reading the value through GetValue sees it unpadded.
        /// </summary>
        public static readonly DependencyProperty DayProperty =
           DependencyProperty.Register("Day", typeof(string), typeof(DateSpanUserControl),
           new PropertyMetadata("0", DateTimerPropertyChanged));

        /// <summary>
        /// 天
        /// </summary>
        public string Day
        {
            get
            {
                string day = (string)GetValue(DayProperty);
                return GetStringLen(day, 2);
            }
            set { SetValue(DayProperty, value); }
        }

        /// <summary>
        /// Hour defaults to "1", while the other three fields default to "0".
        /// </summary>
        public static readonly DependencyProperty HourProperty =
            DependencyProperty.Register("Hour", typeof(string), typeof(DateSpanUserControl),
            new PropertyMetadata("1", DateTimerPropertyChanged));

        /// <summary>
        /// 时
        /// </summary>
        public string Hour
        {
            get
            {
                string hour = (string)GetValue(HourProperty);
                return GetStringLen(hour, 2);
            }
            set { SetValue(HourProperty, value); }
        }

        public static readonly DependencyProperty MinuteProperty =
            DependencyProperty.Register("Minute", typeof(string), typeof(DateSpanUserControl),
            new PropertyMetadata("0", DateTimerPropertyChanged));

        /// <summary>
        /// 分
        /// </summary>
        public string Minute
        {
            get
            {
                string minute = (string)GetValue(MinuteProperty);
                return GetStringLen(minute, 2);
            }
            set { SetValue(MinuteProperty, value); }
        }

        public static readonly DependencyProperty SecondProperty =
            DependencyProperty.Register("Second", typeof(string), typeof(DateSpanUserControl),
            new PropertyMetadata("0", DateTimerPropertyChanged));

        /// <summary>
        /// 秒
        /// </summary>
        public string Second
        {
            get
            {
                string second = (string)GetValue(SecondProperty);
                return GetStringLen(second, 2);
            }
            set { SetValue(SecondProperty, value); }
        }

        /// <summary>
        ///  应用模板后
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Ranges set here are days 0 to 31, hours 0 to 23, and minutes and seconds 0 to 59; a
            // missing part is skipped.
            _DayTb = (MathIntgerUpDown)GetTemplateChild("DayTb");
            if (_DayTb != null)
            {
                _DayTb.MinValue = 0;

                _DayTb.MaxValue = 31;
            }
            _HourTb = (MathIntgerUpDown)GetTemplateChild("HourTb");
            if (_HourTb != null)
            {
                _HourTb.MinValue = 0;

                _HourTb.MaxValue = 23;
            }

            _MinTb = (MathIntgerUpDown)GetTemplateChild("MinTb");
            if (_MinTb != null)
            {
                _MinTb.MinValue = 0;

                _MinTb.MaxValue = 59;
            }

            _SecTb = (MathIntgerUpDown)GetTemplateChild("SecTb");
            if (_SecTb != null)
            {
                _SecTb.MinValue = 0;

                _SecTb.MaxValue = 59;
            }
        }

        /// <summary>
        /// 时间发生改变
        /// </summary>
        private void DateTimerChanged()
        {
            // Skips updates before Loaded, for example when markup sets initial values, so
            // DateTimeStr keeps its previous value until a later change.
            if (!IsLoaded)
                return;
            // Example: Day "3", Hour "7", Minute "5", Second "45" gives "03 07:05:45".
            DateTimeStr = string.Format("{0} {1}:{2}:{3}", Day, Hour, Minute, Second);
        }

        /// <summary>
        ///  获取整型长度字符串
        /// </summary>
        private string GetStringLen(string int32Str, int len)
        {
            // Parses the text as an integer; on success pads it to len with zeros, so "7" becomes
            // "07" while "123" stays "123". On failure, for null, empty or non-numeric text, int32
            // stays 0 and "0" is returned without padding.
            int int32 = 0;

            bool istruey = Int32.TryParse(int32Str, out int32);

            string str = int32.ToString();
            if (istruey)
            {
                str = str.PadLeft(len, '0');
            }
            return str;
        }

        static DateSpanUserControl()
        {
            // Makes WPF look up the default style, and with it the template holding the named
            // parts, by this type instead of ContentControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateSpanUserControl),
                new FrameworkPropertyMetadata(typeof(DateSpanUserControl)));
        }

        private static void DateTimerPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Callback shared by the four time properties, each registered on this class, so
            // sender is a DateSpanUserControl.
            var userControl = sender as DateSpanUserControl;

            userControl.DateTimerChanged();
        }
    }
}
