/*
 * Minimal INotifyPropertyChanged base. RaisePropertyChanged raises the event with the given name
 * when any handler is attached, so the name must match the bound property exactly.
 */
using System.ComponentModel;

namespace WELRITO.FileDataPretreatmentService.PretreatmenterViewModel
{
    public abstract class NotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
