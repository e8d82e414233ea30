/*
 * Join row tying one ParamBussinessTypeEntity, by id and navigation object, to a parameter
 * identified only by its param_id integer.
 */
namespace DBService.Entities
{
    public class ParamBussinessTypeLinkEntity
    {
        public int param_bussiness_type_link_id { get; set; }
        public int param_bussiness_type_id { get; set; }
        public int param_id { get; set; }
        public string description { get; set; }
    
        public virtual ParamBussinessTypeEntity ParamBussinessType { get; set; }
    }
}
