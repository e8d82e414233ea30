/*
 * A page model that holds a bindable collection of DbUiGroup items plus a parent category id,
 * display type and modify time. Each setter stores its value and raises a change notification
 * through the inherited base.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using DBService.Common;
using System.Windows;

namespace DBService.DBData
{
    /// <summary>
    /// 一级分组页面
    /// </summary>
    public class DbUiPage : UiBaseData
    {
        public ObservableCollection<DbUiGroup> Groups
        {
            get { return _groups; }
            set
            {
                _groups = value;
                RaisePropertyChanged(() => Groups);
            }
        }
        private int _parentCategoryId;
        private PageDisplayType _displaytype;
        private DateTime _modifytime;

        public int ParentCategoryId
        {
            set { _parentCategoryId = value; RaisePropertyChanged(() => ParentCategoryId); }
            get { return _parentCategoryId; }
        }

        public PageDisplayType DisplayType
        {
            get { return _displaytype; }
            set { _displaytype = value; RaisePropertyChanged(() => DisplayType); }
        }

        public DateTime ModifyTime 
        {
            get { return _modifytime; }
            // The name is passed as a string literal rather than a lambda, so renaming the
            // property requires updating this text by hand.
            set { _modifytime = value; RaisePropertyChanged("ModifyTime"); }
        }

        /// <summary>
        /// Starts as an empty collection, so Groups is non-null unless it is replaced with null.
        /// The Groups setter swaps the whole collection.
        /// </summary>
        private ObservableCollection<DbUiGroup> _groups = new ObservableCollection<DbUiGroup>();

        public DbUiPage() { }
    }
}
