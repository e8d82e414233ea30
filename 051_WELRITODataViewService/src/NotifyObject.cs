using System.ComponentModel;

namespace WELRITO.DataViewService
{
    /// <summary>
    /// Base of the view's data and view models: raises PropertyChanged for a property named by its
    /// callers.
    /// </summary>
    public abstract class NotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
