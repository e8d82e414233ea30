using System.Windows;
using System.Windows.Controls;

namespace WELRITO.ParamTemplateBiz
{
    /// <summary>
    /// Interaction logic for DevicePageView.xaml
    /// </summary>
    public partial class DevicePageView : UserControl
    {
        public DevicePageView()
        {
            // Loads the empty grid declared in DevicePageView.xaml; nothing else runs.
            InitializeComponent();
        }
    }
}
