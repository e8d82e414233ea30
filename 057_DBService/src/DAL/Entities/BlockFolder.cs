namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the block_folder table; each property is the column of the same name.
    /// </summary>
    public class BlockFolder
    {
        public int block_folder_id { get; set; }
        public int sub_folder { get; set; }
        public string name { get; set; }
        public int index { get; set; }
    }
}
