using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the note_block table; each property is the column of the same name.
    /// </summary>
    public class NoteBlock : global::DBService.Entities.NoteBlockEntity
    {
    }
}
