namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the file_block_link table; each property is the column of the same name.
    /// </summary>
    public class FileBlockLink
    {
        public int file_id { get; set; }
        public int block_id { get; set; }
        public int index { get; set; }
        public string description { get; set; }
    }
}
