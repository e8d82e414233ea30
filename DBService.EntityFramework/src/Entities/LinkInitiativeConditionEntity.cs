/*
 * Data row for one condition string under a LinkInitiativeParamEntity, carrying a link_type, a
 * condition_self_logic value and a condition_index.
 */
namespace DBService.Entities {
    public class LinkInitiativeConditionEntity {
        public int link_condition_id {
            get;
            set;
        }
        public int link_initiative_param_id {
            get;
            set;
        }
        public int link_type {
            get;
            set;
        }
        public string condition {
            get;
            set;
        }
        public int condition_self_logic {
            get;
            set;
        }
        /// <summary>
        /// The parent collection is a HashSet with no order, so condition_index is what orders
        /// conditions.
        /// </summary>
        public int condition_index {
            get;
            set;
        }

        public virtual LinkInitiativeParamEntity LinkInitiativeParam
        {
            get;
            set;
        }
    }
}
