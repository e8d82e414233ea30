namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_groups_link table; each property is the column of the same name.
    /// </summary>
    public class UiGroupsLink : global::DBService.Entities.UiGroupsLinkEntity
    {
    }
}
