using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the note_file table; each property is the column of the same name.
    /// </summary>
    public class NoteFile
    {
        public int note_id { get; set; }
        public DateTime time { get; set; }
        public string name { get; set; }
        public int file_id { get; set; }
        public string detail_content { get; set; }
    }
}
