/*
 * Data object for one link definition. It holds header columns such as link_id, enable_flag, two
 * logic types, a title and saving details, plus four child collections: initiative params, model
 * numbers, passivity params and records. The constructor sets each collection to an empty HashSet,
 * so children can be attached to a new instance before it is stored.
 */
namespace DBService.Entities {
    using System;
    using System.Collections.Generic;
    
    public class LinkMainEntity {
    	
        public LinkMainEntity()
        {
            this.LinkInitiativeParams = new HashSet<LinkInitiativeParamEntity>();
            this.LinkModelNumbers = new HashSet<LinkModelNumberEntity>();
            this.LinkPassivityParams = new HashSet<LinkPassivityParamEntity>();
            this.LinkRecords = new HashSet<LinkRecordEntity>();
        }
    	

        public int link_main_id {
            get;
            set;
        }
        public int link_id {
            get;
            set;
        }
        /// <summary>
        /// enable_flag is a plain int, so any integer is accepted; the class does not restrict it
        /// to zero or one.
        /// </summary>
        public int enable_flag {
            get;
            set;
        }
        public int link_relation_type {
            get;
            set;
        }
        public int initiative_logic_type {
            get;
            set;
        }
        public int passivity_logic_type {
            get;
            set;
        }
        /// <summary>
        /// time is nullable, so a row may have no timestamp; reading .Value on null throws.
        /// </summary>
        public Nullable<System.DateTime> time {
            get;
            set;
        }
        public string saved_person {
            get;
            set;
        }
        public string link_title {
            get;
            set;
        }
        public string complex_description {
            get;
            set;
        }
        public string reserved {
            get;
            set;
        }

        public virtual ICollection<LinkInitiativeParamEntity> LinkInitiativeParams
        {
            get;
            set;
        }

        public virtual ICollection<LinkModelNumberEntity> LinkModelNumbers
        {
            get;
            set;
        }

        public virtual ICollection<LinkPassivityParamEntity> LinkPassivityParams
        {
            get;
            set;
        }

        public virtual ICollection<LinkRecordEntity> LinkRecords
        {
            get;
            set;
        }
    }
}
