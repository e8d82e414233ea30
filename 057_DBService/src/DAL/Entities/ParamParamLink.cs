namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the param_param_link table; each property is the column of the same name.
    /// </summary>
    public class ParamParamLink
    {
        public int param_parent_id { get; set; }
        public int param_child_id { get; set; }
        public int index { get; set; }
    }
}
