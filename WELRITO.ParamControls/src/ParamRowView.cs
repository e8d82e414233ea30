/*
 * View model for one row of parameters. It gives index-based and alias-based access to the
 * ParamBase list ParamRow, together with the row's selection state and the collection of parent
 * rows.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using WELRITO.Data.BusinessData;
using System.Linq;
namespace WELRITO.ParamControls
{
    /// <summary>
    /// 控制文件界面中行视图
    /// </summary>
    public class ParamRowView : ViewModelBase
    {
       

        public ParamBase this[int index]
        {
            get
            {
                // Forwards to the List indexer, so an index outside ParamRow throws
                // ArgumentOutOfRangeException.
                return ParamRow[index];
            }
            set
            {
                ParamRow[index] = value;
            }
        }


        public ParamBase this[string alias]
        {
            get
            {
                // Returns the first parameter whose Alias matches, or null when none does.
                return ParamRow.FirstOrDefault(x => x.Alias == alias);
            }
            set
            {
                var pb = ParamRow.FirstOrDefault(x => x.Alias == alias);
            }
        }


        bool _isSelected;
        /// <summary>
        /// 当前行是否被选中
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Raises the change even when the value is unchanged.
                _isSelected = value;                
                RaisePropertyChanged("IsSelected");
            }
        }

      

        ObservableCollection<ParamRowView> _parentRowViews;
        /// <summary>
        /// 其父节点
        /// </summary>
        public ObservableCollection<ParamRowView> ParentRowViews
        {
            get
            {
                return _parentRowViews;
            }
            set
            {
                _parentRowViews = value;
                RaisePropertyChanged("ParentRowViews");
            }
        }


        List<ParamBase> _paramRow=new List<ParamBase>();
        /// <summary>
        /// 行数据源 目前使用Alias
        /// </summary>
        public List<ParamBase> ParamRow
        {
            get
            {
                return _paramRow;
            }
            set
            {
                // Only replacing the list raises a change; adding to it or removing from it in
                // place sends no notification.
                this._paramRow = value;
                RaisePropertyChanged("ParamRow");
            }
        }

        /// <summary>
        /// Row has no change notification, so a binding won't see it being replaced.
        /// </summary>
        public RowItemParam Row { get; set; }
    }
}
