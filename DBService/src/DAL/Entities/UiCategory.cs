namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_category table; each property is the column of the same name.
    /// </summary>
    public class UiCategory : global::DBService.Entities.UiCategoryEntity
    {
    }
}
