namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the block_folder_link table; each property is the column of the same name.
    /// </summary>
    public class BlockFolderLink
    {
        public int block_id { get; set; }
        public int block_folder_id { get; set; }
        public int index { get; set; }
    }
}
