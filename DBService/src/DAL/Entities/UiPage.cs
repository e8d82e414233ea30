namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_page table; each property is the column of the same name.
    /// </summary>
    public class UiPage : global::DBService.Entities.UiPageEntity
    {
    }
}
