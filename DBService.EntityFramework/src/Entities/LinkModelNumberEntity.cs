/*
 * Data row attaching a model_number string and its model_number_logic_type to one LinkMainEntity,
 * referenced both by link_main_id and by LinkMain.
 */
namespace DBService.Entities {
    public class LinkModelNumberEntity {
        public int link_modelnumber_id {
            get;
            set;
        }
        public int link_main_id {
            get;
            set;
        }
        public string model_number {
            get;
            set;
        }
        public int model_number_logic_type {
            get;
            set;
        }

        public virtual LinkMainEntity LinkMain
        {
            get;
            set;
        }
    }
}
