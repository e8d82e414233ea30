namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the file table; each property is the column of the same name.
    /// </summary>
    public class File : global::DBService.Entities.FileEntity
    {
    }
}
