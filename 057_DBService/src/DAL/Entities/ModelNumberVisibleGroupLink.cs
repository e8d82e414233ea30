namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the model_number_visible_group_link table; each property is the column of the same name.
    /// </summary>
    public class ModelNumberVisibleGroupLink
    {
        public int default_group_id { get; set; }
        public int param_id { get; set; }
        public int is_visible { get; set; }
    }
}
