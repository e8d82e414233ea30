namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_range_group_link table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberRangeGroupLink : global::DBService.Entities.ModelNumberRangeGroupLinkEntity
    {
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
