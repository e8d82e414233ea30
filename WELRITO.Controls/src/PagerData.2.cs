/*
 * Represents one page number in the pager's list and reports IsSelected changes through
 * INotifyPropertyChanged. Selecting an item tells its owning DataPagerControl to switch to that
 * page.
 */
using System.ComponentModel;

namespace WELRITO.Controls
{
    /// <summary>
    /// 页码集合
    /// </summary>
    public class PagerData : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 拥有者
        /// </summary>
        private DataPagerControl _owner = null;

        /// <summary>
        /// 当前ListBoxItem是否被选中
        /// </summary>
        private bool _isSelected;

        public PagerData(int i, DataPagerControl sender)
        {
            Page = i;
            // _isSelected already starts false and the owner is assigned afterwards, so
            // construction never calls back into the pager.
            this.IsSelected = false;
            _owner = sender;
        }

        /// <summary>
        /// 页码
        /// </summary>
        public int Page { get; set; }

        /// <summary>
        /// 当前ListBoxItem是否被选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    // Only a change to true notifies the owner, and it does so before storing the
                    // value: the pager sets CurrentPage and rebuilds its list with new items, and
                    // this old item is marked selected afterwards.
                    if (value)
                    {
                        if (_owner != null)
                        {
                            _owner.PagerIndexChanged(this.Page);
                        }
                    }
                    _isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                }
            }
        }
    }
}
