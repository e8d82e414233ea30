/*
 * Data row for one result string under a LinkPassivityParamEntity, with a link_result_type, a
 * result_self_logic value, a result_index for ordering and a second text in result_cn.
 */
namespace DBService.Entities {
    public class LinkPassivityResultEntity {
        public int link_result_id {
            get;
            set;
        }
        public int link_passivity_param_id {
            get;
            set;
        }
        public int link_result_type {
            get;
            set;
        }
        /// <summary>
        /// result and result_cn are independent strings; nothing here keeps them in step.
        /// </summary>
        public string result {
            get;
            set;
        }
        public int result_self_logic {
            get;
            set;
        }
        public int result_index {
            get;
            set;
        }
        public string result_cn {
            get;
            set;
        }

        public virtual LinkPassivityParamEntity LinkPassivityParam
        {
            get;
            set;
        }
    }
}
