/*
 * Holds a note attached to a block: a name, detail_content text and a time, together with block_id
 * and a virtual Block reference that are set separately. It has the same shape as the file,
 * parameter and product note entities, differing only in the target id and the reference.
 */
using System;

namespace DBService.Entities
{
    public class NoteBlockEntity
    {
        private int note_Id;
        public int note_id
        {
            get { return note_Id; }
            set { note_Id = value; }
        }

        /// <summary>
        /// Non-nullable, so an unset time reads as DateTime.MinValue.
        /// </summary>
        private DateTime time_t;
        public DateTime time
        {
            get { return time_t; }
            set { time_t = value; }
        }

        private string name_t;
        public string name
        {
            get { return name_t; }
            set { name_t = value; }
        }

        private int block_Id;
        public int block_id
        {
            get { return block_Id; }
            set { block_Id = value; }
        }

        private string detail_content_t;
        public string detail_content
        {
            get { return detail_content_t; }
            set { detail_content_t = value; }
        }

        #region 扩展属性
        private BlockEntity Block_t;
        public virtual BlockEntity Block { get { return Block_t; } set { Block_t = value; } }

        #endregion
    }
}
