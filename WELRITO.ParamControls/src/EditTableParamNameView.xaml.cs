/*
 * Provides a modal dialog for renaming one table inside a Table2dParam. The constructor builds the
 * popup and commands, then stores the table set, this table's id and the length cap, and only then
 * sets the name. Because the name is set last, it is truncated against the real cap. The view is
 * its own DataContext and gives Validate to the text box, which rejects names that fail the
 * general string check or match another table's name. ShowDialog returns true after Save and false
 * after Cancel.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using WELRITO.Controls;
using WELRITO.Data.BusinessData;
using GalaSoft.MvvmLight.Command;

namespace WELRITO.ParamControls
{
    public partial class EditTableParamNameView : UserControl, IDisposable, INotifyPropertyChanged
    {
        private WELRITO.Data.BusinessData.Table2dParam _table2dParam;
        private uint _uniqueId;
        private PopupWindow _currentPopupWindow;
        private ValidateResult _validationResult = new ValidateResult();

        public EditTableParamNameView(string tableName, uint guid, WELRITO.Data.BusinessData.Table2dParam table2dParam)
        {
            InitializeComponent();
            Init();
            this._table2dParam = table2dParam;
            this._uniqueId = guid;
            // MaxLen must be set before TableName; with the default cap of 1 a name like
            // "Pressure" would be cut to "P".
            this.MaxLen = table2dParam.MaxNameLen;
            this.TableName = tableName;
            this.DataContext = this;
            textBox.ValidationFunction = this.Validate;
        }

        /// <summary>
        /// Runs the generic string check first, and only if that passes scans the set for another
        /// table with the same name; the edited table itself is skipped by its UniqueId. The
        /// comparison uses string equality, so "Map" and "map" do not clash.
        /// </summary>
        public ValidateResult Validate()
        {
            _validationResult = ValidateDataFormat.ValidateString(this.TableName, false);
            if (_validationResult.IsCorrect && _table2dParam != null)
            {
                foreach (var item in _table2dParam.TableParams)
                {
                    if (item.UniqueId != this._uniqueId && item.Name == this.TableName)
                    {
                        _validationResult.ErrorType = ErrorTypeEnum.DuplicatedName;
                        break;
                    }
                }
            }
            return _validationResult;
        }

        private void Init()
        {
            _currentPopupWindow = new PopupWindow();
            _currentPopupWindow.Height = 200;
            _currentPopupWindow.Width = 400;
            _currentPopupWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.SaveCommand = new RelayCommand(this.OnSaveCommand);
            this.CancelCommand = new RelayCommand(this.OnCancelCommand);
        }

        public bool ShowDialog()
        {
            _currentPopupWindow.TitleName = DotNet.Language.LanguagePackage.FindKey("EditTable");
            _currentPopupWindow.SetCommonContent(this);
            // The window's nullable result is unwrapped, and the Save and Cancel handlers below
            // set it before closing.
            return _currentPopupWindow.ShowDialog().Value;
        }

        public void Close()
        {
            this.Dispose();
            _currentPopupWindow.Close();
        }
        public void Dispose()
        {
        }

        #region INotifyPropertyChanged Members
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Takes the property name from a lambda such as () =&gt; this.TableName; a body that is
        /// not a member access makes the cast yield null and throws.
        /// </summary>
        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            string name = (propertyExpression.Body as MemberExpression).Member.Name;
            this.OnPropertyChanged(name);
        }
        public virtual event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region properties
        private string _tableName = string.Empty;
        public string TableName
        {
            get
            {
                return _tableName;
            }
            // The value must not be null; with MaxLen 8, "TemperatureMap" is stored as "Temperat",
            // and listeners are notified with the truncated value.
            set
            {
                _tableName = value;
                if (value.Length > MaxLen)
                {
                    _tableName = value.Substring(0, MaxLen);
                }
                this.OnPropertyChanged(() => this.TableName);
            }
        }
        private int _maxLen = 1;
        public int MaxLen
        {
            get
            {
                return _maxLen;
            }
            set
            {
                _maxLen = value;
                this.OnPropertyChanged(() => this.MaxLen);
            }
        }
        //Commands
        public RelayCommand SaveCommand { get; private set; }
        public RelayCommand CancelCommand { get; private set; }
        #endregion

        #region Event
        /// <summary>
        /// Setting DialogResult first makes ShowDialog return true once the window closes.
        /// </summary>
        private void OnSaveCommand()
        {
            _currentPopupWindow.DialogResult = true;
            this.Close();
        }
        private void OnCancelCommand()
        {
            _currentPopupWindow.DialogResult = false;
            this.Close();
        }
        #endregion
    }
}
