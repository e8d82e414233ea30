/*
 * Holds one user's record: an integer id, name, IP address, an optional creation time and the
 * operate-log entities linked to that user, each kept in a private field behind a plain get/set
 * property.
 */
namespace DBService.Entities
{
    using System;
    using System.Collections.Generic;
    
    public class UserEntity
    {
        private int _user_id;
        private string _name;
        private string _ip_address;
        /// <summary>
        /// Nullable, so a missing creation time is stored as null rather than a default date.
        /// </summary>
        private Nullable<System.DateTime> _create_time;
        private ICollection<OperateLogEntity> _OperateLogs;

        public UserEntity()
        {
            // Starts with an empty set so logs can be added without a null check, though the
            // setter can still replace it, even with null.
            this.OperateLogs = new HashSet<OperateLogEntity>();
        }

        public int user_id {
            get { return _user_id; }
            set { _user_id = value; }
        }

        public string name {
            get { return _name; }
            set { _name = value; }
        }

        public string ip_address {
            get { return _ip_address; }
            set { _ip_address = value; }
        }

        public Nullable<System.DateTime> create_time {
            get { return _create_time; }
            set { _create_time = value; }
        }

        /// <summary>
        /// Virtual, so a derived type may override how the log collection is read or assigned.
        /// </summary>
        public virtual ICollection<OperateLogEntity> OperateLogs {
            get { return _OperateLogs; }
            set { _OperateLogs = value; }
        }
    }
}
