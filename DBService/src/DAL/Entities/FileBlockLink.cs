namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the file_block_link table; each property is the column of the same name.
    /// </summary>
    public class FileBlockLink : global::DBService.Entities.FileBlockLinkEntity
    {
    }
}
