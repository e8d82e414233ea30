/*
 * Holds a list of tables and the one currently shown, and raises change notifications for both so
 * bindings can follow. Assigning a non-empty list to TablesData also makes its first table the
 * current one.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WELRITO.DataIntegrityService;

namespace WELRITO.DataViewService.Models
{
    public class Table2DInfo : BaseData
    {
        public Table2DInfo()
        {
            _tablesData = new ObservableCollection<TableInfo>();
            // CurrentTable starts as an empty table rather than null, so bindings have an object
            // to read until data is assigned.
            _currentTable = new TableInfo();
            MoveLeftCommand = new RelayCommand( OnMoveLeft);
            MoveRightCommand = new RelayCommand( OnMoveRight);
            Type = DataType.Table2D;
        }

        #region Public properties

      
        private ObservableCollection<TableInfo> _tablesData;

        public ObservableCollection<TableInfo> TablesData
        {
            get { return _tablesData; }
            set
            {
                _tablesData = value;
                // Only a non-null, non-empty list resets CurrentTable. Assigning null or an empty
                // list leaves the previous CurrentTable in place, even though it may no longer be
                // in the list.
                if (_tablesData != null && _tablesData.Count() !=0)
                {
                    // CurrentTable is set through its property, so its change notification is
                    // raised before the one for TablesData.
                    CurrentTable = _tablesData.FirstOrDefault();
                }
                RaisePropertyChanged("TablesData");
            }
        }

        private TableInfo _currentTable;

        public TableInfo CurrentTable
        {
            get { return _currentTable; }
            set
            {
                _currentTable = value;
                RaisePropertyChanged("CurrentTable");
            }
        }

        public ICommand MoveLeftCommand { get; private set; }
        public ICommand MoveRightCommand { get; private set; }

        #endregion

        #region private methods

        private void OnMoveLeft()
        {
            
        }

        private void OnMoveRight()
        {
            
        }

        #endregion
    }
}
