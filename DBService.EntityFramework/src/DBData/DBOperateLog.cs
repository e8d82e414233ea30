/*
 * Holds one operation-log record for display and binding: the acting user, the database version,
 * when the operation happened, a change string, the affected data item, and a business type with a
 * sub-type. Most setters store the value and then call the inherited RaisePropertyChanged, so
 * listeners hear about each change. Setting either type code also looks up its display text in
 * EnumDatas.LogBusinessTypeDirDictionary and assigns it through the matching display property, so
 * one assignment raises two notifications.
 */
using System;
using System.Linq.Expressions;
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// operate log data model
    /// </summary>
    public class DBOperateLog : XmlStudioPropertyChanged
    {
        #region fields

        /// <summary>
        /// User and DbVersion start as fresh default instances, so they read as non-null until a
        /// caller assigns null.
        /// </summary>
        private DBUser _user = new DBUser();
        private DbVersion _dbVersion = new DbVersion();
        private DateTime _operateTime;
        private string _changeDataString;
        private int _bussinessType;
        private string _bussinessTypeDisplay;
        private int _subBussinessType;
        private string _subBussinessTypeDisplay;
        private int _operateLogId;
        private int _dataId;
        private string _dataName;
        #endregion
        
        #region properties 
        public DBUser User
        {
            get { return _user; }
            set
            {
                _user = value;
                RaisePropertyChanged(() => User);
            }
        }

        public DbVersion DbVersion
        {
            get { return _dbVersion; }
            set
            {
                _dbVersion = value;
                RaisePropertyChanged(() => this.DbVersion);
            }
        }
        /// <summary>
        /// Unlike the notifying properties, OperateLogId, DataId and DataName raise no change
        /// notification when set.
        /// </summary>
        public int OperateLogId 
        {
            get => _operateLogId; 
            set => _operateLogId = value; 
        }
        public int DataId 
        {
            get => _dataId; 
            set => _dataId = value; 
        }
        public string DataName 
        {
            get => _dataName;
            set => _dataName = value; 
        }

        public DateTime OperateTime
        {
            get { return _operateTime; }
            set
            {
                _operateTime = value;
                RaisePropertyChanged(() => OperateTime);
            }
        }

        public string ChangeDataString
        {
            get { return _changeDataString; }
            set
            {
                _changeDataString = value;
                RaisePropertyChanged(() => ChangeDataString);
            }
        }

        public int BussinessType
        {
            get { return _bussinessType; }
            set
            {
                _bussinessType = value;
                RaisePropertyChanged(() => BussinessType);
                // This runs after the field is stored, so the lookup reads the new code. It uses a
                // direct indexer lookup, whereas SubBussinessType uses TryGetValue.
                BussinessTypeDisplay = EnumDatas.LogBusinessTypeDirDictionary[BussinessType];
            }
        }

        public string BussinessTypeDisplay
        {
            get { return _bussinessTypeDisplay; }
            set
            {
                _bussinessTypeDisplay = value;
                RaisePropertyChanged(() => BussinessTypeDisplay);
            }
        }

        public int SubBussinessType
        {
            get { return _subBussinessType; }
            set
            {
                _subBussinessType = value;
                RaisePropertyChanged(() => SubBussinessType);
                // If the sub-type code is not a key in the dictionary, TryGetValue fails and
                // SubBussinessTypeDisplay becomes null instead of keeping its old text.
                SubBussinessTypeDisplay = EnumDatas.LogBusinessTypeDirDictionary.TryGetValue(SubBussinessType, out var display) ? display : null;
            }
        }

        /// <summary>
        /// Set through its own setter and each time SubBussinessType is set.
        /// </summary>
        public string SubBussinessTypeDisplay
        {
            get { return _subBussinessTypeDisplay; }
            set
            {
                _subBussinessTypeDisplay = value;
                RaisePropertyChanged(() => SubBussinessTypeDisplay);
            }
        }
        #endregion
    }
}
