/*
 * A bindable model for one table: header strings, rows as parameter groups in TableData, the
 * subset of rows currently displayed in ShowItems, extra rows in AttachData, a checked flag and a
 * validation result. The constructor creates every collection and the validation result, so none
 * starts null. Edits to the header collection are reported as a TableHeader property change, just
 * as replacing the whole collection is.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using System.Collections.Specialized;

namespace WELRITO.DataViewService.Models
{
    public class TableInfo: BaseData
    {
        #region Constructor

        public TableInfo()
        {
            _tableHeader = new ObservableCollection<string>();
            _tableData = new ObservableCollection<ParamGroupInfo>();
            _showItems = new ObservableCollection<ParamGroupInfo>();
            _attachData = new ObservableCollection<ParamGroupInfo>();
            _validationResult = new ValidationResult();
            Type = DataType.Table;
            // This subscription is made only on the collection created here. Adding headers one by
            // one, as Table2DViewModel does, raises TableHeader for each add.
            _tableHeader.CollectionChanged += new NotifyCollectionChangedEventHandler(_tableHeader_CollectionChanged);
        }

        void _tableHeader_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("TableHeader");
        }

        #endregion

        #region Public properties

        private ObservableCollection<string> _tableHeader;

        public ObservableCollection<string> TableHeader
        {
            get { return _tableHeader; }
            set
            {
                // The new collection is not hooked to _tableHeader_CollectionChanged, so later
                // edits to it raise no TableHeader notification.
                _tableHeader = value;
                RaisePropertyChanged("TableHeader");
            }
        }

        private ObservableCollection<ParamGroupInfo> _tableData;

        public ObservableCollection<ParamGroupInfo> TableData
        {
            get { return _tableData; }
            set
            {
                _tableData = value;
                RaisePropertyChanged("TableData");
            }
        }

        private ObservableCollection<ParamGroupInfo> _attachData;

        public ObservableCollection<ParamGroupInfo> AttachData
        {
            get { return _attachData; }
            set
            {
                _attachData = value;
                RaisePropertyChanged("AttachData");
            }
        }

        private ObservableCollection<ParamGroupInfo> _showItems;

        /// <summary>
        /// OneDGroupView assigns this from TableData: either a new collection holding the rows of
        /// the current page, or TableData itself.
        /// </summary>
        public ObservableCollection<ParamGroupInfo> ShowItems
        {
            get { return _showItems; }
            set
            {
                _showItems = value;
                RaisePropertyChanged("ShowItems");
            }
        }

        private bool _isChecked;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Starts as a passed result (Result true) with no error text.
        /// </summary>
        private ValidationResult _validationResult;

        public ValidationResult ValidationResult
        {
            get { return _validationResult; }
            set
            {
                _validationResult = value;
                RaisePropertyChanged("ValidationResult");
            }
        }
        #endregion
    }
}
