using System;

namespace XMLStudio.DBService.DAL.Entities
{
    /// <summary>
    /// A row of the note_file table; each property is the column of the same name.
    /// </summary>
    public class NoteFile : global::DBService.Entities.NoteFileEntity
    {
    }
}
