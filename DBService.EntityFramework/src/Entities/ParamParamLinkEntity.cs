/*
 * Directed link between two ParamEntity records, with parent and child ids and objects, an index,
 * and an int is_default flag.
 */
namespace DBService.Entities
{
    public class ParamParamLinkEntity
    {
        public int param_param_id { get; set; }
        public int param_parent_id { get; set; }
        public int param_child_id { get; set; }
        public int index { get; set; }
        public int is_default { get; set; }
    
        public virtual ParamEntity ParamChild { get; set; }
        public virtual ParamEntity ParamParent { get; set; }
    }
}
