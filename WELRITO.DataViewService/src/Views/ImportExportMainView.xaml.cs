/*
 * Code-behind for a dialog window derived from BaseDialogWindow; its constructor only loads the
 * layout defined in XAML through InitializeComponent.
 */
using WELRITO.Controls;
using WELRITO.DataViewService.Models;
using WELRITO.DataViewService.Models.Message;

namespace WELRITO.DataViewService.Views
{
    /// <summary>
    /// ImportExportView.xaml
    /// </summary>
    public partial class ImportExportMainView : BaseDialogWindow
    {
        /// <summary>
        /// ImportExportView Constructor
        /// </summary>
        public ImportExportMainView()
        {
            InitializeComponent();
        }
    }
}
