/*
 * Holds a note attached to a file, with a name, detail_content and a time, plus a file_id and a
 * virtual File reference that nothing here keeps in step with each other.
 */
using System;

namespace DBService.Entities
{
    public class NoteFileEntity
    {
        private int note_Id;
        public int note_id
        {
            get { return note_Id; }
            set { note_Id = value; }
        }

        /// <summary>
        /// DateTime rather than DateTime?, so a note always has a time value, which defaults to
        /// DateTime.MinValue.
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

        private int file_Id;
        public int file_id
        {
            get { return file_Id; }
            set { file_Id = value; }
        }

        private string detail_content_t;
        public string detail_content
        {
            get { return detail_content_t; }
            set { detail_content_t = value; }
        }

        #region 扩展属性
        private FileEntity File_t;
        public virtual FileEntity File { get { return File_t; } set { File_t = value; } }
        #endregion
    }
}
