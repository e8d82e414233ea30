namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_model_category_link table; each property is the column of the same name.
    /// </summary>
    public class UiModelCategoryLink : global::DBService.Entities.UiModelCategoryLinkEntity
    {
    }
}
