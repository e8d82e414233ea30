namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_category_page_link table; each property is the column of the same name.
    /// </summary>
    public class UiCategoryPageLink
    {
        public int Id { get; set; }
        public int CategoryId { get; set; }
        public int PageId { get; set; }
        public int Index { get; set; }
    }
}
