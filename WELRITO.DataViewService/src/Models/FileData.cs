/*
 * A bindable container for one file's data, held in three observable collections: parameter pages,
 * tables and 2D table blocks. The constructor gives each property an empty collection, so bindings
 * and adds work before anything is assigned. Replacing a whole collection through a setter raises
 * PropertyChanged under the property's name, so bound views switch to the new instance. Adding or
 * removing items is reported by the ObservableCollection itself. Setters store null as given.
 */
using System.Collections.ObjectModel;
using WELRITO.FileDataPretreatmentService.PretreatmenterViewModel;

namespace WELRITO.DataViewService.Models
{
    /// <summary>
    /// 文本数据类
    /// </summary>
    public class FileData : NotifyObject
    {
        private ObservableCollection<ParamPageInfo> _paramPagesData;
        private ObservableCollection<TableInfo> _tablesData;
        private ObservableCollection<Table2DInfo> _table2DsData;

        public FileData()
        {
            _paramPagesData = new ObservableCollection<ParamPageInfo>();
            _tablesData = new ObservableCollection<TableInfo>();
            _table2DsData = new ObservableCollection<Table2DInfo>();
        }
        /// <summary>
        /// 参数集
        /// </summary>
        public ObservableCollection<ParamPageInfo> ParamPagesData
        {
            get
            {
                return _paramPagesData;
            }
            set
            {
                _paramPagesData = value;
                this.RaisePropertyChanged("ParamPagesData");
            }
        }

        /// <summary>
        /// 参数表
        /// </summary>
        public ObservableCollection<TableInfo> TablesData
        {
            get
            {
                return _tablesData;
            }
            set
            {
                _tablesData = value;
                this.RaisePropertyChanged("TablesData");
            }
        }

        /// <summary>
        /// 数据表block
        /// </summary>
        public ObservableCollection<Table2DInfo> Table2DsData
        {
            get
            {
                return _table2DsData;
            }
            set
            {
                _table2DsData = value;
                this.RaisePropertyChanged("Table2DsData");
            }
        }

    }
}
