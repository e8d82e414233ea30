using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the user table; each property is the column of the same name.
    /// </summary>
    public class User
    {
        public int user_id { get; set; }
        public string name { get; set; }
        public string ip_address { get; set; }
        public DateTime? create_time { get; set; }
    }
}
