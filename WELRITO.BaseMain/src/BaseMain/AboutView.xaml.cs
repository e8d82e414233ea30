using System.Windows;
using WELRITO.Service;

namespace WELRITO.BaseMain
{
    /// <summary>
    /// The about box MainView opens: the program's version and the RCDB version it carries.
    /// </summary>
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
            Title = System.Windows.Forms.Application.ProductName;
            txtVersion.Text = "Version: " + VersionInfo.Version;
            txtRcdbVersion.Text = "RCDB: " + VersionInfo.RCDBVersion;
        }
    }
}
