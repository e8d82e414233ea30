/*
 * Edits a date and time through six templated up/down parts and keeps a formatted string in
 * DateTimeStr. Each part is a string dependency property whose getter pads the number to at least
 * two digits. Year and Month changes go through MonthPropertyChanged, which resizes the day range
 * before rebuilding the string; Day, Hour, Minute and Second rebuild the string directly.
 * OnApplyTemplate sets each part's range and subscribes UpdateIsCorrect, which combines the six
 * parts' check results into IsCorrect and raises OnIsCorrectChanged when that flag flips.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
    public class DateTimerUserControl : ContentControl
    {
        static DateTimerUserControl()
        {
            // Overriding the default style key makes WPF look up this control's template in a
            // style keyed by its type, and the named parts come from that template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimerUserControl), new FrameworkPropertyMetadata(typeof(DateTimerUserControl)));
        }

        /// <summary>
        /// Has no change callback and is written only by DateTimerChanged, so setting it from
        /// outside does not update the six parts.
        /// </summary>
        public static readonly DependencyProperty DateTimeStrProperty = DependencyProperty.Register("DateTimeStr", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("2017"));

        /// <summary>
        /// Year shares the month callback because February's length depends on the year, so a year
        /// change must also recompute the day limit.
        /// </summary>
        public static readonly DependencyProperty YearProperty = DependencyProperty.Register("Year", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("2017", new PropertyChangedCallback(MonthPropertyChanged)));

        public static readonly DependencyProperty MonthProperty = DependencyProperty.Register("Month", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("1", new PropertyChangedCallback(MonthPropertyChanged)));

        /// <summary>
        /// Day and the time fields only rebuild DateTimeStr; they never change another part's
        /// range.
        /// </summary>
        public static readonly DependencyProperty DayProperty = DependencyProperty.Register("Day", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("1", new PropertyChangedCallback(DateTimerPropertyChanged)));

        public static readonly DependencyProperty HourProperty = DependencyProperty.Register("Hour", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("1", new PropertyChangedCallback(DateTimerPropertyChanged)));

        public static readonly DependencyProperty MinuteProperty = DependencyProperty.Register("Minute", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("0", new PropertyChangedCallback(DateTimerPropertyChanged)));

        public static readonly DependencyProperty SecondProperty = DependencyProperty.Register("Second", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("0", new PropertyChangedCallback(DateTimerPropertyChanged)));

        /// <summary>
        /// 大月
        /// </summary>
        private List<int> _bigMon = new List<int>() { 1, 3, 5, 7, 8, 10, 12 };

        /// <summary>
        /// 小月
        /// </summary>
        private List<int> _smallMon = new List<int>() { 4, 6, 9, 11 };

        /// <summary>
        /// Template parts assigned in OnApplyTemplate; each stays null if the template has no part
        /// of that name, and every use checks for null.
        /// </summary>
        private MathIntgerUpDown _YearTb = null;
        private MathIntgerUpDown _MonTb = null;
        private MathIntgerUpDown _DayTb = null;
        private MathIntgerUpDown _HourTb = null;
        private MathIntgerUpDown _MinTb = null;
        private MathIntgerUpDown _SecTb = null;

        /// <summary>
        /// Raised from the IsCorrect setter only when the value actually changes.
        /// </summary>
        public event IsCorrectChangedEvent OnIsCorrectChanged;

        public delegate void IsCorrectChangedEvent(object sender, ValueChangedEventArgs<bool> e);

        public string DateTimeStr
        {
            get
            {
                return (string)GetValue(DateTimeStrProperty);
            }
            set
            {
                SetValue(DateTimeStrProperty, value);
            }
        }

        public string Year
        {
            get
            {
                var str = (string)GetValue(YearProperty);

                // Padding never shortens, so a stored "2017" stays "2017" and a stored "5" reads
                // as "05".
                return GetStringLen(str, 2);
            }
            set
            {
                SetValue(YearProperty, value);
            }
        }

        public string Month
        {
            get
            {
                var str = (string)GetValue(MonthProperty);
                // Month "1" reads as "01"; text that is not an integer reads as "0" (see
                // GetStringLen).
                return GetStringLen(str, 2);
            }
            set
            {
                SetValue(MonthProperty, value);
            }
        }

        public string Day
        {
            get
            {
                var str = (string)GetValue(DayProperty);
                return GetStringLen(str, 2);
            }
            set
            {
                SetValue(DayProperty, value);
            }
        }

        public string Hour
        {
            get
            {
                var str = (string)GetValue(HourProperty);
                return GetStringLen(str, 2);
            }
            set
            {
                SetValue(HourProperty, value);
            }
        }

        public string Minute
        {
            get
            {
                var str = (string)GetValue(MinuteProperty);
                return GetStringLen(str, 2);
            }
            set
            {
                SetValue(MinuteProperty, value);
            }
        }

        public string Second
        {
            get
            {
                var str = (string)GetValue(SecondProperty);
                return GetStringLen(str, 2);
            }
            set
            {
                SetValue(SecondProperty, value);
            }
        }

        private bool _isCorrect;
        /// <summary>
        /// 指示控件内文本是否符合要求
        /// </summary>
        public bool IsCorrect
        {
            get
            {
                return _isCorrect;
            }
            set
            {
                // The field is always updated, but the event fires only when a handler is attached
                // and the value differs, so assigning the same value again raises nothing.
                var oldValue = _isCorrect;
                _isCorrect = value;
                if (OnIsCorrectChanged != null)
                {
                    if (oldValue != value)
                    {
                        OnIsCorrectChanged(this, new ValueChangedEventArgs<bool>() { NewValue = value, OldValue = oldValue });
                    }
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unsubscribing from the previous part before fetching the new one means a re-applied
            // template leaves no handler on an old part and no second handler on a reused one.
            if (_YearTb != null)
            {
                _YearTb.OnCheckResultChanged -= UpdateIsCorrect;
            }
            // GetTemplateChild returns null when the name is absent, which the check below
            // tolerates; a part of another type makes this cast throw.
            _YearTb = (MathIntgerUpDown)GetTemplateChild("YearTb");
            if (_YearTb != null)
            {
                _YearTb.MinValue = 0;
                _YearTb.MaxValue = 9999;
                _YearTb.OnCheckResultChanged += UpdateIsCorrect;
            }

            if (_MonTb != null)
            {
                _MonTb.OnCheckResultChanged -= UpdateIsCorrect;
            }
            _MonTb = (MathIntgerUpDown)GetTemplateChild("MonTb");
            if (_MonTb != null)
            {
                _MonTb.MinValue = 1;
                _MonTb.MaxValue = 12;
                _MonTb.OnCheckResultChanged += UpdateIsCorrect;
            }

            if (_DayTb != null)
            {
                _DayTb.OnCheckResultChanged -= UpdateIsCorrect;
            }
            _DayTb = (MathIntgerUpDown)GetTemplateChild("DayTb");
            if (_DayTb != null)
            {
                _DayTb.MinValue = 1;
                // The day limit is seeded from the current Month and Year because MonthChanged
                // only runs on later changes. Months in neither list get 29 when Year is divisible
                // by 4 and 28 otherwise, e.g. Year 2024 gives 29 and 2023 gives 28.
                if (_bigMon.Contains(int.Parse(this.Month)))
                    _DayTb.MaxValue = 31;
                else if (_smallMon.Contains(int.Parse(this.Month)))
                    _DayTb.MaxValue = 30;
                else if (int.Parse(this.Year) % 4 == 0)
                    _DayTb.MaxValue = 29;
                else
                    _DayTb.MaxValue = 28;
                _DayTb.OnCheckResultChanged += UpdateIsCorrect;
            }

            if (_HourTb != null)
            {
                _HourTb.OnCheckResultChanged -= UpdateIsCorrect;
            }
            _HourTb = (MathIntgerUpDown)GetTemplateChild("HourTb");
            if (_HourTb != null)
            {
                _HourTb.MinValue = 0;
                _HourTb.MaxValue = 23;
                _HourTb.OnCheckResultChanged += UpdateIsCorrect;
            }

            if (_MinTb != null)
            {
                _MinTb.OnCheckResultChanged -= UpdateIsCorrect;
            }
            _MinTb = (MathIntgerUpDown)GetTemplateChild("MinTb");
            if (_MinTb != null)
            {
                _MinTb.MinValue = 0;
                _MinTb.MaxValue = 59;
                _MinTb.OnCheckResultChanged += UpdateIsCorrect;
            }

            if (_SecTb != null)
            {
                _SecTb.OnCheckResultChanged -= UpdateIsCorrect;
            }
            _SecTb = (MathIntgerUpDown)GetTemplateChild("SecTb");
            if (_SecTb != null)
            {
                _SecTb.MinValue = 0;
                _SecTb.MaxValue = 59;
                _SecTb.OnCheckResultChanged += UpdateIsCorrect;
            }
        }

        /// <summary>
        /// Builds zero-padded labels from min to max inclusive, e.g. (1, 3) gives "01", "02", "03";
        /// numbers already at least length long are unchanged, and min greater than max yields an
        /// empty list.
        /// </summary>
        private List<string> CreateSelectItems(int min, int max, int length = 2)
        {
            var items = new List<string>();

            for (int i = min; i <= max; i++)
            {
                var strI = i.ToString();
                if (strI.Length < length)
                    strI = strI.PadLeft(length, '0');
                items.Add(strI);
            }

            return items;
        }

        /// <summary>
        /// Called for both Month and Year changes with the changed property's old and new numbers,
        /// so equal values skip the work.
        /// </summary>
        private void MonthChanged(int oldValue, int newValue)
        {
            if (oldValue == newValue) return;

            // 更新每月最大天数
            if (_DayTb == null) return;
            // Reads the current Month and Year properties rather than the arguments, so the limit
            // is the same whichever of the two changed.
            int day = 30;
            if (_bigMon.Contains(int.Parse(this.Month)))
                day = 31;
            else if (_smallMon.Contains(int.Parse(this.Month)))
                day = 30;
            else if (int.Parse(this.Year) % 4 == 0)
                day = 29;
            else
                day = 28;
            _DayTb.MaxValue = day;
            // A day beyond the new limit falls back to "1": with Day 31, switching Month from 1 to
            // 4 sets the limit to 30 and resets Day, whose own callback then rebuilds DateTimeStr.
            if (_DayTb.Value > day) this.Day = "1";
        }

        private void DateTimerChanged()
        {
            // Changes made before the control is loaded are not formatted, so DateTimeStr keeps
            // its earlier value, "2017" by default, until a change arrives after loading.
            if (!IsLoaded) return;

            // Uses the padded getters: Year "2017", Month "1", Day "5", Hour "9", Minute "0",
            // Second "7" give "2017-01-05 09:00:07".
            this.DateTimeStr = String.Format("{0}-{1}-{2} {3}:{4}:{5}", this.Year, this.Month, this.Day, this.Hour, this.Minute, this.Second);
        }

        private static void MonthPropertyChanged(DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var thisControl = sender as DateTimerUserControl;

            // Empty old or new text skips both the day-limit update and the rebuild; any other
            // text that is not an integer makes Convert.ToInt32 below throw FormatException.
            if (thisControl != null
                && !string.IsNullOrEmpty(e.OldValue.ToString())
                && !string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                int oldValue = Convert.ToInt32(e.OldValue);
                int newValue = Convert.ToInt32(e.NewValue);
                thisControl.MonthChanged(oldValue, newValue);
                thisControl.DateTimerChanged();
            }
        }

        private static void DateTimerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var thisControl = sender as DateTimerUserControl;

            thisControl.DateTimerChanged();
        }

        /// <summary>
        /// 控件内显示的文本都符合要求时返回true
        /// </summary>
        private void UpdateIsCorrect(object sender, ValueChangedEventArgs<bool> e)
        {
            // If any of the six parts is missing, IsCorrect keeps its previous value instead of
            // being recomputed.
            if (_YearTb != null &&
                _MonTb != null &&
                _DayTb != null &&
                _HourTb != null &&
                _MinTb != null &&
                _SecTb != null)
            {
                // A single part failing its check makes the whole control incorrect.
                if (_YearTb.CheckResult &&
                    _MonTb.CheckResult &&
                    _DayTb.CheckResult &&
                    _HourTb.CheckResult &&
                    _MinTb.CheckResult &&
                    _SecTb.CheckResult)
                {
                    IsCorrect = true;
                }
                else
                {
                    IsCorrect = false;
                }
            }
        }

        private string GetStringLen(string int32Str, int len)
        {
            // TryParse leaves int32 at 0 on failure, so unparseable text returns "0" unpadded,
            // while parsed text is re-rendered and padded, e.g. "007" becomes "07" with len 2.
            int int32 = 0;
            var result = Int32.TryParse(int32Str, out int32);
            string resultStr = int32.ToString();
            if (result)
            {
                resultStr = resultStr.PadLeft(len, '0');
            }
            return resultStr;
        }
    }
}
