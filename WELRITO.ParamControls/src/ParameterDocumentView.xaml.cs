/*
 * Creates a new ParameterDocumentViewModel for each view instance and sets it as DataContext, so
 * the XAML bindings resolve against that model.
 */
using System.Windows.Controls;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Interaction logic for ParameterDocumentView.xaml
    /// </summary>
    public partial class ParameterDocumentView : UserControl
    {
        public ParameterDocumentView()
        {
            InitializeComponent();

            var vm = new ParameterDocumentViewModel();

            this.DataContext = vm;
        }
    }
}
