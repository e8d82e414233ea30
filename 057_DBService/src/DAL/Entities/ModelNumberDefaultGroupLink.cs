namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_default_group_link table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberDefaultGroupLink
    {
        public int model_number_default_group_link_id { get; set; }
        public int model_number_group_id { get; set; }
        public int param_id { get; set; }
        public string default_cn { get; set; }
        public string default_en { get; set; }
        public string reserve { get; set; }
    }
}
