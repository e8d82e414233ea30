/*
 * A loading overlay that shows or hides itself according to AllowShow, after an optional wait of
 * ShowTime milliseconds, and shows LoadTips in the textTip element. A change to AllowShow or
 * ShowTime starts a background task that sleeps for the wait and then applies the visibility
 * through the control's Dispatcher, because only the UI thread may touch the element.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.Controls
{
	public partial class Loading : UserControl
	{
		/// <summary>
		/// The default tip is looked up from the language package once, when the type is
		/// initialised, so every instance starts with the same text until LoadTips is set.
		/// </summary>
		public static readonly DependencyProperty LoadTipsProperty = DependencyProperty.Register("LoadTips", typeof(string), typeof(Loading), new PropertyMetadata(DotNet.Language.LanguagePackage.FindKey("WaittingLoad"), new PropertyChangedCallback(OnLoadTipsPropertyChanged)));

        /// <summary>
        /// A change to ShowTime also runs ShowByTime, so setting it while AllowShow is already true
        /// reveals the control after the new wait.
        /// </summary>
        public static readonly DependencyProperty ShowTimeProperty = DependencyProperty.Register("ShowTime", typeof(int), typeof(Loading), new PropertyMetadata(new PropertyChangedCallback(OnShowTimePropertyChanged)));

        public static readonly DependencyProperty AllowShowProperty = DependencyProperty.Register("AllowShow", typeof(bool), typeof(Loading),
                                                              new PropertyMetadata(false, new PropertyChangedCallback(OnAllowShowPropertyChanged)));


        private static object AllowShowCoerceValueCallBack(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
                Loading item = d as Loading;
                if ((bool)baseValue)
                {
                    item.Visibility = Visibility.Visible;
                }
                else
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }
            return baseValue;
        }

        private static object LoadTipsCoerceValueCallBack(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
                Loading item = d as Loading;
                item.textTip.Text = baseValue.ToString();
            }

            return baseValue;
        }

        public Loading()
        {
            this.InitializeComponent();
            
        }


        /// <summary>
        /// Captures ShowTime on the UI thread before the background task starts, because dependency
        /// properties cannot be read from another thread. After the wait the control is made
        /// visible only if AllowShow is true at that moment.
        /// </summary>
        private void ShowByTime() {
            var showTime = ShowTime;
            Task.Factory.StartNew(() =>
            {
                if (showTime > 0)
                    System.Threading.Thread.Sleep(showTime);
                // Invoke blocks the worker until the UI thread has run the check, and AllowShow is
                // read there because it is a dependency property bound to the UI thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (this.AllowShow)
                        this.Visibility = Visibility.Visible;
                }));
            });
        }
        /// <summary> 是否显示加载控件 </summary>
        public bool AllowShow
        {
            get { return (bool)GetValue(AllowShowProperty); }
            set
            {
                SetValue(AllowShowProperty, value);
            }
        }

        /// <summary> 加载过程执行时间 </summary>
        public int ShowTime
        {
            get { return (int)GetValue(ShowTimeProperty); }
            set { SetValue(ShowTimeProperty, value); }
        }

        public string LoadTips
        {
            get { return (string)GetValue(LoadTipsProperty); }
            set { SetValue(LoadTipsProperty, value); }
        }
        private static void OnShowTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Loading loading = (d as Loading);
            loading.ShowByTime();
        }
        

        private static void OnLoadTipsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Loading item = d as Loading;
            // Copies each new value straight into textTip, so the text tracks LoadTips whether it
            // is set locally or through a binding.
            item.textTip.Text = (string)e.NewValue;
        }
       
        
        /// <summary>
        /// 设置AllowShow后的处理
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnAllowShowPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as Loading;
            // The Dispatcher and ShowTime are read here, on the UI thread, because the worker task
            // must not read dependency properties.
            var dispatcher = item.Dispatcher;
            var showTime = item.ShowTime;
            Task.Factory.StartNew(() =>
            {
                if (showTime > 0)
                    System.Threading.Thread.Sleep(showTime);
                dispatcher.Invoke(new Action(() =>
                {
                    // The task applies the value captured from e.NewValue, not the current
                    // AllowShow, so hiding waits ShowTime just as showing does, and each change
                    // applies its own value when its wait ends.
                    item.Visibility = ((bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed);
                }));
            });
        }
    }
}
