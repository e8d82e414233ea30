/*
 * The entity form of DbVersion: each DbVersion property has a snake_case counterpart here, and
 * this class also has an OperateLogs collection of the log entities tied to the version. It has no
 * change notification, no defaults beyond the language defaults, and no equality check like
 * DbVersion.IsEqual.
 */
using System.Collections.Generic;

namespace DBService.Entities
{
    public class DBVersionEntity
    {
        #region fields
        private int _dbVersionId;
        private int _id;
        private int _type;
        private string _dbStructureVersion;
        private string _rcdbVersion;
        private string _programVersion;
        private string _description;
        private int _isCurrent;
        private ICollection<OperateLogEntity> _operateLogs;
        #endregion

        #region properties
        public int dbversion_id 
        {
            get => _dbVersionId; 
            set => _dbVersionId = value;
        }
        public int id 
        {
            get => _id; 
            set => _id = value;
        }
        public int type 
        {
            get => _type; 
            set => _type = value;
        }
        public string db_structure_version 
        {
            get => _dbStructureVersion; 
            set => _dbStructureVersion = value; 
        }
        public string rcdb_version 
        {
            get => _rcdbVersion; 
            set => _rcdbVersion = value; 
        }
        public string program_version 
        {
            get => _programVersion;
            set => _programVersion = value;
        }
        public string description 
        {
            get => _description;
            set => _description = value;
        }
        /// <summary>
        /// Defaults to 0 here, while the DbVersion constructor sets IsCurrent to 1, so a new entity
        /// and a new model disagree until one is copied into the other.
        /// </summary>
        public int is_current 
        {
            get => _isCurrent;
            set => _isCurrent = value; 
        }

        public virtual ICollection<OperateLogEntity> OperateLogs 
        {
            get => _operateLogs; 
            set => _operateLogs = value; 
        }
        #endregion

        #region constructor 
        public DBVersionEntity() 
        { 
            // An empty HashSet lets OperateLogs be used at once on a new instance; assigning the
            // property later replaces it.
            this.OperateLogs = new HashSet<OperateLogEntity>();
        }
        #endregion
    }
}
