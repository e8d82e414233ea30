namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_categories_link table; each property is the column of the same name.
    /// </summary>
    public class UiCategoriesLink : global::DBService.Entities.UiCategoriesLinkEntity
    {
    }
}
