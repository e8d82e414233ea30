using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the note_param table; each property is the column of the same name.
    /// </summary>
    public class NoteParam
    {
        public int note_id { get; set; }
        public DateTime time { get; set; }
        public string name { get; set; }
        public int param_id { get; set; }
        public string detail_content { get; set; }
    }
}
