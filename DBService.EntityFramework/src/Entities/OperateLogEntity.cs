/*
 * Plain data record for one operation log entry: ids for a user, a DB version and a data item, an
 * operate_time timestamp, two business type codes, free-text detail, and navigation objects for
 * the version and user.
 */
using System;

namespace DBService.Entities
{
    public class OperateLogEntity
    {
        public int operate_log_id { get; set; }
        public int user_id { get; set; }
        public int dbversion_id { get; set; }
        public System.DateTime operate_time { get; set; }
        public int data_id { get; set; }
        public int business_type { get; set; }
        public int su_business_type { get; set; }
        public string operate_detail { get; set; }
        public string data_name { get; set; }
    
        public virtual DBVersionEntity DBVersion { get; set; }
        public virtual UserEntity User { get; set; }
    }
}
