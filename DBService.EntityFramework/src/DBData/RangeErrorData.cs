/*
 * Records the errors found on one range value of a parameter: the DbDefaultRangeValue given to the
 * constructor, a DBParam, a ParamRangeDetail, a path and a language type, plus int error and
 * repair codes. LanguageType's setter fills LanguageDescription from EnumDatas.LanguageTypes, and
 * both description getters rebuild their text from the code lists on every read, joining entries
 * with a full-width '；'. Setters raise change notifications for bound views.
 */
using System.Collections.ObjectModel;
using DBService.Common;

namespace DBService.DBData
{
    public class RangeErrorData : XmlStudioPropertyChanged
    {
        private DBParam                 _dbParam;
        private int                     _index;
        private int                     _languageType;
        private string                  _languageDescription;
        private string                  _paramPath;
        private ParamRangeDetail        _rangeDetail;
        private DbDefaultRangeValue     _dbRangeValue;
        private string                  _errorDescription;
        private string                  _repairTypeDescription;
        private ObservableCollection<int>     _rangeErrorTypeItems = new ObservableCollection<int>();
        private ObservableCollection<int>     _rangeRepairTypeItems = new ObservableCollection<int>();

        public DBParam DbParam
        {
            get { return _dbParam; }
            set
            {
                _dbParam = value;
                this.RaisePropertyChanged(() => DbParam);
            }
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

        public int LanguageType
        {
            get { return _languageType; }
            set
            {
                _languageType = value;
                RaisePropertyChanged("LanguageType");
                // Only non-empty lookups replace LanguageDescription, so an unmatched type keeps
                // the earlier description, null at first.
                string des = EnumDatas.LanguageTypes[value];
                if (!string.IsNullOrEmpty(des))
                {
                    LanguageDescription = des;
                }
            }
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

        public ParamRangeDetail RangeDetail
        {
            get { return _rangeDetail; }
            set
            {
                _rangeDetail = value;
                this.RaisePropertyChanged(() => RangeDetail);
            }
        }

        public DbDefaultRangeValue DbRangeValue
        {
            get { return _dbRangeValue; }
            set
            {
                _dbRangeValue = value;
                this.RaisePropertyChanged(() => DbRangeValue);
            }
        }

        public string LanguageDescription
        {
            get { return _languageDescription; }
            // Private, so from outside LanguageType is the only way to change it.
            private set
            {
                _languageDescription = value;
                RaisePropertyChanged("LanguageDescription");
            }
        }

        public ObservableCollection<int> RangeErrorTypeItems
        {
            get { return _rangeErrorTypeItems;}
            set
            {
                _rangeErrorTypeItems = value;
                RaisePropertyChanged("RangeErrorTypeItems");
            }
        }

        public ObservableCollection<int> RangeRepairTypeItems
        {
            get { return _rangeRepairTypeItems; }
            set
            {
                _rangeRepairTypeItems = value;
                RaisePropertyChanged("RangeRepairTypeItems");
            }
        }

        /// <summary>
        /// The DbDefaultRangeValue is only stored, not read, so null is accepted here; DbParam,
        /// RangeDetail and LanguageType stay at their defaults until set. The two code lists are
        /// replaced with new empty ones.
        /// </summary>
        public RangeErrorData(DbDefaultRangeValue dbDefaultRangeValue)
        {
            RangeErrorTypeItems = new ObservableCollection<int>();
            RangeRepairTypeItems = new ObservableCollection<int>();
            DbRangeValue = dbDefaultRangeValue;
        }

        public string ErrorDescription
        {
            get
            {
                // Example: error codes 1 and 3 with table entries "A" and "B" give "；A；B", trimmed
                // to "A；B"; an empty list gives an empty string.
                _errorDescription = string.Empty;
                for (int i = 0; i < RangeErrorTypeItems.Count; i++)
                {
                    string des = EnumDatas.ErrorTypes[RangeErrorTypeItems[i]];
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
                // The stored value is replaced on the next read, which rebuilds from
                // RangeErrorTypeItems.
                _errorDescription = value;
                RaisePropertyChanged("ErrorDescription");
            }
        }

        public string RepairTypeDescription
        {
            get
            {
                _repairTypeDescription = string.Empty;
                for (int i = 0; i < RangeRepairTypeItems.Count; i++)
                {
                    string des = EnumDatas.RepairTypes[RangeRepairTypeItems[i]];
                    if (!string.IsNullOrEmpty(des))
                    {
                        // Unlike ParamErrorData, repair descriptions here are joined with '；'
                        // rather than '|'.
                        _repairTypeDescription += string.Format("；{0}", des);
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
                // Stored as given, with no first character dropped, so any string including an
                // empty one is accepted; the getter still rebuilds on the next read.
                _repairTypeDescription = value;
                RaisePropertyChanged("RepairTypeDescription");
            }
        }
    }
}
