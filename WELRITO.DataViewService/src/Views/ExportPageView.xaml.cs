using System.Windows.Controls;

namespace WELRITO.DataViewService.Views
{
    /// <summary>
    /// ExportPageView.xaml 的交互逻辑
    /// </summary>
    public partial class ExportPageView : Page
    {
        /// <summary>
        /// ExportPageView Constructor
        /// </summary>
        public ExportPageView()
        {
            // This loads the XAML markup, so named controls exist only after this call.
            InitializeComponent();
        }
    }
}
