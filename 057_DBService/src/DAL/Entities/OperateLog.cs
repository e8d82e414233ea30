using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the operate_log table; each property is the column of the same name.
    /// </summary>
    public class OperateLog
    {
        public int operate_log_id { get; set; }
        public int user_id { get; set; }
        public int dbversion_id { get; set; }
        public int data_id { get; set; }
        public int business_type { get; set; }
        public int su_business_type { get; set; }
        public string operate_detail { get; set; }
        public string data_name { get; set; }
        public DateTime operate_time { get; set; }
    }
}
