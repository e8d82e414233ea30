namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_page_group_link table; each property is the column of the same name.
    /// </summary>
    public class UiPageGroupLink : global::DBService.Entities.UiPageGroupLinkEntity
    {
    }
}
