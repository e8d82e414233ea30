namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the file_folder_link table; each property is the column of the same name.
    /// </summary>
    public class FileFolderLink
    {
        public int file_id { get; set; }
        public int file_folder_id { get; set; }
        public int index { get; set; }
    }
}
