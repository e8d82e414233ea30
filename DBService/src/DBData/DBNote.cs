/*
 * Represents a note attached to a header file: an Id, a timestamp, a name and the detail text.
 * Each field raises a change notification when set, and CopyNote duplicates one note into another.
 */
#region

using System;
using DBService.Common;

#endregion

namespace DBService.DBData
{
    /// <summary>
    /// 头文件注释对象
    /// </summary>
    public class DBNote : XmlStudioPropertyChanged
    {
        private int _noteId;
        /// <summary>
        /// DateTime is a value type, so a note whose Time was never set carries DateTime.MinValue.
        /// </summary>
        private DateTime _time;
        private string _name;
        private string _detailContent;

        /// <summary>
        /// Id
        /// </summary>
        public int NoteId
        {
            get
            {
                
                return _noteId;
            }
            set
            {
                _noteId = value;
                RaisePropertyChanged("NoteId");
            }
        }

        /// <summary>
        /// 日期
        /// </summary>
        public DateTime Time
        {
            get
            {
                return _time;
            }
            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        /// <summary>
        /// 详细内容
        /// </summary>
        public string DetailContent
        {
            get
            {
                return _detailContent;
            }
            set
            {
                _detailContent = value;
                RaisePropertyChanged("DetailContent");
            }
        }

        /// <summary>
        /// Copies all four fields through the setters, so each raises a notification. A null source
        /// throws NullReferenceException before anything is copied.
        /// </summary>
        public void CopyNote(DBNote sourceDbNote)
        {
            NoteId = sourceDbNote.NoteId;
            Time = sourceDbNote.Time;
            Name = sourceDbNote.Name;
            DetailContent = sourceDbNote.DetailContent;
        }
    }
}
