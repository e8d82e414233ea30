/*
 * A dialog window that closes when a bool message tagged MessageInfo.ChooseClose arrives through
 * the MVVM Light default messenger, and uses that value as its dialog result. It subscribes when
 * the window loads and drops all its messenger registrations when it unloads.
 */
using WELRITO.FileDataPretreatmentService.Pretreatment.PretreatmenterViewModel;

namespace WELRITO.FileDataPretreatmentService
{
    /// <summary>
    /// ADPretreatTopCntIsOverView.xaml 的交互逻辑
    /// </summary>
    public partial class ADPretreatTopCntIsOverView : WELRITO.Controls.BaseDialogWindow
    {
        public ADPretreatTopCntIsOverView()
        {
            InitializeComponent();
            this.Loaded += (sender, e) =>
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<bool>(this, MessageInfo.ChooseClose, isOK =>
                {
                    // DialogResult is assigned only when it differs from the message value. Close
                    // then runs in either case.
                    if (this.DialogResult != isOK)
                    {
                        this.DialogResult = isOK;
                    }

                    this.Close();
                });
            };

            this.Unloaded += (sender, e) =>
            {
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
            };
        }

        /// <summary>
        /// This has the shape of a routed event handler. It registers the same close handler that
        /// the Loaded lambda registers.
        /// </summary>
        private void RegisterCloseMessage(object sender, System.Windows.RoutedEventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<bool>(this, MessageInfo.ChooseClose, isOK =>
            {
                if (this.DialogResult != isOK)
                {
                    this.DialogResult = isOK;
                }

                this.Close();
            });
        }

        private void UnregisterMessages(object sender, System.Windows.RoutedEventArgs e)
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }
    }
}
