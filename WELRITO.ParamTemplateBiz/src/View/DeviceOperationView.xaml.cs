/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELRITO.ParamTemplateBiz.View
{
    /// <summary>
    /// Interaction logic for DeviceOperationView.xaml
    /// </summary>
    public partial class DeviceOperationView : UserControl
    {
        public DeviceOperationView()
        {
            InitializeComponent();
        }
    }
}
