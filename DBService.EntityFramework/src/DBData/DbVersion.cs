/*
 * Models one database version record with change notification on every property. The constructor
 * seeds defaults from the running program: the current structure version constant, a fixed initial
 * version string, and the application's product version. IsEqual compares two records field by
 * field, skipping both id fields.
 */
using System;
using DBService.Common;
using System.Windows.Forms;

namespace DBService.DBData
{
    public class DbVersion : XmlStudioPropertyChanged
    {
        private string _dbStructureVersion;
        private int _dbVersionId;
        private string _description;
        private int _id;
        private int _isCurrent;
        private string _programVersion;
        private string _rcdbVersion;
        private int _type;

        public DbVersion()
        {
            DbVersionId = 0;
            Id = 0;
            Type = 0;
            DbStructureVersion =DBStructureVersion.CurrentDbStructureVersion;
            RcdbVersion = "V1.0.00.000";
            ProgramVersion = "V"+Application.ProductVersion;
            Description = string.Empty;
            IsCurrent = 1;
        }

        public int DbVersionId
        {
            get { return _dbVersionId; }
            set
            {
                _dbVersionId = value;
                // These setters raise notifications by string name, so each literal must match its
                // property name.
                RaisePropertyChanged("DbVersionId");
            }
        }

        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        public int Type
        {
            get { return _type; }
            set
            {
                _type = value;
                RaisePropertyChanged("Type");
            }
        }

        public string DbStructureVersion
        {
            get { return _dbStructureVersion; }
            set
            { 
                _dbStructureVersion = value;
                RaisePropertyChanged("DbStructureVersion");
            }
        }

        public string RcdbVersion
        {
            get { return _rcdbVersion; }
            set
            {
                _rcdbVersion = value;
                RaisePropertyChanged("RcdbVersion");
            }
        }

        public string ProgramVersion
        {
            get { return _programVersion; }
            set
            {
                _programVersion = value;
                RaisePropertyChanged("ProgramVersion");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        public int IsCurrent
        {
            get { return _isCurrent; }
            set
            {
                _isCurrent = value;
                RaisePropertyChanged("IsCurrent");
            }
        }

        /// <summary>
        /// Checks Type, DbStructureVersion, RcdbVersion, ProgramVersion, Description and IsCurrent
        /// in that order, and returns false at the first mismatch. DbVersionId and Id are ignored,
        /// so two records that differ only in ids compare equal. It reads only its arguments, not
        /// this instance. String comparison is ordinal and case-sensitive. Both arguments must be
        /// non-null, because a member is read from each at once.
        /// </summary>
        public bool IsEqual(DbVersion one, DbVersion two)
        {
            if(one.Type != two.Type)
                return false;
            else if(one.DbStructureVersion !=two.DbStructureVersion)
                return false;
            else if(one.RcdbVersion !=two.RcdbVersion)
                return false;
            else if(one.ProgramVersion !=two.ProgramVersion)
                return false;
            else if(one.Description !=two.Description)
                return false;
            else if(one.IsCurrent !=two.IsCurrent)
                return false;
            return true;
        }

    }
}
