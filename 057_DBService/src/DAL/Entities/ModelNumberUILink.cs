namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_ui_link table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberUILink
    {
        public int link_id { get; set; }
        public int model_number_group_id { get; set; }
        public int link_type { get; set; }
        public int relatedUI_id { get; set; }
        public int related_property_type { get; set; }
        public string property_value { get; set; }
    }
}
