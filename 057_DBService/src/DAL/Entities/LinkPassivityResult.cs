namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_passivity_result table; each property is the column of the same name.
    /// </summary>
    public class LinkPassivityResult
    {
        public int link_result_id { get; set; }
        public int link_passivity_param_id { get; set; }
        public int link_result_type { get; set; }
        public string result { get; set; }
        public int result_self_logic { get; set; }
        public int result_index { get; set; }
    }
}
