/*
 * Describes the errors found on one DBParam for display: its location (block, folder names, path),
 * its unit type with a looked-up description, int codes for error and repair types, description
 * lists, and lists of RangeErrorData for its ranges. ErrorDescription and RepairTypeDescription
 * are computed in their getters on every read from the code lists through the EnumDatas tables, so
 * what their setters store is replaced by the next read. Every setter raises a change
 * notification, some by name string and some by lambda.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using DBService.Common;

namespace DBService.DBData
{
    public class ParamErrorData : XmlStudioPropertyChanged
    {
        private DBParam                 _dbParam;
        private int                     _index;
        private string                  _dataUnitTypeDes;
        private string                  _duplicatesDes;
        private string                  _paramPath;
        private string                  _strBlockName;
        private string                  _firstFloderName;
        private string                  _secondFloderNamee;
        private int                     _dataUnitType;
        private string                  _errorDescription;
        private string                  _repairTypeDescription;
        private ObservableCollection<int>     _paramErrorTypeItems = new ObservableCollection<int>();
        private ObservableCollection<string>  _paramErrorDesItems = new ObservableCollection<string>();
        private ObservableCollection<int>     _paramRepairTypeItems = new ObservableCollection<int>();
        private ObservableCollection<string>  _paramRepairTypeDesItems = new ObservableCollection<string>();
        private List<RangeErrorData>          _errorParamRangeDatas = new List<RangeErrorData>();
        private List<RangeErrorData>          _paramRangeDatas = new List<RangeErrorData>();
        /// <summary>
        /// dbParam must not be null, since its DataUnitType is read at once; that assignment goes
        /// through the property so DataUnitTypeDes is filled too. The two code lists and
        /// ParamRangeDatas are replaced with new empty ones, while the description lists and
        /// ErrorParamRangeDatas keep their field initializers.
        /// </summary>
        public ParamErrorData(DBParam dbParam)
        {
            DbParam = dbParam;
            DataUnitType = dbParam.DataUnitType;
            ParamErrorType = new ObservableCollection<int>();
            ParamRepairType = new ObservableCollection<int>();
            ParamRangeDatas = new List<RangeErrorData>();
        }

        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }
        }

        public int DataUnitType
        {
            get { return _dataUnitType; }
            set
            {
                _dataUnitType = value;
                RaisePropertyChanged("DataUnitType");
                // The description only changes when the lookup yields non-empty text; otherwise
                // the previous description, null on first set, stays.
                string des = EnumDatas.DataUnitTypes[value];
                if (!string.IsNullOrEmpty(des))
                {
                    DataUnitTypeDes = des;
                }
            }
        }

        public string StrBlockName
        {
            get { return _strBlockName; }
            set
            {
                _strBlockName = value;
                RaisePropertyChanged("StrBlockName");
            }
        }

        public string FirstFloderName
        {
            get { return _firstFloderName; }
            set
            {
                _firstFloderName = value;
                RaisePropertyChanged("FirstFloderName");
            }
        }

        /// <summary>
        /// Reads and writes _secondFloderNamee, while the notification uses the property's name
        /// "SecondFloderName".
        /// </summary>
        public string SecondFloderName
        {
            get { return _secondFloderNamee; }
            set
            {
                _secondFloderNamee = value;
                RaisePropertyChanged("SecondFloderName");
            }
        }

        public DBParam DbParam
        {
            get { return _dbParam; }
            set
            {
                _dbParam = value;
                RaisePropertyChanged("DbParam");
            }
        }

        public string DataUnitTypeDes
        {
            set
            {
                _dataUnitTypeDes = value;
                this.RaisePropertyChanged(() => DataUnitTypeDes);
            }
            get { return _dataUnitTypeDes; }
        }

        public string DuplicatesDes
        {
            set
            {
                _duplicatesDes = value;
                this.RaisePropertyChanged(() => DuplicatesDes);
            }
            get { return _duplicatesDes; }
        }

        public string ParamPath
        {
            set
            {
                _paramPath = value;
                this.RaisePropertyChanged(() => ParamPath);
            }
            get { return _paramPath; }
        }

        public ObservableCollection<int> ParamErrorType
        {
            get { return _paramErrorTypeItems; }
            set
            {
                _paramErrorTypeItems = value;
                RaisePropertyChanged("ParamErrorType");
            }
        }

        public ObservableCollection<int> ParamRepairType
        {
            get { return _paramRepairTypeItems; }
            set
            {
                _paramRepairTypeItems = value;
                RaisePropertyChanged("ParamRepairType");
            }
        }

        public ObservableCollection<string> ParamErrorDesItems
        {
            get { return _paramErrorDesItems; }
            set
            {
                _paramErrorDesItems = value;
                this.RaisePropertyChanged(() => ParamErrorDesItems);
                // Builds "|first|second" from the new items, one assignment per item, each raising
                // ErrorDescription's notification; a later read of ErrorDescription rebuilds its
                // text from the ParamErrorType codes instead.
                ErrorDescription = string.Empty;
                for (int i = 0; i < value.Count; i++)
                {
                    ErrorDescription += string.Format("|{0}", value[i]);
                }
            }
        }

        public ObservableCollection<string> ParamRepairTypeDesItems
        {
            get { return _paramRepairTypeDesItems; }
            set
            {
                _paramRepairTypeDesItems = value;
                ErrorDescription = string.Empty;
                for (int i = 0; i < value.Count; i++)
                {
                    RepairTypeDescription += string.Format("|{0}", value[i]);
                }
                // Raised after the loop, whereas ParamErrorDesItems raises its own notification
                // before rebuilding.
                this.RaisePropertyChanged(() => ParamRepairTypeDesItems);
                
            }
        }

        public List<RangeErrorData> ParamRangeDatas
        {
            get { return _paramRangeDatas; }
            set
            {
                _paramRangeDatas = value;
                RaisePropertyChanged("ParamRangeDatas");
            }
        }

        public List<RangeErrorData> ErrorParamRangeDatas
        {
            get { return _errorParamRangeDatas; }
            set
            {
                _errorParamRangeDatas = value;
                RaisePropertyChanged("ErrorParamRangeDatas");
            }
        }

        public string ErrorDescription
        {
            get
            {
                // Example: codes 2 and 5 whose table entries are "A" and "B" build "；A；B", and
                // Substring(1) drops the one leading full-width semicolon to give "A；B"; codes
                // with empty entries are skipped, and an empty code list gives an empty string.
                _errorDescription = string.Empty;
                for (int i = 0; i < ParamErrorType.Count; i++)
                {
                    string des = EnumDatas.ErrorTypes[ParamErrorType[i]];
                    if (!string.IsNullOrEmpty(des))
                    {
                        _errorDescription += string.Format("；{0}", des);
                    }
                }
                if (!string.IsNullOrEmpty(_errorDescription))
                {
                    _errorDescription = _errorDescription.Substring(1);
                }
                return _errorDescription;
            }
            set
            {
                // The stored text lasts only until the next read rebuilds it, so the setter mainly
                // serves to raise the notification.
                _errorDescription = value;
                RaisePropertyChanged("ErrorDescription");
            }
        }

        public string RepairTypeDescription
        {
            get
            {
                _repairTypeDescription = string.Empty;
                for (int i = 0; i < ParamRepairType.Count; i++)
                {
                    string des = EnumDatas.RepairTypes[ParamRepairType[i]];
                    if (!string.IsNullOrEmpty(des))
                    {
                        // Repair descriptions are joined with '|', not the '；' used for errors.
                        _repairTypeDescription += string.Format("|{0}", des);
                    }
                }
                if (!string.IsNullOrEmpty(_repairTypeDescription))
                {
                    _repairTypeDescription = _repairTypeDescription.Substring(1);
                }
                return _repairTypeDescription;
            }
            set
            {
                // value must be at least one character long, since its first character is dropped
                // to strip a leading separator; an empty string or null throws.
                _repairTypeDescription = value.Substring(1);
                RaisePropertyChanged("RepairTypeDescription");
            }
        }
    }
}
