/*
 * A user control that exposes an image address as ImageUrl and makes itself its own DataContext,
 * so its XAML binds straight to that property.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// Interaction logic for ImageShowUserControl.xaml
    /// </summary>
    public partial class ImageShowUserControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string _imageUrl;

        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                if (_imageUrl != value)
                {
                    _imageUrl = value;
                }
                // PropertyChanged is raised on every set, even when the value is unchanged, so
                // bindings re-read ImageUrl on each assignment.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ImageUrl"));
                }
            }
        }

        public ImageShowUserControl()
        {
            InitializeComponent();
            this.DataContext = this;
        }
    }
}
