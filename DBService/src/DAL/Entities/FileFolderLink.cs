namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the file_folder_link table; each property is the column of the same name.
    /// </summary>
    public class FileFolderLink : global::DBService.Entities.FileFolderLinkEntity
    {
    }
}
