/*
 * Represents one row of the operation log: who acted (User), under which version record
 * (DbVersion), when, on which data item, and what changed. Every property with a backing field
 * raises change notification through the inherited RaisePropertyChanged, while OperateLogId,
 * DataId and DataName are plain auto-properties that notify nothing. Setting either business-type
 * code also sets its display text from EnumDatas.LogBusinessTypeDirDictionary, so a code and its
 * text stay in step as long as the code is assigned after that table has been filled.
 */
using System;
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 操作日志表（doperatelog）
    /// </summary>
    public class DBOperateLog : XmlStudioPropertyChanged
    {
        #region 字段

        /// <summary>
        /// Both related objects start as fresh instances, so a new log entry reports a non-null
        /// User and DbVersion until a caller assigns null; creating the DbVersion runs its
        /// constructor defaults.
        /// </summary>
        private DBUser _user = new DBUser();
        private DbVersion _dbVersion =new DbVersion();
        private DateTime _operateTime;
        private string _changeDataString;
        private int _bussinessType;
        private string _bussinessTypeDisplay;
        private int _subBussinessType;
        private string _subBussinessTypeDisplay;
        #endregion
        #region 属性

        #region Property

        public DBUser User
        {
           get { return _user; }
            set
            {
                _user = value;
                this.RaisePropertyChanged(()=>User);
            }
        }

        public DbVersion DbVersion
        {
            get { return _dbVersion; }
            set
            {
                _dbVersion = value;
                this.RaisePropertyChanged(()=>DbVersion);
            }
        }
        /// <summary>
        /// id
        /// </summary>
        public int OperateLogId
        {
           get;set;
        }
        /// <summary>
        /// 产品、布局、参数的主键
        /// </summary>
        public int DataId
        {
            get;set;
        }
        /// <summary>
        /// 产品、布局、参数名称
        /// </summary>
        public string DataName
        {
            get;set;
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime OperateTime
        {
            get { return _operateTime; }
            set
            {
                _operateTime = value;
                this.RaisePropertyChanged(()=>OperateTime);
            }
        }

        /// <summary>
        /// 变化数据类型
        /// </summary>
        public string ChangeDataString
        {
            get { return _changeDataString; }
            set
            {
                _changeDataString = value;
                this.RaisePropertyChanged(()=>ChangeDataString);
            }
        }

        /// <summary>
        /// 业务类型
        /// </summary>
        public int BussinessType
        {
            get { return _bussinessType; }
            set
            {
                _bussinessType = value;
                this.RaisePropertyChanged(() => BussinessType);
                // Looks up the text with the indexer, not with TryGetValue as SubBussinessType
                // does, so a code missing from the table does not fall back to a null display. The
                // display setter raises its own notification after the one for BussinessType.
                this.BussinessTypeDisplay = EnumDatas.LogBusinessTypeDirDictionary[this.BussinessType];
            }
        }

        /// <summary>
        /// 业务类型
        /// </summary>
        public string BussinessTypeDisplay
        {
            get { return _bussinessTypeDisplay; }
            set
            {
                _bussinessTypeDisplay = value;
                this.RaisePropertyChanged(() => BussinessTypeDisplay);
            }
        }

        /// <summary>
        /// 细分业务类型
        /// </summary>
        public int SubBussinessType
        {
            get { return _subBussinessType; }
            set
            {
                _subBussinessType = value;
                this.RaisePropertyChanged(()=>SubBussinessType);
               // A code absent from the lookup table sets the display to null instead of failing,
               // so SubBussinessTypeDisplay can be null while SubBussinessType holds any value.
               this.SubBussinessTypeDisplay = EnumDatas.LogBusinessTypeDirDictionary.TryGetValue(this.SubBussinessType, out var display) ? display : null;
            }
        }

        /// <summary>
        /// 细分业务类型
        /// </summary>
        public string SubBussinessTypeDisplay
        {
            get { return _subBussinessTypeDisplay; }
            set
            {
                _subBussinessTypeDisplay = value;
                this.RaisePropertyChanged(()=>SubBussinessTypeDisplay);
            }
        }
        #endregion

        #endregion
    }
}
