/*
 * Hosts a data grid owned by its view model inside a window, and shows or hides a busy overlay
 * when messenger broadcasts arrive. The constructor takes the view model from the DataContext set
 * during InitializeComponent, adds the view model's DataGrid to row 1 and applies the
 * DataGridStyle resource, then subscribes to the fast-program loading token. Each tuple sent on
 * that token drives ShowSaveLoading on the UI thread. Dispose detaches the grid, has the locator
 * clean up the view model and drops the subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DotNet.Language;
using DotNet.Log4Net.LogBuilder;

using WELRITO.ParamControls;
using WELRITO.ParamControls.Helpers;
using WELRITO.Framework;
using WELRITO.Protocol;
using WELRITO.Controls;
using WELRITO.Communication;
using WELRITO.Data.BusinessData;

using GalaSoft.MvvmLight.Threading;
using WELRITO.CommonControls.BusyIndicatorCtrl;
using GalaSoft.MvvmLight.Messaging;

namespace WELRITO.ParamTemplateBiz
{
    public partial class FastProgramView : GFramework.BlankWindow.BlankWindow, IDisposable
    {
        /// <summary>
        /// Read once from the view model in the constructor.
        /// </summary>
        TemplateBase template = null;
        FastProgramViewModel fastProgramVM = null;

        public FastProgramView()
        {
            InitializeComponent();
            this.process.Cancel += Loading_Cancel;

            // Relies on InitializeComponent having set the DataContext to a FastProgramViewModel;
            // the cast throws for any other type.
            fastProgramVM = (FastProgramViewModel)this.DataContext;
            try
            {
                // A WPF element can have only one visual parent, so Add throws if the view model's
                // grid is still attached elsewhere; the empty catch lets construction continue in
                // that case.
                this.grid.Children.Add(fastProgramVM.DataGrid);
            }
            catch (Exception) { }
            // Row indexes are zero-based, so this is the second row of the host grid.
            this.fastProgramVM.DataGrid.SetValue(Grid.RowProperty, 1);
            var style = this.TryFindResource("DataGridStyle") as Style;
            this.fastProgramVM.DataGrid.Style = style;

            template = fastProgramVM.CurrentTemplateBase;
            // Each message is (show, text): Item1 true shows the overlay with Item2 as its text,
            // and false hides it.
            Messenger.Default.Register<Tuple<bool, string>>(this, ParamMessengerToken.MessengerTip.FastProgramLoadingTip, ShowSaveLoading);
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

                    // Once the window has been unloaded, a hide message also ends the
                    // subscription, so the messenger stops calling into this view.
                    if (!this.IsLoaded)
                        Messenger.Default.Unregister<Tuple<bool, string>>(this, ParamMessengerToken.MessengerTip.FastProgramLoadingTip, ShowSaveLoading);
                }
            });
        }

        private void Loading_Cancel(object sender, EventArgs e)
        {
            // Cancel only clears the indicator's busy state; no work is stopped here.
            process.IsBusy = false;
        }

        public void Dispose()
        {
            this.grid.Children.Clear();
            // Clearing the children first removes the view model's DataGrid from this window
            // before the locator cleans up that view model.
            TemplateViewModelLocator.CleanupFastProgramViewModel();
            Messenger.Default.Unregister<Tuple<bool, string>>(this, ParamMessengerToken.MessengerTip.FastProgramLoadingTip, ShowSaveLoading);
        }
    }
}
