using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_main table; each property is the column of the same name.
    /// </summary>
    public class LinkMain
    {
        public int link_main_id { get; set; }
        public int link_id { get; set; }
        public int link_relation_type { get; set; }
        public int initiative_logic_type { get; set; }
        public int passivity_logic_type { get; set; }
        public string saved_person { get; set; }
        public string link_title { get; set; }
        public string complex_description { get; set; }
        public DateTime? time { get; set; }
    }
}
