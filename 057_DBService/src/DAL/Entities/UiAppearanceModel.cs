namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the ui_appearance_model table; each property is the column of the same name.
    /// </summary>
    public class UiAppearanceModel
    {
        public int OnlyId { get; set; }
        public int Id { get; set; }
        public string NameCn { get; set; }
        public string NameEn { get; set; }
        public string DescriptionCn { get; set; }
        public string DescriptionEn { get; set; }
        public int Index { get; set; }
        public int Visible { get; set; }
        public int ProductId { get; set; }
    }
}
