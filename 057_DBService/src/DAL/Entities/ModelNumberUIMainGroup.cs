namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_ui_main_group table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberUIMainGroup
    {
        public int id { get; set; }
        public int model_number_group_id { get; set; }
        public int start_index { get; set; }
        public int length { get; set; }
        public string value { get; set; }
        public int releted_id { get; set; }
        public int related_linkType { get; set; }
    }
}
