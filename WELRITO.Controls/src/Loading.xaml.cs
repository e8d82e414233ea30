/*
 * Overlay that shows a tip text while something loads. Setting AllowShow starts a task that waits
 * ShowTime milliseconds and then, on the UI dispatcher, shows or hides the control to match the
 * new value. Setting ShowTime starts a similar delayed task that can only show the control, and
 * only if AllowShow is still true when the wait ends. LoadTips is copied into the textTip element
 * whenever it changes.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading.Tasks;
using DotNet.Language;

namespace WELRITO.Controls
{
    /// <summary>
    /// 仪器控件显示加载
    /// 使用方式：
    /// 1 AllowShow 绑定显示是否可显示
    /// 2 ShowTime属性：显示等待几许时间后显示，显示等待后，比较好满足当有操作可以返回，否则要等待，再
    ///  操作，用户体验差；ShowTime==0时，直接显示，ShowTime>0时随行线程等待ShowTime时间后再将控件
    ///  显示。
    /// 3 LoadTips 属性：可以自定义显示等到提示内容
    /// </summary>
    public partial class Loading : UserControl
    {
        /// <summary>
        /// 是否显示该控件
        /// </summary>
        public bool AllowShow
        {
            get
            {
                return (bool)GetValue(AllowShowProperty);
            }
            set
            {
                SetValue(AllowShowProperty, value);
            }
        }

        public static readonly DependencyProperty AllowShowProperty =
           DependencyProperty.Register("AllowShow", typeof(bool), typeof(Loading), new PropertyMetadata(false, OnAllowShowPropertyChanged, null));

        /// <summary>
        /// The default tip text is looked up once, when the type's static fields are initialised,
        /// so a later language switch does not change the default.
        /// </summary>
        public static readonly DependencyProperty LoadTipsProperty =
        DependencyProperty.Register("LoadTips", typeof(string), typeof(Loading), new PropertyMetadata(LanguagePackage.FindKey("WaittingLoad"), OnLoadTipsPropertyChanged, null));

        /// <summary>
        /// No default is given, so ShowTime starts at 0 and the delay is skipped until a positive
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty ShowTimeProperty = DependencyProperty.Register("ShowTime", typeof(Int32), typeof(Loading), new PropertyMetadata(OnShowTimePropertyChanged));

        public Loading()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 采用线程异步方式，等待ShowTime时间后再显示控件
        /// </summary>
        private void ShowByTime()
        {
            // ShowTime is read here on the UI thread because the task runs on a pool thread, which
            // cannot read this control's dependency properties.
            var showTime = ShowTime;
            // 线程异步方式 访问控件
            Task.Factory.StartNew(() =>
            {
                if (showTime > 0) Thread.Sleep(showTime);

                this.Dispatcher.Invoke(new Action(() =>
                {
                    // AllowShow is checked only after the wait, so hiding during the delay wins;
                    // this path never collapses the control.
                    if (AllowShow) Visibility = System.Windows.Visibility.Visible;
                }));
            });
        }
        /// <summary>
        /// ShowTime 等待时间后显示控件
        /// </summary>
        public int ShowTime
        {
            get
            {
                return (int)GetValue(ShowTimeProperty);
            }
            set
            {
                SetValue(ShowTimeProperty, value);
            }
        }
        /// <summary>
        /// 显示内容
        /// </summary>
        public string LoadTips
        {
            get
            {
                return (string)GetValue(LoadTipsProperty);
            }
            set
            {
                SetValue(LoadTipsProperty, value);
            }
        }

        private static object AllowShowCoerceValueCallBack(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
                var thisControl = d as Loading;
                if ((bool)baseValue)
                {
                    thisControl.Visibility = Visibility.Visible;
                }
                else
                {
                    thisControl.Visibility = Visibility.Collapsed;
                }
            }
            return baseValue;
        }

        private static object LoadTipsCoerceValueCallBack(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
                var thisControl = d as Loading;
                thisControl.textTip.Text = baseValue.ToString();
            }

            return baseValue;
        }

        private static void OnShowTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisControl = d as Loading;
            thisControl.ShowByTime();
        }

        private static void OnLoadTipsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisControl = d as Loading;
            // Only changes reach this callback, so textTip keeps its XAML text until LoadTips is
            // first set.
            thisControl.textTip.Text = (string)e.NewValue;
        }

        private static void OnAllowShowPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thisControl = d as Loading;
            var thisDispatcher = thisControl.Dispatcher;
            // The dispatcher and delay are captured before the task starts for the same thread
            // reason as in ShowByTime; with ShowTime 500, setting AllowShow to false hides the
            // control after half a second, not at once.
            var thisShowTime = thisControl.ShowTime;
            // 线程异步方式 访问控件
            Task.Factory.StartNew(() =>
            {
                if (thisShowTime > 0) Thread.Sleep(thisShowTime);

                thisDispatcher.Invoke(new Action(() =>
                {
                    // The value comes from the change arguments, not a fresh read, so each task
                    // applies the value that started it even if AllowShow changed again meanwhile.
                    thisControl.Visibility = ((bool)e.NewValue) ? Visibility.Visible : Visibility.Collapsed;
                }));
            });
        }
    }
}
