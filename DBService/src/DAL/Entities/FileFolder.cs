namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the file_folder table; each property is the column of the same name.
    /// </summary>
    public class FileFolder : global::DBService.Entities.FileFolderEntity
    {
    }
}
