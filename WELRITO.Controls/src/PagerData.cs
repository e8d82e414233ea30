/*
 * One page number in the pager's list, whose selection is linked to its owning DataPagerControl.
 * Setting IsSelected to true reports the page to the owner, which may change CurrentPage and
 * rebuild the whole list.
 */
using System.ComponentModel;

namespace WELRITO.Controls
{
    public class PagerData : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        private DataPagerControl _owner = null;
        public PagerData(int i, DataPagerControl sender)
        {
            Page = i;
            IsSelected = false;
            _owner = sender;
        }

        private bool _isSelected;

        public int Page { get; set; }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Repeated writes of the same value do nothing. This is what stops the rebuild
                // loop when UpdatePager reselects the current page.
                if (_isSelected != value)
                {
                    if (value && _owner != null)
                    {
                        // The owner is told before the field changes. A real page change replaces
                        // the item list during this call, and only then is this now-replaced item
                        // marked selected.
                        _owner.PagerIndexChanged(Page);
                    }
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }
    }
}
