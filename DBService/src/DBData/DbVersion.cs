/*
 * Version record storing a database structure version, a model-library version, a program version,
 * a description and a current-row flag, with change notification on every property. A new instance
 * is pre-filled from the running program: the structure version comes from
 * DBStructureVersion.CurrentDbStructureVersion and the program version from the Windows Forms
 * product version. IsEqual compares two records by content, leaving out both key fields, so it can
 * tell whether a stored record carries the same version data as another.
 */
using System;
using DBService.Common;

namespace DBService.DBData
{
    /// <summary>
    /// 版本数据表对应实体类
    /// </summary>
    public class DbVersion : XmlStudioPropertyChanged
    {
        #region 字段

        /// <summary>
        /// DB主键
        /// </summary>
        private int _dbVersionId;

        /// <summary>
        /// 型号库版本对比主键
        /// </summary>
        private int _id;

        /// <summary>
        /// 类型
        ///  1:型号库版本对比   …   
        /// </summary>
        private int _type;
        /// <summary>
        /// 数据库结构版本
        /// </summary>
        private string _dbStructureVersion;

        /// <summary>
        /// 型号库版本
        /// </summary>
        private string _rcdbVersion;

        /// <summary>
        /// 程序版本
        /// </summary>
        private string _programVersion;

        /// <summary>
        /// 描述
        /// </summary>
        private string _description;

        /// <summary>
        /// 是否选中该条数据是最新的
        ///  0：否  1:是
        /// </summary>
        private int _isCurrent;

        #endregion

        #region 属性


        #region Property

        /// <summary>
        /// DB主键
        /// </summary>
        public int DbVersionId
        {
            get
            {
                return _dbVersionId;
            }
            set
            {
                _dbVersionId = value;
                RaisePropertyChanged("DbVersionId");
            }
        }

        /// <summary>
        /// 型号库版本对比主键
        /// </summary>
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// 类型
        ///     1:型号库版本对比   …  
        /// </summary>
        public int Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }

        /// <summary>
        /// 数据库结构版本
        /// </summary>
        public string DbStructureVersion
        {
            get
            {
                return _dbStructureVersion;
            }
            set
            {
                _dbStructureVersion = value;
                RaisePropertyChanged("DbStructureVersion");
            }
        }

        /// <summary>
        /// 型号库版本
        /// </summary>
        public string RcdbVersion
        {
            get
            {
                return _rcdbVersion;
            }
            set
            {
                _rcdbVersion = value;
                RaisePropertyChanged("RcdbVersion");
            }
        }

        /// <summary>
        /// 程序版本
        /// </summary>
        public string ProgramVersion
        {
            get
            {
                return _programVersion;
            }
            set
            {
                _programVersion = value;
                RaisePropertyChanged("ProgramVersion");
            }
        }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }
        /// <summary>
        /// 是否选中该条数据是最新的
        ///   0：否  1:是
        /// </summary>
        public int IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                _isCurrent = value;
                RaisePropertyChanged("IsCurrent");
            }
        }
        #endregion


        #endregion


        #region 构造函数

        /// <summary>
        /// Every value goes through its setter, so constructing an instance raises eight change
        /// notifications before any listener can have attached.
        /// </summary>
        public DbVersion()
        {
            DbVersionId = 0;
            Id = 0;
            Type = 0;
            // Read at construction time, so an instance keeps the structure version that was
            // current when it was created.
            DbStructureVersion = DBStructureVersion.CurrentDbStructureVersion;
            RcdbVersion = "V1.0.00.000";
            ProgramVersion = "V" + System.Windows.Forms.Application.ProductVersion;
            Description = string.Empty;
            // New records start flagged as current, with 1 meaning current and 0 not.
            IsCurrent = 1;
        }

        #endregion

        /// <summary>
        /// Compares the two arguments, not this instance, on Type, the three version strings,
        /// Description and IsCurrent, returning false at the first difference. DbVersionId and Id
        /// are ignored, so two rows with different keys but the same content are equal. Strings are
        /// compared ordinally and case-sensitively, with two nulls counting as equal; a null
        /// argument throws.
        /// </summary>
        public bool IsEqual(DbVersion one,DbVersion two)
        {
            if (one.Type!=two.Type)
            {
                return false;
            }
            if (one.DbStructureVersion!=two.DbStructureVersion)
            {
                return false;
            }
            if (one.RcdbVersion!=two.RcdbVersion)
            {
                return false;
            }
            if (one.ProgramVersion!=two.ProgramVersion)
            {
                return false;
            }
            if (one.Description!=two.Description)
            {
                return  false;
            }
            if (one.IsCurrent!=two.IsCurrent)
            {
                return false;
            }
            return true;
        }

    }

}
