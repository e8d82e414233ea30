namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the block table; each property is the column of the same name.
    /// </summary>
    public class Block : global::DBService.Entities.BlockEntity
    {
    }
}
