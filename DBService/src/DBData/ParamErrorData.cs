/*
 * Observable record of one parameter's detected problems; every setter raises a change
 * notification through RaisePropertyChanged. It carries where the parameter sits (block and folder
 * names, index, path), its data unit type with a description looked up in EnumDatas.DataUnitTypes,
 * integer error and repair codes, and two lists of RangeErrorData. The ErrorDescription and
 * RepairTypeDescription getters rebuild their text through EnumDatas on every read, so the value
 * last assigned to them is not what a reader gets back. The constructor needs a non-null DBParam
 * and starts with empty code and range collections.
 */
using DBService.Services;
using System;
using DBService.Common;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace DBService.DBData
{
    using DBService.DBData.OtherData;

    /// <summary>
    /// 参数错误数据
    /// </summary>
    public class ParamErrorData : XmlStudioPropertyChanged
    {

        private DBParam _dbParam;
        private int _index;
        private string _dataUnitTypeDes;
        private string _duplicatesDes;
        private string _paramPath;
        private string _strBlockName;
        private string _firstFloderName;
        private string _secondFloderNamee;

        /// <summary>
        /// The two int collections feed the ErrorDescription and RepairTypeDescription getters. The
        /// two string collections are held separately, and those getters never read them.
        /// </summary>
        private ObservableCollection<int> _paramErrorTypeItems = new ObservableCollection<int>(); //参数错误类型集合
        private ObservableCollection<string> _paramErrorDesItems = new ObservableCollection<string>();//参数错误类型集合
        private ObservableCollection<int> _paramRepairTypeItems = new ObservableCollection<int>();//参数修复类型集合 
        private ObservableCollection<string> _paramRepairTypeDesItems = new ObservableCollection<string>();//参数修复类型集合 
        private List<RangeErrorData> _errorParamRangeDatas = new List<RangeErrorData>();
        private List<RangeErrorData> _paramRangeDatas = new List<RangeErrorData>();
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

        public string SecondFloderName
        {
            get { return _secondFloderNamee; }
            set
            {
                _secondFloderNamee = value;
                RaisePropertyChanged("SecondFloderName");
            }
        }

        /// <summary>
        /// 参数
        /// </summary>
        public DBParam DbParam
        {

            get { return _dbParam; }
            set
            {
                _dbParam = value;
                RaisePropertyChanged("DbParam");
            }
        }

        /// <summary>
        /// 参数在当前区域所在索引
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                RaisePropertyChanged("Index");
            }

        }

        /// <summary>
        /// 数据类型
        /// </summary>
        private int _dataUnitType;
        /// <summary>
        /// On set, the code is looked up in EnumDatas.DataUnitTypes. DataUnitTypeDes changes only
        /// when that text is non-empty; otherwise it keeps its previous description.
        /// </summary>
        public int DataUnitType
        {
            get { return _dataUnitType; }
            set
            {
                _dataUnitType = value;
                RaisePropertyChanged("DataUnitType");
                string desDataUnit = EnumDatas.DataUnitTypes[value];
                if (!String.IsNullOrEmpty(desDataUnit))
                {
                    DataUnitTypeDes = desDataUnit;
                }

            }
        }

        public string DataUnitTypeDes
        {
            set
            {
                _dataUnitTypeDes = value;
                RaisePropertyChanged(() => DataUnitTypeDes);
            }
            get { return _dataUnitTypeDes; }

        }

        public string DuplicatesDes
        {
            set
            {
                _duplicatesDes = value;
                RaisePropertyChanged(() => DuplicatesDes);
            }
            get { return _duplicatesDes; }

        }
        /// <summary>
        /// 参数路径
        /// </summary>
        public string ParamPath
        {
            set
            {
                _paramPath = value;
                RaisePropertyChanged(() => ParamPath);
            }
            get { return _paramPath; }

        }

        /// <summary>
        /// 错误类型
        /// </summary>
        public ObservableCollection<int> ParamErrorType
        {
            get
            {
                return _paramErrorTypeItems;
            }
            // Replacing the collection raises a change, but adding or removing codes in it raises
            // nothing here. ErrorDescription bindings therefore refresh only when something raises
            // that property name.
            set
            {
                _paramErrorTypeItems = value;
                RaisePropertyChanged("ParamErrorType");
            }
        }

        /// <summary>
        /// 修复类型
        /// </summary>
        public ObservableCollection<int> ParamRepairType
        {
            get
            {
                return _paramRepairTypeItems;
            }
            set
            {
                _paramRepairTypeItems = value;
                RaisePropertyChanged("ParamRepairType");
            }
        }

        /// <summary>
        /// 多错误只相对于几种特殊的参数
        /// 如：表头中type和size出现错误
        /// 如：fixed
        /// </summary>
        public ObservableCollection<string> ParamErrorDesItems
        {
            // Assigning ErrorDescription here only raises its change notification, because its
            // getter recomputes from ParamErrorType. A null value is stored and notified before
            // value.Count throws; the getter then replaces the null with an empty collection.
            set
            {
                _paramErrorDesItems = value;
                RaisePropertyChanged(() => ParamErrorDesItems);
                ErrorDescription = string.Empty;
                for (int i = 0; i < value.Count; i++)
                {
                    ErrorDescription += string.Format("|{0}", value[0]);
                }
            }
            get
            {
                if (_paramErrorDesItems == null)
                {
                    _paramErrorDesItems = new ObservableCollection<string>();
                }

                return _paramErrorDesItems;
            }
        }

        public ObservableCollection<string> ParamRepairTypeDesItems
        {
            // Clears ErrorDescription, then appends to RepairTypeDescription once per item. Each
            // append reads the getter's text, which is rebuilt from ParamRepairType, and the
            // setter drops the first character of whatever it receives. With an empty collection
            // the loop does not run.
            set
            {
                _paramRepairTypeDesItems = value;
                ErrorDescription = string.Empty;
                for (int i = 0; i < value.Count; i++)
                {
                    RepairTypeDescription += string.Format("|{0}", value[0]);
                }
                RaisePropertyChanged(() => ParamRepairTypeDesItems);
            }

            get
            {

                if (_paramRepairTypeDesItems == null)
                {
                    _paramRepairTypeDesItems = new ObservableCollection<string>();
                }
                return _paramRepairTypeDesItems;
            }

        }

        /// <summary>
        /// 参数有错范围后集合
        /// </summary>
        public List<RangeErrorData> ParamRangeDatas
        {
            set
            {
                _paramRangeDatas = value;
                RaisePropertyChanged("ParamRangeDatas");
            }

            get
            {
                return _paramRangeDatas;
            }


        }


        /// <summary>
        /// 参数有错范围前集合
        /// </summary>
        public List<RangeErrorData> ErrorParamRangeDatas
        {
            get
            {
                return _errorParamRangeDatas;
            }
            set
            {
                _errorParamRangeDatas = value;
                RaisePropertyChanged("ErrorParamRangeDatas");
            }
        }

        private string _errorDescription;

        /// <summary>
        /// Each code in ParamErrorType is looked up in EnumDatas.ErrorTypes, and empty texts are
        /// skipped. The rest are joined with a full-width semicolon, and Substring(1) cuts the
        /// leading separator. For codes 3 and 5 that map to A and B, the text builds as ；A；B and
        /// returns A；B. The next read overwrites any value given to the setter.
        /// </summary>
        public string ErrorDescription
        {
            get
            {
                _errorDescription = string.Empty;
                for (int i = 0; i < ParamErrorType.Count; i++)
                {
                    string errorDes = EnumDatas.ErrorTypes[ParamErrorType[i]];
                    if (String.IsNullOrEmpty(errorDes))
                    {
                        continue;
                    }
                    _errorDescription += string.Format("；{0}", errorDes);
                }
                if (!String.IsNullOrEmpty(_errorDescription))
                {
                    _errorDescription = _errorDescription.Substring(1);
                }
                return _errorDescription;
            }
            set
            {
                _errorDescription = value;
                RaisePropertyChanged("ErrorDescription");
            }
        }
        private string _repairTypeDescription;
        /// <summary>
        /// Built like ErrorDescription, but from ParamRepairType and EnumDatas.RepairTypes and
        /// joined with |. The setter stores the value without its first character, so a null or
        /// empty value throws.
        /// </summary>
        public string RepairTypeDescription
        {
            get
            {
                _repairTypeDescription = string.Empty;
                for (int i = 0; i < ParamRepairType.Count; i++)
                {
                    string repaiType = EnumDatas.RepairTypes[ParamRepairType[i]];
                    if (String.IsNullOrEmpty(repaiType))
                    {
                        continue;
                    }
                    _repairTypeDescription += string.Format("|{0}", repaiType);
                }
                if (!String.IsNullOrEmpty(_repairTypeDescription))
                {
                    _repairTypeDescription = _repairTypeDescription.Substring(1);
                }

                return _repairTypeDescription;
            }
            set
            {
                _repairTypeDescription = value.Substring(1);
                RaisePropertyChanged("RepairTypeDescription");
            }
        }
        /// <summary>
        /// Setting DataUnitType here runs the description lookup, so dbParam must be non-null. The
        /// code collections and ParamRangeDatas are replaced with new empty ones, while
        /// ErrorParamRangeDatas keeps its field initializer.
        /// </summary>
        public ParamErrorData(DBParam dbParam)
        {
            this.DbParam = dbParam;
            this.DataUnitType = dbParam.DataUnitType;
            ParamErrorType = new ObservableCollection<int>();
            ParamRepairType = new ObservableCollection<int>();
            ParamRangeDatas = new List<RangeErrorData>();
        }
    }
}
