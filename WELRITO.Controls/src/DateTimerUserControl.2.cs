/*
 * Edits a date and time as six text-valued dependency properties, each shown by a templated
 * MathIntgerUpDown part named YearTb through SecTb, and keeps a combined DateTimeStr in step.
 * OnApplyTemplate finds the parts, gives each its range and subscribes UpdateIsCorrect to their
 * check results. Those results are folded into IsCorrect and its change event. A Year or Month
 * change recomputes the day limit and may reset Day, and any part change rebuilds DateTimeStr once
 * the control is loaded. The property getters return integer text via GetStringLen, so the
 * int.Parse calls on Year and Month always receive parseable input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WELRITO.Controls
{
    public class DateTimerUserControl : ContentControl
    {
        /// <summary>
        /// 验证结果发生变化
        /// </summary>
        public event IsCorrectChangedEvent OnIsCorrectChanged;
        /// <summary>
        /// 验证结果发生变化委托
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public delegate void IsCorrectChangedEvent(object sender, ValueChangedEventArgs<bool> e);
        /// <summary>
        /// Year and Month share MonthPropertyChanged; Day, Hour, Minute and Second share
        /// DateTimerPropertyChanged; DateTimeStr has no callback.
        /// </summary>
        public static readonly DependencyProperty DateTimeStrProperty;
        public static readonly DependencyProperty YearProperty;
        public static readonly DependencyProperty MonthProperty;
        public static readonly DependencyProperty DayProperty;
        public static readonly DependencyProperty HourProperty;
        public static readonly DependencyProperty MinuteProperty;
        public static readonly DependencyProperty SecondProperty;
        /// <summary>
        /// Months with 31 days; _smallMon holds those with 30, and any month in neither list, 2
        /// included, gets the February rule.
        /// </summary>
        private List<int> _bigMon = new List<int>() { 1, 3, 5, 7, 8, 10, 12 };
        private List<int> _smallMon = new List<int>() { 4, 6, 9, 11 };
        static DateTimerUserControl()
        {
            // DateTimeStr starts as "2017" and becomes a full timestamp only after a part changes
            // on a loaded control.
            DateTimeStrProperty = DependencyProperty.Register("DateTimeStr", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("2017"));
            YearProperty = DependencyProperty.Register("Year", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("2017", MonthPropertyChanged));
            MonthProperty = DependencyProperty.Register("Month", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("1", MonthPropertyChanged));
            DayProperty = DependencyProperty.Register("Day", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("1", DateTimerPropertyChanged));
            HourProperty = DependencyProperty.Register("Hour", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("1", DateTimerPropertyChanged));
            MinuteProperty = DependencyProperty.Register("Minute", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("0", DateTimerPropertyChanged));
            SecondProperty = DependencyProperty.Register("Second", typeof(string), typeof(DateTimerUserControl), new PropertyMetadata("0", DateTimerPropertyChanged));

            // Makes WPF look up the default style, and so the template with the named parts, under
            // this type's key rather than ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimerUserControl), new FrameworkPropertyMetadata(typeof(DateTimerUserControl)));
        }
        /// <summary>
        /// Template parts; a part missing from the template leaves its field null, and every use
        /// checks for that first.
        /// </summary>
        MathIntgerUpDown _YearTb = null, _MonTb = null, _DayTb = null, _HourTb = null, _MinTb = null, _SecTb = null;


        public string DateTimeStr
        {
            get
            {
                string str = (string)GetValue(DateTimeStrProperty);
                return str;
            }
            set { SetValue(DateTimeStrProperty, value); }
        }
        /// <summary>
        /// The getters normalise the stored text; bindings to YearProperty and the others see the
        /// raw stored value instead.
        /// </summary>
        public string Year
        {
            get
            {
                string str = (string)GetValue(YearProperty);
                return GetStringLen(str, 2);
            }
            set { SetValue(YearProperty, value); }
        }
        public string Month
        {
            get
            {
                string str = (string)GetValue(MonthProperty);
                return GetStringLen(str, 2);
            }
            set { SetValue(MonthProperty, value); }
        }
        public string Day
        {
            get
            {
                string str = (string)GetValue(DayProperty);
                return GetStringLen(str, 2);
            }
            set { SetValue(DayProperty, value); }
        }
        public string Hour
        {
            get
            {
                string str = (string)GetValue(HourProperty);
                return GetStringLen(str, 2);
            }
            set { SetValue(HourProperty, value); }
        }
        public string Minute
        {
            get
            {
                string str = (string)GetValue(MinuteProperty);
                return GetStringLen(str, 2);
            }
            set { SetValue(MinuteProperty, value); }
        }
        public string Second
        {
            get
            {
                string str = (string)GetValue(SecondProperty);
                return GetStringLen(str, 2);
            }
            set { SetValue(SecondProperty, value); }
        }


        /// <summary>
        /// Starts false, so no event fires until all six parts exist and UpdateIsCorrect first
        /// finds every check passing.
        /// </summary>
        private bool _isCorrect = false;
        /// <summary>
        /// 输入是否都正确
        /// </summary>
        public bool IsCorrect
        {
            get { return _isCorrect; }
            set
            {
                bool oldV = _isCorrect;
                _isCorrect = value;
                // Fires only on a real change, so repeated evaluations with the same outcome stay
                // silent.
                if (OnIsCorrectChanged != null && oldV != value)
                {
                    OnIsCorrectChanged(this, new ValueChangedEventArgs<bool>() { NewValue = value, OldValue = oldV });
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooking the previous part first keeps a re-applied template from leaving the old
            // box calling UpdateIsCorrect.
            if (_YearTb != null) { _YearTb.OnCheckResultChanged -= new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect); }
            // A missing part yields null and the setup below is skipped; a part of another type
            // makes this cast throw.
            _YearTb = (MathIntgerUpDown)this.GetTemplateChild("YearTb");
            if (_YearTb != null)
            {
                _YearTb.MinValue = 0;
                _YearTb.MaxValue = 9999;
                _YearTb.OnCheckResultChanged += new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect);

            }
            if (_MonTb != null) { _MonTb.OnCheckResultChanged -= new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect); }
            _MonTb = (MathIntgerUpDown)this.GetTemplateChild("MonTb");
            if (_MonTb != null)
            {
                _MonTb.MinValue = 1;
                _MonTb.MaxValue = 12;
                _MonTb.OnCheckResultChanged += new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect);

            }
            if (_DayTb != null) { _DayTb.OnCheckResultChanged -= new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect); }
            _DayTb = (MathIntgerUpDown)this.GetTemplateChild("DayTb");
            if (_DayTb != null)
            {
                _DayTb.MinValue = 1;
                // The limit comes from the current Month and Year: Year "2020" with Month "2"
                // gives 29, Year "2019" gives 28. Later changes go through MonthChanged.
                if (_bigMon.Contains(int.Parse(Month))) _DayTb.MaxValue = 31;
                else if (_smallMon.Contains(int.Parse(Month))) _DayTb.MaxValue = 30;
                else if (int.Parse(Year) % 4 == 0) _DayTb.MaxValue = 29;
                else _DayTb.MaxValue = 28;
                _DayTb.OnCheckResultChanged += new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect);

            }
            if (_HourTb != null) { _HourTb.OnCheckResultChanged -= new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect); }
            _HourTb = (MathIntgerUpDown)this.GetTemplateChild("HourTb");
            if (_HourTb != null)
            {
                _HourTb.MinValue = 0;
                _HourTb.MaxValue = 23;
                _HourTb.OnCheckResultChanged += new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect);

            }
            if (_MinTb != null) { _MinTb.OnCheckResultChanged -= new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect); }
            _MinTb = (MathIntgerUpDown)this.GetTemplateChild("MinTb");
            if (_MinTb != null)
            {
                _MinTb.MinValue = 0;
                _MinTb.MaxValue = 59;
                _MinTb.OnCheckResultChanged += new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect);

            }
            if (_SecTb != null) { _SecTb.OnCheckResultChanged -= new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect); }
            _SecTb = (MathIntgerUpDown)this.GetTemplateChild("SecTb");
            if (_SecTb != null)
            {
                _SecTb.MinValue = 0;
                _SecTb.MaxValue = 59;
                _SecTb.OnCheckResultChanged += new MathUpDownBase<int>.CheckResultChangedEvent(UpdateIsCorrect);

            }
        }



        /// <summary>
        /// Builds zero-padded option text from min to max inclusive. For example, (1, 12) gives
        /// "01" to "12". Values already length digits long stay as they are, and min greater than
        /// max gives an empty list.
        /// </summary>
        private List<string> CreateSelectItems(int min, int max, int length = 2)
        {
            List<string> items = new List<string>();
            for (int i = min; i <= max; i++)
            {
                string val = i.ToString();
                if (val.Length < length) val = val.PadLeft(length, '0');
                items.Add(val);
            }
            return items;
        }

        /// <summary>
        /// Runs after Year or Month changes. The arguments only serve the equality check, because
        /// the limit is recomputed from the Year and Month getters. A year change therefore passes
        /// years here.
        /// </summary>
        private void MonthChanged(int oldValue, int newValue)
        {
            //去重
            if (oldValue == newValue || _DayTb == null) return;
            // Same rule as in OnApplyTemplate; the starting 30 is always overwritten.
            int maxDays = 30;
            if (_bigMon.Contains(int.Parse(Month))) maxDays = 31;
            else if (_smallMon.Contains(int.Parse(Month))) maxDays = 30;
            else if (int.Parse(Year) % 4 == 0) maxDays = 29;
            else maxDays = 28;
            _DayTb.MaxValue = maxDays;
            // Example: if the day box holds 31 and Month becomes 4, the limit is 30 and Day goes
            // back to "1". That set in turn rebuilds DateTimeStr through DateTimerPropertyChanged.
            if (_DayTb.Value > maxDays) Day = "1";
        }
        private void DateTimerChanged()
        {
            // Skipped until the control is loaded, so earlier sets leave DateTimeStr as it is.
            // With the defaults, the padded getters give 2017-01-01 01:00:00.
            if (IsLoaded) DateTimeStr = string.Format("{0}-{1}-{2} {3}:{4}:{5}", Year, Month, Day, Hour, Minute, Second);
        }
        /// <summary>
        /// Year/Month改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MonthPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DateTimerUserControl datetimerUc = sender as DateTimerUserControl;
            // Empty old or new text is ignored, so clearing a box neither recomputes the day limit
            // nor rebuilds DateTimeStr.
            if (datetimerUc == null || string.IsNullOrEmpty(e.OldValue.ToString()) || string.IsNullOrEmpty(e.NewValue.ToString())) return;
            // For a Year change these hold years, not months.
            int oldMon = Convert.ToInt32(e.OldValue), newMon = Convert.ToInt32(e.NewValue);
            datetimerUc.MonthChanged(oldMon, newMon);
            datetimerUc.DateTimerChanged();
        }
        /// <summary>
        /// Day/Hour/Minute/Second 改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void DateTimerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DateTimerUserControl datetimerUc = sender as DateTimerUserControl;
            datetimerUc.DateTimerChanged();
        }

        /// <summary>
        /// Ignores which box raised the change and re-evaluates all six CheckResult values
        /// together, so IsCorrect is true only when every part passes.
        /// </summary>
        private void UpdateIsCorrect(object sender, ValueChangedEventArgs<bool> e)
        {
            if (_YearTb == null || _MonTb == null || _DayTb == null || _HourTb == null || _MinTb == null || _SecTb == null) return;
            if (_YearTb.CheckResult && _MonTb.CheckResult && _DayTb.CheckResult && _HourTb.CheckResult && _MinTb.CheckResult && _SecTb.CheckResult)
            {
                IsCorrect = true;
            }
            else
            {
                IsCorrect = false;
            }
        }
        /// <summary>
        /// Returns the parsed number padded to len digits: "5" reads back as "05", while "2017" and
        /// "-5" stay whole.
        /// </summary>
        private string GetStringLen(string int32Str, int len)
        {
            int val = 0;
            // When parsing fails val stays 0, so the result is "0" without padding.
            bool flag = int.TryParse(int32Str, out val);
            string result = val.ToString();
            if (flag)
            {
                result = result.PadLeft(len, '0');
            }
            return result;
        }
    }
}
