namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_initiative_param table; each property is the column of the same name.
    /// </summary>
    public class LinkInitiativeParam
    {
        public int link_initiative_param_id { get; set; }
        public int link_main_id { get; set; }
        public int param_id { get; set; }
        public int condition_logic_type { get; set; }
        public int param_index { get; set; }
    }
}
