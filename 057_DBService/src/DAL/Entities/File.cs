namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the file table; each property is the column of the same name.
    /// </summary>
    public class File
    {
        public int file_id { get; set; }
        public int id { get; set; }
        public string name { get; set; }
        public int ap_no_read_flag { get; set; }
        public int cps_no_read_flag { get; set; }
        public string description { get; set; }
        public int file_type { get; set; }
        public int visible { get; set; }
        public int IsAttachMent { get; set; }
        public int fileexport_type { get; set; }
    }
}
