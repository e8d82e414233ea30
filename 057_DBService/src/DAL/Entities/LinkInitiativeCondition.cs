namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the link_initiative_condition table; each property is the column of the same name.
    /// </summary>
    public class LinkInitiativeCondition
    {
        public int link_condition_id { get; set; }
        public int link_initiative_param_id { get; set; }
        public int link_type { get; set; }
        public string condition { get; set; }
        public int condition_self_logic { get; set; }
        public int condition_index { get; set; }
    }
}
