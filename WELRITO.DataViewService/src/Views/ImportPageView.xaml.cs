using System.Windows.Controls;

namespace WELRITO.DataViewService.Views
{
    /// <summary>
    /// ImportPageView.xaml 的交互逻辑
    /// </summary>
    public partial class ImportPageView : Page
    {
        /// <summary>
        /// ImportPageView Constructor
        /// </summary>
        public ImportPageView()
        {
            // This loads the XAML markup, so named controls exist only after this call.
            InitializeComponent();
        }
    }
}
