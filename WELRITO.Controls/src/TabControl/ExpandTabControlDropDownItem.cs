/*
 * Backs one drop-down entry that stands for a tab. Every property setter raises PropertyChanged so
 * bindings follow it. IsChecked first asks the owning ExpandTabControl to recompute its check-all
 * state. The three move commands only forward this item to callbacks supplied through SetMoveUp,
 * SetMoveDown and SetMoveTop. Without a callback, a command does nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace WELRITO.Controls.TabControl
{
    /// <summary>
    /// 多标签下拉框子项
    /// </summary>
    internal class ExpandTabControlDropDownItem : INotifyPropertyChanged
    {
        private int _id;
        public ExpandTabControl Owner { get; set; }
        public int ID
        {
            get { return _id; }
            set
            {
                this._id = value;
                this.RaisePropertyChanged("ID");
            }
        }


        private bool _isChecked;
        private string _header;
        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                this._header = value;
                this.RaisePropertyChanged("Header");
            }
        }
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                this._isChecked = value;

                // The owner is called before PropertyChanged and after the field is written, so it
                // already reads the new value. The four-argument constructor sets Owner before
                // IsChecked for this reason. The ExpandTabItem constructor leaves Owner null, so
                // no owner update happens there.
                if (Owner != null) Owner.UpdateDropDownItemsCheckAll();

                this.RaisePropertyChanged("IsChecked");
            }
        }

        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        private bool _canMoveTopChecked;
        public bool CanMoveTopChecked
        {
            get { return _canMoveTopChecked; }
            set
            {
                _canMoveTopChecked = value;
                RaisePropertyChanged("CanMoveTopChecked");
            }
        }

        /// <summary>
        /// Injected by the owner. Keeping them as delegates lets one owner reorder its list without
        /// each item knowing the list.
        /// </summary>
        private Action<ExpandTabControlDropDownItem> moveUp;
        private Action<ExpandTabControlDropDownItem> moveDown;
        private Action<ExpandTabControlDropDownItem> moveTop;

        public ICommand MoveUpCommand { get; set; }
        public ICommand MoveDownCommand { get; set; }
        public ICommand MoveTopCommand { get; set; }

        public ExpandTabControlDropDownItem()
        {
            // RelayCommand without a can-execute predicate is always enabled, even when no
            // callback has been set.
            this.MoveUpCommand = new RelayCommand(MoveUp);
            this.MoveDownCommand = new RelayCommand(MoveDown);
            this.MoveTopCommand = new RelayCommand(MoveTop);
        }

        public ExpandTabControlDropDownItem(ExpandTabControl owner, int id, string header, bool ischecked)
            : this()
        {
            Owner = owner;
            ID = id;
            Header = header;
            IsChecked = ischecked;
        }

        public ExpandTabControlDropDownItem(ExpandTabItem item)
            : this()
        {
            try
            {
                // ID comes from the tab item's hash code, so matching items by ID relies on that
                // value staying the same for the item.
                ID = item.GetHashCode();
                IsChecked = false;
                dynamic dy = item.Tag;
                // The dynamic lookup throws at run time if Tag is null or has no Name member. The
                // catch then falls back to the tab's Header. A null Header would throw from the
                // catch and out of the constructor.
                Header = dy.Name;
            }
            catch
            {
                Header = item.Header.ToString();
            }
        }

        /// <summary>
        /// 设定向上移动事件方法
        /// </summary>
        /// <param name="action"></param>
        public void SetMoveUp(Action<ExpandTabControlDropDownItem> action)
        {
            this.moveUp = action;
        }

        /// <summary>
        /// 设定向下移动事件方法
        /// </summary>
        /// <param name="action"></param>
        public void SetMoveDown(Action<ExpandTabControlDropDownItem> action)
        {
            this.moveDown = action;
        }

        /// <summary>
        /// 设定移动到顶部事件方法
        /// </summary>
        /// <param name="action"></param>
        public void SetMoveTop(Action<ExpandTabControlDropDownItem> action)
        {
            this.moveTop = action;
        }

        private void MoveUp()
        {
            if (moveUp != null) this.moveUp(this);
        }

        private void MoveDown()
        {
            if (moveDown != null) this.moveDown(this);
        }

        private void MoveTop()
        {
            if (moveTop != null) this.moveTop(this);
        }


        #region 通知事件绑定支持

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass the property name as a string, and it must match exactly for bindings to
        /// refresh.
        /// </summary>
        public void RaisePropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
