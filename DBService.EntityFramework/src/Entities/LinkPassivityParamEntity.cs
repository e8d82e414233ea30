/*
 * Data row tying one ParamEntity to a LinkMainEntity on the passivity side, with a param_index and
 * a condition_logic_type alongside its LinkPassivityResults. The constructor starts that
 * collection as an empty HashSet, so results can be added at once.
 */
namespace DBService.Entities {
    using System.Collections.Generic;
    
    public class LinkPassivityParamEntity {

        public LinkPassivityParamEntity()
        {
            this.LinkPassivityResults = new HashSet<LinkPassivityResultEntity>();
        }
    	

        public int link_passivity_param_id {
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
        /// Orders params under one LinkMain, since the parent's HashSet keeps no order.
        /// </summary>
        public int param_index {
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

        public virtual ICollection<LinkPassivityResultEntity> LinkPassivityResults
        {
            get;
            set;
        }
    }
}
