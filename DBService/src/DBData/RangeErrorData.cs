/*
 * Observable record for one default range value of a parameter; every setter notifies through
 * RaisePropertyChanged. Setting LanguageType fills the read-only LanguageDescription from
 * EnumDatas.LanguageTypes. ErrorDescription and RepairTypeDescription rebuild their text through
 * EnumDatas on every read, from RangeErrorTypeItems and RangeRepairTypeItems, and both join with a
 * full-width semicolon. The constructor sets only the source range value and fresh code
 * collections. DbParam, Index, LanguageType, ParamPath and RangeDetail are left for the caller to
 * assign.
 */
using System;
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 修复数据
    /// </summary>
    public class RangeErrorData : XmlStudioPropertyChanged
    {
        private DBParam _dbParam;

        private int _index;
        private int _languageType;
        private string _languageDescription;
        private string _paramPath;
        private ParamRangeDetail _rangeDetail;
        private DbDefaultRangeValue _dbRangeValue;

        /// <summary>
        /// 参数
        /// </summary>
        public DBParam DbParam
        {


            get { return _dbParam; }
            set
            {
                _dbParam = value;
                RaisePropertyChanged(() => DbParam);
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
        /// 语言类型
        /// </summary>
        public int LanguageType
        {
            get { return _languageType; }
            set
            {
                _languageType = value;
                RaisePropertyChanged("LanguageType");
                // The description changes only when the looked-up text is non-empty.
                // LanguageDescription has a private setter, so this is the only place it is set.
                string descriptionLanage = EnumDatas.LanguageTypes[value];
                if (!String.IsNullOrEmpty(descriptionLanage))
                {
                    LanguageDescription = descriptionLanage;
                }

            }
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
        /// 范围详情
        /// </summary>
        public ParamRangeDetail RangeDetail
        {
            set
            {
                _rangeDetail = value;
                RaisePropertyChanged(() => RangeDetail);
            }
            get { return _rangeDetail; }

        }


        /// <summary>
        /// 范围源数据
        /// </summary>
        public DbDefaultRangeValue DbRangeValue
        {
            set
            {
                _dbRangeValue = value;
                RaisePropertyChanged(() => DbRangeValue);
            }
            get { return _dbRangeValue; }
        }

        /// <summary>
        /// 语言描述
        /// </summary>
        public string LanguageDescription
        {
            get { return _languageDescription; }
            private set
            {
                _languageDescription = value;
                RaisePropertyChanged("LanguageDescription");

            }
        }

        /// <summary>
        /// 错误类型
        /// </summary>

        private System.Collections.ObjectModel.ObservableCollection<int> _rangeErrorTypeItems = new System.Collections.ObjectModel.ObservableCollection<int>();//参数错误类型集合
        public System.Collections.ObjectModel.ObservableCollection<int> RangeErrorTypeItems
        {
            get
            {

                return _rangeErrorTypeItems;
            }
            // Replacing the collection raises a change, but adding or removing codes does not, so
            // description bindings do not refresh on that alone.
            set
            {
                _rangeErrorTypeItems = value;
                RaisePropertyChanged("RangeErrorTypeItems");
            }
        }


        /// <summary>
        /// 修复类型
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<int> _rangeRepairTypeItems = new System.Collections.ObjectModel.ObservableCollection<int>();//修复类型 
        public System.Collections.ObjectModel.ObservableCollection<int> RangeRepairTypeItems
        {
            get
            {

                return _rangeRepairTypeItems;
            }
            set
            {
                _rangeRepairTypeItems = value;
                RaisePropertyChanged("RangeRepairTypeItems");
            }
        }

        private string _errorDescription;
        public string ErrorDescription
        {
            // Each code is looked up in EnumDatas.ErrorTypes, and empty texts are skipped. The
            // rest are joined with ；, then the leading separator is removed. Codes 1 and 4 that
            // map to A and B give A；B. The next read overwrites any value given to the setter.
            get
            {
                _errorDescription = string.Empty;
                for (int i = 0; i < RangeErrorTypeItems.Count; i++)
                {
                    string errorDes = EnumDatas.ErrorTypes[RangeErrorTypeItems[i]];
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
        public string RepairTypeDescription
        {
            // Built the same way from RangeRepairTypeItems and EnumDatas.RepairTypes, with the
            // same ； separator. The next read replaces any value given to the setter.
            get
            {
                _repairTypeDescription = string.Empty;

                for (int i = 0; i < RangeRepairTypeItems.Count; i++)
                {
                    string rapairType = EnumDatas.RepairTypes[RangeRepairTypeItems[i]];
                    if (String.IsNullOrEmpty(rapairType))
                    {
                        continue;
                    }
                    _repairTypeDescription += string.Format("；{0}", rapairType);
                }
                if (!String.IsNullOrEmpty(_repairTypeDescription))
                {
                    _repairTypeDescription = _repairTypeDescription.Substring(1);
                }

                return _repairTypeDescription;
            }
            set
            {
                _repairTypeDescription = value;
                RaisePropertyChanged("RepairTypeDescription");
            }
        }

        /// <summary>
        /// The argument is stored as given, including null. LanguageDescription stays null until
        /// LanguageType is assigned.
        /// </summary>
        public RangeErrorData(DbDefaultRangeValue dbDefaultRangeValue)
        {
            RangeErrorTypeItems = new System.Collections.ObjectModel.ObservableCollection<int>();
            RangeRepairTypeItems = new System.Collections.ObjectModel.ObservableCollection<int>();
            DbRangeValue = dbDefaultRangeValue;
        }

    }

}
