/*
 * Parameter business type lookup: a numeric type_value with name and description, plus the
 * collection of link rows that attach this type to individual parameters.
 */
using System.Collections.Generic;

namespace DBService.Entities
{
    public class ParamBussinessTypeEntity
    {
        public ParamBussinessTypeEntity()
        {
            // Starts as an empty set, so links can be added to a new instance without a null
            // check. A setter can still replace it.
            this.ParamBussinessTypeLinks = new HashSet<ParamBussinessTypeLinkEntity>();
        }
    
        public int param_bussiness_type_id { get; set; }
        public int type_value { get; set; }
        public string type_name { get; set; }
        public string description { get; set; }
    
        public virtual ICollection<ParamBussinessTypeLinkEntity> ParamBussinessTypeLinks { get; set; }
    }
}
