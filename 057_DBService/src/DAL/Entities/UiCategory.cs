namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_category table; each property is the column of the same name.
    /// </summary>
    public class UiCategory
    {
        public int Id { get; set; }
        public string NameCn { get; set; }
        public string NameEn { get; set; }
        public string DescriptionCn { get; set; }
        public string DescriptionEn { get; set; }
        public int Visible { get; set; }
    }
}
