namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the default_range_value table; each property is the column of the same name.
    /// </summary>
    public class DefaultRangeValue
    {
        public int default_range_value_id { get; set; }
        public int param_id { get; set; }
        public int language_type { get; set; }
        public string range_value { get; set; }
        public string prefix { get; set; }
        public int different_version { get; set; }
        public int Index { get; set; }
    }
}
