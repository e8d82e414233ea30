namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_range_group_link table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberRangeGroupLink
    {
        public int model_number_range_group_link_id { get; set; }
        public int default_group_id { get; set; }
        public int param_id { get; set; }
        public int language_type { get; set; }
        public string prefix { get; set; }
        public string range_value { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// Values of language_type (EnumsDefine.LanguageType).
        /// </summary>
        public static class ModelNumberLanguageType
        {
            public const int CN = 0;
            public const int EN = 1;
        }
    }
}
