/*
 * Code-behind whose constructor loads the control's XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace WELRITO.ParamControls
{
    public partial class UIPageBusinessStructSelectCtl : UserControl
    {
        public UIPageBusinessStructSelectCtl()
        {
            InitializeComponent();
        }
    }
}
