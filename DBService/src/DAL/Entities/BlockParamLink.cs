namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the block_param_link table; each property is the column of the same name.
    /// </summary>
    public class BlockParamLink : global::DBService.Entities.BlockParamLinkEntity
    {
    }
}
