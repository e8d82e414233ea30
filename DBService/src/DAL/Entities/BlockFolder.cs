namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the block_folder table; each property is the column of the same name.
    /// </summary>
    public class BlockFolder : global::DBService.Entities.BlockFolderEntity
    {
    }
}
