using System.Windows.Controls;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Interaction logic for SearchResultView.xaml
    /// </summary>
    public partial class SearchResultView : UserControl
    {
        public SearchResultView()
        {
            // Only loads the XAML layout, which is an empty grid.
            InitializeComponent();
        }
    }
}
