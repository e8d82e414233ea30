using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the note_product table; each property is the column of the same name.
    /// </summary>
    public class NoteProduct : global::DBService.Entities.NoteProductEntity
    {
    }
}
