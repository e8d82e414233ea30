/*
 * Frequency-reading page that scales its inner container to the screen, shows message boxes and a
 * busy overlay when messenger broadcasts arrive, and enables or disables the parent's tab items.
 * Init runs from the constructor and subscribes to size and enabled changes and to the
 * simple-message and loading tokens. DoUnloaded removes all four subscriptions. Dispose calls
 * DoUnloaded and then has the locator clean up the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;
using GalaSoft.MvvmLight.Messaging;
using DotNet.Log4Net.LogBuilder;

using WELRITO.ParamControls;
using WELRITO.Framework.Helpers;
using WELRITO.Controls;
using WELRITO.Data;
using WELRITO.ParamControls.Helpers;
using System.Windows.Media.Effects;
using WELRITO.CommonControls.BusyIndicatorCtrl;

namespace WELRITO.ParamTemplateBiz
{
    public partial class ReadFrequencyView : UserControl, IDisposable
    {
        public ReadFrequencyView()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {
            this.SizeChanged += ReadFrequencyView_SizeChanged;
            this.IsFreeFlag.IsEnabledChanged += IsFreeFlag_IsEnabledChanged;

            Messenger.Default.Register<CMessage>(this, ParamMessengerToken.MessengerTip.SimpleMessageBox, ShowMessage);
            Messenger.Default.Register<Tuple<bool, string>>(this, ParamMessengerToken.MessengerTip.LoadingTip, ShowSaveLoading);

            Logger.Info("ReadFrequencyView Loaded...");
        }

        /// <summary>
        /// UserControl拥有窗口被卸载时响应
        /// </summary>
        public void DoUnloaded()
        {
            // Subscriptions are made only in the constructor, so after DoUnloaded a reloaded
            // instance no longer reacts to size, enable or message events.
            this.SizeChanged -= ReadFrequencyView_SizeChanged;
            this.IsFreeFlag.IsEnabledChanged -= IsFreeFlag_IsEnabledChanged;

            Messenger.Default.Unregister<CMessage>(this, ParamMessengerToken.MessengerTip.SimpleMessageBox, ShowMessage);
            Messenger.Default.Unregister<Tuple<bool, string>>(this, ParamMessengerToken.MessengerTip.LoadingTip, ShowSaveLoading);

            Logger.Info("ReadFrequencyView DoUnloaded...");
        }

        /// <summary>
        /// UserControl调用地方响应
        /// </summary>
        public void Dispose()
        {
            DoUnloaded();
            TemplateViewModelLocator.CleanupReadFrequencyViewModel();
            Logger.Info("ReadFrequencyView Disposed...");
        }

        private void ReadFrequencyView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Converts the actual size into ResolutionHelper units; e.g. a control 2160 pixels
            // high on a 2160-pixel screen with a helper height of 1080 gives a container height of
            // 2160 * 1080 / 2160 = 1080.
            this.viewContainer.Height = e.NewSize.Height * ResolutionHelper.GetInstance.Height / SystemParameters.PrimaryScreenHeight;
            this.viewContainer.Width = e.NewSize.Width * ResolutionHelper.GetInstance.Width / SystemParameters.PrimaryScreenWidth;
        }

        private void IsFreeFlag_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Walks up from this control to the tab control named expandTabControl; if none is
            // found, nothing changes.
            ExpandTabControl tabControl = ViewHelper.GetParentObject<ExpandTabControl>(this, "expandTabControl");
            if (tabControl != null)
            {
                foreach (object o in tabControl.Items)
                {
                    // Items that are not ExpandTabItem are skipped.
                    ExpandTabItem b = o as ExpandTabItem;
                    if (b != null)
                    {
                        // When the flag becomes enabled, every tab item is enabled; when it is
                        // disabled, all items except tabRadio are disabled.
                        if ((bool)e.NewValue)
                            b.IsEnabled = true;
                        else
                        {
                            if (b.Name != "tabRadio")//仅“电台”页签保留
                                b.IsEnabled = false;
                        }
                    }
                }
            }
        }

        private void ShowMessage(CMessage e)
        {
            // Shown without an owner window; the text, caption, buttons and icon all come from the
            // message.
            CMessageBox.Show(e.Message, e.Caption, e.CMessageBoxButton, e.CMessageBoxImage, false, false, null);
        }

        private void ShowSaveLoading(Tuple<bool, string> loadTips)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (loadTips.Item1)
                {
                    this.loading.IsBusy = true;
                    this.loading.Visibility = Visibility.Visible;
                    this.loading.Text = loadTips.Item2;
                }
                else
                {
                    this.loading.IsBusy = false;
                    this.loading.Visibility = Visibility.Collapsed;

                    // After the control has been unloaded, a hide message also removes the loading
                    // subscription.
                    if (!this.IsLoaded)
                        Messenger.Default.Unregister<Tuple<bool, string>>(this, ParamMessengerToken.MessengerTip.LoadingTip, ShowSaveLoading);
                }
            });
        }
    }
}
