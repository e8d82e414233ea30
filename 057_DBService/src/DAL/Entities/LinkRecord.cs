using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_record table; each property is the column of the same name.
    /// </summary>
    public class LinkRecord
    {
        public int link_record_id { get; set; }
        public int link_main_id { get; set; }
        public int use_to { get; set; }
        public DateTime? time { get; set; }
        public string description { get; set; }
        public string edit_person { get; set; }
        public string respond_person { get; set; }
        public string cps_version { get; set; }
    }
}
