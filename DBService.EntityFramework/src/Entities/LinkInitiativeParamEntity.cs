/*
 * Data row tying one ParamEntity to a LinkMainEntity on the initiative side, with a param_index
 * and a condition_logic_type alongside its LinkInitiativeConditions. The constructor starts that
 * collection as an empty HashSet.
 */
namespace DBService.Entities {
    using System.Collections.Generic;
    
    public class LinkInitiativeParamEntity {
    	
        public LinkInitiativeParamEntity()
        {
            this.LinkInitiativeConditions = new HashSet<LinkInitiativeConditionEntity>();
        }
    	

        public int link_initiative_param_id {
            get;
            set;
        }
        public int link_main_id {
            get;
            set;
        }
        public int param_id {
            get;
            set;
        }
        public int condition_logic_type {
            get;
            set;
        }
        /// <summary>
        /// param_index orders params under one LinkMain, since the parent's HashSet keeps no order.
        /// </summary>
        public int param_index {
            get;
            set;
        }

        public virtual ICollection<LinkInitiativeConditionEntity> LinkInitiativeConditions
        {
            get;
            set;
        }

        public virtual LinkMainEntity LinkMain
        {
            get;
            set;
        }

        public virtual ParamEntity Param
        {
            get;
            set;
        }
    }
}
