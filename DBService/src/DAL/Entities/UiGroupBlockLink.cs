namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_group_block_link table; each property is the column of the same name.
    /// </summary>
    public class UiGroupBlockLink : global::DBService.Entities.UiGroupBlockLinkEntity
    {
    }
}
