namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_model_number table; each property is the column of the same name.
    /// </summary>
    public class LinkModelNumber
    {
        public int link_modelnumber_id { get; set; }
        public int link_main_id { get; set; }
        public string model_number { get; set; }
        public int model_number_logic_type { get; set; }
    }
}
