namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_group table; each property is the column of the same name.
    /// </summary>
    public class UiGroup : global::DBService.Entities.UiGroupEntity
    {
    }
}
