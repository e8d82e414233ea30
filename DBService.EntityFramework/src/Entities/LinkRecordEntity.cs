/*
 * Holds one link record as a plain property bag, where each public property reads and writes its
 * own private backing field with no checks. link_main_id sits beside a LinkMain reference to a
 * LinkMainEntity, and nothing in the class ties the two together, so setting one leaves the other
 * unchanged.
 */
using System;

namespace DBService.Entities
{
    public class LinkRecordEntity
    {
        private int link_record_Id;
        public int link_record_id
        {
            get { return link_record_Id; }
            set { link_record_Id = value; }
        }
        private int link_main_Id;
        public int link_main_id
        {
            get { return link_main_Id; }
            set { link_main_Id = value; }
        }

        private int use_To;
        public int use_to
        {
            get { return use_To; }
            set { use_To = value; }
        }

        /// <summary>
        /// Nullable, unlike the time fields of the note entities, so a record can carry no time at
        /// all, and the field starts as null.
        /// </summary>
        private DateTime? time_t;
        public DateTime? time
        {
            get { return time_t; }
            set { time_t = value; }
        }

        private string description_t;
        public string description
        {
            get { return description_t; }
            set { description_t = value; }
        }

        private string edit_person_t;
        public string edit_person
        {
            get { return edit_person_t; }
            set { edit_person_t = value; }
        }
        private string respond_person_t;
        public string respond_person
        {
            get { return respond_person_t; }
            set { respond_person_t = value; }
        }
        private string cps_version_t;
        public string cps_version
        {
            get { return cps_version_t; }
            set { cps_version_t = value; }
        }
        #region 扩展属性
        private LinkMainEntity LinkMain_t;
        /// <summary>
        /// Declared virtual so a derived type can override it. Nothing here fills the backing field
        /// from link_main_id.
        /// </summary>
        public virtual LinkMainEntity LinkMain { get { return LinkMain_t; } set { LinkMain_t = value; } }

        #endregion

    }

}
