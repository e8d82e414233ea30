/*
 * Plain data row carrying a condition_id, a param_id and a string value, keyed by its own integer
 * id.
 */
namespace DBService.Entities {
    public class DimenDataConditionEntity {
        public int dimen_data_condition_id {
            get;
            set;
        }
        public int condition_id {
            get;
            set;
        }
        public int param_id {
            get;
            set;
        }
        public string value {
            get;
            set;
        }
    }
}
