using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the note_product table; each property is the column of the same name.
    /// </summary>
    public class NoteProduct
    {
        public int note_id { get; set; }
        public DateTime time { get; set; }
        public string name { get; set; }
        public int product_id { get; set; }
        public string detail_content { get; set; }
    }
}
