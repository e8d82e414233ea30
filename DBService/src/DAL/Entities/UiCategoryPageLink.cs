namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_category_page_link table; each property is the column of the same name.
    /// </summary>
    public class UiCategoryPageLink : global::DBService.Entities.UiCategoryPageLinkEntity
    {
    }
}
