namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the db_version table; each property is the column of the same name.
    /// </summary>
    public class DBVersion
    {
        public int dbversion_id { get; set; }
        public int id { get; set; }
        public int type { get; set; }
        public string db_structure_version { get; set; }
        public string rcdb_version { get; set; }
        public string program_version { get; set; }
        public string description { get; set; }
        public int is_current { get; set; }
    }
}
