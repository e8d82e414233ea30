/*
 * Holds a note attached to a parameter: a name, detail_content, a non-nullable time, and a
 * param_id alongside a virtual Param reference that is assigned independently.
 */
using System;

namespace DBService.Entities
{
    public  class NoteParamEntity
    {
        private int note_Id;
        public int note_id
        {
            get { return note_Id; }
            set { note_Id = value; }
        }

        private DateTime time_t;
        public DateTime time
        {
            get { return time_t; }
            set { time_t = value; }
        }

        private string name_t;
        public string  name
        {
            get { return name_t; }
            set { name_t = value; }
        }

        /// <summary>
        /// Setting param_id does not update Param, and setting Param does not update param_id.
        /// </summary>
        private int param_Id;
        public int param_id
        {
            get { return param_Id; }
            set { param_Id = value; }
        }

        /// <summary>
        /// Free text, with no length limit imposed here.
        /// </summary>
        private string detail_content_t;
        public string detail_content
        {
            get { return detail_content_t; }
            set { detail_content_t = value; }
        }

        #region 扩展属性
        private ParamEntity Param_t;
        public virtual ParamEntity Param { get { return Param_t; } set { Param_t = value; } }

        #endregion
    }
}
