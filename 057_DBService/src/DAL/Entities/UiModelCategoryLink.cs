namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_model_category_link table; each property is the column of the same name.
    /// </summary>
    public class UiModelCategoryLink
    {
        public int Id { get; set; }
        public int CategoryId { get; set; }
        public int Index { get; set; }
        public int ModelOnlyId { get; set; }
    }
}
