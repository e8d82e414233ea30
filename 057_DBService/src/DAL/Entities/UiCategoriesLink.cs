namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_categories_link table; each property is the column of the same name.
    /// </summary>
    public class UiCategoriesLink
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public int ChildId { get; set; }
        public int Index { get; set; }
    }
}
