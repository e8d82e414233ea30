namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the block_folder_link table; each property is the column of the same name.
    /// </summary>
    public class BlockFolderLink : global::DBService.Entities.BlockFolderLinkEntity
    {
    }
}
